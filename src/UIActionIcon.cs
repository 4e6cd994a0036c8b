/*
 * Runs a fixed pool of action icons made from a prefab and linked to NS_Event owners. ShowIcon
 * reuses the owner's visible icon, or else takes the first inactive one. If all icons are in use,
 * the request is dropped. Hide, icon-change and query calls find the active icon whose owner
 * matches. Each frame, icons are ordered by distance to the primary camera, so nearer ones draw on
 * top. Start must run before any method except IsShowIcon, which handles a missing list.
 */
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;

public class UIActionIcon : SingletonMonoBehaviour<UIActionIcon>
{

    [Header("カンバスグループ")]
    [SerializeField]
    CanvasGroup m_canvasGroup;

    [Header("アイコンプレハブ")]
    [SerializeField]
    GameObject m_iconPrefab;

    [Header("アイコンの親オブジェクト")]
    [SerializeField]
    Transform m_iconParent;

    [Header("アイコンのプール数")]
    [SerializeField]
    int m_iconPoolNum;

    // チュートリアルの[ボタンで調べる]の条件が達成されているかを取得するために使用
    const int TUTORIAL_INTERACT_SWITCH_ID = 6;

    // チュートリアルの[ボタンで調べる]がオンオフ反転の時に使用。調べないとチュートリアルが達成されない
    const int TUTORIAL_INTERACT_SYSTEMSWITCH_ID = 2;

    //--------------------

    List<UIPartsActionIcon> m_actionIcons;
    /// <summary>
    /// Last known camera distance per icon, keyed by the same index as m_actionIcons.
    /// </summary>
    Dictionary<int, float> m_actionIconDistances;

    //--------------------

    void Start()
    {
        m_actionIcons = new List<UIPartsActionIcon>();
        m_actionIconDistances = new Dictionary<int, float>();

        // The pool size is fixed here; icons are never added or removed later.
        for (int i = 0; i < m_iconPoolNum; i++)
        {
            UIPartsActionIcon icon = Instantiate(m_iconPrefab, m_iconParent).GetComponent<UIPartsActionIcon>();
            m_actionIcons.Add(icon);
            // Keys 0..pool-1 match the list indices, which Update depends on.
            m_actionIconDistances.Add(i, 0);
        }
    }

    void OnDestroy()
    {
        if(m_actionIcons != null)
        {
            m_actionIcons.Clear();
            m_actionIcons = null;
        }

        if (m_actionIconDistances != null)
        {
            m_actionIconDistances.Clear();
            m_actionIconDistances = null;
        }
        
    }

    /// <summary>
    /// 初期化処理
    /// </summary>
    public void Init()
    {
        m_canvasGroup.alpha = 1.0f;
        // Immediate hide, so no fade-out shows while the canvas is set fully visible.
        HideIconAll(true);
    }

    void Update()
    {
        for (int i = 0; i < m_iconPoolNum; i++)
        {
            // Icons with no icon transform keep their old distance instead of being measured.
            if (m_actionIcons[i].GetIconTransform())
            {
                m_actionIconDistances[i] = Vector3.Distance(
                    SingletonMonoBehaviour<TemporaryData>.Instance.m_primaryCamera.transform.position,
                    m_actionIcons[i].GetIconTransform().position);
            }
        }

        // アイコンの距離が近い順に前に持ってくる
        foreach (var item in m_actionIconDistances.OrderBy(c => c.Value))
        {
            if (m_actionIcons[item.Key].GetIconTransform())
            {
                m_actionIcons[item.Key].transform.SetAsFirstSibling();
            }
        }
    }

    /// <summary>
    /// オーナーイベントに対応したアクションアイコンを表示
    /// </summary>
    /// <param name="owner"></param>
    public void ShowIcon(NS_Event owner)
    {
        // アイコンが表示されていれば上書き
        for (int i = 0; i < m_actionIcons.Count; i++)
        {
            // Checked first so an owner never holds two icons at once.
            if (m_actionIcons[i].gameObject.activeInHierarchy && m_actionIcons[i].GetOwnerEvent() == owner)
            {
                m_actionIcons[i].Show(owner);
                return;
            }
        }

        // アイコンが表示されていなければ新規
        for (int i = 0; i < m_actionIcons.Count; i++)
        {
            // If no inactive icon is left, the call returns with nothing shown.
            if (!m_actionIcons[i].gameObject.activeInHierarchy)
            {
                m_actionIcons[i].Show(owner);
                return;
            }
        }
    }

