/*
 * Each frame, Update chooses the highest-indexed page whose conditions all pass and applies its
 * object settings when the page changes. It then starts the page's command tree according to its
 * trigger: Touch and Auto use one main coroutine per object, and Parallel uses sub coroutines. A
 * static counter shared by every instance tracks running main threads and keeps
 * TemporaryData.m_isEvent true while any runs. Action pages start only through
 * ExecuteEventFromAction. Temporary switches live in a per-object dictionary, and moment switches
 * are reset after one page evaluation.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// イベントオブジェクト
/// 条件を満たす最後のページを現在のページとし、その起動タイプでコマンドツリーを実行する
/// </summary>
public class NS_Event : MonoBehaviour
{
    public EventPage[] eventPages;              // イベントページ

    /// <summary>
    /// Shared by all instances, so m_isEvent clears only when the last running main thread ends.
    /// </summary>
    private static int s_eventingCount;         // メインスレッド実行中のイベント数

    /// <summary>
    /// -1 means no page currently matches.
    /// </summary>
    private int m_currentPageId = -1;           // 現在のページ
    private bool m_isEventing;                  // メインスレッド実行中か
    private int m_mainThreadPageId = -1;        // メインスレッドで実行中のページ
    /// <summary>
    /// The started IEnumerator objects are kept so StopCoroutine can stop exactly those instances.
    /// </summary>
    private List<IEnumerator> m_subThreads = new List<IEnumerator>();   // サブスレッド
    /// <summary>
    /// Counted separately from the list; the list is only emptied when this reaches zero.
    /// </summary>
    private int m_subThreadCount;               // 実行中のサブスレッド数
    private Dictionary<int, bool> m_tempSwitches = new Dictionary<int, bool>();   // 一時スイッチ
    private Transform m_playerTransform;        // プレイヤーの位置（向き判定用）
    private EventCollider m_eventCollider;      // 接触判定
    private bool m_isTouching;                  // 接触中か
    private List<int> m_momentTempSwitchIds = new List<int>();   // 一瞬だけオンにした一時スイッチ

    // 起動時に呼ばれる処理
    private void Start()
    {
        // Looked up once; if no Player exists, null is passed to every condition check.
        GameObject player = GameObject.FindWithTag("Player");
        if (player)
        {
            m_playerTransform = player.transform;
        }
        m_eventCollider = GetComponent<EventCollider>();

        // Registration happens only if an EventManager exists at Start.
        if (SingletonMonoBehaviour<EventManager>.Instance)
        {
            SingletonMonoBehaviour<EventManager>.Instance.AddEvent(this);
        }
    }

    // 無効時に呼ばれる処理（非アクティブになるとコルーチンも止まる）
    private void OnDisable()
    {
        // OnDisable also fires when only this component is disabled, which does not stop
        // coroutines; only when the object is inactive in the hierarchy have they stopped, so only
        // then is the state reset.
        if (!gameObject.activeInHierarchy)
        {
            _StopThreads();
        }
    }

    // 破棄時に呼ばれる処理（コルーチンも止まる）
    private void OnDestroy()
    {
        // Resetting here keeps the static count and m_isEvent from staying set after a running
        // event is destroyed.
        _StopThreads();
        if (SingletonMonoBehaviour<EventManager>.Instance)
        {
            SingletonMonoBehaviour<EventManager>.Instance.RemoveEvent(this);
        }
    }

    // 更新処理
    private void Update()
    {
        _UpdatePage();

        // 一瞬だけオンにした一時スイッチは、ページを一度判定したらオフに戻す
        foreach (int id in m_momentTempSwitchIds)
        {
            SetTempSwitch(id, false);
        }
        m_momentTempSwitchIds.Clear();
    }

    // ページを選び、起動タイプ別に実行する
    private void _UpdatePage()
    {
        // 条件を満たす最後のページを選ぶ
        int pageId = -1;
        // Searching from the end means later pages win: if pages 0 and 2 both match, page 2
        // becomes current.
        for (int i = eventPages.Length - 1; i >= 0; i--)
        {
            if (_IsMatched(eventPages[i]))
            {
                pageId = i;
                break;
            }
        }

        // Object settings apply only on a page change. Touch state resets so a contact that is
        // already ongoing counts as a fresh entry for the new page.
        if (pageId != m_currentPageId)
        {
            m_currentPageId = pageId;
            m_isTouching = false;
            if (pageId >= 0)
            {
                _ApplyPageObjects(eventPages[pageId]);
            }
        }
        if (pageId < 0)
        {
            return;
        }

        EventPage page = eventPages[pageId];
        // Reapplied every frame so the object follows a moving objectTransform.
        if (page.constantTransform)
        {
            _ApplyPageTransform(page);
        }

        // 起動タイプ別の実行
        switch (page.trigger)
        {
            case EventTrigger.Touch:
                bool touching = m_eventCollider && m_eventCollider.IsInsideObject(page.triggerTagName);
                // Starts on a new contact, or on every frame of contact when the stay flag is set,
                // but never while a main thread runs.
                if (touching && (!m_isTouching || page.enterTriggerStayFlag) && !IsEventing())
                {
                    _StartMainThread(pageId);
                }
                // Updated even when a start was blocked, so a contact that began during another
                // event does not fire once it ends unless the stay flag is set.
                m_isTouching = touching;
                break;
            case EventTrigger.Auto:
                // Auto restarts as soon as the previous run ends, for as long as the page stays
                // current.
                if (!IsEventing())
                {
                    _StartMainThread(pageId);
                }
                break;
            case EventTrigger.Parallel:
                // Only one Parallel sub thread runs at a time for this object.
                if (!IsSubThreding())
                {
                    _StartSubThread(pageId);
                }
                break;
        }
    }

    // ページの全条件を満たしているか
    private bool _IsMatched(EventPage page)
    {
        // A page with an empty condition list always matches.
        foreach (Conditions condition in page.conditions)
        {
            if (!EventCommand_ConditionalBranches.IsMatched(condition, m_playerTransform, this))
            {
                return false;
            }
        }
        return true;
    }

    // ページのオブジェクト設定を反映
    private void _ApplyPageObjects(EventPage page)
    {
        // Includes renderers on inactive children, so they are already set when those children are
        // activated.
        foreach (Renderer renderer in GetComponentsInChildren<Renderer>(true))
        {
            renderer.enabled = page.showObject;
        }
        foreach (GameObject obj in page.activeObjs)
        {
            obj.SetActive(true);
        }
        foreach (GameObject obj in page.inactiveObjs)
        {
            obj.SetActive(false);
        }
        _ApplyPageTransform(page);
    }

    // ページの位置設定を反映
    private void _ApplyPageTransform(EventPage page)
    {
        if (page.objectTransform)
        {
            // localPos and localRot are relative to objectTransform; localScale is assigned
            // directly as this object's local scale.
            transform.position = page.objectTransform.TransformPoint(page.localPos);
            transform.rotation = page.objectTransform.rotation * Quaternion.Euler(page.localRot);
            transform.localScale = page.localScale;
        }
    }

    // 実行中のスレッドを終了扱いにする
    private void _StopThreads()
    {
        // Guarded because _EndMainThread decrements the shared counter, which must only happen
        // once per started main thread.
        if (m_isEventing)
        {
            _EndMainThread();
        }
        // The coroutines are already stopped by Unity in both callers, so only the bookkeeping is
        // reset.
        m_subThreads.Clear();
        m_subThreadCount = 0;
    }

    // メインスレッドでページを実行
    private void _StartMainThread(int pageId)
    {
        // Flags are set before StartCoroutine, because a page that never yields runs to
        // _EndMainThread inside that call and needs m_mainThreadPageId.
        m_isEventing = true;
        m_mainThreadPageId = pageId;
        s_eventingCount++;
        SingletonMonoBehaviour<TemporaryData>.Instance.m_isEvent = true;
        StartCoroutine(_ExecuteMainThread(eventPages[pageId]));
    }

    private IEnumerator _ExecuteMainThread(EventPage page)
    {
        yield return _ExecutePage(page);
        _EndMainThread();
    }

    // メインスレッド終了
    private void _EndMainThread()
    {
        // The page is read before the id is reset to -1.
        EventPage page = eventPages[m_mainThreadPageId];
        m_isEventing = false;
        m_mainThreadPageId = -1;
        s_eventingCount--;
        // Clamped so a stray extra decrement cannot leave the shared count negative.
        if (s_eventingCount <= 0)
        {
            s_eventingCount = 0;
            if (SingletonMonoBehaviour<TemporaryData>.Instance)     // 終了時は先に破棄されていることがある
            {
                SingletonMonoBehaviour<TemporaryData>.Instance.m_isEvent = false;
            }
        }

        // メインスレッドがブレークしたらサブスレッドも
        if (page.subthreadBreakFlag)
        {
            // Stops each tracked sub coroutine, including finished ones still in the list.
            foreach (IEnumerator subThread in m_subThreads)
            {
                StopCoroutine(subThread);
            }
            m_subThreads.Clear();
            m_subThreadCount = 0;
        }
    }

    // サブスレッドでページを実行
    private void _StartSubThread(int pageId)
    {
        // The same enumerator is stored and started, which is what lets StopCoroutine find it
        // later.
        IEnumerator subThread = _ExecuteSubThread(eventPages[pageId]);
        m_subThreads.Add(subThread);
        m_subThreadCount++;
        StartCoroutine(subThread);
    }

    private IEnumerator _ExecuteSubThread(EventPage page)
    {
        yield return _ExecutePage(page);
        // Finished enumerators stay in the list until the last running one completes.
        if (--m_subThreadCount == 0)
        {
            m_subThreads.Clear();
        }
    }

    // ページのコマンドツリーを実行
    private IEnumerator _ExecutePage(EventPage page)
    {
        if (page.eventCommands)
        {
            // Each yielded value is passed on to Unity unchanged; with no command tree, the page
            // finishes at once.
            IEnumerator eventCoroutine = page.eventCommands.ExecuteEventCommand();
            while (eventCoroutine.MoveNext())
            {
                yield return eventCoroutine.Current;
            }
        }
    }

    // 調べるボタンで実行
    public void ExecuteEventFromAction()
    {
        if (IsEnabledAction())
        {
            _StartMainThread(m_currentPageId);
        }
    }

    // ページを指定して直接実行（実行中ならサブスレッドで実行）
    public void ExecuteEventFromDirect(int pageId)
    {
        // Runs the given page even if it is not current; while a main thread runs, the page goes
        // to a sub thread instead.
        if (IsEventing())
        {
            _StartSubThread(pageId);
        }
        else
        {
            _StartMainThread(pageId);
        }
    }

    // メインスレッド実行中か
    public bool IsEventing()
    {
        return m_isEventing;
    }

    // サブスレッド実行中か
    public bool IsSubThreding()
    {
        return m_subThreadCount > 0;
    }

    // 調べるボタンで実行できるか
    public bool IsEnabledAction()
    {
        // Requires the component to be enabled, a current page with the Action trigger, and no
        // main thread running.
        return enabled && m_currentPageId >= 0 && eventPages[m_currentPageId].trigger == EventTrigger.Action && !IsEventing();
    }

    // 現在のページ
    public EventPage GetCurrentPage()
    {
        return m_currentPageId >= 0 ? eventPages[m_currentPageId] : null;
    }

    // アクションアイコンを表示する位置（複数ある場合はカメラに最も近い位置）
    public Transform GetActionIconTransform()
    {
        EventPage page = GetCurrentPage();
        // Falls back to this object's transform when there is no page, no icon points or no main
        // camera.
        if (page == null || page.actionIconTransforms.Count == 0 || !Camera.main)
        {
            return transform;
        }
        Transform nearest = page.actionIconTransforms[0];
        foreach (Transform t in page.actionIconTransforms)
        {
            // Squared distances avoid a square root; on a tie the earlier entry is kept.
            if ((t.position - Camera.main.transform.position).sqrMagnitude < (nearest.position - Camera.main.transform.position).sqrMagnitude)
            {
                nearest = t;
            }
        }
        return nearest;
    }

    // アクションアイコンを反転表示するか
    public bool IsReverseActionIcon()
    {
        EventPage page = GetCurrentPage();
        return page != null && page.actionIconReverseFlag;
    }

    // 一時スイッチの設定
    public void SetTempSwitch(int id, bool value)
    {
        m_tempSwitches[id] = value;
    }

    // 一時スイッチの取得
    public bool GetTempSwitch(int id)
    {
        bool value;
        // An id that was never set reads as false.
        return m_tempSwitches.TryGetValue(id, out value) && value;
    }

    // 一時スイッチを一瞬だけオンにする（敵がドアや隠れ場所を開ける時に送信）
    private void MsgTempSwitchOnMoment(int id)
    {
        // Stays on until the end of this object's next Update, so exactly one page choice sees it.
        SetTempSwitch(id, true);
        m_momentTempSwitchIds.Add(id);
    }
}
