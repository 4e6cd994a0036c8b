// Stand-in for Unity's immediate-mode GUI (GUI, GUILayout, GUIStyle, GUISkin): nothing is drawn; a button returns
// true (a toggle flips) when the input script clicked its label (InputFeed.ClickLabel) and GUI.enabled is on;
// every other call returns the value passed in. A window's function runs at once.
using System;

namespace UnityEngine
{
    public class GUIStyle
    {
        public string name { get; set; } = "";
        public int fontSize { get; set; }
        /// <summary>
        /// Copies only name and fontSize; Unity's copy constructor copies every setting of the
        /// style.
        /// </summary>
        public GUIStyle(GUIStyle other) { if (other != null) { name = other.name; fontSize = other.fontSize; } }

        internal GUIStyle(string name) { this.name = name; }
    }

    public sealed class GUISkin : ScriptableObject
    {
        public GUIStyle box { get; } = new GUIStyle("box");
    }

    public sealed class GUILayoutOption
    {
        internal readonly string kind;
        internal readonly object value;
        internal GUILayoutOption(string kind, object value) { this.kind = kind; this.value = value; }
    }

    public class GUI
    {
        public delegate void WindowFunction(int id);

        private static GUISkin s_Skin;

        public static bool enabled { get; set; } = true;

        public static GUISkin skin
        {
            get { if (s_Skin == null) s_Skin = ScriptableObject.CreateInstance<GUISkin>(); return s_Skin; }
        }

        // Runs the window's contents now (Unity queues them for the same frame).
        public static Rect Window(int id, Rect clientRect, WindowFunction func, string text)
        {
            if (func != null) func(id);
            return clientRect;
        }
        public static void DragWindow(Rect position) { }

        public abstract class Scope : IDisposable
        {
            private bool m_Disposed;
            protected abstract void CloseScope();
            public void Dispose()
            {
                if (m_Disposed) return;
                m_Disposed = true;
                CloseScope();
            }
        }
    }

    public class GUILayout
    {
        public static GUILayoutOption Width(float width) { return new GUILayoutOption("Width", width); }
        public static GUILayoutOption Height(float height) { return new GUILayoutOption("Height", height); }

        public static void Label(string text, params GUILayoutOption[] options) { }

        public static bool Button(string text, params GUILayoutOption[] options)
        {
            return GUI.enabled && InputFeed.ConsumeLabel(text);
        }

        public static bool Toggle(bool value, string text, params GUILayoutOption[] options)
        {
            return GUI.enabled && InputFeed.ConsumeLabel(text) ? !value : value;
        }

        public static string TextField(string text, params GUILayoutOption[] options) { return text; }

        public static void Space(float pixels) { }
        public static void FlexibleSpace() { }

        /// <summary>
        /// Begin and End calls are not checked for pairing here; Unity's layout reports unbalanced
        /// groups as errors.
        /// </summary>
        public static void BeginHorizontal(params GUILayoutOption[] options) { }
        public static void BeginHorizontal(GUIStyle style, params GUILayoutOption[] options) { }
        public static void EndHorizontal() { }

        public static void BeginVertical(params GUILayoutOption[] options) { }
        public static void BeginVertical(GUIStyle style, params GUILayoutOption[] options) { }
        public static void EndVertical() { }

        public static void BeginArea(Rect screenRect) { }
        public static void EndArea() { }

        public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options) { return scrollPosition; }
        public static void EndScrollView() { }

        public class VerticalScope : GUI.Scope
        {
            public VerticalScope(GUIStyle style, params GUILayoutOption[] options) { }
            protected override void CloseScope() { }
        }
    }
}
