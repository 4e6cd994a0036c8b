// Stand-in for Cinemachine 2 (namespace Cinemachine): virtual cameras keep their lens, priority and noise settings;
// the brain makes the highest-priority active virtual camera live (raising its m_OnCameraLive), and copies its pose
// and lens to the Unity camera once a frame (EngineUpdate). Cuts only: there is no blending here.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace Cinemachine
{
    public interface ICinemachineCamera
    {
    }

    [System.Serializable]
    public struct LensSettings
    {
        public float FieldOfView;
        public float NearClipPlane;
        public float FarClipPlane;
        public float Dutch;

        public static LensSettings Default
        {
            get { return new LensSettings { FieldOfView = 40f, NearClipPlane = 0.1f, FarClipPlane = 5000f, Dutch = 0f }; }
        }
    }

    public abstract class CinemachineVirtualCameraBase : MonoBehaviour, ICinemachineCamera
    {
        [System.Serializable]
        public struct TransitionParams
        {
            public CinemachineBrain.VcamActivatedEvent m_OnCameraLive;
        }

        public int m_Priority = 10;

        internal abstract void RaiseCameraLive(ICinemachineCamera incoming, ICinemachineCamera outgoing);
        internal abstract LensSettings Lens { get; }
    }

    public class CinemachineVirtualCamera : CinemachineVirtualCameraBase
    {
        public LensSettings m_Lens = LensSettings.Default;
        public TransitionParams m_Transitions = new TransitionParams { m_OnCameraLive = new CinemachineBrain.VcamActivatedEvent() };

        internal override LensSettings Lens { get { return m_Lens; } }

        internal override void RaiseCameraLive(ICinemachineCamera incoming, ICinemachineCamera outgoing)
        {
            if (m_Transitions.m_OnCameraLive != null) m_Transitions.m_OnCameraLive.Invoke(incoming, outgoing);
        }

        // The pipeline component of type T on this virtual camera (here: on its GameObject or a child), or null.
        public T GetCinemachineComponent<T>() where T : CinemachineComponentBase
        {
            T c = GetComponent<T>();
            if (c == null) c = GetComponentInChildren<T>(true);
            return c;
        }
    }

    public abstract class CinemachineComponentBase : MonoBehaviour
    {
    }

    public class CinemachineBasicMultiChannelPerlin : CinemachineComponentBase
    {
        public float m_AmplitudeGain = 1f;
        public float m_FrequencyGain = 1f;
    }

    public class CinemachineBrain : MonoBehaviour
    {
        [System.Serializable]
        public class VcamActivatedEvent : UnityEvent<ICinemachineCamera, ICinemachineCamera> { }
        public VcamActivatedEvent m_CameraActivatedEvent = new VcamActivatedEvent();

        private CinemachineVirtualCameraBase m_active;

        // Cuts only in the stand-in.
        public bool IsBlending { get { return false; } }

        internal override void EngineUpdate()
        {
            CinemachineVirtualCameraBase best = null;
            foreach (CinemachineVirtualCameraBase v in Object.FindObjectsOfType<CinemachineVirtualCameraBase>())
            {
                if (v == null || !v.isActiveAndEnabled) continue;
                // On equal priority this stub keeps the camera that is already live, otherwise the
                // first one found. Cinemachine instead prefers the most recently activated of the
                // tied cameras.
                if (best == null || v.m_Priority > best.m_Priority || (v.m_Priority == best.m_Priority && ReferenceEquals(v, m_active))) best = v;
            }
            if (!ReferenceEquals(best, m_active) && !(best == null && m_active == null))
            {
                CinemachineVirtualCameraBase outgoing = m_active != null ? m_active : null;
                m_active = best;
                if (best != null)
                {
                    best.RaiseCameraLive(best, outgoing);
                    m_CameraActivatedEvent.Invoke(best, outgoing);
                }
            }
            if (m_active != null)
            {
                LensSettings lens = m_active.Lens;
                transform.position = m_active.transform.position;
                transform.rotation = m_active.transform.rotation * Quaternion.Euler(0f, 0f, lens.Dutch);
                Camera cam = GetComponent<Camera>();
                if (cam != null)
                {
                    // Only the field of view reaches the Camera in this stub. Cinemachine's brain
                    // also pushes the near and far clip planes from the lens.
                    cam.fieldOfView = lens.FieldOfView;
                }
            }
        }
    }
}
