/*
 * Shows a paged document overlay that can be opened in two ways: ShowFile opens it during play,
 * locking player, camera and pause-menu control, pausing sound effects and voice, setting time
 * scale to zero, blurring the scene and fading in; ShowFileFromMenu shows it at once at a
 * horizontal offset without any of that. Update reads input only while the overlay is shown, not
 * fading, and has a non-negative file id, and uses it to close, turn pages or switch between text
 * and image views. _UpdatePage rebuilds the text, image, page counter and help prompts from the
 * database entry at m_fileId and m_nowPageId. _ChangePage slides the old text out through a second
 * text object while the new one slides in, and m_nowFading blocks input until the tweens end. Each
 * show path has its own hide path: HideFile then _HideEnd undoes the locks and time stop, while
 * HideFileFromMenu then EndFileFromMenu only resets the visuals.
 */
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// ファイル表示のUI
/// </summary>
public class UIFile : SingletonMonoBehaviour<UIFile>
{

    //定義----------
    #region 定義

    [Header("カンバス")]
    [SerializeField] private GameObject m_canvas;

    /// <summary>
    /// All show and hide fades tween this group's alpha, so the whole overlay appears and
    /// disappears together.
    /// </summary>
    [Header("カンバスグループ")]
    [SerializeField] private CanvasGroup m_canvasGroup;

    [Header("本文テキスト")]
    [SerializeField] private TextMeshProUGUI m_fileText;

    [Header("移動用テキスト")]
    [SerializeField] private TextMeshProUGUI m_moveText;

    [Header("本文テキスト親")]
    [SerializeField] private RectTransform m_fileTextBody;

    [Header("移動用テキスト親")]
    [SerializeField] private RectTransform m_moveTextBody;

    [Header("タイトルテキスト")]
    [SerializeField] private TextMeshProUGUI m_nameText;

    [Header("タイトル表示")]
    [SerializeField] private GameObject m_nameObj;

    [Header("ファイル画像")]
    [SerializeField] private Image m_fileImage;

    [Header("テキスト黒背景")]
    [SerializeField] private GameObject m_backGround;

    [Header("ヘルプ黒背景")]
    [SerializeField] private GameObject m_helpBackGround;

    [Header("本体表示")]
    [SerializeField] private GameObject m_bodyObject;

    [Header("ページ表示")]
    [SerializeField] private GameObject m_pageObject;

    [Header("ページテキスト【現在】")]
    [SerializeField] private TextMeshProUGUI m_nowPageText;

    [Header("ページテキスト【最大】")]
    [SerializeField] private TextMeshProUGUI m_maxPageText;

    /// <summary>
    /// _UpdatePage toggles index 0 of this array and of m_nextPage; _UpdatePageArrow toggles index
    /// 1 and _ChangePage animates it, so each array needs at least two elements.
    /// </summary>
    [Header("ページ送り表示【前】")]
    [SerializeField] private Image[] m_prevPage;

    [Header("ページ送り表示【次】")]
    [SerializeField] private Image[] m_nextPage;

    /// <summary>
    /// Each help prompt array is switched on or off as a group; this select prompt is shown only on
    /// the menu path.
    /// </summary>
    [Header("ヘルプ表示【選択】")]
    [SerializeField] private GameObject[] m_selectButton;

    [Header("ヘルプ表示【見る】")]
    [SerializeField] private GameObject[] m_viewButton;

    [Header("ヘルプ表示【読む】")]
    [SerializeField] private GameObject[] m_readButton;

    [Header("ヘルプ表示【進む】")]
    [SerializeField] private GameObject[] m_nextButton;

    [Header("ヘルプ表示【閉じる】")]
    [SerializeField] private GameObject[] m_closeButton;

    [Header("フェード時間")]
    [SerializeField] private float m_fadeTime;

    /// <summary>
    /// Page-turn slide distance in local X. With a value of 100, turning forward starts the new
    /// text at +100 and moves it to 0, while the old text moves from 0 to -100.
    /// </summary>
    [Header("ページ送りの移動量")]
    [SerializeField] private float m_moveDist;

    [Header("ページ送りの時間")]
    [SerializeField] private float m_moveTime;

