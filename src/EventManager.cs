/*
 * Enables and disables registered NS_Event components by their squared distance to the object
 * tagged Player, checking only a slice of the list each frame to spread the cost. Out-of-range
 * events are disabled only while IsEventing and IsSubThreding both return false, and disabled
 * events back in range are re-enabled. AddEvent and RemoveEvent keep the list free of duplicates.
 */
using System.Collections.Generic;
using UnityEngine;

public class EventManager : SingletonMonoBehaviour<EventManager>
{
    /// <summary>
    /// Compared against squared distances, so a radius of 20 units is entered as 400.
    /// </summary>
    [Header("基本レンジアウト距離(二乗)")]
    [SerializeField] private float m_sqrRangeOutDistance;

    [Header("1フレームに処理するイベント数")]
    [SerializeField] private int m_processEventPerFrame;

    [Header("イベントリスト")]
    [SerializeField, ReadOnly] private List<NS_Event> m_eventList;

    private Transform m_playerTransform;
    private int m_frameCount;

    private void Start()
    {
        m_playerTransform = GameObject.FindWithTag("Player").transform;
        m_frameCount = 0;
    }

    private void OnDestroy()
    {
        m_eventList.Clear();
    }

    private void LateUpdate()
    {
        if (m_eventList.Count > 0)
        {
            // Slices follow the frame counter: with 5 per frame and 12 events, successive frames
            // cover indices 0–4, 5–9 and then 10–11. Start is clamped so it never passes the last
            // index.
            int start = Mathf.Clamp(m_processEventPerFrame * m_frameCount, 0, m_eventList.Count - 1);
            int end = Mathf.Clamp(start + m_processEventPerFrame, 0, m_eventList.Count);
            for (int i = start; i < end; i++)
            {
                if (m_eventList[i].enabled)
                {
                    if (!m_eventList[i].IsEventing() && !m_eventList[i].IsSubThreding() &&
                        Vector3.SqrMagnitude(m_playerTransform.position - m_eventList[i].transform.position)
                        > m_sqrRangeOutDistance)
                    {
                        m_eventList[i].enabled = false;
                    }
                }
                else
                {
                    if (Vector3.SqrMagnitude(m_playerTransform.position - m_eventList[i].transform.position)
                        <= m_sqrRangeOutDistance)
                    {
                        m_eventList[i].enabled = true;
                    }
                }
                // Reaching the last element sets the counter to -1, so the increment below
                // restarts the sweep at index 0.
                if (i == m_eventList.Count - 1)
                {
                    m_frameCount = -1;
                    break;
                }
            }
            m_frameCount++;
            // Also wraps when the next slice would begin at or past the end, for example after
            // removals shrink the list.
            if (m_processEventPerFrame * m_frameCount >= m_eventList.Count)
            {
                m_frameCount = 0;
            }
        }
        else
        {
            // An empty list resets the sweep so it starts from index 0 once events are added.
            m_frameCount = 0;
        }
    }

    public void AddEvent(NS_Event nsEvent)
    {
        if (!m_eventList.Contains(nsEvent))
        {
            m_eventList.Add(nsEvent);
        }
    }

    public void RemoveEvent(NS_Event nsEvent)
    {
        if (m_eventList.Contains(nsEvent))
        {
            m_eventList.Remove(nsEvent);
        }
    }
}
