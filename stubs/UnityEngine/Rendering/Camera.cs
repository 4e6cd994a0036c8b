// Stand-in for Unity's UnityEngine.Camera: keeps its settings; it draws nothing.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public int cullingMask = -1;
        public RenderTexture targetTexture;

        // The first enabled camera tagged "MainCamera" on an active GameObject, else null.
        public static Camera main
        {
            get
            {
                foreach (Camera c in Object.FindObjectsOfType<Camera>())
                {
                    if (c != null && c.enabled && c.gameObject.activeInHierarchy && c.CompareTag("MainCamera")) return c;
                }
                return null;
            }
        }

        // Enabled cameras on active GameObjects.
        public static Camera[] allCameras
        {
            get
            {
                var list = new List<Camera>();
                foreach (Camera c in Object.FindObjectsOfType<Camera>())
                {
                    if (c != null && c.enabled && c.gameObject.activeInHierarchy) list.Add(c);
                }
                return list.ToArray();
            }
        }
    }
}