    /// <summary>
    /// Applied to the body and page display X by ShowFileFromMenu; ShowFile puts both back to 0.
    /// </summary>
    [Header("メニュー閲覧時のオフセット")]
    [SerializeField] private float m_menuOffset;

    /// <summary>
    /// Shown when the menu passes a negative file id, in place of the page body.
    /// </summary>
    [Header("ファイル未所持オブジェクト")]
    [SerializeField] private GameObject m_noFileObj;

    //表示中か
    public bool IsShowing { get; private set; }

    //対象ファイルID
    private int m_fileId;

    //現在のページId
    private int m_nowPageId;

    //強制で読ませる
    private bool m_forceReadComplete;

    //フェード処理中か
    private bool m_nowFading;

    //画像モードか
    private bool m_imageMode;

    //メニュー表示中から開く
    private bool m_isFromMenu;

    //Steam実績機能
    private SteamAchievement m_steamAchievement;

    #endregion


    //実装----------
    #region 実装

    /// <summary>
    /// 初期化
    /// </summary>
    private void Start()
    {

        // _Reset leaves the canvas hidden at alpha 0, and disabling the component stops Update
        // until a show method sets enabled back to true.
        _Reset();

        enabled = false;

        // When the Steamworks object is absent, m_steamAchievement stays null and the all-files
        // achievement check in ShowFile skips the unlock.
        if (SingletonMonoBehaviour<TemporaryData>.Instance.m_steamWorksObj)
        {

            //Steam実績機能を取得
            m_steamAchievement = SingletonMonoBehaviour<TemporaryData>.Instance.m_steamWorksObj.GetComponent<SteamAchievement>();

        }

    }

    /// <summary>
    /// 更新
    /// </summary>
    private void Update()
    {

        //表示中のみ
        if (IsShowing)
        {

            //フェード処理中は飛ばす
            if (!m_nowFading)
            {

                //ファイルが選ばれている時のみ
                if (m_fileId >= 0)
                {

                    //強制で読ませないモードかつメニューから開いていない場合
                    if (!m_forceReadComplete && !m_isFromMenu)
                    {

                        //戻る------------
                        if (SingletonMonoBehaviour<NsInputManager>.Instance.GetButtonDown("UICancel"))
                        {

                            //ファイルを閉じる
                            SingletonMonoBehaviour<AudioManager>.Instance.PlayPresetSe(AudioManager.PresetSeType.Cancel);
                            // Cancel closes the file only in a normal open; when forced reading is
                            // pending or the file came from the menu, this method never closes it.
                            HideFile();

                            // Every handled input returns, so at most one action runs per frame.
                            return;

                        }

                    }

                    //前のページ-----------
                    if (m_nowPageId > 0)
                    {
                        // Negative horizontal input goes back a page, but only when the current
                        // page is past the first.
                        if (SingletonMonoBehaviour<NsInputManager>.Instance.GetNegativeButtonDown("UIHorizontal"))
                        {

                            //ページをめくる
                            _ChangePage(false);

                            return;

                        }
                    }

                    //次のページ----------
                    if (m_nowPageId < SingletonMonoBehaviour<GameData>.Instance.m_fileDB.files[m_fileId].pages.Count - 1)
                    {
                        // Positive horizontal or submit goes forward only when a later page
                        // exists; on the last page submit does nothing here.
                        if (SingletonMonoBehaviour<NsInputManager>.Instance.GetButtonDown("UIHorizontal") ||
                            SingletonMonoBehaviour<NsInputManager>.Instance.GetButtonDown("UISubmit"))
                        {

                            //ページをめくる
                            _ChangePage(true);

                            return;

                        }
                    }

                    //表示切替----------
                    if (SingletonMonoBehaviour<GameData>.Instance.m_fileDB.files[m_fileId].pages[m_nowPageId].sprite)
                    {

                        // Switching views needs both a sprite on the page and enableChangeMode;
                        // without either, the key is ignored.
                        if (SingletonMonoBehaviour<GameData>.Instance.m_fileDB.files[m_fileId].pages[m_nowPageId].enableChangeMode)
                        {

                            if (SingletonMonoBehaviour<NsInputManager>.Instance.GetButtonDown("UISub"))
                            {

                                //表示モードを反転
                                _ChangeMode(!m_imageMode);

                                return;

                            }

                        }

                    }

                }

            }

        }

    }

