/*
 * Runs a modal item-selection screen. ShowUseItem locks player, camera and pause-menu control,
 * builds the list of the player's items flagged for this screen, and fades the canvas in. While it
 * is open, Update reads cancel, left/right and submit input, slides a row of icon slots around the
 * cursor item, and either records the chosen item or flashes a refusal. HideUseItem fades out, and
 * _HideEnd releases the locks and resets the UI. The result is left in
 * TemporaryData.m_useItemIndex: -1 while open, the item key on use, -2 on cancel, and m_waitFlag
 * blocks input while any fade or slide runs.
 */
using UnityEngine;
using DG.Tweening;

public class UIUseItem : SingletonMonoBehaviour<UIUseItem>
{
    // アイテムアイコン用初期化データ
    public class ItemIconInitData
    {
        /// <summary>
        /// Home position and uniform scale of one icon slot, captured in Start; slides tween icons
        /// toward a neighbour's values, and _UpdateShowItems snaps them back to these.
        /// </summary>
        public Vector3 m_position;
        public float m_scale;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public ItemIconInitData()
        {
            m_position = Vector3.zero;
            m_scale = 1.0f;
        }
    }

    // 定数
    const int TUTORIAL_DETAIL_ITEM_ID = 10;
    /// <summary>
    /// SystemData switch marking that the item tutorial has been seen; _ShowEnd sets it the first
    /// time the usable list contains TUTORIAL_DETAIL_ITEM_ID, so the tutorial opens only once.
    /// </summary>
    const int TUTORIAL_DETAIL_SYSTEM_SWITCH_ID = 15;

    // インスペクターからのパラメータ取得
    [Header("カンバス")]
    [SerializeField]
    GameObject m_canvas;
    [Header("カンバスグループ")]
    [SerializeField]
    CanvasGroup m_canvasGroup;
    [Header("土台トランスフォーム")]
    [SerializeField]
    RectTransform m_bodyRectTransform;
    [Header("字幕テキスト")]
    [SerializeField]
    TMPro.TextMeshProUGUI m_captionText;
    [Header("字幕背景")]
    [SerializeField]
    UnityEngine.UI.Image m_captionBackGround;
    [Header("名前テキスト")]
    [SerializeField]
    TMPro.TextMeshProUGUI m_nameText;
    [Header("説明テキスト")]
    [SerializeField]
    TMPro.TextMeshProUGUI m_descriptionText;
    /// <summary>
    /// Slot n shows the item at offset n-3 from the cursor, so slot 3 always holds the cursor item
    /// and is the one flashed on refusal.
    /// </summary>
    [Header("アイテムアイコン")]
    [SerializeField]
    UnityEngine.UI.Image[] m_itemIcons;
    /// <summary>
    /// Index 0 is toggled by _UpdateShowItems and index 1 by _UpdateArrow, which also pulses on
    /// movement; ShowUseItem hides all of them when there is nothing to show.
    /// </summary>
    [Header("選択表示【前】")]
    [SerializeField]
    GameObject[] m_prevArrow;
    [Header("選択表示【次】")]
    [SerializeField]
    GameObject[] m_nextArrow;
    [Header("ヘルプオブジェクト")]
    [SerializeField]
    GameObject m_helpObject;
    [Header("ヘルプ表示【使う】")]
    [SerializeField]
    GameObject[] m_useButton;
    /// <summary>
    /// Duration of both the fade-in and the fade-out, and of the body slide when an item is used.
    /// </summary>
    [Header("フェード時間")]
    [SerializeField]
    float m_fadeTime;
    /// <summary>
    /// Duration of icon scale tweens and of the arrow pulse, split into two halves; icon position
    /// tweens use a fixed 0.1 s instead.
    /// </summary>
    [Header("移動時間")]
    [SerializeField]
    float m_moveTime;
    /// <summary>
    /// Relative x offset the body slides by when an item is used; _HideEnd applies the negative
    /// instantly to restore it.
    /// </summary>
    [Header("土台の移動量")]
    [SerializeField]
    float m_bodyMoveDist;

    // アイテムアイコン用初期化データの配列
    ItemIconInitData[] m_itemIconInitDatas;
    // アイテム使用リスト
    System.Collections.Generic.List<int> m_useItems;
    // アイテム表示リスト
    System.Collections.Generic.List<int> m_showItems;
    // カーソル位置
    int m_cursorId;
    // 待ちフラグ
    bool m_waitFlag;
    // 無効アイテム選択中フラグ
    bool m_nowSelectDisableItem;

