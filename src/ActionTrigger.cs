/*
 * Tracks the NS_Event objects inside this trigger and, each frame, shows action icons for those
 * within their current page's icon range and picks the nearest as the examine target. Enter and
 * exit keep the list free of duplicates, and exit hides the icon. While TemporaryData reports an
 * event in progress, Update clears the target and leaves the icons alone. GetCurrentTarget hands
 * the chosen event to callers.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// プレイヤーの調べる判定（タグ"ActionTrigger"のトリガー）
/// トリガー内のイベントにアクションアイコンを表示し、最も近いものを調べる対象にする
/// </summary>
public class ActionTrigger : MonoBehaviour
{
    private List<NS_Event> m_insideEvents = new List<NS_Event>();   // トリガー内のイベント
    private NS_Event m_currentTarget;                              // 調べる対象

    // トリガー内に入った時に呼ばれる処理
    private void OnTriggerEnter(Collider other)
    {
        NS_Event nsEvent = other.GetComponent<NS_Event>();
        if (nsEvent && !m_insideEvents.Contains(nsEvent))
        {
            m_insideEvents.Add(nsEvent);
        }
    }

    // トリガー内から出た時に呼ばれる処理
    private void OnTriggerExit(Collider other)
    {
        NS_Event nsEvent = other.GetComponent<NS_Event>();
        if (nsEvent && m_insideEvents.Remove(nsEvent))
        {
            _HideIcon(nsEvent);
        }
    }

    // 更新処理
    private void Update()
    {
        // Destroyed events never raise OnTriggerExit, so they are purged here before any of them
        // is touched.
        m_insideEvents.RemoveAll(e => e == null);
        UIActionIcon actionIcon = SingletonMonoBehaviour<UIActionIcon>.Instance;

        // イベント中はアイコンを出し直さず、調べる対象もなし（イベントがアイコンを隠せるように）
        if (SingletonMonoBehaviour<TemporaryData>.Instance.m_isEvent)
        {
            m_currentTarget = null;
            return;
        }

        // アイコン表示範囲内のイベントのうち最も近いものを調べる対象にする
        NS_Event target = null;
        float minSqrDistance = float.MaxValue;
        foreach (NS_Event nsEvent in m_insideEvents)
        {
            EventPage page = nsEvent.GetCurrentPage();
            float sqrDistance = (nsEvent.GetActionIconTransform().position - transform.position).sqrMagnitude;
            // A negative actionIconSqrRange means unlimited range. Ranges are squared, so 9 allows
            // a distance of up to 3. Disabled or out-of-range events lose their icon and cannot
            // become the target.
            if (!nsEvent.IsEnabledAction() || (page.actionIconSqrRange >= 0 && sqrDistance > page.actionIconSqrRange))
            {
                _HideIcon(nsEvent);
                continue;
            }
            if (sqrDistance < minSqrDistance)
            {
                minSqrDistance = sqrDistance;
                target = nsEvent;
            }
            // Newly shown icons start in the sight state; only the target is switched to the
            // action icon below.
            if (actionIcon && !actionIcon.IsShowIcon(nsEvent))
            {
                actionIcon.ShowIcon(nsEvent);
                actionIcon.SetSightIcon(nsEvent);
            }
        }

        // 調べる対象が変わったらアイコンを切り替える
        if (target != m_currentTarget && actionIcon)
        {
            // The previous target falls back to the sight icon only if its icon is still shown.
            if (m_currentTarget && actionIcon.IsShowIcon(m_currentTarget))
            {
                actionIcon.SetSightIcon(m_currentTarget);
            }
            if (target)
            {
                actionIcon.SetActionIcon(target, target.GetCurrentPage().actionIcon, target.GetCurrentPage().actionIconOffFlag);
            }
        }
        m_currentTarget = target;
    }

    // アクションアイコンを隠す
    private void _HideIcon(NS_Event nsEvent)
    {
        UIActionIcon actionIcon = SingletonMonoBehaviour<UIActionIcon>.Instance;
        if (actionIcon && actionIcon.IsShowIcon(nsEvent))
        {
            actionIcon.HideIcon(nsEvent);
        }
    }

    // 調べる対象のイベントを取得
    public NS_Event GetCurrentTarget()
    {
        return m_currentTarget;
    }
}
