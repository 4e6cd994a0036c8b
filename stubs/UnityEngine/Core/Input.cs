// Stand-in for Unity's legacy UnityEngine.Input: keys, mouse buttons (KeyCode.Mouse0..6) and axes, all read from
// InputFeed. GetAxis(name) returns the value fed for an action of that name (e.g. "Mouse ScrollWheel").
namespace UnityEngine
{
    public static class Input
    {
        public static bool GetKey(KeyCode key) => InputFeed.GetKey(key);
        public static bool GetKeyDown(KeyCode key) => InputFeed.GetKeyDown(key);
        public static bool anyKeyDown => InputFeed.AnyKeyDown;

        public static bool GetMouseButton(int button) => InputFeed.GetKey(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonDown(int button) => InputFeed.GetKeyDown(KeyCode.Mouse0 + button);

        public static float GetAxis(string axisName) => InputFeed.GetAction(axisName);
    }
}
