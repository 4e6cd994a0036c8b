// Stand-in for Nature Renderer (VisualDesignCafe.Rendering.Nature.NatureRenderer): lists its live instances;
// Render(camera) draws nothing and only counts the calls.
using System.Collections.Generic;
using UnityEngine;

namespace VisualDesignCafe.Rendering.Nature
{
    public class NatureRenderer : MonoBehaviour
    {
        // Live (not destroyed) enabled instances on active objects.
        public static IEnumerable<NatureRenderer> Renderers
        {
            get
            {
                var list = new List<NatureRenderer>();
                foreach (NatureRenderer r in Object.FindObjectsOfType<NatureRenderer>())
                {
                    if (r != null && r.isActiveAndEnabled) list.Add(r);
                }
                return list;
            }
        }

        // Stand-in only: how many times Render was called.
        public int StandInRenderCount { get; private set; }

        public void Render(Camera camera) { StandInRenderCount++; }
    }
}
