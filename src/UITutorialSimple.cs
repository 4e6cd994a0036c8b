/*
 * Shows a short hint panel with a header and input icons picked for the current controller kind.
 * Show either keeps the panel up until Hide is called or fades it out on its own after a given
 * time. While it is shown, Update closes it quickly when the menu or pause screen it describes is
 * opened. Two canvas groups are used: the main one is faded by Show and Hide, and the sub group is
 * faded only by SetVisible, so other UIs can dim the hint without disturbing its own fade. Init
 * resets both groups and disables the component.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;

/// <summary>
/// チュートリアル【簡略】UIクラス
/// </summary>
public class UITutorialSimple : SingletonMonoBehaviour<UITutorialSimple>
{
    [Header("カンバス")]
    [SerializeField]
    private GameObject m_canvas = null;
    [Header("カンバスグループ")]
    [SerializeField]
    private CanvasGroup m_canvasGroup = null;
    [Header("サブカンバスグループ")]
    [SerializeField]
    private CanvasGroup m_subCanvasGroup = null;
    [Header("フェード時間")]
    [SerializeField]
    private float m_fadeTime = 0;
    [Header("見出しテキスト")]
    [SerializeField]
    private TextMeshProUGUI m_headerText = null;
    [Header("アイコンの親オブジェクト")]
    [SerializeField]
    private Transform m_iconParent = null;
    [Header("チュートリアル一覧")]
    [SerializeField]
    private TutorialSimpleData[] m_tutorials = null;

    /// <summary>
    /// The type set by the latest Show, which Update uses to decide what should close the hint.
    /// </summary>
    private TutorialSimpleType m_type = TutorialSimpleType.Camera;

    public bool IsShowing { get; private set; } = false;



    // 開始
    void Start()
    {
        Init();
    }

    // 更新
    private void Update()
    {
        if (IsShowing)
        {
            // Types not listed in this switch are never closed by Update; they stay up until a
            // timer or a call to Hide or HideFast closes them.
            switch (m_type)
            {
                case TutorialSimpleType.Inventry:
                    if ((SingletonMonoBehaviour<UIMenu>.Instance.IsShowing) &&
                        (SingletonMonoBehaviour<UIMenu>.Instance.GetCategoryId() == (int)UIMenu.MenuCategory.Inventory))
                    {
                        HideFast();
                    }
                    break;
                case TutorialSimpleType.File:
                    if ((SingletonMonoBehaviour<UIMenu>.Instance.IsShowing) &&
                        (SingletonMonoBehaviour<UIMenu>.Instance.GetCategoryId() == (int)UIMenu.MenuCategory.File))
                    {
                        HideFast();
                    }
                    break;
                case TutorialSimpleType.Map:
                    if ((SingletonMonoBehaviour<UIMenu>.Instance.IsShowing) &&
                        (SingletonMonoBehaviour<UIMenu>.Instance.GetCategoryId() == (int)UIMenu.MenuCategory.Map))
                    {
                        HideFast();
                    }
                    break;
                case TutorialSimpleType.Pause:
                    if (SingletonMonoBehaviour<UIPause>.Instance.IsShowing)
                    {
                        HideFast();
                    }
                    break;
            }
        }
    }

    /// <summary>
    /// 初期化処理
    /// </summary>
    public void Init()
    {
        m_headerText.SetText("");

        foreach (Transform child in m_iconParent)
        {
            Destroy(child.gameObject);
        }

        // Kills running fades, so a pending timed fade-out cannot call Init again after a reset.
        m_canvasGroup.DOKill();
        m_subCanvasGroup.DOKill();

        m_canvasGroup.alpha = 0.0f;
        // Resets the sub group to opaque in case SetVisible had hidden it.
        m_subCanvasGroup.alpha = 1.0f;
        m_canvas.SetActive(false);

        IsShowing = false;
        // Disabling the component stops Update until Show enables it again.
        enabled = false;
    }

    /// <summary>
    /// UI表示処理
    /// </summary>
    /// <param name="type">種類</param>
    /// <param name="showTime">表示時間</param>
    /// <param name="isRealTime">リアルタイムか</param>
    public void Show(TutorialSimpleType type, float showTime, bool isRealTime)
    {
        m_type = type;

        m_headerText.SetText(SingletonMonoBehaviour<TextManager>.Instance.GetText(TextManager.TextCategory.System, m_tutorials[(int)type].m_headerLabel));


        // Clears the icons from any previous Show before new ones are instantiated.
        foreach (Transform child in m_iconParent)
        {
            Destroy(child.gameObject);
        }

        // The controller kind is read only here, so the icons do not change if the controller
        // switches while the hint is shown.
        if (SingletonMonoBehaviour<NsInputManager>.Instance.GetControllerKind() == NsInputManager.ControllerKind.MOUSE_KEYBOARD)
        {
            foreach (GameObject icon in m_tutorials[(int)type].m_mouseKeyboardIcons)
            {
                Instantiate(icon, m_iconParent);
            }
        }
        else
        {
            foreach (GameObject icon in m_tutorials[(int)type].m_gamePadIcons)
            {
                Instantiate(icon, m_iconParent);
            }
        }

        m_canvas.SetActive(true);
        m_canvasGroup.DOKill();


        // A showTime of about zero means no automatic close. For example, with fadeTime 0.5 and
        // showTime 3, the hint fades in for 0.5 s, holds for 3 s, then fades out for 0.5 s before
        // Init.
        if (Mathf.Approximately(showTime, 0.0f))
        {
            // isRealTime chooses unscaled time, so the fade still runs while the time scale is
            // zero.
            m_canvasGroup.DOFade(1.0f, m_fadeTime).SetUpdate(isRealTime);
        }
        else
        {
            m_canvasGroup.DOFade(1.0f, m_fadeTime).SetUpdate(isRealTime).OnComplete(
                () =>
                {
                    m_canvasGroup.DOFade(0.0f, m_fadeTime).SetUpdate(isRealTime).SetDelay(showTime).OnComplete(Init);
                }
            );
        }
        IsShowing = true;
        enabled = true;
    }


    /// <summary>
    /// UI非表示処理
    /// </summary>
    public void Hide(bool isRealTime)
    {
        // Killing first stops a fade-in or timed fade-out that is still running, so it cannot
        // override this fade.
        m_canvasGroup.DOKill();
        m_canvasGroup.DOFade(0.0f, m_fadeTime).SetUpdate(isRealTime).OnComplete(Init);
    }

    /// <summary>
    /// UI高速非表示処理
    /// </summary>
    public void HideFast()
    {
        m_canvasGroup.DOKill();
        // Always uses 0.1 s on unscaled time, so it closes even while the game is paused.
        m_canvasGroup.DOFade(0.0f, 0.1f).SetUpdate(true).OnComplete(Init);
    }

    /// <summary>
    /// 可視性設定処理
    /// </summary>
    /// <param name="visible">視認性</param>
    /// <param name="fadeTime">フェード時間</param>
    public void SetVisible(bool visible, float fadeTime)
    {
        // Only the sub group is affected, so this does not interrupt the main fade-in or fade-out.
        m_subCanvasGroup.DOKill();
        m_subCanvasGroup.DOFade((visible) ? 1.0f : 0.0f, fadeTime).SetUpdate(true);
    }



    #region 【列挙型、内部アクセスクラス】

    /// <summary>
    /// チュートリアル_簡略_種類 列挙型
    /// </summary>
    public enum TutorialSimpleType
    {
        // カメラ
        Camera,
        // 歩く
        Walk,
        // 走る
        Run,
        // 調べる
        Interact,
        // しゃがみ
        Crouch,
        // ズーム
        Zoom,
        // 懐中電灯
        Flashlight,
        // 回復
        Recovery,
        // 持ち物
        Inventry,
        // 地図
        Map,
        // ファイル
        File,
        // 振り返り
        LookBack,
        // コイン投入
        InsertCoin,
        // レバー切り替え
        FlickLever,
        // ポーズメニュー
        Pause,
        // 柱隠れ
        Lean,
        // 懐中電灯[OFF]
        FlashlightOff,
    }

    /// <summary>
    /// チュートリアルデータ クラス
    /// </summary>
    [System.Serializable]
    public class TutorialSimpleData
    {
        public string m_headerLabel = null;
        public List<GameObject> m_mouseKeyboardIcons = null;
        public List<GameObject> m_gamePadIcons = null;
    }

    #endregion
}
