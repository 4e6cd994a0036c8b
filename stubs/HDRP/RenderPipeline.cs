// Stand-in for Unity's SRP Core pipeline hooks (UnityEngine.Rendering.RenderPipelineManager, ScriptableRenderContext,
// DynamicResolutionHandler): the frame-rendering events are raised once a frame after LateUpdate with the enabled
// cameras (nothing is drawn); the dynamic-resolution scaler is kept and can be asked for its scale.
using System;
using System.Collections.Generic;

namespace UnityEngine.Rendering
{
    public struct ScriptableRenderContext
    {
    }

    public static class RenderPipelineManager
    {
        private static Action<ScriptableRenderContext, Camera[]> s_beginFrame;
        private static Action<ScriptableRenderContext, Camera> s_beginCamera;
        private static bool s_hooked;

        public static event Action<ScriptableRenderContext, Camera[]> beginFrameRendering
        {
            add { Hook(); s_beginFrame += value; }
            remove { s_beginFrame -= value; }
        }

        // Renders one stand-in frame: raises the events for the enabled cameras, the way HDRP does each frame.
        private static void Hook()
        {
            if (s_hooked) return;
            s_hooked = true;
            FrameDriver.LateUpdating += RenderFrame;
        }

        private static void RenderFrame()
        {
            if (s_beginFrame == null && s_beginCamera == null) return;
            Camera[] cameras = Camera.allCameras;
            if (cameras.Length == 0) return;
            var context = new ScriptableRenderContext();
            if (s_beginFrame != null) s_beginFrame(context, cameras);
            if (s_beginCamera != null) foreach (Camera c in cameras) s_beginCamera(context, c);
        }
    }

    public enum DynamicResScalePolicyType { ReturnsPercentage = 0, ReturnsMinMaxLerpFactor = 1 }

    public delegate float PerformDynamicRes();

    public class DynamicResolutionHandler
    {
        private static PerformDynamicRes s_scaler;
        private static DynamicResScalePolicyType s_policy;
        private static bool s_hooked;

        public static void SetDynamicResScaler(PerformDynamicRes scaler, DynamicResScalePolicyType scalerType = DynamicResScalePolicyType.ReturnsMinMaxLerpFactor)
        {
            if (!s_hooked) { s_hooked = true; FrameDriver.Resetting += () => s_scaler = null; }
            s_scaler = scaler;
            s_policy = scalerType;
        }
    }
}
