/*
 * Wraps Unity's Social API with Google Play Games as its backend and keeps a local list of
 * achievement IDs known to be unlocked. Authenticate must run first: it activates the platform and
 * signs in, and a successful sign-in loads the player's achievements into the list. ReportProgress
 * checks that list so an unlocked achievement is not reported again, and adds the ID after each
 * successful report.
 */
using System.Collections.Generic;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class SocialWrapper
{
    /*
     * Initialize and Authenticate
     */

    public void Authenticate()
    {
        // The default configuration is registered before Activate installs Play Games as the
        // platform behind Social.
        PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder().Build();
        PlayGamesPlatform.InitializeInstance(config);
        // recommended for debugging:
        PlayGamesPlatform.DebugLogEnabled = false;
        // Activate the Google Play Games platform
        PlayGamesPlatform.Activate();

        Social.localUser.Authenticate(ProcessAuthentication);
    }

    public void ShowLeaderboard()
    {
        Social.ShowLeaderboardUI();
    }

    public void ShowAchievements()
    {
        Social.ShowAchievementsUI();
    }

    protected void ProcessAuthentication(bool success)
    {
        // Cleared on every sign-in result, so after a failed sign-in the list is empty and every
        // report is sent.
        _cache.Clear();

        if (success)
        {
            Social.LoadAchievements(ProcessLoadedAchievements);
        }
    }

    protected void ProcessLoadedAchievements(IAchievement[] achievements)
    {
        foreach (IAchievement achievement in achievements)
        {
            // Only unlocked achievements count as already reported; locked ones are still sent.
            if (achievement.completed)
                _cache.Add(achievement.id);
        }
    }

    /*
     * Actual wrapper methods
     */

    public void ReportProgress(string achievementID)
    {
        // Linear search; an ID not found is reported at 100 percent progress, which unlocks it.
        if (_cache.IndexOf(achievementID) == -1)
        {
            // The ID is cached only when the report succeeds, so a failed report is retried on the
            // next call.
            Social.ReportProgress(achievementID, 100.0, result => { if (result) _cache.Add(achievementID); });
        }
    }

    public void ReportScore(string leaderboardID, long score)
    {
        // The result is ignored, and scores are sent on every call without caching.
        Social.ReportScore(score, leaderboardID, result => {});
    }

    public static class Leaderboards
    {
        public const string BeginnerOverallScore = "LEADERBOARD_ID_BEGINNER_OVERALL_SCORE";
        public const string IntermediateOverallScore = "LEADERBOARD_ID_INTERMEDIATE_OVERALL_SCORE";
        public const string AdvancedOverallScore = "LEADERBOARD_ID_ADVANCED_OVERALL_SCORE";
    }

    public static class Constants
    {
        public const string PlayTutorial = "ACHIEVEMENT_ID_PLAY_TUTORIAL";
        public const string Rate = "ACHIEVEMENT_ID_RATE";

        public const string FindVeryMinimalSolution = "ACHIEVEMENT_ID_FIND_VERY_MINIMAL_SOLUTION";

        public const string BeginnerUnlockAll = "ACHIEVEMENT_ID_BEGINNER_UNLOCK_ALL";
        public const string BeginnerGetAllStars = "ACHIEVEMENT_ID_BEGINNER_GET_ALL_STARS";

        public const string IntermediateUnlockAll = "ACHIEVEMENT_ID_INTERMEDIATE_UNLOCK_ALL";
        public const string IntermediateGetAllStars = "ACHIEVEMENT_ID_INTERMEDIATE_GET_ALL_STARS";

        public const string AdvancedUnlockAllLevels = "ACHIEVEMENT_ID_ADVANCED_UNLOCK_ALL_LEVELS";
        public const string AdvancedGetAllStars = "ACHIEVEMENT_ID_ADVANCED_GET_ALL_STARS";
    }

    /// <summary>
    /// IDs of achievements known to be unlocked, filled by the load after sign-in and by successful
    /// reports.
    /// </summary>
    private readonly List<string> _cache = new List<string>();
}