    /// <summary>
    /// リセット
    /// </summary>
    private void _Reset()
    {

        // Alpha starts at 0 so the next ShowFile or BeginMenuFade fades in from fully transparent.
        m_canvasGroup.alpha = 0.0f;

        m_fileText.SetText("");
        m_fileTextBody.gameObject.SetActive(false);

        m_moveText.SetText("");
        m_moveTextBody.gameObject.SetActive(false);

        m_nameText.SetText("");
        m_nameObj.SetActive(false);

        m_fileImage.sprite = null;
        // A zero size keeps the image from taking space until _UpdatePage sets the page's
        // spriteSize.
        m_fileImage.rectTransform.sizeDelta = Vector2.zero;
        m_fileImage.gameObject.SetActive(false);

        // The text background is left on by default; only ShowFileFromMenu turns it off.
        m_backGround.SetActive(true);

        m_pageObject.SetActive(false);
        m_nowPageText.SetText("");
        m_maxPageText.SetText("");

        foreach (var item in m_selectButton)
        {

            item.SetActive(false);

        }

        foreach (var item in m_viewButton)
        {

            item.SetActive(false);

        }

        foreach (var item in m_readButton)
        {

            item.SetActive(false);

        }

        foreach (var item in m_nextButton)
        {

            item.SetActive(false);

        }

        foreach (var item in m_closeButton)
        {

            item.SetActive(false);

        }

        m_noFileObj.SetActive(false);

        // The canvas is turned off last, after every child element has been cleared.
        m_canvas.SetActive(false);

    }

    /// <summary>
    /// ファイル表示の開始
    /// </summary>
    public void ShowFile(int fileId, bool showName, bool forceReadComplete)
    {

        //操作ロックをかける
        SingletonMonoBehaviour<TemporaryData>.Instance.SetControlLock(TemporaryData.ControlLockType.PLAYER);
        // Precondition: fileId must be a valid index into the file database, because it is used
        // directly here and in _UpdatePage; unlike the menu path, there is no negative-id branch.
        SingletonMonoBehaviour<TemporaryData>.Instance.SetControlLock(TemporaryData.ControlLockType.CAMERA);
        SingletonMonoBehaviour<TemporaryData>.Instance.SetControlLock(TemporaryData.ControlLockType.PAUSE_MENU);

        //SEをポーズ
        SingletonMonoBehaviour<AudioManager>.Instance.PauseAllSeAndVoice();

        //時間を止める
        SingletonMonoBehaviour<TimeController>.Instance.ChangeTimeScale(0.0f, 0.0f);

        m_fileId = fileId;
        m_forceReadComplete = forceReadComplete;

        // Each gameplay open starts at the first page in text view; the _ChangeMode call at the
        // end of _UpdatePage may switch to image view when the page sets beginImage.
        m_nowPageId = 0;
        m_imageMode = false;

        // When showName is false, the title stays as _Reset left it, cleared and hidden.
        if (showName)
        {

            //タイトルを反映
            m_nameText.SetText(SingletonMonoBehaviour<TextManager>.Instance.GetText(
                TextManager.TextCategory.File,
                SingletonMonoBehaviour<GameData>.Instance.m_fileDB.files[m_fileId].nameKey));

            m_nameObj.SetActive(true);

        }

        // Both positions return to 0 because the menu path may have left them at m_menuOffset.
        TransformHelper.SetLocalPositionX(m_bodyObject.transform, 0.0f);
        TransformHelper.SetLocalPositionX(m_pageObject.transform, 0.0f);

        m_backGround.SetActive(true);
        m_helpBackGround.SetActive(true);

        // This must run after m_fileId, m_nowPageId and m_forceReadComplete are set, because
        // _UpdatePage reads all three to fill the page and decide whether the close prompt shows.
        _UpdatePage();
        _UpdatePageArrow();

        // Total page count; for a three-page file this shows 3, while the current page text shows
        // m_nowPageId + 1.
        m_maxPageText.SetText("{0}", SingletonMonoBehaviour<GameData>.Instance.m_fileDB.files[m_fileId].pages.Count);

        //SEを送る
        var openAudio = SingletonMonoBehaviour<GameData>.Instance.m_fileDB.files[m_fileId].openAudio;

        // Plays the open sound configured on this file's database entry.
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySe(
            openAudio.clip,
            openAudio.volume,
            openAudio.pitch,
            null,
            4,
            32,
            false,
            "");

        m_canvas.SetActive(true);

        // Input stays blocked in Update until the fade-in's OnComplete clears this flag.
        m_nowFading = true;

        // The blur runs over the full fade time, while the other UI overlays hide in half that
        // time.
        SingletonMonoBehaviour<VolumeController>.Instance.SetBlur(4.0f, m_fadeTime, Ease.Linear, true);

        //装飾系消去
        SingletonMonoBehaviour<UICaptionAndChoices>.Instance.SetVisible(false, m_fadeTime * 0.5f);
        SingletonMonoBehaviour<UIItemSimple>.Instance.SetVisible(false, m_fadeTime * 0.5f);
        SingletonMonoBehaviour<UITutorialSimple>.Instance.SetVisible(false, m_fadeTime * 0.5f);

        // SetUpdate(true) runs the tween on unscaled time; time scale was set to 0 above, so a
        // scaled tween would never advance and m_nowFading would stay true.
        m_canvasGroup.DOFade(1.0f, m_fadeTime).SetUpdate(true).OnComplete(() =>
        {

            m_nowFading = false;

        });

        //既所持のファイルを登録
        if (!SingletonMonoBehaviour<SystemData>.Instance.IsAlreadyGetFile(fileId))
        {

            // The first time a file is viewed it is recorded, and the flag marks system data as
            // changed.
            SingletonMonoBehaviour<SystemData>.Instance.m_alreadyGetFiles.Add(fileId);
            SingletonMonoBehaviour<TemporaryData>.Instance.m_isUpdateSystemData = true;

        }

        //全てのファイルを入手していたら実績を獲得
        if (SingletonMonoBehaviour<SystemData>.Instance.m_alreadyGetFiles.Count == SingletonMonoBehaviour<UIMenu>.Instance.GetFileNum())
        {

            // The achievement unlocks only when the owned count equals UIMenu's file total
            // exactly, and only when the Steam component was found in Start.
            if (m_steamAchievement)
            {

                m_steamAchievement.UnlockAchievement("ACH_G");

            }

        }
        // The shown id is recorded as the most recent file, on both show paths.
        SingletonMonoBehaviour<PlayerData>.Instance.m_latestFileId = m_fileId;

        // Turning the component back on restarts Update so input handling begins.
        IsShowing = true;
        enabled = true;

    }