    /// <summary>
    /// アイテム使用画面を表示しているかのプロパティ
    /// </summary>
    public bool IsShowing { get; private set; }

    /// <summary>
    /// スタート
    /// </summary>
    void Start()
    {
        // アイテムアイコン用初期化データを作る
        m_itemIconInitDatas = new ItemIconInitData[m_itemIcons.Length];
        // Records each slot's scene-layout position and scale before _Reset runs, because _Reset
        // reads these values to put the icons back; the script is then disabled so Update stays
        // idle until ShowUseItem.
        for (int i = 0; i < m_itemIcons.Length; i++)
        {
            m_itemIconInitDatas[i] = new ItemIconInitData();
            m_itemIconInitDatas[i].m_position = m_itemIcons[i].rectTransform.localPosition;
            // Only the x component is kept; slots are later rebuilt with this value on x and y and
            // 1 on z.
            m_itemIconInitDatas[i].m_scale = m_itemIcons[i].rectTransform.localScale.x;
        }

        // リセット
        _Reset();

        // このスクリプトを無効にする
        this.enabled = false;
    }

    /// <summary>
    /// 破棄したとき
    /// </summary>
    void OnDestroy()
    {
        // The lists exist only between ShowUseItem and HideUseItem, so either may already be null
        // here.
        if (m_useItems != null)
        {
            m_useItems.Clear();
            m_useItems = null;
        }

        if (m_showItems != null)
        {
            m_showItems.Clear();
            m_showItems = null;
        }
    }

