// Stand-in for the KriptoFX effect scripts (global namespace): PSMeshRendererUpdater (mesh effects) and
// BFX_BloodSettings (blood effects) keep the values the game sets; nothing is drawn.
using UnityEngine;

public class PSMeshRendererUpdater : MonoBehaviour
{
    public float FadeTime = 1.5f;
    public bool IsActive = true;
}

public class BFX_BloodSettings : MonoBehaviour
{
    public float GroundHeight;
}
