/*
 * Hooks every NatureRenderer into the scriptable render pipeline. At load, a handler is attached
 * to beginFrameRendering, and that handler asks each enabled renderer to render once for every
 * camera in the frame.
 */
using System;
using UnityEngine;
using UnityEngine.Rendering;

namespace VisualDesignCafe.Rendering.Nature
{
  public static class NatureRendererSrp
  {
    [RuntimeInitializeOnLoadMethod]
    static void Initialize()
    {
      // Removing the handler before adding it keeps it from being attached twice if Initialize
      // runs again.
      RenderPipelineManager.beginFrameRendering -= OnBeginFrameRendering;
      RenderPipelineManager.beginFrameRendering += OnBeginFrameRendering;
    }

    static void OnBeginFrameRendering(ScriptableRenderContext context, Camera[] cameras)
    {
      try
      {
        foreach (NatureRenderer nr in NatureRenderer.Renderers)
        {
          foreach (Camera camera in cameras)
          {
            if (nr.isActiveAndEnabled)
            {
              nr.Render(camera);
            }
          }
        }
      }

      //To fix a weird error: https://issuetracker.unity3d.com/issues/getinvalidenumeratorexception-when-using-foreach-in-a-listlt-gt-in-player-and-editor
      catch (System.InvalidOperationException) { }
    }
  }
}