    /// <summary>
    /// ファイル表示の開始（メニューから）
    /// </summary>
    public void ShowFileFromMenu(int fileId)
    {

        // The menu path sets no locks, no time stop, no blur and no fade; m_isFromMenu also keeps
        // Update from closing the file on cancel.
        m_isFromMenu = true;

        // If the same id is shown again before any hide runs, the current page is kept;
        // EndFileFromMenu and _HideEnd both reset the page to 0.
        if (m_fileId != fileId)
        {

            m_fileId = fileId;

            m_nowPageId = 0;

        }

        // Forced reading is always off in the menu, so the close prompt shows on every page.
        m_forceReadComplete = false;
        m_imageMode = false;

        TransformHelper.SetLocalPositionX(m_bodyObject.transform, m_menuOffset);
        TransformHelper.SetLocalPositionX(m_pageObject.transform, m_menuOffset);

        m_backGround.SetActive(false);
        m_helpBackGround.SetActive(false);

        // The select prompts are turned on only here, and _Reset turns them off.
        foreach (var item in m_selectButton)
        {

            item.SetActive(true);

        }

        // A negative id means there is no file: the placeholder shows, the body, page display and
        // arrows are cleared, and only the close prompt stays visible. Update also ignores input
        // while the id is negative.
        if (fileId >= 0)
        {

            m_noFileObj.SetActive(false);

            _UpdatePage();
            _UpdatePageArrow();

            m_maxPageText.SetText("{0}", SingletonMonoBehaviour<GameData>.Instance.m_fileDB.files[m_fileId].pages.Count);

        }

        else
        {

            m_noFileObj.SetActive(true);

            m_fileText.SetText("");
            m_fileTextBody.gameObject.SetActive(false);

            m_fileImage.sprite = null;
            m_fileImage.gameObject.SetActive(false);

            m_pageObject.SetActive(false);

            foreach (var item in m_viewButton)
            {

                item.SetActive(false);

            }

            foreach (var item in m_readButton)
            {

                item.SetActive(false);

            }

            foreach (var item in m_nextButton)
            {

                item.SetActive(false);

            }

            foreach (var item in m_closeButton)
            {

                item.SetActive(true);

            }

            foreach (var item in m_prevPage)
            {

                item.enabled = false;

            }

            foreach (var item in m_nextPage)
            {

                item.enabled = false;

            }

        }

        // Alpha is set to 1 at once; BeginMenuFade can instead fade the overlay in from 0.
        m_canvas.SetActive(true);

        m_canvasGroup.alpha = 1.0f;

        // This is stored even when the id is negative.
        SingletonMonoBehaviour<PlayerData>.Instance.m_latestFileId = m_fileId;

        IsShowing = true;
        enabled = true;

    }

