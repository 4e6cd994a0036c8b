/*
 * Plays preset effects by index through EffectManager, taking the effect id, position, Euler
 * rotation, time type and parent from a serialized list.
 */
using UnityEngine;

public class EffectPlayer : MonoBehaviour
{
    [Header("エフェクト一覧")]
    [SerializeField] private DataTable.EffectPlayData[] m_effectList;

    public void PlayEffect(int id)
    {
        // Ids at or past the end of the list log a warning and play nothing.
        if (id >= m_effectList.Length)
        {
            Debug.LogWarning("EffectPlayer : 無効なIDが指定されました.");
            return;
        }

        // With a parent and worldSpace set, the effect is spawned with that parent and then moved
        // under the EffectManager object. Assigning Transform.parent keeps the world pose, so the
        // effect stays where it appeared instead of following the parent.
        if (m_effectList[id].parent && m_effectList[id].worldSpace)
        {
            EffectController effectController
                = EffectManager.Instance.PlayEffect(
                m_effectList[id].effectId,
                m_effectList[id].position,
                Quaternion.Euler(m_effectList[id].rotation),
                m_effectList[id].timeType,
                m_effectList[id].parent);
            effectController.transform.parent = EffectManager.Instance.transform;
        }
        else
        {
            EffectManager.Instance.PlayEffect(
                m_effectList[id].effectId,
                m_effectList[id].position,
                Quaternion.Euler(m_effectList[id].rotation),
                m_effectList[id].timeType,
                m_effectList[id].parent);
        }
    }
}
