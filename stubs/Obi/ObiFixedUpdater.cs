// Stand-in for Obi 5/6 (namespace Obi): ObiFixedUpdater is a plain component the game enables and disables;
// nothing is simulated.
using UnityEngine;

namespace Obi
{
    public class ObiFixedUpdater : MonoBehaviour
    {
    }
}