    /// <summary>
    /// ファイル表示の終了（メニューから）
    /// </summary>
    public void HideFileFromMenu(float fadeTime)
    {

        //フェードで隠す
        m_nowFading = true;
        // The fade uses the caller's time on unscaled time, and EndFileFromMenu runs when it
        // finishes.
        m_canvasGroup.DOFade(0.0f, fadeTime).SetUpdate(true).OnComplete(EndFileFromMenu);

    }

    /// <summary>
    /// ファイル表示の終了（メニューから）
    /// </summary>
    public void EndFileFromMenu()
    {

        // Only the visuals and flags are reset here; no locks or time scale were changed on the
        // menu path. Clearing m_isFromMenu matters because ShowFile never resets it, so cancel
        // would stay disabled after a menu visit.
        _Reset();

        m_nowPageId = 0;

        m_nowFading = false;

        IsShowing = false;
        m_isFromMenu = false;

        enabled = false;

    }

    /// <summary>
    /// ファイル表示の終了
    /// </summary>
    public void HideFile()
    {

        // Input stays blocked for the whole fade-out, and _HideEnd runs after it.
        m_nowFading = true;

        SingletonMonoBehaviour<VolumeController>.Instance.ResetBlur(m_fadeTime, Ease.Linear, true);

        //装飾系復帰
        SingletonMonoBehaviour<UICaptionAndChoices>.Instance.SetVisible(true, m_fadeTime * 0.5f);
        SingletonMonoBehaviour<UIItemSimple>.Instance.SetVisible(true, m_fadeTime * 0.5f);
        SingletonMonoBehaviour<UITutorialSimple>.Instance.SetVisible(true, m_fadeTime * 0.5f);

        // _HideEnd runs only when this fade finishes, so control and time come back after the
        // overlay is fully transparent.
        m_canvasGroup.DOFade(0.0f, m_fadeTime).SetUpdate(true).OnComplete(_HideEnd);

    }

    /// <summary>
    /// ファイル表示の終了
    /// </summary>
    private void _HideEnd()
    {

        //操作ロックを解除
        SingletonMonoBehaviour<TemporaryData>.Instance.ResetControlLock(TemporaryData.ControlLockType.PLAYER);
        SingletonMonoBehaviour<TemporaryData>.Instance.ResetControlLock(TemporaryData.ControlLockType.CAMERA);
        SingletonMonoBehaviour<TemporaryData>.Instance.ResetControlLock(TemporaryData.ControlLockType.PAUSE_MENU);

        //SEをポーズ解除
        SingletonMonoBehaviour<AudioManager>.Instance.ResumeAllSeAndVoice();

        //時間を戻す
        SingletonMonoBehaviour<TimeController>.Instance.ChangeTimeScale(1.0f, 0.0f);

        // The visual reset comes after locks, sound and time are restored; m_isFromMenu is not
        // touched here.
        _Reset();

        m_nowPageId = 0;

        m_nowFading = false;

        IsShowing = false;

        enabled = false;

    }

    /// <summary>
    /// メニュー表示開始
    /// </summary>
    public void BeginMenuFade(float fadeTime)
    {

        // Setting alpha to 0 first makes the fade always start from transparent, even if
        // ShowFileFromMenu already set it to 1; input is blocked until the fade ends.
        m_nowFading = true;
        m_canvasGroup.alpha = 0.0f;
        m_canvasGroup.DOFade(1.0f, fadeTime).SetUpdate(true).OnComplete(() =>
        {

            m_nowFading = false;

        });

    }

