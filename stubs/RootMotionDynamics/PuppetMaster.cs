// Stand-in for PuppetMaster (namespace RootMotion.Dynamics): the game only imports the namespace; the component
// is an empty placeholder.
using UnityEngine;

namespace RootMotion.Dynamics
{
    public class PuppetMaster : MonoBehaviour
    {
    }
}
