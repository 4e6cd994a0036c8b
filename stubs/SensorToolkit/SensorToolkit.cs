// Stand-in for the SensorToolkit package (namespace SensorToolkit). There are no physics queries here, so:
// - RangeSensor really scans the scene: every active GameObject with an enabled Collider whose position lies within
//   SensorRange, on DetectsOnLayers and (with EnableTagFilter) carrying one of AllowedTags, is detected.
// - TriggerSensor lists what entered its trigger: colliders reported by OnTriggerEnter/OnTriggerExit messages, plus,
//   when an FOVCollider sits on the same object, the colliders inside that view cone (Length, FOVAngle).
// A sensor never detects its own GameObject. Line of sight is always clear (no raycast hits anything).
// Detection is refreshed every frame (EngineUpdate) and when asked for in a frame that has not pulsed yet.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace SensorToolkit
{
    [System.Serializable]
    public class SensorEventHandler : UnityEvent<GameObject, Sensor> { }

    public abstract class Sensor : MonoBehaviour
    {
        public bool EnableTagFilter;
        public string[] AllowedTags = new string[0];
        public LayerMask DetectsOnLayers = -1;
        public float MinimumVisibility = 0.5f;
        public List<GameObject> IgnoreList = new List<GameObject>();

        public SensorEventHandler OnDetected = new SensorEventHandler();
        public SensorEventHandler OnLostDetection = new SensorEventHandler();

        private readonly List<GameObject> m_detected = new List<GameObject>();
        private int m_pulseFrame = -1;

        // The objects detected now, nearest first.
        public List<GameObject> GetDetected()
        {
            EnsurePulsed();
            return new List<GameObject>(m_detected);
        }

        public GameObject GetNearest()
        {
            EnsurePulsed();
            return m_detected.Count > 0 ? m_detected[0] : null;
        }

        public void Pulse()
        {
            m_pulseFrame = Time.frameCount;
            var now = new List<GameObject>();
            if (isActiveAndEnabled)
            {
                foreach (GameObject g in Candidates())
                {
                    if (g == null || g == gameObject || !g.activeInHierarchy || now.Contains(g) || IgnoreList.Contains(g)) continue;
                    if (((1 << g.layer) & DetectsOnLayers.value) == 0) continue;
                    if (EnableTagFilter && System.Array.IndexOf(AllowedTags, g.tag) < 0) continue;
                    now.Add(g);
                }
            }
            Vector3 origin = transform.position;
            now.Sort((a, b) => (a.transform.position - origin).sqrMagnitude.CompareTo((b.transform.position - origin).sqrMagnitude));

            var lost = new List<GameObject>();
            foreach (GameObject g in m_detected) if (!now.Contains(g)) lost.Add(g);
            var found = new List<GameObject>();
            foreach (GameObject g in now) if (!m_detected.Contains(g)) found.Add(g);
            m_detected.Clear();
            m_detected.AddRange(now);
            foreach (GameObject g in lost) OnLostDetection.Invoke(g, this);
            foreach (GameObject g in found) OnDetected.Invoke(g, this);
        }

        private void EnsurePulsed()
        {
            if (m_pulseFrame != Time.frameCount) Pulse();
        }

        internal override void EngineUpdate() { Pulse(); }

        // A disabled sensor loses what it detected.
        internal override void EngineDisable() { Pulse(); }

        // The GameObjects this sensor can sense this frame, before the layer and tag filters.
        protected abstract IEnumerable<GameObject> Candidates();

        // Active GameObjects with an enabled Collider.
        protected static IEnumerable<Collider> SceneColliders()
        {
            foreach (Collider c in Object.FindObjectsOfType<Collider>())
            {
                if (c != null && c.enabled && c.gameObject.activeInHierarchy) yield return c;
            }
        }
    }

    public class RangeSensor : Sensor
    {
        public float SensorRange = 10f;

        protected override IEnumerable<GameObject> Candidates()
        {
            Vector3 origin = transform.position;
            float sqr = SensorRange * SensorRange;
            foreach (Collider c in SceneColliders())
            {
                // Distance is measured to the collider's transform position, not to its surface as
                // a physics sphere overlap (Physics.OverlapSphere) would measure it. So a large
                // collider whose pivot lies beyond SensorRange is missed even when part of it is
                // in range.
                if ((c.transform.position - origin).sqrMagnitude <= sqr) yield return c.gameObject;
            }
        }
    }

    public class TriggerSensor : Sensor
    {
        private readonly List<Collider> m_inTrigger = new List<Collider>();

        // Unity trigger messages (sent by a physics stand-in, a host or a test).
        private void OnTriggerEnter(Collider other)
        {
            if (other != null && !m_inTrigger.Contains(other)) m_inTrigger.Add(other);
        }

        private void OnTriggerExit(Collider other)
        {
            m_inTrigger.Remove(other);
        }

        protected override IEnumerable<GameObject> Candidates()
        {
            m_inTrigger.RemoveAll(c => c == null);
            foreach (Collider c in m_inTrigger)
            {
                if (c.enabled) yield return c.gameObject;
            }
            FOVCollider fov = GetComponent<FOVCollider>();
            if (fov != null)
            {
                foreach (Collider c in SceneColliders())
                {
                    if (fov.Contains(c.transform.position)) yield return c.gameObject;
                }
            }
        }
    }

    // The view-cone trigger shape of a sensor: up to Length ahead along the object's forward, FOVAngle wide and
    // ElevationAngle high (degrees).
    public class FOVCollider : MonoBehaviour
    {
        public float Length = 5f;
        public float FOVAngle = 90f;
        public float ElevationAngle = 90f;

        // Stand-in only: whether a world point lies inside the cone.
        public bool Contains(Vector3 point)
        {
            Vector3 d = Quaternion.Inverse(transform.rotation) * (point - transform.position);
            float dist = d.magnitude;
            if (dist > Length) return false;
            if (dist < 1e-5f) return true;
            float horizontal = Mathf.Atan2(d.x, d.z) * Mathf.Rad2Deg;
            float vertical = Mathf.Atan2(d.y, Mathf.Sqrt(d.x * d.x + d.z * d.z)) * Mathf.Rad2Deg;
            return Mathf.Abs(horizontal) <= FOVAngle * 0.5f && Mathf.Abs(vertical) <= ElevationAngle * 0.5f;
        }
    }
}
