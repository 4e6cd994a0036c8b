// Stand-in for MagicaCloth 1 (namespace MagicaCloth): the physics manager singleton and cloth components keep the
// update modes the game sets; no cloth is simulated.
using UnityEngine;

namespace MagicaCloth
{
    public class PhysicsTeam : MonoBehaviour
    {
        public enum TeamUpdateMode { Normal = 0, UnityPhysics = 1 }

        [SerializeField] private TeamUpdateMode updateMode = TeamUpdateMode.Normal;

        public void SetUpdateMode(TeamUpdateMode mode) { updateMode = mode; }
    }

    public class BaseCloth : PhysicsTeam
    {
    }

    public class MagicaPhysicsManager : MonoBehaviour
    {
        private static MagicaPhysicsManager s_instance;

        public bool IsEnableUnscaledUpdate;

        // As in MagicaCloth, the manager is created on first use when the scene has none.
        public static MagicaPhysicsManager Instance
        {
            get
            {
                if (s_instance == null) s_instance = Object.FindObjectOfType<MagicaPhysicsManager>();
                if (s_instance == null)
                {
                    var go = new GameObject("MagicaPhysicsManager");
                    s_instance = go.AddComponent<MagicaPhysicsManager>();
                }
                return s_instance;
            }
        }
    }
}