    /// <summary>
    /// オーナーイベントに対応したアクションアイコンを非表示
    /// </summary>
    /// <param name="owner"></param>
    public void HideIcon(NS_Event owner)
    {
        // Only the first matching active icon is hidden; an owner with no visible icon is ignored.
        for (int i = 0; i < m_actionIcons.Count; i++)
        {
            if (m_actionIcons[i].gameObject.activeInHierarchy && m_actionIcons[i].GetOwnerEvent() == owner)
            {
                m_actionIcons[i].Hide();
                return;
            }
        }
    }

    /// <summary>
    /// 全てのアクションアイコンを非表示
    /// </summary>
    public void HideIconAll(bool immediate = false)
    {
        for (int i = 0; i < m_actionIcons.Count; i++)
        {
            if (m_actionIcons[i].gameObject.activeInHierarchy)
            {
                // Immediate uses HideImm; otherwise Hide. Init uses the immediate path.
                if (immediate)
                {
                    m_actionIcons[i].HideImm();
                }
                else
                {
                    m_actionIcons[i].Hide();
                }
            }
        }
    }

    /// <summary>
    /// オーナーイベントに対応したアクションアイコンのアイコンを視線に変更
    /// </summary>
    /// <param name="owner"></param>
    public void SetSightIcon(NS_Event owner)
    {
        for (int i = 0; i < m_actionIcons.Count; i++)
        {
            if (m_actionIcons[i].gameObject.activeInHierarchy && m_actionIcons[i].GetOwnerEvent() == owner)
            {
                m_actionIcons[i].ShowSightIcon();
                return;
            }
        }
    }

    /// <summary>
    /// オーナーイベントに対応したアクションアイコンのアイコンを変更
    /// </summary>
    /// <param name="owner"></param>
    /// <param name="actionIconType"></param>
    /// <param name="offFlag"></param>
    public void SetActionIcon(NS_Event owner, ActionIconType actionIconType, bool offFlag)
    {
        // This switch update runs on every call, whether or not an icon matches the owner.
        if (!SingletonMonoBehaviour<SystemData>.Instance.m_switches[TUTORIAL_INTERACT_SYSTEMSWITCH_ID])
        {
            // 調べる押すをしていないときはチュートリアルの対象
            SingletonMonoBehaviour<PlayerData>.Instance.m_switches[TUTORIAL_INTERACT_SWITCH_ID] = true;
        }


        // Changes only an icon already shown for this owner; it never shows a new one.
        for (int i = 0; i < m_actionIcons.Count; i++)
        {
            if (m_actionIcons[i].gameObject.activeInHierarchy && m_actionIcons[i].GetOwnerEvent() == owner)
            {
                m_actionIcons[i].ShowActionIcon(actionIconType, offFlag);
                return;
            }
        }
    }

    /// <summary>
    /// オーナーイベントに対応したアクションアイコンが表示されているかどうかを取得する
    /// </summary>
    /// <param name="owner">取得対象オーナー</param>
    /// <returns>表示されていればtrue、されていなければfalseを返す</returns>
    public bool IsShowIcon(NS_Event owner)
    {
        // Null before Start or after OnDestroy, in which case false is returned.
        if(m_actionIcons!=null)
        {
            for (int i = 0; i < m_actionIcons.Count; i++)
            {
                if (m_actionIcons[i].gameObject.activeInHierarchy && m_actionIcons[i].GetOwnerEvent() == owner)
                {
                    return true;
                }
            }
        }

        return false;
    }

    public void SetVisible(bool visible, float fadeTime)
    {
        // Stops any fade still running on the canvas group, so the new fade does not compete with
        // it.
        m_canvasGroup.DOKill();
        // SetUpdate(true) runs the fade on unscaled time, so it also completes while the game is
        // paused.
        m_canvasGroup.DOFade(visible ? 1.0f : 0.0f, fadeTime).SetUpdate(true);
    }
}
