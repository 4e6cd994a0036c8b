// Stand-in for Unity's UnityEngine.Camera: keeps its settings and does the real perspective/orthographic
// point conversions from its transform on a stand-in screen of 1920x1080; it draws nothing.
using System.Collections.Generic;

namespace UnityEngine
{

    public class Camera : Behaviour
    {
        // Stand-in screen size (no display here).
        public const int StandInScreenWidth = 1920;
        public const int StandInScreenHeight = 1080;

        public float fieldOfView = 60f;
        public int cullingMask = -1;
        public RenderTexture targetTexture;
        public Rect rect = new Rect(0f, 0f, 1f, 1f);
        public bool orthographic;
        public float orthographicSize = 5f;

        private float m_aspect = -1f;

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

        public int pixelWidth
        {
            get { return Mathf.Max(1, Mathf.RoundToInt((targetTexture != null ? targetTexture.width : StandInScreenWidth) * rect.width)); }
        }

        public int pixelHeight
        {
            get { return Mathf.Max(1, Mathf.RoundToInt((targetTexture != null ? targetTexture.height : StandInScreenHeight) * rect.height)); }
        }

        public float aspect
        {
            get { return m_aspect > 0f ? m_aspect : (float)pixelWidth / pixelHeight; }
            set { m_aspect = value; }
        }

        // Half extents of the view at distance 1 (perspective) or absolute (orthographic).
        private void HalfExtents(float distance, out float halfW, out float halfH)
        {
            if (orthographic)
            {
                halfH = orthographicSize;
            }
            else
            {
                halfH = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * distance;
            }
            halfW = halfH * aspect;
        }
    }
}
