// Stand-in for Unity's SRP Core pipeline hooks (UnityEngine.Rendering.RenderPipelineManager, ScriptableRenderContext,
// DynamicResolutionHandler): beginFrameRendering is raised once a frame after LateUpdate with the enabled cameras
// (nothing is drawn); the dynamic-resolution scaler is taken and not called.
using System;

namespace UnityEngine.Rendering
{
    public struct ScriptableRenderContext
    {
    }

    public static class RenderPipelineManager
    {
        private static Action<ScriptableRenderContext, Camera[]> s_beginFrame;
        private static bool s_hooked;

        public static event Action<ScriptableRenderContext, Camera[]> beginFrameRendering
        {
            add { Hook(); s_beginFrame += value; }
            remove { s_beginFrame -= value; }
        }

        // Renders one stand-in frame: raises the event for the enabled cameras, the way HDRP does each frame.
        private static void Hook()
        {
            if (s_hooked) return;
            s_hooked = true;
            FrameDriver.LateUpdating += RenderFrame;
        }

        private static void RenderFrame()
        {
            if (s_beginFrame == null) return;
            Camera[] cameras = Camera.allCameras;
            if (cameras.Length > 0) s_beginFrame(new ScriptableRenderContext(), cameras);
        }
    }

    public enum DynamicResScalePolicyType { ReturnsMinMaxLerpFactor = 1 }

    public delegate float PerformDynamicRes();

    public class DynamicResolutionHandler
    {
        public static void SetDynamicResScaler(PerformDynamicRes scaler, DynamicResScalePolicyType scalerType) { }
    }
}
