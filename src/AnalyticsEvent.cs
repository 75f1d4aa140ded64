/*
 * Sends Unity Analytics custom events for tutorial and level milestones and for answered prompts.
 * Game events share one payload built by GetGameEventData from the static level indices, the
 * controller's progress counters and the stored play count. Each sender adds its own keys to that
 * fresh dictionary before sending it under its event name.
 */
using System.Collections.Generic;
using UnityEngine.Analytics;

public static class AnalyticsEvent
{
    /// <summary>
    /// Builds a new dictionary on each call, so extra keys added by one sender never leak into
    /// another event.
    /// </summary>
    static Dictionary<string, object> GetGameEventData(GameController controller)
    {
        return new Dictionary<string, object>
        {
            {"levelSet", Game.CurrentSetIndex},
            {"levelIdx", Game.CurrentLevelIndex},
            {"currentCubeCount", controller.CurrentCubeCount},
            {"targetCubeCount", controller.TargetCubeCount},
            {"elapsedTime", controller.ElapsedTime},
            {"wasCorrect", controller.IsCorrect},
            {"moves", controller.Moves},
            {"playCount", Preferences.PlayCount},
            {"liteVersion", false}
        };
    }

    public static void SendTutorialCompleted(TutorialController controller)
    {
        // When the controller tests false, no event is sent; the same guard appears in every
        // sender.
        if (controller)
        {
            // A TutorialController is accepted where a GameController is expected, so tutorial
            // events carry the same fields as level events.
            var data = GetGameEventData(controller);
            Analytics.CustomEvent("tutorialCompleted", data);
        }
    }

    public static void SendTutorialAborted(TutorialController controller)
    {
        if (controller)
        {
            var data = GetGameEventData(controller);
            // Records the tutorial's internal state as text, showing where the player left.
            data["atState"] = controller.InternalState.ToString();
            Analytics.CustomEvent("tutorialAborted", data);
        }
    }

    public static void SendLevelCompleted(GameController controller)
    {
        if (controller)
        {
            var data = GetGameEventData(controller);
            // Completed levels also carry the final score and rating on top of the shared fields.
            data["finalScore"] = controller.Score;
            data["finalRating"] = controller.LastRating;
            Analytics.CustomEvent("levelCompleted", data);
        }
    }

    public static void SendLevelAborted(GameController controller)
    {
        if (controller)
        {
            var data = GetGameEventData(controller);
            Analytics.CustomEvent("levelAborted", data);
        }
    }

    public static void SendLevelRestarted(GameController controller)
    {
        if (controller)
        {
            var data = GetGameEventData(controller);
            Analytics.CustomEvent("levelRestarted", data);
        }
    }

    public static void SendPromptAnswered(GameController controller, string dialogName, MessageBox.DialogResult result)
    {
        // The controller is only checked here; the payload holds no level data, just the dialog
        // name, its result and the play count.
        if (controller)
        {
            var data = new Dictionary<string, object> {
                {"dialogName", dialogName},
                {"dialogResult", result.ToString()},
                {"playCount", Preferences.PlayCount},
                {"liteVersion", false}
            };

            Analytics.CustomEvent("promptAnswered", data);
        }
    }
}
