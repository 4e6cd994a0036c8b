/*
 * Drives the game from the command line. After GameScenes.Start, it plays a script where each line
 * feeds input and then runs a fixed number of frames or seconds. Lines run in order, and the loop
 * stops early once the game reports it has quit. The screen command prints every visible text and
 * marks those under the currently selected UI object.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// The start: builds the boot scene, then runs frames and feeds input from a script file.
    /// Script lines: wait SECONDS | press ACTION [VALUE] | hold ACTION VALUE SECONDS | key KEYCODE | click LABEL | screen
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Returns 2 when no script path is given; otherwise it returns 0 after the script ends or
        /// the game quits.
        /// </summary>
        public static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("usage: dotnet run --project host -- SCRIPT [SAVE_FOLDER]");
                return 2;
            }
            // The default save folder is "saves" under the working directory.
            string saves = args.Length > 1 ? args[1] : System.IO.Path.Combine(Directory.GetCurrentDirectory(), "saves");
            GameScenes.Start(saves);

            foreach (string raw in File.ReadAllLines(args[0]))
            {
                // Text after '#' is dropped and the rest is split on single spaces, e.g. "hold
                // Move 1 0.5 # walk" gives [hold, Move, 1, 0.5]; tabs are not separators.
                string[] w = raw.Split('#')[0].Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
                if (w.Length == 0) continue;
                Run(w);
                // Checked after every line so no further input is fed once the game has quit.
                if (Application.HasQuit)
                {
                    Console.WriteLine("(the game quit)");
                    break;
                }
            }
            return 0;
        }

        /// <summary>
        /// Invariant culture makes "0.5" parse the same under any locale.
        /// </summary>
        static float F(string s) => float.Parse(s, CultureInfo.InvariantCulture);

        static void Run(string[] w)
        {
            switch (w[0])
            {
                case "wait": FrameDriver.RunSeconds(F(w[1])); break;
                // The hold lasts one frame step, with value 1 unless one is given.
                case "press": InputFeed.HoldAction(w[1], w.Length > 2 ? F(w[2]) : 1f, FrameDriver.StepSeconds); FrameDriver.Run(2); break;
                // The hold and the run share the same span, e.g. "hold Move 1 2" runs 2 seconds;
                // too few words throw IndexOutOfRangeException.
                case "hold": InputFeed.HoldAction(w[1], F(w[2]), F(w[3])); FrameDriver.RunSeconds(F(w[3])); break;
                // Enum.Parse is case-sensitive and throws on an unknown key name.
                case "key": InputFeed.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), w[1])); FrameDriver.Run(2); break;
                // The label may contain spaces, since all words after "click" are rejoined.
                case "click": InputFeed.ClickLabel(string.Join(" ", w.Skip(1))); FrameDriver.Run(2); break;
                case "screen": Console.Write(Screen()); break;
                default: Console.Error.WriteLine("unknown script line: " + string.Join(" ", w)); break;
            }
        }

        /// <summary>The texts that are visible now: active, enabled, not faded out by a CanvasGroup.</summary>
        public static string Screen()
        {
            var lines = new System.Text.StringBuilder("--- screen (" + UnityEngine.SceneManagement.SceneManager.GetActiveScene().name + ")\n");
            foreach (var text in UnityEngine.Object.FindObjectsOfType<TMP_Text>())
            {
                // Skips inactive, empty and near-invisible texts; an alpha of 0.01 or below counts
                // as hidden.
                if (!text.isActiveAndEnabled || string.IsNullOrEmpty(text.text) || Alpha(text) <= 0.01f) continue;
                // EventSystem.current can be null, e.g. in a scene without the system prefab.
                var selected = UnityEngine.EventSystems.EventSystem.current ? UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject : null;
                // "> " marks texts under the selected object, such as a button's label child.
                lines.Append(selected && text.transform.IsChildOf(selected.transform) ? "> " : "  ");
                lines.Append(PathOf(text.transform)).Append(": ").Append(text.GetParsedText()).Append('\n');
            }
            return lines.ToString();
        }

        /// <summary>
        /// Multiplies the text colour's alpha by every CanvasGroup alpha up to the root, e.g. 1 ×
        /// 0.5 × 0.5 = 0.25.
        /// </summary>
        static float Alpha(TMP_Text text)
        {
            float alpha = text.color.a;
            for (Transform t = text.transform; t; t = t.parent)
            {
                var group = t.GetComponent<CanvasGroup>();
                if (group) alpha *= group.alpha;
            }
            return alpha;
        }

        /// <summary>
        /// Joins names from the root down with slashes, e.g. Root/Button0/text.
        /// </summary>
        static string PathOf(Transform t) => t.parent ? PathOf(t.parent) + "/" + t.name : t.name;
    }
}
