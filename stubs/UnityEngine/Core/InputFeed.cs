// Stand-in only (no Unity counterpart): the input device. The host's script and the tests feed keys, Rewired actions
// and IMGUI label clicks here; Input, Rewired and GUI stand-ins read it. What is fed now takes effect
// from the next frame (FrameDriver.Step advances the feed first thing).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class InputFeed
    {
        static readonly Dictionary<KeyCode, int> s_KeyFrames = new Dictionary<KeyCode, int>();
        static readonly Dictionary<KeyCode, int> s_PendingKeys = new Dictionary<KeyCode, int>();
        static HashSet<KeyCode> s_Keys = new HashSet<KeyCode>();
        static HashSet<KeyCode> s_PrevKeys = new HashSet<KeyCode>();

        sealed class Hold { public int Frames; public float Value; }
        static readonly Dictionary<string, Hold> s_Actions = new Dictionary<string, Hold>();
        static readonly Dictionary<string, Hold> s_PendingActions = new Dictionary<string, Hold>();
        static Dictionary<string, float> s_Values = new Dictionary<string, float>();
        static Dictionary<string, float> s_PrevValues = new Dictionary<string, float>();

        static readonly HashSet<string> s_PendingLabels = new HashSet<string>();
        static readonly HashSet<string> s_Labels = new HashSet<string>();

        static int FramesFor(float seconds) => Math.Max(1, (int)Math.Ceiling(seconds / FrameDriver.StepSeconds - 1e-4));

        // ---------------- feed side ----------------
        /// <summary>The key is held for exactly the next frame.</summary>
        public static void PressKey(KeyCode key) => AddKey(key, 1);

        /// <summary>The key is held from the next frame for the given unscaled seconds (at least one frame).</summary>
        public static void HoldKey(KeyCode key, float seconds) => AddKey(key, FramesFor(seconds));

        static void AddKey(KeyCode key, int frames)
        {
            s_PendingKeys.TryGetValue(key, out int cur);
            s_PendingKeys[key] = Math.Max(cur, frames);
        }

        /// <summary>The Rewired action is held (value 1) for the next frame.</summary>
        public static void PressAction(string action) => AddAction(action, 1f, 1);

        /// <summary>The action (button or axis) is held with this value from the next frame for the given unscaled seconds.</summary>
        public static void HoldAction(string action, float value, float seconds) => AddAction(action, value, FramesFor(seconds));

        static void AddAction(string action, float value, int frames)
        {
            if (string.IsNullOrEmpty(action)) return;
            s_PendingActions[action] = new Hold { Frames = frames, Value = value };
        }

        /// <summary>An IMGUI button (or toggle) with this label reports a click in the next frame.</summary>
        public static void ClickLabel(string label)
        {
            if (label != null) s_PendingLabels.Add(label);
        }

        // ---------------- read side ----------------
        public static bool GetKey(KeyCode k) => s_Keys.Contains(k);
        public static bool GetKeyDown(KeyCode k) => s_Keys.Contains(k) && !s_PrevKeys.Contains(k);
        public static bool GetKeyUp(KeyCode k) => !s_Keys.Contains(k) && s_PrevKeys.Contains(k);
        public static bool AnyKey => s_Keys.Count > 0;

        public static bool AnyKeyDown
        {
            get
            {
                foreach (KeyCode k in s_Keys) if (!s_PrevKeys.Contains(k)) return true;
                return false;
            }
        }

        /// <summary>Keys that went down this frame.</summary>
        public static IEnumerable<KeyCode> KeysDown
        {
            get
            {
                var list = new List<KeyCode>();
                foreach (KeyCode k in s_Keys) if (!s_PrevKeys.Contains(k)) list.Add(k);
                return list;
            }
        }

        public static float GetAction(string action)
            => action != null && s_Values.TryGetValue(action, out float v) ? v : 0f;

        public static float GetPreviousAction(string action)
            => action != null && s_PrevValues.TryGetValue(action, out float v) ? v : 0f;

        /// <summary>Actions that have a value this frame or had one the frame before.</summary>
        public static IEnumerable<string> ActiveActions
        {
            get
            {
                var list = new List<string>(s_Values.Keys);
                foreach (string a in s_PrevValues.Keys) if (!s_Values.ContainsKey(a)) list.Add(a);
                return list;
            }
        }

        /// <summary>True once if that label was clicked this frame.</summary>
        public static bool ConsumeLabel(string label) => label != null && s_Labels.Remove(label);

        public static void Clear()
        {
            s_KeyFrames.Clear(); s_PendingKeys.Clear(); s_Keys.Clear(); s_PrevKeys.Clear();
            s_Actions.Clear(); s_PendingActions.Clear(); s_Values.Clear(); s_PrevValues.Clear();
            s_PendingLabels.Clear(); s_Labels.Clear();
        }

        // Called by the frame driver at the start of each frame.
        internal static void NextFrame()
        {
            s_PrevKeys = s_Keys;
            foreach (KeyCode k in new List<KeyCode>(s_KeyFrames.Keys))
                if (--s_KeyFrames[k] <= 0) s_KeyFrames.Remove(k);
            foreach (var p in s_PendingKeys)
            {
                s_KeyFrames.TryGetValue(p.Key, out int cur);
                s_KeyFrames[p.Key] = Math.Max(cur, p.Value);
            }
            s_PendingKeys.Clear();
            s_Keys = new HashSet<KeyCode>(s_KeyFrames.Keys);

            s_PrevValues = s_Values;
            foreach (string a in new List<string>(s_Actions.Keys))
                if (--s_Actions[a].Frames <= 0) s_Actions.Remove(a);
            foreach (var p in s_PendingActions) s_Actions[p.Key] = p.Value;
            s_PendingActions.Clear();
            s_Values = new Dictionary<string, float>();
            foreach (var p in s_Actions) s_Values[p.Key] = p.Value.Value;

            s_Labels.Clear();
            foreach (string l in s_PendingLabels) s_Labels.Add(l);
            s_PendingLabels.Clear();
        }
    }
}
