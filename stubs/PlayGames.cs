// Stand-in for the Play Games sign-in plug-in: it signs in at once and keeps, prints and answers the
// achievements (with their progress) and scores it is given, in memory for the run.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames.BasicApi
{
    public sealed class PlayGamesClientConfiguration
    {
        public sealed class Builder
        {
            /// <summary>
            /// Takes no settings and returns an empty configuration.
            /// </summary>
            public PlayGamesClientConfiguration Build() { return new PlayGamesClientConfiguration(); }
        }
    }
}

namespace GooglePlayGames
{
    using GooglePlayGames.BasicApi;

    public sealed class PlayGamesPlatform : ISocialPlatform, ILocalUser
    {
        private static PlayGamesPlatform _instance;
        private readonly Dictionary<string, double> _achievements = new Dictionary<string, double>();
        private readonly Dictionary<string, long> _scores = new Dictionary<string, long>();

        public static bool DebugLogEnabled { get; set; }

        public static void InitializeInstance(PlayGamesClientConfiguration configuration)
        {
            if (_instance == null) _instance = new PlayGamesPlatform();
        }

        /// <summary>Makes the plug-in the active social platform.</summary>
        public static PlayGamesPlatform Activate()
        {
            InitializeInstance(null);
            Social.Active = _instance;
            return _instance;
        }

        public ILocalUser localUser { get { return this; } }

        /// <summary>
        /// Signs in at once and always reports success to the callback, with none of the account or
        /// network step that the real plug-in goes through.
        /// </summary>
        public void Authenticate(Action<bool> callback)
        {
            Player.Output.WriteLine("signed in");
            callback(true);
        }

        public void LoadAchievements(Action<IAchievement[]> callback)
        {
            callback(_achievements.Select(p => (IAchievement)new Achievement(p.Key, p.Value >= 100.0)).ToArray());
        }

        public void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            _achievements[achievementID] = Math.Max(progress, _achievements.TryGetValue(achievementID, out double known) ? known : 0);
            Player.Output.WriteLine("achievement {0} {1}%", achievementID, progress);
            callback(true);
        }

        public void ReportScore(long score, string board, Action<bool> callback)
        {
            _scores[board] = Math.Max(score, _scores.TryGetValue(board, out long best) ? best : 0);
            Player.Output.WriteLine("score {0} on {1}", score, board);
            callback(true);
        }

        public void ShowAchievementsUI()
        {
            Player.Output.WriteLine("achievements: {0}", _achievements.Count == 0 ? "none" : string.Join(", ", _achievements.Keys));
        }

        public void ShowLeaderboardUI()
        {
            Player.Output.WriteLine("leaderboards: {0}", _scores.Count == 0 ? "none" : string.Join(", ", _scores.Select(p => p.Key + " " + p.Value)));
        }

        private sealed class Achievement : IAchievement
        {
            public Achievement(string id, bool completed) { this.id = id; this.completed = completed; }
            public string id { get; private set; }
            public bool completed { get; private set; }
        }
    }
}
