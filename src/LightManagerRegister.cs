/*
 * Per-light settings and handles that LightManager drives. Awake caches the HDRP light data, and
 * Start registers the light for volume culling and/or distributed shadow updates, so
 * LightManager.Instance must exist by then. LightManager then calls back each frame:
 * CheckInsideVolume and SetEnableShadow for culling, and the mode setters and UpdateShadowMap for
 * shadow spreading. The mode setters and SetEnableShadow only touch HDRP when the state actually
 * changes.
 */
using UnityEngine;
using UnityEngine.Rendering.HighDefinition;

/// <summary>
/// ライトマネージャーに登録するクラス
/// </summary>
public class LightManagerRegister : MonoBehaviour
{
    [System.Serializable]
    public class LightManagerVolume
    {
        [Header("ボリューム位置")]
        public Vector3 m_volumePosition;
        [Header("ボリュームの中心から各面までの距離")]
        public Vector3 m_volumeHalfExtents;

        public LightManagerVolume()
        {
            m_volumePosition = Vector3.zero;
            m_volumeHalfExtents = Vector3.zero;
        }
    }

    [Header("-ボリュームカリング-")]
    [Header("ボリュームによるアクティブ状態の切替")]
    [SerializeField]
    private bool m_enableVolumeCulling;

    [Header("ボリュームリスト")]
    [SerializeField]
    private LightManagerVolume[] m_cullingVolumeList;

    [Header("シャドウの有効のみを切り替える")]
    [SerializeField]
    private bool m_shadowOnly;

    [Space(8.0f)]
    [Header("-シャドウの分散更新-")]
    [Header("シャドウの分散更新を行う")]
    [SerializeField]
    private bool m_enableDistributeShadowUpdate;

    [Header("距離が近い時は毎フレーム更新にする")]
    [SerializeField]
    private bool m_useNearEveryFrameUpdate;

    [Header("距離が近いとみなすsqr距離")]
    [SerializeField]
    private float m_everyFrameUpdateSqrDistance;

    private HDAdditionalLightData m_hdLightData;

    /// <summary>
    /// Cached shadow state, so EnableShadows is only called when it changes.
    /// </summary>
    private bool m_isEnableShadow;

    private void Awake()
    {
        m_hdLightData = GetComponent<HDAdditionalLightData>();
    }

    private void Start()
    {
        //ボリューム処理で登録する場合
        if (m_enableVolumeCulling)
        {
            //シャドウのみを有効化する場合
            if (m_shadowOnly)
            {
                // Shadows are assumed on at start, so the first SetEnableShadow(false) really
                // turns them off instead of being skipped as unchanged.
                m_isEnableShadow = true;
            }

            LightManager.Instance.AddVolumeCullingLight(this);
        }

        //シャドウの分散更新で登録する場合
        if (m_enableDistributeShadowUpdate)
        {
            LightManager.Instance.AddDistributeShadowUpdateLight(this, m_useNearEveryFrameUpdate);
        }
    }

    /// <summary>
    /// ライトがボリューム内に居るかを調べる
    /// </summary>
    /// <param name="pos">調べる位置</param>
    /// <returns>true:内部に居る false:外部に居る</returns>
    public bool CheckInsideVolume(Vector3 pos)
    {
        // Inclusive axis-aligned box test against world-space volumes, true for the first volume
        // that holds pos. Example: position (0,0,0), half extents (2,1,2) accepts x and z from -2
        // to 2 and y from -1 to 1. An empty list always gives false, so the light is culled.
        foreach (LightManagerVolume volume in m_cullingVolumeList)
        {
            if ((volume.m_volumePosition.x - volume.m_volumeHalfExtents.x <= pos.x && pos.x <= volume.m_volumePosition.x + volume.m_volumeHalfExtents.x) &&
               (volume.m_volumePosition.y - volume.m_volumeHalfExtents.y <= pos.y && pos.y <= volume.m_volumePosition.y + volume.m_volumeHalfExtents.y) &&
               (volume.m_volumePosition.z - volume.m_volumeHalfExtents.z <= pos.z && pos.z <= volume.m_volumePosition.z + volume.m_volumeHalfExtents.z))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// シャドウ以外を無効化する機能ON中か
    /// </summary>
    public bool IsShadowOnly()
    {
        return m_shadowOnly;
    }

    /// <summary>
    /// シャドウの有効化・無効化の切替
    /// </summary>
    public void SetEnableShadow(bool enabled)
    {
        if (enabled != m_isEnableShadow)
        {
            m_isEnableShadow = enabled;
            m_hdLightData.EnableShadows(enabled);
        }
    }

    /// <summary>
    /// 毎フレーム更新に設定
    /// </summary>
    public void SetModeEveryFrame()
    {
        // Only switches between OnDemand and EveryFrame; any other mode set on the light is left
        // alone.
        if (m_hdLightData.shadowUpdateMode == ShadowUpdateMode.OnDemand)
        {
            m_hdLightData.SetShadowUpdateMode(ShadowUpdateMode.EveryFrame);
        }
    }

    /// <summary>
    /// 要求時更新に設定
    /// </summary>
    public void SetModeOnDemand()
    {
        if (m_hdLightData.shadowUpdateMode == ShadowUpdateMode.EveryFrame)
        {
            m_hdLightData.SetShadowUpdateMode(ShadowUpdateMode.OnDemand);
        }
    }

    /// <summary>
    /// 毎フレーム更新に切り替える距離のsqr距離
    /// </summary>
    public float GetEveryFrameUpdateSqrDistance()
    {
        return m_everyFrameUpdateSqrDistance;
    }

    /// <summary>
    /// 影を更新
    /// シャドウの分散更新で呼び出されている
    /// </summary>
    public void UpdateShadowMap()
    {
        //アクティブ状態で自分の設定が要求時描画なら
        if (gameObject.activeInHierarchy && m_hdLightData.shadowUpdateMode == ShadowUpdateMode.OnDemand)
        {
            //シャドウを更新
            m_hdLightData.RequestShadowMapRendering();
        }
    }

    private void OnDrawGizmosSelected()
    {
        //ボリュームカリングのデバッグ
        if (m_enableVolumeCulling)
        {
            Gizmos.color = Color.blue;

            foreach (LightManagerVolume volume in m_cullingVolumeList)
            {
                // The editor cube size is the full width, twice the half extents.
                Gizmos.DrawWireCube(volume.m_volumePosition, (volume.m_volumeHalfExtents * 2.0f));
            }
        }

        //シャドウの分散更新のデバッグ
        if (m_enableDistributeShadowUpdate && m_useNearEveryFrameUpdate)
        {
            Gizmos.color = Color.yellow;

            //sqr距離なので平方根を求めてから設定
            Gizmos.DrawWireSphere(transform.position, Mathf.Sqrt(m_everyFrameUpdateSqrDistance));
        }
    }
}
