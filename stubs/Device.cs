// Stand-in device: touches, button clicks, keys and GUI presses read a command a line from a text
// input, and a text "screen" that prints what is shown. Its commands are listed in the README.
using System;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine.UI;

namespace UnityEngine
{
    public static class Device
    {
        private const int DragFrames = 10;

        /// <summary>Runs the commands until the input ends, then saves the preferences as Unity does on quit.</summary>
        public static void Run(TextReader input)
        {
            string line;
            while ((line = input.ReadLine()) != null)
            {
                string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 0 || words[0].StartsWith("#")) continue;
                try
                {
                    Execute(words[0], words, line.Trim().Substring(words[0].Length).Trim());
                }
                catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException)
                {
                    Player.Output.WriteLine("cannot read: {0}", line.Trim());
                }
            }
            PlayerPrefs.Save();
        }

        private static float Number(string word) { return float.Parse(word, CultureInfo.InvariantCulture); }

        private static void Execute(string command, string[] words, string rest)
        {
            switch (command)
            {
                case "wait":
                    Player.Run(Number(words[1]));
                    break;
                case "click":
                    Click(rest);
                    break;
                case "tap":
                    Touch(new Vector2(Number(words[1]), Number(words[2])), TouchPhase.Began);
                    Touch(new Vector2(Number(words[1]), Number(words[2])), TouchPhase.Ended);
                    break;
                case "hold":
                    var at = new Vector2(Number(words[1]), Number(words[2]));
                    Touch(at, TouchPhase.Began);
                    for (int i = (int)Math.Round(Number(words[3]) * 60); i > 0; i--)
                        Touch(at, TouchPhase.Stationary);
                    Touch(at, TouchPhase.Ended);
                    break;
                case "drag":
                    var from = new Vector2(Number(words[1]), Number(words[2]));
                    var to = new Vector2(Number(words[3]), Number(words[4]));
                    Touch(from, TouchPhase.Began);
                    for (int i = 1; i <= DragFrames; i++)
                        Touch(from + new Vector2((to.x - from.x) * i / DragFrames, (to.y - from.y) * i / DragFrames), TouchPhase.Moved);
                    Touch(to, TouchPhase.Ended);
                    break;
                case "key":
                    if (Enum.TryParse(rest, out KeyCode key))
                    {
                        Input.ReleaseKey(key);
                        Player.Frame();
                    }
                    else Player.Output.WriteLine("no key {0}", rest);
                    break;
                case "gui":
                    GUI._pressed = rest;
                    GUI._pressHandled = false;
                    Player.Frame();
                    if (!GUI._pressHandled) Player.Output.WriteLine("no GUI control {0}", rest);
                    GUI._pressed = null;
                    break;
                case "screen":
                    PrintScreen();
                    break;
                default:
                    Player.Output.WriteLine("unknown command {0}", command);
                    break;
            }
        }

        private static void Touch(Vector2 position, TouchPhase phase)
        {
            Input.SetTouch(position, phase);
            Player.Frame();
        }

        /// <summary>Clicks the first button of that name, or with that label, that a click reaches.</summary>
        private static void Click(string name)
        {
            string why = "no button " + name;
            foreach (var root in Player.Roots)
            {
                foreach (var button in root.GetComponentsInChildren<Button>(true))
                {
                    var label = button.GetComponentInChildren<Text>();
                    if (!Matches(button.name, name) && !(label != null && Matches(label.text, name))) continue;
                    string blocked = Blocked(button);
                    if (blocked == null)
                    {
                        button.onClick.Invoke();
                        Player.Frame();
                        return;
                    }
                    why = "cannot click " + name + ": " + blocked;
                }
            }
            Player.Output.WriteLine(why);
        }

        private static bool Matches(string text, string name)
        {
            return string.Equals(StripTags(text).Trim(), name, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>Why a click does not reach the button, or null.</summary>
        private static string Blocked(Button button)
        {
            if (!button.gameObject.activeInHierarchy) return "inactive";
            if (!button.enabled) return "disabled";
            for (var t = button.transform; t != null; t = t.parent)
            {
                var group = t.GetComponent<CanvasGroup>();
                if (group != null && group.enabled && (!group.blocksRaycasts || !group.interactable))
                    return "under " + t.name + ", which takes no clicks";
            }
            return null;
        }

        private static string StripTags(string text)
        {
            return Regex.Replace(text ?? "", "<[^>]*>", "").Replace("\n", " / ");
        }

        /// <summary>Alpha after fades and groups; zero where a scale on the way up is zero.</summary>
        private static float Alpha(Graphic graphic)
        {
            return graphic.canvasRenderer.GetAlpha() * graphic.color.a * GroupAlpha(graphic.transform);
        }

        private static float GroupAlpha(Transform transform)
        {
            float alpha = 1f;
            for (var t = transform; t != null; t = t.parent)
            {
                var group = t.GetComponent<CanvasGroup>();
                if (group != null && group.enabled) alpha *= group.alpha;
                if (t.localScale.x == 0 || t.localScale.y == 0) return 0;
            }
            return alpha;
        }

        private static void PrintScreen()
        {
            var output = Player.Output;
            var camera = Camera.main;
            foreach (var root in Player.Roots)
            {
                foreach (var text in root.GetComponentsInChildren<Text>())
                {
                    if (text.enabled && Alpha(text) > 0.01f && StripTags(text.text).Trim().Length > 0)
                        output.WriteLine("text {0}: {1}", text.name, StripTags(text.text));
                }
                foreach (var image in root.GetComponentsInChildren<Image>())
                {
                    if (image.enabled && image.sprite != null && Alpha(image) > 0.01f)
                        output.WriteLine("image {0}: {1}", image.name, image.sprite.name);
                }
                foreach (var button in root.GetComponentsInChildren<Button>())
                {
                    var label = button.GetComponentInChildren<Text>();
                    if (Blocked(button) == null)
                        output.WriteLine(label != null && label.text.Length > 0 ? "button {0}: {1}" : "button {0}", button.name, StripTags(label?.text));
                }
                foreach (var grid in root.GetComponentsInChildren<GridLayoutGroup>())
                    PrintGrid(grid);
                foreach (var audio in root.GetComponentsInChildren<AudioSource>())
                {
                    if (audio.isPlaying && audio.clip != null && audio.volume > 0.01f)
                        output.WriteLine("music {0} volume={1:F2}", audio.clip.name, audio.volume);
                }
                if (camera == null) continue;
                foreach (var box in root.GetComponentsInChildren<BoxCollider>())
                {
                    Vector3 p = camera.WorldToScreenPoint(box.transform.position);
                    if (box.transform.lossyScale.x != 0 && p.z > 0 && p.x >= 0 && p.y >= 0 && p.x < Screen.width && p.y < Screen.height)
                        output.WriteLine("object {0} layer={1} tag={2} at {3},{4}", box.name, LayerMask.LayerToName(box.gameObject.layer), box.gameObject.tag, (int)p.x, (int)p.y);
                }
            }
            if (GUI._shown.Count > 0)
                output.WriteLine("gui {0}", string.Join(" ", GUI._shown));
        }

        /// <summary>
        /// A grid of image cells, a line a row: '.' for a clear cell, else the cell's strongest colour
        /// (R, G, B, or W where none stands out), lower case where it is faint.
        /// </summary>
        private static void PrintGrid(GridLayoutGroup grid)
        {
            var rows = new StringBuilder();
            int column = 0;
            foreach (Transform cell in grid.transform._children)
            {
                var image = cell.GetComponent<Image>();
                if (image == null || !cell.gameObject.activeSelf) return;
                Color c = image.color;
                float alpha = Alpha(image);
                char mark = alpha < 0.05f ? '.'
                    : Math.Max(c.r, Math.Max(c.g, c.b)) - Math.Min(c.r, Math.Min(c.g, c.b)) < 0.3f ? 'W'
                    : c.r >= c.g && c.r >= c.b ? 'R' : c.g >= c.b ? 'G' : 'B';
                rows.Append(alpha < 0.5f && mark != '.' ? char.ToLowerInvariant(mark) : mark);
                if (++column % grid.constraintCount == 0) rows.Append(' ');
            }
            if (rows.Length > 0 && GroupAlpha(grid.transform) > 0.01f)
                Player.Output.WriteLine("grid {0}: {1}", grid.name, rows.ToString().Trim());
        }
    }
}
