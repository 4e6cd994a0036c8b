/*
 * Shows a modal detail view of one item. ShowItem locks player, camera and pause-menu control,
 * pauses SE and voice, and sets time scale to 0. It fills name, description and icon from the item
 * database, blurs the screen, hides the other game UI and fades in, and it records the item as
 * obtained. While the view is showing, Update watches the cancel button and calls HideItem, which
 * reverses the blur and UI and fades out. Only when that fade completes does _HideEnd release the
 * locks, resume audio and time, and reset the view.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// UIアイテム クラス
/// </summary>
public class UIItem : SingletonMonoBehaviour<UIItem>
{
    // **********************************
    // ■ 定数宣言
    // **********************************

    // **********************************
    // ■ クラス宣言
    // **********************************

    // **********************************
    // ■ メンバ変数宣言
    // **********************************
    [Header("カンバス")]
    [SerializeField] private GameObject m_canvas;

    [Header("カンバスグループ")]
    [SerializeField] private CanvasGroup m_canvasGroup;

    [Header("名前テキスト")]
    [SerializeField] private TextMeshProUGUI m_nameText;

    [Header("説明テキスト")]
    [SerializeField] private TextMeshProUGUI m_descriptionText;

    [Header("グラフィック")]
    [SerializeField] private Image m_image;

    [Header("テキストのカンバスグループ")]
    [SerializeField] private CanvasGroup m_textCanvasGroup;

    [Header("ヘルプのカンバスグループ")]
    [SerializeField] private CanvasGroup m_helpCanvasGroup;

    [Header("フェード時間")]
    [SerializeField] private float m_fadeTime;

    [Header("テキストのフェード遅延")]
    [SerializeField] private float m_textFadeDelay;
    [Header("テキストのフェード時間")]
    [SerializeField] private float m_textFadeTime;

    /// <summary>
    /// True from the end of ShowItem until _HideEnd.
    /// </summary>
    public bool IsShowing { get; private set; }

    /// <summary>
    /// True from ShowItem until the help text fade completes, and again from HideItem until
    /// _HideEnd; cancel is ignored while it is true.
    /// </summary>
    private bool m_nowFading;

    /// <summary>
    /// 開始処理
    /// </summary>
    private void Start()
    {
        _Reset();
        // Update only needs to run while an item is shown; ShowItem turns it back on.
        enabled = false;
    }

    /// <summary>
    /// 毎フレーム処理
    /// </summary>
    private void Update()
    {
        if(IsShowing)
        {
            // キャンセルキー で閉じる
            if (SingletonMonoBehaviour<NsInputManager>.Instance.GetButtonDown("UICancel"))
            {
                // すでにフェード中orフェードが終わっている場合は除外
                if(m_nowFading)
                {
                    // Ignoring cancel here avoids closing halfway through the fade-in, and stops a
                    // second HideItem from starting while one is already running.
                    return;
                }

                // 決定SEを鳴らす
                SingletonMonoBehaviour<AudioManager>.Instance.PlayPresetSe(AudioManager.PresetSeType.Decide);

                HideItem();
            }
        }
    }

    /// <summary>
    /// リセット
    /// </summary>
    private void _Reset()
    {
        // Alpha is reset to 0 so the next ShowItem fades in from nothing.
        m_canvasGroup.alpha = 0.0f;

        m_nameText.SetText("");
        m_nameText.gameObject.SetActive(false);
        m_descriptionText.SetText("");
        m_descriptionText.gameObject.SetActive(false);
        m_image.sprite = null;
        m_image.gameObject.SetActive(false);

        m_textCanvasGroup.alpha = 0.0f;
        m_helpCanvasGroup.alpha = 0.0f;

        // Deactivating the canvas also hides the view entirely until ShowItem reactivates it.
        m_canvas.SetActive(false);
    }

    /// <summary>
    /// UIアイテム 表示
    /// </summary>
    public void ShowItem(int itemId)
    {
        // 誤動作防止の操作ロック
        SingletonMonoBehaviour<TemporaryData>.Instance.SetControlLock(TemporaryData.ControlLockType.PLAYER);
        SingletonMonoBehaviour<TemporaryData>.Instance.SetControlLock(TemporaryData.ControlLockType.CAMERA);
        // The same three lock types are released in _HideEnd.
        SingletonMonoBehaviour<TemporaryData>.Instance.SetControlLock(TemporaryData.ControlLockType.PAUSE_MENU);

        // アクションアイコンを非表示
        SingletonMonoBehaviour<UIActionIcon>.Instance.HideIconAll(true);

        // SE、ボイスを一時停止
        SingletonMonoBehaviour<AudioManager>.Instance.PauseAllSeAndVoice();

        // アイテム表示中はシーン停止して状態保持
        SingletonMonoBehaviour<TimeController>.Instance.ChangeTimeScale(0.0f, 0.0f);

        // アイテム情報を取得して反映
        m_nameText.SetText(SingletonMonoBehaviour<TextManager>.Instance.GetText(TextManager.TextCategory.Item, SingletonMonoBehaviour<GameData>.Instance.m_itemDB.items[itemId].nameKey));
        // itemId is used directly as an index into the item database, so it must be in range.
        m_nameText.gameObject.SetActive(true);
        m_descriptionText.SetText(SingletonMonoBehaviour<TextManager>.Instance.GetText(TextManager.TextCategory.Item, SingletonMonoBehaviour<GameData>.Instance.m_itemDB.items[itemId].descriptionKey));
        m_descriptionText.gameObject.SetActive(true);
        m_image.sprite = SingletonMonoBehaviour<GameData>.Instance.m_itemDB.items[itemId].icon;
        m_image.gameObject.SetActive(true);

        // 開く音
        SingletonMonoBehaviour<AudioManager>.Instance.PlayPresetSe(AudioManager.PresetSeType.Item);

        // 表示を有効化
        m_canvas.SetActive(true);

        // フェード中に変更
        m_nowFading = true;

        // 画面をボカす
        SingletonMonoBehaviour<VolumeController>.Instance.SetBlur(4.0f, m_fadeTime, Ease.Linear, true);
        // ゲーム周りのUIは非表示
        SingletonMonoBehaviour<UICaptionAndChoices>.Instance.SetVisible(false, m_fadeTime * 0.5f);
        // Other UI fades out in half the panel's fade time.
        SingletonMonoBehaviour<UIItemSimple>.Instance.SetVisible(false, m_fadeTime * 0.5f);
        SingletonMonoBehaviour<UITutorialSimple>.Instance.SetVisible(false, m_fadeTime * 0.5f);

        // フェードイン
        m_canvasGroup.DOFade(1.0f, m_fadeTime).SetUpdate(true);

        // ディレイ付きでフェードイン
        m_textCanvasGroup.DOFade(1.0f, m_textFadeTime).SetUpdate(true).SetDelay(m_textFadeDelay);

        // ディレイ付きでフェードイン
        m_helpCanvasGroup.DOFade(1.0f, m_textFadeTime).SetUpdate(true).SetDelay(m_textFadeDelay).OnComplete(() =>
        {
            // This fade ends last, at m_textFadeDelay plus m_textFadeTime, for example 0.3 + 0.5 =
            // 0.8 s, and only then can cancel close the view. All these tweens use
            // SetUpdate(true), so they still run while the time scale is 0.
            m_nowFading = false;
        });

        // 入手済みアイテムに含まれていない場合は追加
        if (!SingletonMonoBehaviour<PlayerData>.Instance.IsAlreadyGetItem(itemId))
        {
            // Checking first means this path never adds the same id twice.
            SingletonMonoBehaviour<PlayerData>.Instance.m_alreadyGetItems.Add(itemId);
        }
        // 取得アイテムを記録(一時データ)
        SingletonMonoBehaviour<PlayerData>.Instance.m_latestItemId = itemId;

        // Updateを動かす
        IsShowing = true;
        // Setting enabled starts Update, which polls for cancel.
        enabled = true;
    }

    /// <summary>
    /// UIアイテム 非表示
    /// </summary>
    public void HideItem()
    {
        // フェード中に変更
        m_nowFading = true;

        // ボケ解除
        SingletonMonoBehaviour<VolumeController>.Instance.ResetBlur(m_fadeTime, Ease.Linear, true);

        // ゲーム周りのUIを復活
        SingletonMonoBehaviour<UICaptionAndChoices>.Instance.SetVisible(true, m_fadeTime * 0.5f);
        // Restored in half the fade time, mirroring ShowItem.
        SingletonMonoBehaviour<UIItemSimple>.Instance.SetVisible(true, m_fadeTime * 0.5f);
        SingletonMonoBehaviour<UITutorialSimple>.Instance.SetVisible(true, m_fadeTime * 0.5f);

        m_canvasGroup.DOFade(0.0f, m_fadeTime).SetUpdate(true).OnComplete(() =>
        {
            // Locks, paused audio and the zero time scale all remain until this fade finishes.
            _HideEnd();
        });
    }

    /// <summary>
    /// UIアイテム 非表示(終了処理)
    /// </summary>
    private void _HideEnd()
    {
        // 誤動作防止の操作ロック解除
        SingletonMonoBehaviour<TemporaryData>.Instance.ResetControlLock(TemporaryData.ControlLockType.PLAYER);
        // Matches the locks set in ShowItem.
        SingletonMonoBehaviour<TemporaryData>.Instance.ResetControlLock(TemporaryData.ControlLockType.CAMERA);
        SingletonMonoBehaviour<TemporaryData>.Instance.ResetControlLock(TemporaryData.ControlLockType.PAUSE_MENU);

        // SE、ボイスの一時停止を解除
        SingletonMonoBehaviour<AudioManager>.Instance.ResumeAllSeAndVoice();

        // アイテム表示を閉じたときはシーン再開
        SingletonMonoBehaviour<TimeController>.Instance.ChangeTimeScale(1.0f, 0.0f);

        // Clears the content and deactivates the canvas.
        _Reset();

        m_nowFading = false;

        IsShowing = false;
        // Update stops until the next ShowItem.
        enabled = false;
    }
}