    /// <summary>
    /// ページ更新
    /// </summary>
    private void _UpdatePage()
    {

        // The page text is looked up by its key and set with ruby expansion.
        TMProRubyUtil.SetTextAndExpandRuby(m_fileText, SingletonMonoBehaviour<TextManager>.Instance.GetText(
            TextManager.TextCategory.File,
            SingletonMonoBehaviour<GameData>.Instance.m_fileDB.files[m_fileId].pages[m_nowPageId].textKey));
        m_fileTextBody.gameObject.SetActive(true);

        var textAlign = SingletonMonoBehaviour<GameData>.Instance.m_fileDB.files[m_fileId].pages[m_nowPageId].alignment;
        // Only Left, Center and Right are mapped; any other value leaves the previous alignment in
        // place.
        switch (textAlign)
        {
            case TextAlignment.Left:
                m_fileText.alignment = TextAlignmentOptions.Left;
                break;

            case TextAlignment.Center:
                m_fileText.alignment = TextAlignmentOptions.Center;
                break;

            case TextAlignment.Right:
                m_fileText.alignment = TextAlignmentOptions.Right;
                break;
        }

        // The sprite is assigned even when it is null, and the gray tint dims the image behind the
        // text; _ChangeMode at the end sets the final color.
        m_fileImage.sprite = SingletonMonoBehaviour<GameData>.Instance.m_fileDB.files[m_fileId].pages[m_nowPageId].sprite;
        m_fileImage.color = Color.gray;

        // The page counter shows only for files with two or more pages.
        if (SingletonMonoBehaviour<GameData>.Instance.m_fileDB.files[m_fileId].pages.Count >= 2)
        {

            m_pageObject.SetActive(true);

        }

        else
        {

            m_pageObject.SetActive(false);

        }

        // The display is 1-based, so page id 0 shows as 1.
        m_nowPageText.SetText("{0}", m_nowPageId + 1);

        if (m_fileImage.sprite)
        {

            // The image takes its on-screen size from the page entry, not from the sprite.
            m_fileImage.rectTransform.sizeDelta = SingletonMonoBehaviour<GameData>.Instance.m_fileDB.files[m_fileId].pages[m_nowPageId].spriteSize;
            m_fileImage.gameObject.SetActive(true);

            if (SingletonMonoBehaviour<GameData>.Instance.m_fileDB.files[m_fileId].pages[m_nowPageId].enableChangeMode)
            {

                foreach (var item in m_viewButton)
                {

                    item.SetActive(true);

                }

            }

            else
            {

                foreach (var item in m_viewButton)
                {

                    item.SetActive(false);

                }

            }

        }

        else
        {

            m_fileImage.rectTransform.sizeDelta = Vector2.zero;
            m_fileImage.gameObject.SetActive(false);

            foreach (var item in m_viewButton)
            {

                item.SetActive(false);

            }

        }

        // The read prompts are cleared here; _ChangeMode turns them back on in image view when
        // switching is allowed.
        foreach (var item in m_readButton)
        {

            item.SetActive(false);

        }

        // The next prompt and the first next arrow show only when a later page exists.
        if (m_nowPageId < SingletonMonoBehaviour<GameData>.Instance.m_fileDB.files[m_fileId].pages.Count - 1)
        {

            foreach (var item in m_nextButton)
            {

                item.SetActive(true);

            }

            m_nextPage[0].enabled = true;

        }

        else
        {

            foreach (var item in m_nextButton)
            {

                item.SetActive(false);

            }

            m_nextPage[0].enabled = false;

        }

        if (m_nowPageId > 0)
        {

            m_prevPage[0].enabled = true;

        }

        else
        {

            m_prevPage[0].enabled = false;

        }

        // In forced reading, the close prompt stays hidden until the last page is reached.
        // Reaching it clears the flag, which also lets Update accept cancel. For example, with
        // three pages, pages 1 and 2 hide close; page 3 clears the flag, and going back to page 2
        // then shows close.
        if (m_forceReadComplete)
        {

            if (m_nowPageId == SingletonMonoBehaviour<GameData>.Instance.m_fileDB.files[m_fileId].pages.Count - 1)
            {

                m_forceReadComplete = false;

                foreach (var item in m_closeButton)
                {

                    item.SetActive(true);

                }

            }

            else
            {

                foreach (var item in m_closeButton)
                {

                    item.SetActive(false);

                }

            }

        }

        else
        {

            foreach (var item in m_closeButton)
            {

                item.SetActive(true);

            }

        }

        //表示をリセット
        _ChangeMode(SingletonMonoBehaviour<GameData>.Instance.m_fileDB.files[m_fileId].pages[m_nowPageId].beginImage);

    }

