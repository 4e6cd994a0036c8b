/*
 * Keeps lights cheap by spreading their work over frames: registered lights are culled a few per
 * frame by testing the main camera against their volumes. Shadow maps are also re-rendered a few
 * lights per frame, round-robin. Before that, the nearest eligible lights are switched to
 * every-frame shadows and the rest to on-demand. LightManagerRegister components add themselves in
 * their Start, and Update reads their settings and drives their light modes. Update does nothing
 * while the scene-change blackout flag in TemporaryData is set.
 */
using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// ライトの軽量化を管理する
/// </summary>
public class LightManager : SingletonMonoBehaviour<LightManager>
{
    /// <summary>
    /// Chunk size for culling; with 0 no light is ever checked.
    /// </summary>
    [Header("ボリュームカリングで1フレームに処理するライト数")]
    [SerializeField]
    private int m_volumeCullingNumPerFrame;

    [Header("シャドウの分散更新で1フレームに処理するライト数")]
    [SerializeField]
    private int m_distributeShadowUpdateNumPerFrame;

    /// <summary>
    /// Cap on how many of the nearest lights may be every-frame; 0 or less means no cap.
    /// </summary>
    [Header("シャドウの分散更新でEveryFrameにするライトの数")]
    [SerializeField]
    private int m_maxEveryFrameLightNum = 0;

    [Header("ボリュームカリングライトリスト")]
    [SerializeField, ReadOnly]
    private List<LightManagerRegister> m_volumeCullingLightList;

    [Header("シャドウの分散更新ライトリスト")]
    [SerializeField, ReadOnly]
    private List<LightManagerRegister> m_distributeShadowUpdateLightList;

    private Transform m_mainCameraTransform;

    /// <summary>
    /// Index of the current culling chunk; the chunk starts at m_volumeCullingNumPerFrame times
    /// this value.
    /// </summary>
    private int m_volumeCullingFrameCount;

    /// <summary>
    /// Cursor into m_distributeShadowUpdateLightList that carries over between frames.
    /// </summary>
    private int m_distributeShadowUpdateCount;

    /// <summary>
    /// Pairs a registered light with its latest squared distance to the camera so the list can be
    /// sorted by distance.
    /// </summary>
    public class RegisterAndSqrDistance
    {
        public LightManagerRegister m_register;

        public float m_sqrDistance;

        public RegisterAndSqrDistance()
        {
            m_register = null;
            m_sqrDistance = 0.0f;
        }
    }

    /// <summary>
    /// 毎フレーム更新にするかの判定に使用するリスト
    /// </summary>
    private List<RegisterAndSqrDistance> m_sqrDistanceList;

    private void Start()
    {
        m_mainCameraTransform = Camera.main.transform;
        m_volumeCullingFrameCount = 0;
        m_distributeShadowUpdateCount = 0;

        // A register's Start may call AddDistributeShadowUpdateLight before this Start runs and
        // already create the list, so it is only created when still null.
        if (m_sqrDistanceList == null)
        {
            m_sqrDistanceList = new List<RegisterAndSqrDistance>();
        }
    }

    private void OnDestroy()
    {
        m_volumeCullingLightList.Clear();
        m_distributeShadowUpdateLightList.Clear();
        m_sqrDistanceList.Clear();
    }

