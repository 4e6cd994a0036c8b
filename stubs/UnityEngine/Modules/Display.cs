// Stand-in for Unity's Screen, Resolution, Cursor, CursorLockMode, QualitySettings, AnisotropicFiltering
// and Gizmos: a 1920x1080 display that keeps what is set on it; gizmo drawing does nothing.
namespace UnityEngine
{
    public enum CursorLockMode { None = 0, Locked = 1, Confined = 2 }
    public enum AnisotropicFiltering { Disable = 0, Enable = 1, ForceEnable = 2 }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
        public int refreshRate { get; set; }
        public override string ToString() => width + " x " + height + " @ " + refreshRate + "Hz";
    }

    public static class Screen
    {
        static readonly Resolution[] s_Resolutions =
        {
            new Resolution { width = 1280, height = 720, refreshRate = 60 },
            new Resolution { width = 1600, height = 900, refreshRate = 60 },
            new Resolution { width = 1920, height = 1080, refreshRate = 60 },
        };

        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;
        public static Resolution[] resolutions => (Resolution[])s_Resolutions.Clone();

        /// <summary>
        /// fullscreen is ignored and the size applies at once, while Unity can change the
        /// fullscreen mode and applies the resolution when the current frame ends.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
        }
        internal static void ResetAll() { width = 1920; height = 1080; }
    }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;
        public static CursorLockMode lockState { get; set; } = CursorLockMode.None;
        internal static void ResetAll() { visible = true; lockState = CursorLockMode.None; }
    }

    public static class QualitySettings
    {
        public static int vSyncCount { get; set; } = 1;
        public static int masterTextureLimit { get; set; }
        public static AnisotropicFiltering anisotropicFiltering { get; set; } = AnisotropicFiltering.Enable;
        internal static void ResetAll()
        {
            vSyncCount = 1; masterTextureLimit = 0; anisotropicFiltering = AnisotropicFiltering.Enable;
        }
    }

    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        public static void DrawWireSphere(Vector3 center, float radius) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
    }
}
