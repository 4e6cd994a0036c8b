// Stand-in only (no Unity counterpart): puts the static state of the Math and Modules stand-ins (Random seed, layer table,
// AudioListener, Physics settings, Screen, Cursor, QualitySettings) back to start when FrameDriver.Reset runs.
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class ModulesReset
    {
        [ModuleInitializer]
        internal static void Register()
        {
            FrameDriver.Resetting += ResetAll;
        }

        internal static void ResetAll()
        {
            Random.InitState(0);
            LayerMask.ResetAll();
            AudioListener.ResetAll();
            Physics.ResetAll();
            Screen.ResetAll();
            Cursor.ResetAll();
            QualitySettings.ResetAll();
            Gizmos.color = Color.white;
        }
    }
}
