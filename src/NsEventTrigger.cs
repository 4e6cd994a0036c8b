/*
 * Forwards EventSystem select and move events on this object to UnityEvents set in the inspector,
 * ignoring the event data.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

/// <summary>
/// 選択時・カーソル移動時のイベントを通知する
/// </summary>
public class NsEventTrigger : MonoBehaviour, ISelectHandler, IMoveHandler
{
    [Header("選択時")]
    public UnityEvent m_onSelect = new UnityEvent();

    [Header("カーソル移動時")]
    public UnityEvent m_onMove = new UnityEvent();

    public void OnSelect(BaseEventData eventData)
    {
        m_onSelect.Invoke();
    }

    /// <summary>
    /// Fires on every move input while this object is selected, even when the selection does not
    /// change.
    /// </summary>
    public void OnMove(AxisEventData eventData)
    {
        m_onMove.Invoke();
    }
}
