using UnityEngine;

public class EffectManager : SingletonMonoBehaviour<EffectManager>
{
    [Header("エフェクトのプール最大数")]
    [SerializeField] private int m_effectPoolSize;
    [Header("各エフェクトの初期ロード数")]
    [SerializeField] private int m_preloadEffectAmount;

    private EffectController[] m_effectPool;

    private void Start()
    {
        _Init();
    }

    private void _Init()
    {
        _InitEffects();
    }

    private void _InitEffects()
    {
        ReleaseEffectPool(m_effectPoolSize);
        int loadCount = 0;
        for (int i = 0; i < SingletonMonoBehaviour<GameData>.Instance.m_effectDB.effects.Length; i++)
        {
            if (SingletonMonoBehaviour<GameData>.Instance.m_effectDB.effects[i].effectPrefab)
            {
                for (int j = 0; j < m_preloadEffectAmount; j++)
                {
                    if (loadCount < m_effectPoolSize)
                    {
                        m_effectPool[loadCount]
                            = Instantiate(
                                SingletonMonoBehaviour<GameData>.Instance.m_effectDB.effects[i].effectPrefab,
                                Vector3.zero,
                                Quaternion.identity,
                                transform).GetComponent<EffectController>();
                        m_effectPool[loadCount].Init();
                        m_effectPool[loadCount].EffectId = i;
                        m_effectPool[loadCount].Stop();
                        loadCount++;
                    }
                    else return;
                }
            }
        }
    }

    public EffectController PlayEffect(int effectId, Vector3 position, Quaternion rotation,
        DataTable.TimeType timeType = DataTable.TimeType.GameTime, Transform parent = null, string tag = "")
    {
        int count;
        for (int i = 0; i < m_effectPoolSize; i++)
        {
            if (m_effectPool[i] == null)
            {
                m_effectPool[i] =
                    Instantiate(SingletonMonoBehaviour<GameData>.Instance.m_effectDB.effects[effectId].effectPrefab,
                    parent ? parent : transform).GetComponent<EffectController>();
                m_effectPool[i].Init();
                m_effectPool[i].EffectId = effectId;
                m_effectPool[i].Tag = tag;
                m_effectPool[i].transform.localPosition = position;
                m_effectPool[i].transform.localRotation = rotation;
                m_effectPool[i].Play(timeType);

                return m_effectPool[i];
            }
            else if (m_effectPool[i].EffectId == effectId &&
                !m_effectPool[i].gameObject.activeInHierarchy &&
                !m_effectPool[i].IsPlaying)
            {
                m_effectPool[i].transform.parent = parent;
                m_effectPool[i].Tag = tag;
                m_effectPool[i].transform.localPosition = position;
                m_effectPool[i].transform.localRotation = rotation;
                m_effectPool[i].Play(timeType);

                return m_effectPool[i];
            }
        }

        count = 0;
        for (int i = 0; i < m_effectPoolSize; i++)
        {
            if (!m_effectPool[i].gameObject.activeInHierarchy &&
                !m_effectPool[i].IsPlaying)
            {
                break;
            }
            count++;
        }
        if (count >= m_effectPoolSize)
        {
            count = 0;
        }
        Destroy(m_effectPool[count].gameObject);
        for (int i = count + 1; i < m_effectPoolSize; i++)
        {
            m_effectPool[i - 1] = m_effectPool[i];
        }
        
        m_effectPool[m_effectPoolSize - 1] =
                    Instantiate(SingletonMonoBehaviour<GameData>.Instance.m_effectDB.effects[effectId].effectPrefab,
                    parent ? parent : transform).GetComponent<EffectController>();
        m_effectPool[m_effectPoolSize - 1].Init();
        m_effectPool[m_effectPoolSize - 1].EffectId = effectId;
        m_effectPool[m_effectPoolSize - 1].Tag = tag;
        m_effectPool[m_effectPoolSize - 1].transform.localPosition = position;
        m_effectPool[m_effectPoolSize - 1].transform.localRotation = rotation;
        m_effectPool[m_effectPoolSize - 1].Play(timeType);

        return m_effectPool[m_effectPoolSize - 1];
    }

    public void StopAllEffects()
    {
        for (int i = 0; i < m_effectPool.Length; i++)
        {
            if (m_effectPool[i] != null &&
                m_effectPool[i].gameObject.activeInHierarchy &&
                m_effectPool[i].IsPlaying)
            {
                m_effectPool[i].Stop();
            }
        }
    }
    public void StopEffectById(int effectId)
    {
        for (int i = 0; i < m_effectPool.Length; i++)
        {
            if (m_effectPool[i] != null &&
                m_effectPool[i].gameObject.activeInHierarchy &&
                m_effectPool[i].IsPlaying &&
                m_effectPool[i].EffectId == effectId)
            {
                m_effectPool[i].Stop();
            }
        }
    }
    public void StopEffectByParent(Transform parent)
    {
        for (int i = 0; i < m_effectPool.Length; i++)
        {
            if (m_effectPool[i] != null &&
                m_effectPool[i].gameObject.activeInHierarchy &&
                m_effectPool[i].IsPlaying &&
                m_effectPool[i].transform.parent == parent)
            {
                m_effectPool[i].Stop();
            }
        }
    }
    public void StopEffectByTag(string tag)
    {
        for (int i = 0; i < m_effectPool.Length; i++)
        {
            if (m_effectPool[i] != null &&
                m_effectPool[i].gameObject.activeInHierarchy &&
                m_effectPool[i].IsPlaying &&
                m_effectPool[i].Tag == tag)
            {
                m_effectPool[i].Stop();
            }
        }
    }

    public void ReleaseEffectPool(int arraySize = 0)
    {
        if (m_effectPool != null &&
            m_effectPool.Length > 0)
        {
            for (int i = 0; i < m_effectPool.Length; i++)
            {
                if (m_effectPool[i] != null)
                {
                    Destroy(m_effectPool[i].gameObject);
                }
            }
        }
        m_effectPool = new EffectController[arraySize];
    }
}
