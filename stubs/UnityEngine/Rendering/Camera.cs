// Stand-in for Unity's UnityEngine.Camera: keeps its settings and does the real perspective/orthographic
// point conversions from its transform on a stand-in screen of 1920x1080; it draws nothing.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }

    public class Camera : Behaviour
    {
        // Stand-in screen size (no display here).
        public const int StandInScreenWidth = 1920;
        public const int StandInScreenHeight = 1080;

        public float fieldOfView = 60f;
        public float nearClipPlane = 0.3f;
        public float farClipPlane = 1000f;
        public int cullingMask = -1;
        public float depth = 0f;
        public RenderTexture targetTexture;
        public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
        public Color backgroundColor = new Color(0.19215687f, 0.3019608f, 0.4745098f, 0f);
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

        public static int allCamerasCount { get { return allCameras.Length; } }

        public int pixelWidth
        {
            get { return Mathf.Max(1, Mathf.RoundToInt((targetTexture != null ? targetTexture.width : StandInScreenWidth) * rect.width)); }
        }

        public int pixelHeight
        {
            get { return Mathf.Max(1, Mathf.RoundToInt((targetTexture != null ? targetTexture.height : StandInScreenHeight) * rect.height)); }
        }

        public Rect pixelRect
        {
            get
            {
                float w = targetTexture != null ? targetTexture.width : StandInScreenWidth;
                float h = targetTexture != null ? targetTexture.height : StandInScreenHeight;
                return new Rect(rect.x * w, rect.y * h, pixelWidth, pixelHeight);
            }
        }

        public float aspect
        {
            get { return m_aspect > 0f ? m_aspect : (float)pixelWidth / pixelHeight; }
            set { m_aspect = value; }
        }

        public void ResetAspect() { m_aspect = -1f; }

        public void Render() { }

        public void CopyFrom(Camera other)
        {
            if (other == null) return;
            fieldOfView = other.fieldOfView; nearClipPlane = other.nearClipPlane; farClipPlane = other.farClipPlane;
            cullingMask = other.cullingMask; depth = other.depth; targetTexture = other.targetTexture;
            clearFlags = other.clearFlags; backgroundColor = other.backgroundColor; rect = other.rect;
            orthographic = other.orthographic; orthographicSize = other.orthographicSize; m_aspect = other.m_aspect;
            transform.position = other.transform.position;
            transform.rotation = other.transform.rotation;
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

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 d = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float halfW, halfH;
            HalfExtents(d.z, out halfW, out halfH);
            if (Mathf.Approximately(halfW, 0f) || Mathf.Approximately(halfH, 0f)) return new Vector3(0.5f, 0.5f, d.z);
            return new Vector3(0.5f + 0.5f * d.x / halfW, 0.5f + 0.5f * d.y / halfH, d.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            float halfW, halfH;
            HalfExtents(position.z, out halfW, out halfH);
            Vector3 d = new Vector3((position.x - 0.5f) * 2f * halfW, (position.y - 0.5f) * 2f * halfH, position.z);
            return transform.position + transform.rotation * d;
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 v = WorldToViewportPoint(position);
            Rect pr = pixelRect;
            return new Vector3(pr.x + v.x * pr.width, pr.y + v.y * pr.height, v.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Rect pr = pixelRect;
            return ViewportToWorldPoint(new Vector3((position.x - pr.x) / pr.width, (position.y - pr.y) / pr.height, position.z));
        }

        public Vector3 ScreenToViewportPoint(Vector3 position)
        {
            Rect pr = pixelRect;
            return new Vector3((position.x - pr.x) / pr.width, (position.y - pr.y) / pr.height, position.z);
        }

        public Vector3 ViewportToScreenPoint(Vector3 position)
        {
            Rect pr = pixelRect;
            return new Vector3(pr.x + position.x * pr.width, pr.y + position.y * pr.height, position.z);
        }
    }
}
