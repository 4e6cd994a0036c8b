// Stand-in for The Vegetation Engine (namespace TheVegetationEngine): the manager and its global motion (wind)
// settings keep what the game sets; no vegetation is animated.
using UnityEngine;

namespace TheVegetationEngine
{
    public class TVEGlobalMotion : MonoBehaviour
    {
        public float windPower = 0.5f;
    }

    public class TVEManager : MonoBehaviour
    {
        private static TVEManager s_instance;

        public TVEGlobalMotion globalMotion;

        // The scene's manager (null when there is none); its global motion is added on first use if unset.
        public static TVEManager Instance
        {
            get
            {
                if (s_instance == null) s_instance = Object.FindObjectOfType<TVEManager>();
                if (s_instance != null && s_instance.globalMotion == null)
                {
                    s_instance.globalMotion = s_instance.GetComponentInChildren<TVEGlobalMotion>();
                    if (s_instance.globalMotion == null) s_instance.globalMotion = s_instance.gameObject.AddComponent<TVEGlobalMotion>();
                }
                return s_instance;
            }
        }
    }
}