    /// <summary>
    /// ページ矢印更新
    /// </summary>
    private void _UpdatePageArrow()
    {

        // The animated arrows at index 1 are updated here: on show, and again after each page-turn
        // arrow animation finishes, so their state lags behind the page change until then.
        if (m_nowPageId < SingletonMonoBehaviour<GameData>.Instance.m_fileDB.files[m_fileId].pages.Count - 1)
        {

            m_nextPage[1].enabled = true;

        }

        else
        {

            m_nextPage[1].enabled = false;

        }

        if (m_nowPageId > 0)
        {

            m_prevPage[1].enabled = true;

        }

        else
        {

            m_prevPage[1].enabled = false;

        }

    }

    /// <summary>
    /// ページめくり
    /// </summary>
    private void _ChangePage(bool next)
    {

        //フェード中に切替
        m_nowFading = true;

        // The current (old) page text is copied before the index changes, so it can slide out
        // while m_fileText receives the new page.
        TMProRubyUtil.SetTextAndExpandRuby(m_moveText, SingletonMonoBehaviour<TextManager>.Instance.GetText(
            TextManager.TextCategory.File,
            SingletonMonoBehaviour<GameData>.Instance.m_fileDB.files[m_fileId].pages[m_nowPageId].textKey));
        m_moveText.alignment = m_fileText.alignment;
        // The outgoing text is shown only if the old page was in text view; otherwise only the
        // incoming text animates.
        m_moveTextBody.gameObject.SetActive(!m_imageMode);

        //ページ変更
        if (next)
        {

            // No bounds check here; Update only calls this when the target page exists.
            m_nowPageId++;

        }

        else
        {

            m_nowPageId--;

        }

        // This loads the new page into m_fileText and resets its view mode before the slide
        // starts.
        _UpdatePage();

        //SEを送る
        var pageAudio = SingletonMonoBehaviour<GameData>.Instance.m_fileDB.files[m_fileId].pageAudio;

        SingletonMonoBehaviour<AudioManager>.Instance.PlaySe(
            pageAudio.clip,
            pageAudio.volume,
            pageAudio.pitch,
            null,
            4,
            32,
            false,
            "");

        // The new text starts transparent and the old opaque, and they cross-fade over m_moveTime.
        m_fileText.alpha = 0.0f;
        m_moveText.alpha = 1.0f;

        TransformHelper.SetLocalPositionX(m_moveTextBody, 0.0f);

        if (next)
        {

            // The new text is placed one slide distance to the right and tweened back to 0, while
            // the old text leaves to the left.
            TransformHelper.SetLocalPositionX(m_fileTextBody, m_moveDist);
            m_moveTextBody.DOLocalMoveX(-m_moveDist, m_moveTime).SetUpdate(true);

            // Killing the running tweens first stops rapid page turns from stacking arrow
            // animations.
            m_nextPage[1].DOKill();
            m_nextPage[1].rectTransform.DOKill();

            // In the first half the arrow brightens to white, grows to 1.2 times its size and
            // shifts 4 units outward; in the second half it returns to its size and position and
            // to white times 0.78125, which scales all four channels, alpha included.
            // _UpdatePageArrow runs when the sequence ends.
            DOTween.Sequence().Append(
                m_nextPage[1].DOColor(Color.white, m_moveTime * 0.5f).SetEase(Ease.OutQuad)).Join(
                m_nextPage[1].rectTransform.DOScale(Vector3.one * 1.2f, m_moveTime * 0.5f).SetEase(Ease.OutQuad)).Join(
                m_nextPage[1].rectTransform.DOLocalMoveX(4.0f, m_moveTime * 0.5f).SetEase(Ease.OutQuad)).Append(
                m_nextPage[1].DOColor(Color.white * 0.78125f, m_moveTime * 0.5f).SetEase(Ease.OutQuad)).Join(
                m_nextPage[1].rectTransform.DOScale(Vector3.one, m_moveTime * 0.5f).SetEase(Ease.OutQuad)).Join(
                m_nextPage[1].rectTransform.DOLocalMoveX(0.0f, m_moveTime * 0.5f).SetEase(Ease.OutQuad)).SetUpdate(true).
            OnComplete(_UpdatePageArrow).Play();

        }

        else
        {

            // Mirror of the forward case: the new text enters from the left and the old text
            // leaves to the right.
            TransformHelper.SetLocalPositionX(m_fileTextBody, -m_moveDist);
            m_moveTextBody.DOLocalMoveX(m_moveDist, m_moveTime).SetUpdate(true);

            m_prevPage[1].DOKill();
            m_prevPage[1].rectTransform.DOKill();

            DOTween.Sequence().Append(
                m_prevPage[1].DOColor(Color.white, m_moveTime * 0.5f).SetEase(Ease.OutQuad)).Join(
                m_prevPage[1].rectTransform.DOScale(Vector3.one * 1.2f, m_moveTime * 0.5f).SetEase(Ease.OutQuad)).Join(
                m_prevPage[1].rectTransform.DOLocalMoveX(-4.0f, m_moveTime * 0.5f).SetEase(Ease.OutQuad)).Append(
                m_prevPage[1].DOColor(Color.white * 0.78125f, m_moveTime * 0.5f).SetEase(Ease.OutQuad)).Join(
                m_prevPage[1].rectTransform.DOScale(Vector3.one, m_moveTime * 0.5f).SetEase(Ease.OutQuad)).Join(
                m_prevPage[1].rectTransform.DOLocalMoveX(0.0f, m_moveTime * 0.5f).SetEase(Ease.OutQuad)).SetUpdate(true).
            OnComplete(_UpdatePageArrow).Play();

        }

        // Only this tween clears m_nowFading, so input resumes when the new text reaches its
        // position.
        m_fileTextBody.DOLocalMoveX(0.0f, m_moveTime).SetUpdate(true).OnComplete(_ChangePageEnd);
        m_fileText.DOFade(1.0f, m_moveTime).SetUpdate(true);
        m_moveText.DOFade(0.0f, m_moveTime).SetUpdate(true);

    }