    private void Update()
    {
        //シーンをフェードアウトしている時は実行しない
        if (SingletonMonoBehaviour<TemporaryData>.Instance.m_isChangeSceneBlackOut)
        {
            return;
        }

        // Culling walks the list chunk by chunk. Example: 10 lights, 4 per frame gives chunks
        // starting at 0, 4 and 8. The last chunk checks only 8 and 9, then the count is set to -1
        // so the increment below returns it to 0.
        if (m_volumeCullingLightList.Count > 0)
        {
            //フレームでカリングするライト
            int cullingLight = m_volumeCullingNumPerFrame * m_volumeCullingFrameCount;
            // Restarts from the front when the chunk start is past the end, for example after
            // lights were removed.
            if (cullingLight >= m_volumeCullingLightList.Count)
            {
                m_volumeCullingFrameCount = 0;
                cullingLight = 0;
            }

            //フレームで処理するライト数が、現在のライトリストの個数を超えていた時
            for (int i = cullingLight, len = (cullingLight + m_volumeCullingNumPerFrame); i < len; ++i)
            {
                //ライトがボリューム内に居るかを調べる
                bool isInside = m_volumeCullingLightList[i].CheckInsideVolume(m_mainCameraTransform.transform.position);

                //シャドウ以外を無効化する機能ON時
                if (m_volumeCullingLightList[i].IsShadowOnly())
                {
                    //シャドウを有効化するかの切替
                    m_volumeCullingLightList[i].SetEnableShadow(isInside);
                }
                else
                {
                    //今のアクティブ状態が入っている状態と異なっていたら切替
                    if (m_volumeCullingLightList[i].gameObject.activeSelf != isInside)
                    {
                        m_volumeCullingLightList[i].gameObject.SetActive(isInside);
                    }
                }

                //配列の最後まできたら
                if (i == m_volumeCullingLightList.Count - 1)
                {
                    //-1にする
                    m_volumeCullingFrameCount = -1;
                    break;
                }
            }

            //フレームカウントを進める
            ++m_volumeCullingFrameCount;
        }

        if (m_distributeShadowUpdateLightList.Count > 0)
        {
            //現在アクティブ状態な各ライトと相手の距離を算出
            foreach (RegisterAndSqrDistance data in m_sqrDistanceList)
            {
                // Inactive lights get a large squared distance so the sort moves them behind the
                // active ones. The mode loop below relies on that order to stop at the first
                // inactive light.
                if (data.m_register.gameObject.activeInHierarchy)
                {
                    float sqrdist = m_mainCameraTransform.position.SqrDistance(data.m_register.transform.position);

                    data.m_sqrDistance = sqrdist;
                }
                //非アクティブならソートで配列の後ろにいくように大きい距離を設定しておく
                else
                {
                    data.m_sqrDistance = 9999.0f;
                }
            }

            //ソート
            m_sqrDistanceList.Sort((RegisterAndSqrDistance a, RegisterAndSqrDistance b) =>
            {
                return a.m_sqrDistance.CompareTo(b.m_sqrDistance);
            });

            //0番から順に、距離による毎フレーム更新にするかの判定
            for (int i = 0; i < m_sqrDistanceList.Count; ++i)
            {
                //非アクティブ状態のライトが出てきたら切り上げる
                if (!m_sqrDistanceList[i].m_register.gameObject.activeInHierarchy)
                {
                    break;
                }

                //近いみなすライトの個数の条件を満たしたとき
                if ((i < m_maxEveryFrameLightNum) || (m_maxEveryFrameLightNum <= 0))
                {
                    //距離の条件を満たしたら毎フレーム更新にする
                    if (m_sqrDistanceList[i].m_sqrDistance <= m_sqrDistanceList[i].m_register.GetEveryFrameUpdateSqrDistance())
                    {
                        m_sqrDistanceList[i].m_register.SetModeEveryFrame();
                    }
                    //条件を満たしていなければ要求時描画にする
                    else
                    {
                        m_sqrDistanceList[i].m_register.SetModeOnDemand();
                    }
                }
                //近い判定の個数を超えたので要求時描画
                else
                {
                    m_sqrDistanceList[i].m_register.SetModeOnDemand();
                }
            }

            //開始位置
            if (m_distributeShadowUpdateCount >= m_distributeShadowUpdateLightList.Count)
            {
                m_distributeShadowUpdateCount = 0;
            }
            int startPos = m_distributeShadowUpdateCount;

            // Only active lights count toward the per-frame quota, and inactive ones are skipped.
            // Example: 5 lights, 2 per frame, cursor at 4 updates lights 4 and 0 and leaves the
            // cursor at 1. Reaching startPos again ends the loop after one full lap even if fewer
            // lights were active.
            for (int i = 0; i < m_distributeShadowUpdateNumPerFrame;)
            {
                //非アクティブになったオブジェクトが飛んでこないように検知
                if (m_distributeShadowUpdateLightList[m_distributeShadowUpdateCount].gameObject.activeInHierarchy)
                {
                    //描画
                    m_distributeShadowUpdateLightList[m_distributeShadowUpdateCount].UpdateShadowMap();

                    ++i;
                }

                //実行位置を一つ進める
                ++m_distributeShadowUpdateCount;

                //最後までいったら最初に戻す
                if (m_distributeShadowUpdateCount == m_distributeShadowUpdateLightList.Count)
                {
                    m_distributeShadowUpdateCount = 0;
                }

                //スタート位置と現在の位置が一緒になったら抜ける
                if (m_distributeShadowUpdateCount == startPos)
                {
                    break;
                }
            }
        }
    }

    /// <summary>
    /// ボリュームカリング処理を行うライトをリストに登録
    /// </summary>
    public void AddVolumeCullingLight(LightManagerRegister light)
    {
        // The Contains check keeps a light from being listed, and so processed, twice.
        if (!m_volumeCullingLightList.Contains(light))
        {
            m_volumeCullingLightList.Add(light);
        }
    }

    /// <summary>
    /// ボリュームカリング処理を行うライトをリストから削除
    /// </summary>
    public void RemoveVolumeCullingLight(LightManagerRegister light)
    {
        if (m_volumeCullingLightList.Contains(light))
        {
            m_volumeCullingLightList.Remove(light);
        }
    }

    /// <summary>
    /// シャドウの分散更新処理を行うライトをリストに登録
    /// </summary>
    public void AddDistributeShadowUpdateLight(LightManagerRegister light, bool useNearEveryFrameUpdate)
    {
        if (!m_distributeShadowUpdateLightList.Contains(light))
        {
            m_distributeShadowUpdateLightList.Add(light);

            // Only these lights get a distance entry and take part in the near/far mode switching
            // in Update.
            if (useNearEveryFrameUpdate)
            {
                if (m_sqrDistanceList == null)
                {
                    m_sqrDistanceList = new List<RegisterAndSqrDistance>();
                }

                RegisterAndSqrDistance data = new RegisterAndSqrDistance();
                data.m_register = light;
                m_sqrDistanceList.Add(data);
            }
        }
    }

    /// <summary>
    /// シャドウの分散更新処理を行うライトをリストから削除
    /// </summary>
    public void RemoveDistributeShadowUpdateLight(LightManagerRegister light)
    {
        if (m_distributeShadowUpdateLightList.Contains(light))
        {
            m_distributeShadowUpdateLightList.Remove(light);

            foreach (RegisterAndSqrDistance data in m_sqrDistanceList)
            {
                if (data.m_register == light)
                {
                    // The loop breaks right after Remove because changing a List while a foreach
                    // enumerates it makes the next step throw.
                    m_sqrDistanceList.Remove(data);
                    break;
                }
            }
        }
    }
}
