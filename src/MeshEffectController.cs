/*
 * Switches the IsActive flag of the PSMeshRendererUpdater on this object through PlayMeshEffect
 * and StopMeshEffect; that component is fetched in Start.
 */
using UnityEngine;

public class MeshEffectController : MonoBehaviour
{
    private PSMeshRendererUpdater m_psMeshRendererUpdater;

    // Start is called before the first frame update
    void Start()
    {
        m_psMeshRendererUpdater = GetComponent<PSMeshRendererUpdater>();
    }

    public void PlayMeshEffect()
    {
        m_psMeshRendererUpdater.IsActive = true;
    }

    public void StopMeshEffect()
    {
        m_psMeshRendererUpdater.IsActive = false;
    }
}
