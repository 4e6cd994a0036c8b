using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 敵の着せ替え(ボーナスコンテンツ)をシステムデータから反映する
/// </summary>
public class EnemyBonusContentsManager : MonoBehaviour
{
    /// <summary>
    /// 値ごとの表示データ
    /// </summary>
    [System.Serializable]
    public class BonusContentsValueData
    {
        public GameObject[] m_objects;                                      // 表示するオブジェクト
        public UIBonusContents.BonusContentsItemType[] m_disableItemTypes;  // 非表示にするパーツの種類
    }

    /// <summary>
    /// パーツごとのデータ
    /// </summary>
    [System.Serializable]
    public class BonusContentsPartsData
    {
        public UIBonusContents.BonusContentsItemType m_type;    // 項目タイプ
        public int m_systemVariableId;                          // 値を保持するシステム変数ID
        public BonusContentsValueData[] m_values;               // 値ごとの表示データ(0が初期状態)
    }

    // パーツデータ
    [Header("パーツデータ")]
    [SerializeField]
    private BonusContentsPartsData[] m_parts;

    /// <summary>
    /// 初期状態に戻す
    /// </summary>
    public void ResetBonusContents()
    {
        _Apply(new int[m_parts.Length], new List<UIBonusContents.BonusContentsItemType>());
    }

    /// <summary>
    /// システムデータの値を反映
    /// </summary>
    public void UpdateBonusContents()
    {
        int[] values = new int[m_parts.Length];
        List<UIBonusContents.BonusContentsItemType> disableTypes = new List<UIBonusContents.BonusContentsItemType>();
        for (int i = 0; i < m_parts.Length; ++i)
        {
            values[i] = SingletonMonoBehaviour<SystemData>.Instance.m_variables[m_parts[i].m_systemVariableId];
            BonusContentsValueData valueData = _GetValueData(i, values[i]);
            if (valueData != null && valueData.m_disableItemTypes != null)
            {
                disableTypes.AddRange(valueData.m_disableItemTypes);
            }
        }
        _Apply(values, disableTypes);
    }

    /// <summary>
    /// ショップでの表示(初期状態に指定パーツのみ反映)
    /// </summary>
    /// <param name="partsId">パーツID(項目タイプ)</param>
    /// <param name="id">描画ID(パーツの値)</param>
    /// <param name="disableTypes">無効化項目の配列</param>
    public void UpdateBonusContentsOnShop(int[] partsId, int[] id, UIBonusContents.BonusContentsItemType[] disableTypes)
    {
        int[] values = new int[m_parts.Length];
        if (partsId != null && id != null)
        {
            for (int n = 0; n < partsId.Length && n < id.Length; ++n)
            {
                for (int i = 0; i < m_parts.Length; ++i)
                {
                    if ((int)m_parts[i].m_type == partsId[n])
                    {
                        values[i] = id[n];
                    }
                }
            }
        }
        List<UIBonusContents.BonusContentsItemType> disableList = new List<UIBonusContents.BonusContentsItemType>();
        if (disableTypes != null)
        {
            disableList.AddRange(disableTypes);
        }
        _Apply(values, disableList);
    }

    /// <summary>
    /// 値のデータを取得(範囲外はnull)
    /// </summary>
    private BonusContentsValueData _GetValueData(int partsIndex, int value)
    {
        BonusContentsValueData[] datas = m_parts[partsIndex].m_values;
        if (datas == null || value < 0 || value >= datas.Length)
        {
            return null;
        }
        return datas[value];
    }

    /// <summary>
    /// 表示を反映
    /// </summary>
    private void _Apply(int[] values, List<UIBonusContents.BonusContentsItemType> disableTypes)
    {
        // 一旦全て非表示
        foreach (BonusContentsPartsData parts in m_parts)
        {
            if (parts.m_values == null) continue;
            foreach (BonusContentsValueData valueData in parts.m_values)
            {
                if (valueData.m_objects == null) continue;
                foreach (GameObject obj in valueData.m_objects)
                {
                    if (obj) obj.SetActive(false);
                }
            }
        }

        // 選ばれている値のみ表示(無効化されたパーツは非表示のまま)
        for (int i = 0; i < m_parts.Length; ++i)
        {
            if (disableTypes.Contains(m_parts[i].m_type)) continue;
            BonusContentsValueData valueData = _GetValueData(i, values[i]);
            if (valueData == null || valueData.m_objects == null) continue;
            foreach (GameObject obj in valueData.m_objects)
            {
                if (obj) obj.SetActive(true);
            }
        }
    }
}
