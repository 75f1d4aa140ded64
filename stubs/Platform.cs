// Stand-in for the Unity engine's application, preferences, input, immediate-mode GUI, social and
// analytics parts. Services print what they are given.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
    public enum SystemLanguage
    {
        Dutch = 6,
        English = 10,
        French = 14,
        German = 15,
        Italian = 21,
        Portuguese = 28,
        Spanish = 34,
        Unknown = 42
    }

    public static class Application
    {
        /// <summary>The environment setting that moves the saved data.</summary>
        internal const string DataPathVariable = "GAME_DATA_PATH";

        private static readonly Dictionary<string, SystemLanguage> Languages = new Dictionary<string, SystemLanguage>
        {
            { "nl", SystemLanguage.Dutch }, { "en", SystemLanguage.English }, { "fr", SystemLanguage.French }, { "de", SystemLanguage.German },
            { "it", SystemLanguage.Italian }, { "pt", SystemLanguage.Portuguese }, { "es", SystemLanguage.Spanish }
        };

        /// <summary>
        /// Unity picks this folder itself for each platform, but here it comes from the
        /// GAME_DATA_PATH setting or a fixed folder under the home folder, and each read creates
        /// the folder if it is not there yet.
        /// </summary>
        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable(DataPathVariable);
                if (string.IsNullOrEmpty(path))
                    path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share", "cube-views");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        /// <summary>From the LANG setting's language code; C, POSIX or none is English.</summary>
        public static SystemLanguage systemLanguage
        {
            get
            {
                string lang = Environment.GetEnvironmentVariable("LANG") ?? "";
                if (lang.Length < 2 || lang == "C" || lang.StartsWith("C.") || lang == "POSIX") return SystemLanguage.English;
                return Languages.TryGetValue(lang.Substring(0, 2).ToLowerInvariant(), out var language) ? language : SystemLanguage.Unknown;
            }
        }

        /// <summary>
        /// Always false here; in Unity it is true while the splash screen shows.
        /// </summary>
        public static bool isShowingSplashScreen { get { return false; } }
        public static int targetFrameRate { get; set; }

        /// <summary>Replaces the scene at the end of the frame with the one registered under that name.</summary>
        public static void LoadLevel(string name) { Player.RequestScene(name); }

        /// <summary>
        /// Prints the address instead of opening it in a browser as Unity does.
        /// </summary>
        public static void OpenURL(string url) { Player.Output.WriteLine("open {0}", url); }
    }

    /// <summary>Integer preferences, kept in a file under the saved-data folder on Save.</summary>
    public static class PlayerPrefs
    {
        private const string FileName = "PlayerPrefs.txt";
        private static Dictionary<string, int> _values;

        private static Dictionary<string, int> Values
        {
            get
            {
                if (_values == null)
                {
                    _values = new Dictionary<string, int>();
                    string file = Path.Combine(Application.persistentDataPath, FileName);
                    if (File.Exists(file))
                    {
                        foreach (var line in File.ReadAllLines(file))
                        {
                            int eq = line.LastIndexOf('=');
                            if (eq > 0 && int.TryParse(line.Substring(eq + 1), out int value)) _values[line.Substring(0, eq)] = value;
                        }
                    }
                }
                return _values;
            }
        }

        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static int GetInt(string key) { return Values.TryGetValue(key, out int value) ? value : 0; }
        public static void SetInt(string key, int value) { Values[key] = value; }

        public static void Save()
        {
            File.WriteAllLines(Path.Combine(Application.persistentDataPath, FileName), Values.Select(p => p.Key + "=" + p.Value));
        }
    }

    public struct NetworkViewID { }

    public enum TouchPhase
    {
        Began,
        Moved,
        Stationary,
        Ended,
        Canceled
    }

    public struct Touch
    {
        public int fingerId;
        public Vector2 position;
        public TouchPhase phase;
    }

    public enum KeyCode
    {
        F = 102,
        O = 111,
        S = 115,
        RightArrow = 275,
        LeftArrow = 276
    }

    /// <summary>Touches and released keys for the current frame, as the stand-in device feeds them.</summary>
    public static class Input
    {
        private static Touch[] _touches = new Touch[0];
        private static readonly HashSet<KeyCode> _keysUp = new HashSet<KeyCode>();
        private static bool _mouseUp;

        public static Touch[] touches { get { return _touches; } }
        public static int touchCount { get { return _touches.Length; } }
        public static bool GetKeyUp(KeyCode key) { return _keysUp.Contains(key); }
        public static bool GetMouseButtonUp(int button) { return button == 0 && _mouseUp; }

        /// <summary>A touch for the next frame; its release also counts as the mouse button's.</summary>
        internal static void SetTouch(Vector2 position, TouchPhase phase)
        {
            _touches = new[] { new Touch { fingerId = 0, position = position, phase = phase } };
            _mouseUp = phase == TouchPhase.Ended;
        }

        internal static void ReleaseKey(KeyCode key) { _keysUp.Add(key); }

        internal static void EndFrame()
        {
            _touches = new Touch[0];
            _keysUp.Clear();
            _mouseUp = false;
        }
    }

    /// <summary>Immediate-mode GUI: a control is pressed when the device asked for its caption.</summary>
    public static class GUI
    {
        internal static string _pressed;
        internal static readonly List<string> _shown = new List<string>();
        internal static bool _pressHandled;

        public static bool changed { get; set; }

        internal static void BeginFrame() { _shown.Clear(); }

        /// <summary>
        /// The Rect is ignored and nothing is drawn; the text is only recorded for the device's
        /// screen listing, whereas Unity draws it.
        /// </summary>
        public static void Label(Rect position, string text) { _shown.Add(text); }

        /// <summary>
        /// Returns true only in the frame when the device presses this caption (matched ignoring
        /// case), not on a mouse click inside the Rect as in Unity, and the Rect is ignored.
        /// </summary>
        public static bool Button(Rect position, string text)
        {
            _shown.Add("[" + text + "]");
            return Press(text);
        }

        public static int Toolbar(Rect position, int selected, string[] texts)
        {
            for (int i = 0; i < texts.Length; i++)
            {
                _shown.Add(i == selected ? "[*" + texts[i] + "]" : "[" + texts[i] + "]");
                if (Press(texts[i])) selected = i;
            }
            return selected;
        }

        private static bool Press(string text)
        {
            if (_pressed == null || !string.Equals(_pressed, text, StringComparison.OrdinalIgnoreCase)) return false;
            _pressed = null;
            _pressHandled = true;
            changed = true;
            return true;
        }
    }

    /// <summary>Hands each call to the active social platform.</summary>
    public static class Social
    {
        /// <summary>
        /// Stays null until something assigns it, so every member below throws until then; Unity
        /// supplies a default platform instead.
        /// </summary>
        public static ISocialPlatform Active { get; set; }
        public static ILocalUser localUser { get { return Active.localUser; } }

        public static void LoadAchievements(Action<IAchievement[]> callback) { Active.LoadAchievements(callback); }
        public static void ReportProgress(string achievementID, double progress, Action<bool> callback) { Active.ReportProgress(achievementID, progress, callback); }
        public static void ReportScore(long score, string board, Action<bool> callback) { Active.ReportScore(score, board, callback); }
        public static void ShowAchievementsUI() { Active.ShowAchievementsUI(); }
        public static void ShowLeaderboardUI() { Active.ShowLeaderboardUI(); }
    }
}

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        void Authenticate(Action<bool> callback);
    }

    public interface IAchievement
    {
        string id { get; }
        bool completed { get; }
    }

    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
        void LoadAchievements(Action<IAchievement[]> callback);
        void ReportProgress(string achievementID, double progress, Action<bool> callback);
        void ReportScore(long score, string board, Action<bool> callback);
        void ShowAchievementsUI();
        void ShowLeaderboardUI();
    }
}

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult
    {
        Ok
    }

    /// <summary>Prints each event with its data.</summary>
    public static class Analytics
    {
        /// <summary>
        /// Prints the event instead of sending it, and returns Ok for every event whatever its name
        /// or data.
        /// </summary>
        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            Player.Output.WriteLine("analytics {0} {1}", customEventName, string.Join(" ", eventData.Select(p => p.Key + "=" + p.Value)));
            return AnalyticsResult.Ok;
        }
    }
}