    /// <summary>
    /// 更新
    /// </summary>
    void Update()
    {
        // Input is read only while the screen is open, no fade or slide is running, no refusal
        // flash is playing and the tutorial overlay is closed.
        if (this.IsShowing)
        {
            // Testing m_waitFlag before any list access also keeps Update away from the lists
            // HideUseItem has already nulled, since the flag stays on until _HideEnd clears
            // IsShowing.
            if (!m_waitFlag)
            {
                if (!m_nowSelectDisableItem)
                {
                    if (!UITutorialDetail.Instance.IsShowing)
                    {
                        if (NsInputManager.Instance.GetButtonDown("UICancel"))
                        {
                            // SE開始
                            AudioManager.Instance.PlayPresetSe(AudioManager.PresetSeType.Cancel);

                            // アイテム使用画面を隠す
                            HideUseItem(false);
                        }
                        else
                        {
                            // With no displayable items only cancel responds, so
                            // m_showItems[m_cursorId] is never read on an empty list.
                            if (m_showItems.Count > 0)
                            {
                                // Each bound is tested before the input, keeping the cursor in
                                // 0..Count-1; e.g. with 3 items and the cursor at 2, a right press
                                // is ignored.
                                if (m_cursorId > 0 && NsInputManager.Instance.GetNegativeButtonDown("UIHorizontal"))
                                {
                                    // SE開始
                                    AudioManager.Instance.PlayPresetSe(AudioManager.PresetSeType.Cursor);

                                    // 左へ移動する
                                    _MoveShowItems(false);
                                }
                                else if (m_cursorId < m_showItems.Count - 1 && NsInputManager.Instance.GetButtonDown("UIHorizontal"))
                                {
                                    // SE開始
                                    AudioManager.Instance.PlayPresetSe(AudioManager.PresetSeType.Cursor);

                                    // 右へ移動する
                                    _MoveShowItems(true);
                                }
                                else if (NsInputManager.Instance.GetButtonDown("UISubmit") ||
                                        NsInputManager.Instance.GetButtonDown("UIClick") ||
                                        NsInputManager.Instance.GetButtonDown("Action"))
                                {
                                    // Only items in the caller's usable list can be chosen; an
                                    // owned item outside it buzzes and flashes instead of closing
                                    // the screen.
                                    if (m_useItems.Contains(m_showItems[m_cursorId]))
                                    {
                                        // SE開始
                                        AudioManager.Instance.PlayPresetSe(AudioManager.PresetSeType.Decide);

                                        // 使用アイテム記録
                                        TemporaryData.Instance.m_useItemIndex = m_showItems[m_cursorId];

                                        // アイテム使用画面を隠す
                                        HideUseItem(true);
                                    }
                                    else
                                    {
                                        // SE開始
                                        AudioManager.Instance.PlayPresetSe(AudioManager.PresetSeType.Buzzer);

                                        // 無効アイテム選択
                                        _SelectDisableItem();
                                    }
                                }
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
    void _Reset()
    {
        // それぞれの初期状態を指定する
        m_canvasGroup.alpha = 0;
        // Returns every element to a blank, transparent, inactive state; used at Start and after
        // each hide, so every ShowUseItem begins from the same state.
        m_captionText.SetText("");
        m_captionBackGround.enabled = false;
        m_nameText.SetText("");
        m_descriptionText.SetText("");
        for (int i = 0; i < m_itemIcons.Length; i++)
        {
            m_itemIcons[i].sprite = null;
            // Undoes any offset or scale a slide tween left on the icon.
            m_itemIcons[i].rectTransform.localPosition = m_itemIconInitDatas[i].m_position;
            m_itemIcons[i].rectTransform.localScale = new Vector3(m_itemIconInitDatas[i].m_scale, m_itemIconInitDatas[i].m_scale, 1.0f);
            m_itemIcons[i].enabled = false;
        }

        // ヘルプオブジェクトを非表示にする
        m_helpObject.SetActive(false);

        // 全てのボタンオブジェクトを非表示にする
        foreach (GameObject item in m_useButton)
        {
            item.SetActive(false);
        }

        // カンバスを無効にする
        m_canvas.SetActive(false);
    }

    /// <summary>
    /// アイテム使用画面を表示
    /// </summary>
    /// <param name="captionKey">字幕文キー</param>
    /// <param name="useItems">使用アイテム</param>
    public void ShowUseItem(string captionKey, System.Collections.Generic.List<int> useItems)
    {
        // 初期化
        TemporaryData.Instance.m_useItemIndex = -1;

        // プレイヤー/カメラ/ポーズメニューの操作を制限する
        TemporaryData.Instance.SetControlLock(TemporaryData.ControlLockType.PLAYER);
        // Each lock set here is released in _HideEnd only after the fade-out finishes;
        // m_useItemIndex was set to -1 just before, marking a choice as still pending.
        TemporaryData.Instance.SetControlLock(TemporaryData.ControlLockType.CAMERA);
        TemporaryData.Instance.SetControlLock(TemporaryData.ControlLockType.PAUSE_MENU);

        // カーソル位置を0に初期化する
        m_cursorId = 0;

        // 字幕の設定
        m_captionText.SetText(TextManager.Instance.GetText(TextManager.TextCategory.Game, captionKey));
        // The caption background is shown only when the caption key yields non-empty text.
        if (m_captionText.text != "")
        {
            m_captionBackGround.enabled = true;
        }
        else
        {
            m_captionBackGround.enabled = false;
        }

        // アイテム使用リスト作成
        m_useItems = new System.Collections.Generic.List<int>(useItems);

        // アイテム表示リスト作成
        m_showItems = new System.Collections.Generic.List<int>();
        // The usable list was copied above, so later changes to the caller's list do not affect
        // selection. Shown items follow the iteration order of PlayerData.m_items filtered by the
        // database's showUseScreen flag, so an item can be shown without being usable.
        foreach (var item in PlayerData.Instance.m_items)
        {
            if (GameData.Instance.m_itemDB.items[item.Key].showUseScreen)
            {
                m_showItems.Add(item.Key);
            }
        }

        // ボタンの表示判定
        if (m_showItems.Count > 0)
        {
            // 全てのボタンオブジェクトを表示にする
            foreach (GameObject item in m_useButton)
            {
                item.SetActive(true);
            }
        }
        else
        {
            // 全てのボタンオブジェクトを非表示にする
            foreach (GameObject item in m_useButton)
            {
                // With nothing to show, the use buttons and both arrow sets are hidden, and only
                // the no-item message is set below.
                item.SetActive(false);
            }

            // 全ての矢印オブジェクトを非表示にする
            foreach (GameObject item in m_prevArrow)
            {
                item.SetActive(false);
            }
            foreach (GameObject item in m_nextArrow)
            {
                item.SetActive(false);
            }
        }

        // アイテム表示判定
        if (m_showItems.Count > 0)
        {
            // アイテム表示更新
            _UpdateShowItems();

            // カーソル表示更新
            _UpdateArrow();
        }
        else
        {
            // 説明テキストを変更する
            m_nameText.SetText(TextManager.Instance.GetText(TextManager.TextCategory.System, "SYS_NOITEM"));
        }

        // カンバスを有効にする
        m_canvas.SetActive(true);

        // ヘルプオブジェクトを表示する
        m_helpObject.SetActive(true);

        // 待ちフラグをオンにする
        m_waitFlag = true;

        // フラグ
        bool isTutorialItem = false;

        // チュートリアル判定
        if (useItems.Contains(TUTORIAL_DETAIL_ITEM_ID))
        {
            // Checked against the caller's list and handed to _ShowEnd, so the tutorial opens only
            // after the fade-in completes.
            isTutorialItem = true;
        }

        // 簡易アイテムUIを隠す
        UIItemSimple.Instance.Hide(m_fadeTime * 0.5f);

        // アニメーション開始
        m_canvasGroup.DOFade(1, m_fadeTime).SetUpdate(true).OnComplete(() =>
        {
            // Input stays blocked by m_waitFlag until this callback runs. SetUpdate(true) makes
            // the tween ignore Time.timeScale, so the fade plays even while the game is paused.
            _ShowEnd(isTutorialItem);
        }
        );

        // アイテム使用画面表示フラグをオンにする
        this.IsShowing = true;

        // このスクリプトを有効にする
        this.enabled = true;
    }

    /// <summary>
    /// 表示の終了処理
    /// </summary>
    /// <param name="isTutorialItem">チュートリアルアイテムフラグ</param>
    void _ShowEnd(bool isTutorialItem)
    {
        // 待ちフラグをオフにする
        m_waitFlag = false;

        // チュートリアルアイテムが対象で、まだ解説を見ていないかどうか
        if (isTutorialItem && !SystemData.Instance.m_switches[TUTORIAL_DETAIL_SYSTEM_SWITCH_ID])
        {
            // スイッチをオンにする
            SystemData.Instance.m_switches[TUTORIAL_DETAIL_SYSTEM_SWITCH_ID] = true;

            // システムデータを更新中のフラグをオンにする
            TemporaryData.Instance.m_isUpdateSystemData = true;

            // チュートリアル解説画面を表示する
            UITutorialDetail.Instance.Show(UITutorialDetail.TutorialDetailType.UseItem, true);
        }
    }

    /// <summary>
    /// アイテム使用画面を隠す
    /// </summary>
    /// <param name="useFlag">使用フラグ</param>
    public void HideUseItem(bool useFlag)
    {
        // 字幕の設定
        m_captionText.SetText("");

        // アイテム使用リスト破棄
        m_useItems.Clear();
        // Must only be called while the screen is shown, because both lists are cleared here
        // without null checks; Update stops touching them once m_waitFlag is set below.
        m_useItems = null;

        // アイテム表示リスト破棄
        m_showItems.Clear();
        m_showItems = null;

        // ヘルプオブジェクトを非表示にする
        m_helpObject.SetActive(false);

        // 待ちフラグをオンにする
        m_waitFlag = true;

        // 使用フラグが来たら
        if (useFlag)
        {
            // 土台の移動
            m_bodyRectTransform.DOLocalMoveX(m_bodyMoveDist, m_fadeTime).SetRelative(true).SetUpdate(true).SetEase(Ease.OutCirc);
        }

        // アニメーション開始
        m_canvasGroup.DOFade(0, m_fadeTime).SetUpdate(true).OnComplete(() =>
        {
            // Runs after the fade-out; on use the body slide started above has the same duration,
            // so both finish before _HideEnd moves the body back.
            _HideEnd(useFlag);
        }
        );
    }

    /// <summary>
    /// 隠し終わったときの処理
    /// </summary>
    /// <param name="useFlag">使用フラグ</param>
    void _HideEnd(bool useFlag)
    {
        // プレイヤーとカメラとポーズメニューの操作制限を解除する
        TemporaryData.Instance.ResetControlLock(TemporaryData.ControlLockType.PLAYER);
        // Locks are lifted only after the screen has fully faded, so the player cannot act while
        // it is still visible.
        TemporaryData.Instance.ResetControlLock(TemporaryData.ControlLockType.CAMERA);
        TemporaryData.Instance.ResetControlLock(TemporaryData.ControlLockType.PAUSE_MENU);

        // 使用フラグが来たら
        if (useFlag)
        {
            // 土台をもとに戻し
            m_bodyRectTransform.DOLocalMoveX(-m_bodyMoveDist, 0.0f).SetRelative(true).SetUpdate(true);
        }
        else
        {
            // キャンセル中に設定する
            TemporaryData.Instance.m_useItemIndex = -2;
        }

        // リセット
        _Reset();

        // 待ちフラグをオフにする
        m_waitFlag = false;

        // アイテム使用画面表示フラグをオフにする
        this.IsShowing = false;

        // このスクリプトを無効にする
        this.enabled = false;
    }

    /// <summary>
    /// アイテム表示更新
    /// </summary>
    void _UpdateShowItems()
    {
        // 前表示
        if (m_cursorId == 0)
        {
            // The index-0 arrows show whether any item lies left or right of the cursor; e.g. with
            // 3 items and the cursor at 0, only the next arrow is active.
            m_prevArrow[0].SetActive(false);
        }
        else
        {
            m_prevArrow[0].SetActive(true);
        }

        // 次表示
        if (m_cursorId == m_showItems.Count - 1)
        {
            m_nextArrow[0].SetActive(false);
        }
        else
        {
            m_nextArrow[0].SetActive(true);
        }

        // アイテムアイコンの表示
        for (int n = 0; n < m_itemIcons.Length; n++)
        {
            // Maps each slot to an item index around the cursor; e.g. with the cursor at 1, slot 2
            // shows item 0, slot 4 item 2, and slot 0 (showId -2) is hidden.
            int showId = m_cursorId + n - 3;
            if (0 <= showId && showId < m_showItems.Count)
            {
                m_itemIcons[n].sprite = GameData.Instance.m_itemDB.items[m_showItems[showId]].icon;
                m_itemIcons[n].enabled = true;
            }
            else
            {
                m_itemIcons[n].sprite = null;
                m_itemIcons[n].enabled = false;
            }
            // Snapping every icon home with sprites for the new cursor ends the slide from
            // _MoveShowItems, so the move reads as the row scrolling by one.
            m_itemIcons[n].rectTransform.localPosition = m_itemIconInitDatas[n].m_position;
            m_itemIcons[n].rectTransform.localScale = new Vector3(m_itemIconInitDatas[n].m_scale, m_itemIconInitDatas[n].m_scale, 1.0f);
        }

        // 名前の更新
        m_nameText.SetText(TextManager.Instance.GetText(TextManager.TextCategory.Item,
            GameData.Instance.m_itemDB.items[m_showItems[m_cursorId]].nameKey));

        // 説明テキストを変更する
        m_descriptionText.SetText(TextManager.Instance.GetText(TextManager.TextCategory.Item,
            GameData.Instance.m_itemDB.items[m_showItems[m_cursorId]].descriptionKey));
    }

    /// <summary>
    /// 矢印表示更新
    /// </summary>
    void _UpdateArrow()
    {
        // 前表示
        m_prevArrow[1].SetActive(m_cursorId > 0 ? true : false);

        // 次表示
        m_nextArrow[1].SetActive(m_cursorId < m_showItems.Count - 1 ? true : false);
    }

    /// <summary>
    /// アイテム表示移動
    /// </summary>
    /// <param name="rightFlag">右移動フラグ</param>
    void _MoveShowItems(bool rightFlag)
    {
        // 待ちフラグをオンにする
        m_waitFlag = true;

        // m_waitFlag above blocks input until a slide ends. The cursor changes before the tweens
        // start; icons only slide visually, and their sprites are swapped when _EndMoveShowItems
        // runs.
        if (rightFlag)
        {
            // カーソル位置を右へ移動
            m_cursorId++;

            // アイテム表示を右へ移動
            for (int i = 1; i < m_itemIcons.Length; i++)
            {
                // Each icon except slot 0 slides into its left neighbour's place and scale;
                // position takes a fixed 0.1 s, scale takes m_moveTime, and each scale tween's
                // completion calls _EndMoveShowItems.
                m_itemIcons[i].rectTransform.DOLocalMove(m_itemIconInitDatas[i - 1].m_position, 0.1f).SetUpdate(true);
                m_itemIcons[i].rectTransform.DOScale(new Vector3(m_itemIconInitDatas[i - 1].m_scale, m_itemIconInitDatas[i - 1].m_scale, 1.0f), m_moveTime).SetUpdate(true).OnComplete(_EndMoveShowItems);
            }

            // The index-1 arrow pulses: it brightens, grows to 1.2 and nudges 4 units outward,
            // then returns to its dimmed colour, size and x 0, each half taking half of
            // m_moveTime.
            UnityEngine.UI.Image image = m_nextArrow[1].GetComponent<UnityEngine.UI.Image>();

            // Stops any pulse still running from an earlier press, so two sequences never drive
            // the same arrow at once.
            image.DOKill();
            image.rectTransform.DOKill();

            Sequence sequence = DOTween.Sequence()
                .Append(image.DOColor(Color.white, m_moveTime * 0.5f).SetEase(Ease.OutCirc))
                .Join(image.rectTransform.DOScale(Vector3.one * 1.2f, m_moveTime * 0.5f).SetEase(Ease.OutCirc))
                .Join(image.rectTransform.DOLocalMoveX(4.0f, m_moveTime * 0.5f).SetEase(Ease.OutCirc))
                .Append(image.DOColor(Color.white * 0.78125f, m_moveTime * 0.5f).SetEase(Ease.OutCirc))
                .Join(image.rectTransform.DOScale(Vector3.one, m_moveTime * 0.5f).SetEase(Ease.OutCirc))
                .Join(image.rectTransform.DOLocalMoveX(0.0f, m_moveTime * 0.5f).SetEase(Ease.OutCirc))
                .SetUpdate(true)
                .OnComplete(_UpdateArrow);

            // On completion _UpdateArrow re-evaluates index-1 arrow visibility for the new cursor.
            sequence.Play();
        }
        else
        {
            // カーソル位置を左へ移動
            m_cursorId--;

            // アイテム表示を左へ移動
            for (int i = 0; i < m_itemIcons.Length - 1; i++)
            {
                // Mirror of the right move: each icon except the last slides into its right
                // neighbour's place and scale.
                m_itemIcons[i].rectTransform.DOLocalMove(m_itemIconInitDatas[i + 1].m_position, 0.1f).SetUpdate(true);
                m_itemIcons[i].rectTransform.DOScale(new Vector3(m_itemIconInitDatas[i + 1].m_scale, m_itemIconInitDatas[i + 1].m_scale, 1.0f), m_moveTime).SetUpdate(true).OnComplete(_EndMoveShowItems);
            }

            UnityEngine.UI.Image image = m_prevArrow[1].GetComponent<UnityEngine.UI.Image>();

            image.DOKill();
            image.rectTransform.DOKill();

            // Same pulse as on the right side, but nudged -4 units toward the left.
            Sequence sequence = DOTween.Sequence()
                .Append(image.DOColor(Color.white, m_moveTime * 0.5f).SetEase(Ease.OutCirc))
                .Join(image.rectTransform.DOScale(Vector3.one * 1.2f, m_moveTime * 0.5f).SetEase(Ease.OutCirc))
                .Join(image.rectTransform.DOLocalMoveX(-4.0f, m_moveTime * 0.5f).SetEase(Ease.OutCirc))
                .Append(image.DOColor(Color.white * 0.78125f, m_moveTime * 0.5f).SetEase(Ease.OutCirc))
                .Join(image.rectTransform.DOScale(Vector3.one, m_moveTime * 0.5f).SetEase(Ease.OutCirc))
                .Join(image.rectTransform.DOLocalMoveX(0.0f, m_moveTime * 0.5f).SetEase(Ease.OutCirc))
                .SetUpdate(true)
                .OnComplete(_UpdateArrow);

            sequence.Play();
        }
    }

    /// <summary>
    /// アイテム表示移動終了
    /// </summary>
    void _EndMoveShowItems()
    {
        // アイテム表示を更新する
        _UpdateShowItems();

        // 待ちフラグをオフにする
        m_waitFlag = false;
    }

    /// <summary>
    /// 無効アイテム選択
    /// </summary>
    void _SelectDisableItem()
    {
        // 無効アイテム選択中フラグをオンにする
        m_nowSelectDisableItem = true;

        // アニメーションを開始する
        Sequence sequence = DOTween.Sequence()
            .Append(m_itemIcons[3].DOColor(new Color(0.75f, 0.75f, 0.75f), 0.1f))
            .Append(m_itemIcons[3].DOColor(new Color(1.0f, 1.0f, 1.0f), 0.1f))
            .SetUpdate(true)
            .OnComplete(() =>
            {
                // 無効アイテム選択中フラグをオフにする
                m_nowSelectDisableItem = false;
            });

        // Flashes slot 3, the cursor icon, grey then white over 0.2 s in total;
        // m_nowSelectDisableItem blocks input in Update until the flash ends.
        sequence.Play();
    }
}