    /// <summary>
    /// ページめくり終了
    /// </summary>
    private void _ChangePageEnd()
    {

        // The outgoing text is hidden until the next page turn.
        m_nowFading = false;

        m_moveTextBody.gameObject.SetActive(false);

    }

    /// <summary>
    /// 表示切替
    /// </summary>
    private void _ChangeMode(bool imageMode)
    {

        // Image view hides the text and shows the image in full white with the read prompt; text
        // view shows the text over a gray image with the view prompt. Both prompts appear only
        // when the page allows switching.
        m_imageMode = imageMode;

        if (m_imageMode)
        {

            m_fileTextBody.gameObject.SetActive(false);

            m_fileImage.color = Color.white;

            foreach (var item in m_viewButton)
            {

                item.SetActive(false);

            }

            if (SingletonMonoBehaviour<GameData>.Instance.m_fileDB.files[m_fileId].pages[m_nowPageId].enableChangeMode)
            {

                foreach (var item in m_readButton)
                {

                    item.SetActive(true);

                }

            }

            else
            {

                foreach (var item in m_readButton)
                {

                    item.SetActive(false);

                }

            }

        }

        else
        {

            m_fileTextBody.gameObject.SetActive(true);

            m_fileImage.color = Color.gray;

            if (SingletonMonoBehaviour<GameData>.Instance.m_fileDB.files[m_fileId].pages[m_nowPageId].enableChangeMode)
            {

                foreach (var item in m_viewButton)
                {

                    item.SetActive(true);

                }

            }

            else
            {

                foreach (var item in m_viewButton)
                {

                    item.SetActive(false);

                }

            }

            foreach (var item in m_readButton)
            {

                item.SetActive(false);

            }

        }

    }

    #endregion


}
