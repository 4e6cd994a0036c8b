/*
 * Runs the in-game pause menu with inventory, file and map tabs, and freezes the game while it is
 * open. Show locks control, stops time, fades the canvas in and builds item icons and file entries
 * from player data; DecideCategory then switches tabs, and _ShowEnd enables the buttons only once
 * the fade has finished. While nothing is animating, Update polls input to switch tabs, close the
 * menu or leave the item context menu, whose "use" action consumes an item and rebuilds the icon
 * navigation. Hide fades the menu out, and _HideEnd releases the locks and calls _Init, which
 * destroys generated objects, resets all state and disables the component until the next Show.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;

/// <summary>
/// メニュー
/// </summary>
public class UIMenu : SingletonMonoBehaviour<UIMenu>
{
    //アイテム欄
    private const int ITEM_ROW_COUNT = 4;   //一行あたりのアイテム数
    /// <summary>
    /// _SetupItems adds empty-slot prefabs while the icon parent has fewer children than this. When
    /// there are more icons than this, no empty slots are added.
    /// </summary>
    private const int MAX_ITEM_SLOT = 16;   //アイテム欄の最大スロット数

    //カテゴリー
    private const float CATEGORY_BUTTON_ALPHA = 0.75f;                  //カテゴリーボタンのアルファ値
    /// <summary>
    /// Alpha of the labels of unselected tabs. The selected tab fades its label group to 1 instead.
    /// </summary>
    private const float CATEGORY_TEXT_ALPHA = 0.5f;                     //カテゴリー項目のアルファ値
    private const float CATEGORY_TEXT_SIZE_DESELECT = 20;               //カテゴリー項目の文字サイズ(非選択時)
    /// <summary>
    /// DecideCategory reaches this size with a short OutBack tween, so the label briefly overshoots
    /// it.
    /// </summary>
    private const float CATEGORY_TEXT_SIZE_SELECT = 28;                 //カテゴリー項目の文字サイズ(選択時)

    //共通
    private const float SCROLL_MOVE_TIME = 0.1f;                        //スクロールの移動時間
    /// <summary>
    /// Looked up in the System text category and shown as the item name when there are no regular
    /// items and no tickets.
    /// </summary>
    private const string NO_ITEM_TEXT_LABEL = "SYS_NOITEM";             //アイテム無し時テキストのTextData検索用ラベル

    //アイテム画面
    private const float ITEM_CONTEXT_MENU_MOVE_DIST = 144.0f;           //アイテムコンテキストメニューの移動先との距離
    /// <summary>
    /// Position for the icon in column 0, row 0. Each column moves the menu right, and each row
    /// moves it down, by ITEM_CONTEXT_MENU_MOVE_DIST.
    /// </summary>
    private readonly Vector2 ITEM_CONTEXT_MENU_BASE_POS = new Vector2(374.0f, -292.0f);             //アイテムコンテキストメニューの基準位置
    /// <summary>
    /// Used instead when OptionData reports its aspect ratio flag. Only x differs, by 96 units.
    /// </summary>
    private readonly Vector2 ITEM_CONTEXT_MENU_BASE_POS_16_10 = new Vector2(278.0f, -292.0f);       //アイテムコンテキストメニューの基準位置(16:10)
    /// <summary>
    /// Item ids 7 through 9, both inclusive, are handled apart from PlayerData.m_items. Their
    /// counts are read from SystemData.m_variables at the same index, and their icons always come
    /// after all regular items.
    /// </summary>
    private const int TICKET_ITEM_ID_BEGIN = 7;                         //チケットアイテムID開始
    private const int TICKET_ITEM_ID_END = 9;                           //チケットアイテムID終了
    /// <summary>
    /// Index into SystemData.m_switches. While it is false, the first visit to the inventory tab
    /// sets it and reserves the inventory tutorial.
    /// </summary>
    private const int TUTORIAL_DETAIL_SYSTEM_SWITCH_ID = 20;            //チュートリアル詳細のシステム用スイッチID
    /// <summary>
    /// Index into PlayerData.m_switches; using item 4 from the context menu sets it to true.
    /// </summary>
    private const int EGG_USE_SWITCH_ID = 24;                           //タマゴ未使用時使用用スイッチID

    //ファイル画面
    private const string NO_FILE_NAME_TEXT = "---------------";         //ファイルが登録されていない時のテキスト


    [Header("カンバス")]
    [SerializeField]
    private GameObject m_canvas;            //カンバス
    [Header("カンバスグループ")]
    [SerializeField]
    private CanvasGroup m_canvasGroup;      //カンバスグループ
    /// <summary>
    /// Fade length for both showing and hiding the canvas. The caption, simple item and simple
    /// tutorial overlays hide and reappear in half this time.
    /// </summary>
    [Header("フェード時間")]
    [SerializeField]
    private float m_fadeTime;                                       //フェード時間

    //カテゴリー
    [Header("カテゴリー設定")]
    [SerializeField]
    private CategoryParam[] m_categoryParams;                       //カテゴリー設定
    [Header("カテゴリー画像(未選択)")]
    [SerializeField]
    private Sprite m_categoryImageDeselect;                         //カテゴリー画像(未選択)
    [Header("カテゴリー画像(選択)")]
    [SerializeField]
    private Sprite m_categoryImageSelect;                           //カテゴリー画像(選択)

    //アイテム画面
    [Header("アイテムを画像で表示")]
    [SerializeField]
    private bool m_itemMode2D;                                      //アイテムを画像で表示するかどうか
    /// <summary>
    /// Also shows the no-item text when the inventory is empty.
    /// </summary>
    [Header("アイテム名テキスト")]
    [SerializeField]
    private TextMeshProUGUI m_itemNameText;                         //アイテム名テキスト
    [Header("アイテム説明テキスト")]
    [SerializeField]
    private TextMeshProUGUI m_itemDescriptionText;                  //アイテム説明テキスト
    [Header("アイテムアイコンプレハブ")]
    [SerializeField]
    private GameObject m_itemIconPrefab;                            //アイテムアイコンプレハブ
    /// <summary>
    /// Filler icon with no listeners, used to pad the grid up to MAX_ITEM_SLOT.
    /// </summary>
    [Header("空アイテムアイコンプレハブ")]
    [SerializeField]
    private GameObject m_emptyItemIconPrefab;                       //空アイテムアイコンプレハブ
    [Header("アイテムアイコン親オブジェクト")]
    [SerializeField]
    private Transform m_itemIconParent;                             //アイテムアイコン親オブジェクト
    [Header("アイテムアイコン土台(通常時)")]
    [SerializeField]
    private Sprite m_itemIconBaseNormal;                            //アイテムアイコン土台(通常時)
    [Header("アイテムアイコン土台(選択時)")]
    [SerializeField]
    private Sprite m_itemIconBaseSelect;                            //アイテムアイコン土台(選択時)
    /// <summary>
    /// Shown together with the menu camera only while the inventory tab is open and m_itemMode2D is
    /// false.
    /// </summary>
    [Header("アイテム表示オブジェクト(3D)")]
    [SerializeField]
    private RawImage m_itemGraphicObj3D;                            //アイテム表示オブジェクト(3D)
    [Header("アイテム表示オブジェクト(2D)")]
    [SerializeField]
    private UnityEngine.UI.Image m_itemGraphicObj2D;                //アイテム表示オブジェクト(2D)
    /// <summary>
    /// Switched off on every tab change and back on only for the inventory tab in 3D mode.
    /// </summary>
    [Header("メニューカメラオブジェクト")]
    [SerializeField]
    private GameObject m_menuCameraObj;                             //メニューカメラオブジェクト
    /// <summary>
    /// One model is instantiated here per icon in 3D mode; SelectItemIcon keeps only the selected
    /// icon's model active.
    /// </summary>
    [Header("アイテムモデル親オブジェクト")]
    [SerializeField]
    private Transform m_itemModelParent;                            //アイテムモデル親オブジェクト
    /// <summary>
    /// Activated and deactivated together with the context menu itself.
    /// </summary>
    [Header("アイテムコンテキストブロックオブジェクト")]
    [SerializeField]
    private GameObject m_itemContextMenuBlockObj;                   //アイテムコンテキストブロックオブジェクト
    [Header("アイテムコンテキストオブジェクト")]
    [SerializeField]
    private GameObject m_itemContextMenuObj;                        //アイテムコンテキストオブジェクト
    [Header("アイテムコンテキストカンバスグループ")]
    [SerializeField]
    private CanvasGroup m_itemContextMenuCanvasGroup;               //アイテムコンテキストカンバスグループ
    /// <summary>
    /// Gets focus once the context menu fade-in has finished, so the first choice offered is
    /// cancel.
    /// </summary>
    [Header("アイテムコンテキストキャンセルボタン")]
    [SerializeField]
    private GameObject m_itemContextCancelButtonObj;                //アイテムコンテキストキャンセルボタン

    //ヘルス
    [Header("ヘルス背景")]
    [SerializeField]
    private Image m_healthBase;             //ヘルス背景
    [Header("ヘルステキスト")]
    [SerializeField]
    private TextMeshProUGUI m_healthText;   //ヘルステキスト
    /// <summary>
    /// Entry i pairs with GameData.m_healthThreshold[i]; both Update and _UpdateHealth index the
    /// two arrays with the same loop counter.
    /// </summary>
    [Header("ヘルス設定")]
    [SerializeField]
    private HealthParam[] m_healthParams;   //ヘルス設定

    //ファイル
    [Header("ファイル項目プレハブ")]
    [SerializeField]
    private GameObject m_filePrefab;                                //ファイル項目プレハブ
    [Header("ファイル項目親オブジェクト")]
    [SerializeField]
    private Transform m_fileParent;                                 //ファイル項目親オブジェクト
    [Header("ファイルスクロール矩形")]
    [SerializeField]
    private ScrollRect m_fileScrollRect;                            //ファイルスクロール矩形
    [Header("ファイル項目色(通常時)")]
    [SerializeField]
    private Color m_fileColorNormal;                                //ファイル項目色(通常時)
    [Header("ファイル項目色(選択時)")]
    [SerializeField]
    private Color m_fileColorSelect;                                //ファイル項目色(選択時)
    /// <summary>
    /// Order sets both the display order and the shown number (index + 1). m_selectedFileId indexes
    /// this list and m_menuFiles in parallel.
    /// </summary>
    [Header("ファイルの登録リスト")]
    [SerializeField]
    private List<int> m_fileIdList;                                 //表示するファイル番号のリスト

    //構造体-------------------------------

    /// <summary>
    /// メニューカテゴリー
    /// </summary>
    public enum MenuCategory
    {
        /// <summary>
        /// Values are compared with category ids cast from m_categoryParams indices, so this order
        /// must match the order of m_categoryParams.
        /// </summary>
        Inventory,          //持ち物
        File,               //ファイル
        Map                 //マップ
    }

    /// <summary>
    /// メニュー状態
    /// </summary>
    public enum MenuState
    {
        Inventory,          //持ち物ステート
        File,               //ファイルステート
        Map,                //マップステート
        /// <summary>
        /// Has no tab of its own. It is entered from the inventory, and closing it returns the menu
        /// to Inventory.
        /// </summary>
        ItemContextMenu     //アイテムコンテキストメニュー
    }

    /// <summary>
    /// カテゴリー設定
    /// </summary>
    [System.Serializable]
    public class CategoryParam
    {
        public Image m_categoryImage;                   //カテゴリー画像
        public TextMeshProUGUI m_categoryText;                 //カテゴリーテキスト
        public NsButton m_categoryButton;               //カテゴリーボタン
        public RectTransform m_categoryBar;             //カテゴリーバー
        public CanvasGroup m_categoryButtonCanvasGroup; //カテゴリーボタンカンバスグループ
        public CanvasGroup m_categoryTextCanvasGroup;   //カテゴリーテキストカンバスグループ
        /// <summary>
        /// Active only for the selected tab. The File and Map tabs may switch it or the help object
        /// off again after selection.
        /// </summary>
        public GameObject m_categoryObj;                //カテゴリーオブジェクト
        public GameObject m_helpObj;                    //ヘルプオブジェクト
    }

    /// <summary>
    /// ヘルス設定
    /// </summary>
    [System.Serializable]
    public class HealthParam
    {
        public Color m_healthColor;         //ヘルス色
        public string m_healthLabel;        //ヘルスラベル
        public float m_baseAlpha;           //背景アルファ
        /// <summary>
        /// Update and _UpdateHealth compute alpha as m_baseAlpha + sin(realtimeSinceStartup *
        /// m_alphaPeriod) * m_alphaAmplitude.
        /// </summary>
        public float m_alphaAmplitude;      //アルファ幅
        /// <summary>
        /// Multiplies real time inside the sine, so a larger value makes the pulse faster.
        /// </summary>
        public float m_alphaPeriod;         //アルファ周期
    }

    /// <summary>
    /// メニューアイテム項目
    /// </summary>
    public class MenuItemIcon
    {
        public GameObject m_iconObj;            //アイテムアイコンオブジェクト
        public NsButton m_button;                //アイテムアイコンボタン
        public Image m_baseImage;               //アイテムアイコン土台画像
        public Image m_iconImage;               //アイテムアイコン画像
        public GameObject m_selectCursorObj;    //アイテム選択カーソルオブジェクト
        public GameObject m_numObj;             //アイテム数オブジェクト
        public TextMeshProUGUI m_numText;              //アイテム数テキスト
        /// <summary>
        /// Null in 2D mode or when the item's database entry has no model; every use checks it
        /// before touching it.
        /// </summary>
        public GameObject m_itemModel;          //アイテムモデルオブジェクト
        /// <summary>
        /// Either a key from PlayerData.m_items or a ticket id in the ticket range; used to look up
        /// the item database.
        /// </summary>
        public int m_itemId;                    //アイテムID
    }

    /// <summary>
    /// メニューファイル項目
    /// </summary>
    public class MenuFile
    {
        public GameObject m_fileObj;            //ファイルアイコンオブジェクト
        public NsButton m_button;                //ファイルアイコンボタン
        public Image m_image;                   //ファイルアイコン画像
        public TextMeshProUGUI m_nameText;             //ファイル名テキスト
    }


    //メンバー-----------------------------
    private bool m_nowFading;                                   //フェード中
    /// <summary>
    /// When true, the next selection handler skips its cursor sound and then clears the flag. It is
    /// set before selections made by code, so only user moves make a sound.
    /// </summary>
    private bool m_skipCursorSeFlag;                            //カーソル移動のSkip判定
    /// <summary>
    /// Set by Show, so the DecideCategory call inside Show does not play the tab sound.
    /// </summary>
    private bool m_skipCursorSeFlagTab;                         //タブ移動のSkip判定
    /// <summary>
    /// -1 while closed, so the first DecideCategory after opening never returns early.
    /// </summary>
    private int m_selectedCategoryId;                           //選択中のカテゴリー
    /// <summary>
    /// Index into m_menuItemIcons, where regular items come first and held tickets follow.
    /// </summary>
    private int m_selectedItemIconId;                           //選択中のアイテムアイコン
    /// <summary>
    /// Index into m_fileIdList and m_menuFiles. _SetupFiles reads it, so it must be valid before
    /// that call.
    /// </summary>
    private int m_selectedFileId;                               //選択中のファイル
    public bool IsShowing { get; private set; }                 //メニューが表示中か
    private bool m_nowFadingItemContextMenu;                    //アイテムコンテキストメニューフェード中
    /// <summary>
    /// Set during the dim-and-restore flash of an unusable item; Update handles no input until the
    /// flash ends.
    /// </summary>
    private bool m_nowSelectDisableItem;                        //使用できないアイテムの選択アニメーション中
    /// <summary>
    /// First step of the tutorial hand-off: Update opens the tutorial on the next idle frame and
    /// moves the request to m_showInventoryTutorial.
    /// </summary>
    private bool m_reserveInventoryTutorial;                    //持ち物画面のチュートリアル予約
    /// <summary>
    /// Second step: once the tutorial is closed, Update gives focus back to the selected item icon.
    /// </summary>
    private bool m_showInventoryTutorial;                       //持ち物画面のチュートリアル表示予約
    private MenuState m_state;                                  //メニュー状態
    private List<MenuItemIcon> m_menuItemIcons;                 //メニューアイテム一覧
    /// <summary>
    /// Cached once in Start for positioning and scaling the context menu.
    /// </summary>
    private RectTransform m_itemContextMenuRectTransform;       //アイテムコンテキストメニューのRectTransform
    private List<MenuFile> m_menuFiles;                         //メニューファイル一覧

    /// <summary>
    /// 初期処理
    /// </summary>
    private void Start()
    {
        // The lists must exist before _Init, because _Init clears them.
        m_menuItemIcons = new List<MenuItemIcon>();
        m_menuFiles = new List<MenuFile>();
        m_itemContextMenuRectTransform = m_itemContextMenuObj.GetComponent<RectTransform>();
        // Leaves the menu hidden and this component disabled until Show.
        _Init();
    }

    //処理================================

    /// <summary>
    /// 初期化
    /// </summary>
    private void _Init()
    {
        //カテゴリー
        foreach (CategoryParam param in m_categoryParams)
        {
            // Running tweens are killed first, so that tweens from a previous opening cannot
            // overwrite the reset values below.
            param.m_categoryBar.DOKill();
            param.m_categoryButtonCanvasGroup.DOKill();
            param.m_categoryTextCanvasGroup.DOKill();
            param.m_categoryText.DOKill();
            param.m_categoryImage.sprite = m_categoryImageDeselect;
            param.m_categoryText.fontSize = CATEGORY_TEXT_SIZE_DESELECT;
            // Tab buttons stay disabled until _ShowEnd, after the fade-in.
            param.m_categoryButton.interactable = false;
            param.m_categoryBar.SetLocalScaleX(0);
            param.m_categoryButtonCanvasGroup.alpha = CATEGORY_BUTTON_ALPHA;
            param.m_categoryTextCanvasGroup.alpha = CATEGORY_TEXT_ALPHA;
            param.m_categoryObj.SetActive(false);
            param.m_helpObj.SetActive(false);
        }

        //アイテム
        foreach (Transform child in m_itemIconParent) Destroy(child.gameObject);
        // The 3D view, 2D view and menu camera are off until the inventory tab or an item
        // selection turns them on.
        m_itemGraphicObj3D.gameObject.SetActive(false);
        m_itemGraphicObj2D.gameObject.SetActive(false);
        m_menuCameraObj.SetActive(false);
        // Models are destroyed here too, because they live under a different parent from the
        // icons.
        foreach (Transform child in m_itemModelParent) Destroy(child.gameObject);
        m_menuItemIcons.Clear();
        m_itemContextMenuBlockObj.SetActive(false);
        m_itemContextMenuObj.SetActive(false);
        m_itemContextMenuCanvasGroup.interactable = false;
        m_itemContextMenuCanvasGroup.alpha = 0;
        // Collapsed width, so that _OpenItemContextMenu can grow it from 0.
        m_itemContextMenuRectTransform.SetLocalScaleX(0);

        //ファイル
        foreach (Transform child in m_fileParent) Destroy(child.gameObject);
        m_menuFiles.Clear();

        //メイン
        m_canvasGroup.alpha = 0;
        m_canvas.SetActive(false);
        m_nowFading = false;
        m_skipCursorSeFlag = false;
        m_skipCursorSeFlagTab = false;
        // -1 marks no selection. Show computes the real item and file indices before building the
        // lists.
        m_selectedCategoryId = -1;
        m_selectedItemIconId = -1;
        m_selectedFileId = -1;
        m_nowFadingItemContextMenu = false;
        m_nowSelectDisableItem = false;
        IsShowing = false;
        TemporaryData.Instance.m_isMenu = false;

        // Disabling the component stops Update from running while the menu is closed; Show enables
        // it again.
        enabled = false;
    }

    /// <summary>
    /// 更新
    /// </summary>
    private void Update()
    {
        // Update still runs during fades, but does nothing unless the menu is showing.
        if (IsShowing)
        {
            //ヘルスのアニメーション
            if (m_state == MenuState.Inventory || m_state == MenuState.ItemContextMenu)
            {
                // Uses the first threshold, in array order, that is at or above the current
                // health, and the health parameters at the same index. Only alpha is animated
                // here; _UpdateHealth has already set the color.
                for (int i = 0; i < GameData.Instance.m_healthThreshold.Length; i++)
                {
                    if (PlayerData.Instance.m_health <= GameData.Instance.m_healthThreshold[i])
                    {
                        // For example, base 0.5 and amplitude 0.2 make alpha swing between 0.3 and
                        // 0.7.
                        float alpha = m_healthParams[i].m_baseAlpha + Mathf.Sin(Time.realtimeSinceStartup * m_healthParams[i].m_alphaPeriod) * m_healthParams[i].m_alphaAmplitude;
                        m_healthBase.color = new Color(m_healthBase.color.r, m_healthBase.color.g, m_healthBase.color.b, alpha);
                        break;
                    }
                }
            }

            // Tutorial hand-off and input are handled only when no canvas fade, context menu fade,
            // unusable-item flash or detailed tutorial is in progress.
            if (!m_nowFading &&
                !m_nowSelectDisableItem &&
                !m_nowFadingItemContextMenu &&
                !UITutorialDetail.Instance.IsShowing)
            {
                // Returns right after opening the tutorial, so the same frame's input cannot also
                // act on the menu behind it.
                if (m_reserveInventoryTutorial)
                {
                    m_reserveInventoryTutorial = false;
                    m_showInventoryTutorial = true;
                    UITutorialDetail.Instance.Show(UITutorialDetail.TutorialDetailType.Inventory, false);
                    return;
                }

                // Runs once the tutorial is closed. It only checks regular items before restoring
                // focus to the selected icon.
                if (m_showInventoryTutorial)
                {
                    m_showInventoryTutorial = false;
                    if (PlayerData.Instance.m_items.Count > 0) UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(m_menuItemIcons[m_selectedItemIconId].m_iconObj);

                }

                switch (m_state)
                {
                    case MenuState.Inventory:
                    case MenuState.File:
                    case MenuState.Map:
                        // Passing an out-of-range id is fine: DecideCategory wraps it, so
                        // "previous" from the first tab goes to the last one.
                        if (NsInputManager.Instance.GetButtonDown("UIPrevTab")) DecideCategory(m_selectedCategoryId - 1);
                        else if (NsInputManager.Instance.GetButtonDown("UINextTab")) DecideCategory(m_selectedCategoryId + 1);
                        else
                        {
                            //メニューを閉じる
                            if (NsInputManager.Instance.GetButtonDown("Menu") || NsInputManager.Instance.GetButtonDown("UICancel"))
                            {
                                Hide();
                                return;
                            }
                        }

                        //File、Map画面を閉じる
                        if (NsInputManager.Instance.GetControllerKind() == NsInputManager.ControllerKind.MOUSE_KEYBOARD)
                        {
                            // If a tab change happened above, m_state already holds the new tab
                            // here. With mouse and keyboard, the same key that opened File or Map
                            // closes the menu.
                            if (m_state == MenuState.File && NsInputManager.Instance.GetButtonDown("File"))
                            {
                                Hide();
                                return;
                            }
                            else if (m_state == MenuState.Map && NsInputManager.Instance.GetButtonDown("Map"))
                            {
                                Hide();
                                return;
                            }
                        }
                        break;
                    case MenuState.ItemContextMenu:
                        // Cancel closes only the context menu, while the Menu button below closes
                        // the whole menu straight from the context menu.
                        if (NsInputManager.Instance.GetButtonDown("UICancel"))
                        {
                            AudioManager.Instance.PlayPresetSe(AudioManager.PresetSeType.Cancel);
                            _CloseItemContextMenu();
                            return;
                        }
                        else if (NsInputManager.Instance.GetButtonDown("Menu"))
                        {
                            Hide();
                            return;
                        }
                        break;
                }
            }
        }
    }

    /// <summary>
    /// 表示
    /// </summary>
    public void Show(int categoryId)
    {
        // Player, camera and pause-menu control stay locked until _HideEnd releases all three.
        TemporaryData.Instance.SetControlLock(TemporaryData.ControlLockType.PLAYER);
        TemporaryData.Instance.SetControlLock(TemporaryData.ControlLockType.CAMERA);
        TemporaryData.Instance.SetControlLock(TemporaryData.ControlLockType.PAUSE_MENU);
        AudioManager.Instance.PauseAllSeAndVoice();
        // Time scale drops to 0, so every tween in this class uses SetUpdate(true) to run on
        // unscaled time; otherwise none of them would advance.
        TimeController.Instance.ChangeTimeScale(0, 0);
        m_canvas.SetActive(true);

        m_nowFading = true;
        VolumeController.Instance.SetBlur(4, m_fadeTime, Ease.Linear, true);
        // The other overlays fade out in half the menu fade time and come back the same way in
        // Hide.
        UICaptionAndChoices.Instance.SetVisible(false, m_fadeTime * 0.5f);
        UIItemSimple.Instance.SetVisible(false, m_fadeTime * 0.5f);
        UITutorialSimple.Instance.SetVisible(false, m_fadeTime * 0.5f);
        // The menu buttons are made interactable in _ShowEnd, only after this fade has finished.
        m_canvasGroup.DOFade(1, m_fadeTime).SetUpdate(true).OnComplete(() => _ShowEnd());
        IsShowing = true;
        // Both sound-skip flags are set, so neither the first tab choice nor the first icon or
        // file selection made by code plays a cursor sound.
        m_skipCursorSeFlag = true;
        m_skipCursorSeFlagTab = true;

        TemporaryData.Instance.m_isMenu = true;
        enabled = true;

        // Reopens on the last item chosen; a negative latest id means none has been chosen yet.
        if (PlayerData.Instance.m_latestItemId >= 0)
        {
            // Tickets sit after all regular items, so their index comes from counting held tickets
            // instead of searching m_items.
            if (TICKET_ITEM_ID_BEGIN <= PlayerData.Instance.m_latestItemId && PlayerData.Instance.m_latestItemId <= TICKET_ITEM_ID_END)
            {
                // Counts held tickets up to and including the latest one. With 5 regular items,
                // tickets 7 and 9 held and latest 9, the count is 2, giving index 5 + 2 - 1 = 6.
                // If the latest ticket is not held, every held ticket is counted, which lands on
                // the last ticket icon.
                int overCount = 0;
                for (int i = TICKET_ITEM_ID_BEGIN; i <= TICKET_ITEM_ID_END; i++)
                {
                    if (SystemData.Instance.m_variables[i] > 0)
                    {
                        overCount++;
                        if (i == PlayerData.Instance.m_latestItemId) break;
                    }
                }
                if (overCount > 0) m_selectedItemIconId = PlayerData.Instance.m_items.Count + overCount - 1;
                else m_selectedItemIconId = 0;
            }
            else
            {
                // FindIndex returns -1 when the item is no longer owned, and the next line falls
                // back to the first icon.
                m_selectedItemIconId = PlayerData.Instance.m_items.FindIndex(x => x.Key == PlayerData.Instance.m_latestItemId);
                if (m_selectedItemIconId < 0) m_selectedItemIconId = 0;
            }
        }
        else m_selectedItemIconId = 0;

        if (PlayerData.Instance.m_latestFileId >= 0)
        {
            // Same fallback for files: a file id missing from m_fileIdList selects the first
            // entry.
            m_selectedFileId = m_fileIdList.FindIndex(x => x == PlayerData.Instance.m_latestFileId);
            if (m_selectedFileId < 0) m_selectedFileId = 0;
        }
        else m_selectedFileId = 0;
        // Must come after the index calculation: _SetupFiles colors m_menuFiles[m_selectedFileId],
        // and DecideCategory focuses icons by m_selectedItemIconId.
        _UpdateHealth();
        // Built with buttons disabled; _ShowEnd enables them after the fade.
        _SetupItems(false);
        _SetupFiles();

        //カテゴリー決定
        DecideCategory(categoryId);


        //コンテキスト処理
        if (categoryId == (int)MenuCategory.File)
        {
            //ファイル
            //すでにファイルが存在しているならフェード
            UIFile.Instance.BeginMenuFade(m_fadeTime);
        }
        else if (categoryId == (int)MenuCategory.Map)
        {
            //マップ
            //すでにマップが存在しているならフェード
            UIMap.Instance.BeginMenuFade(m_fadeTime);
        }
    }

    /// <summary>
    /// 表示後処理
    /// </summary>
    private void _ShowEnd()
    {
        // Re-enables every generated button once the canvas is fully visible.
        TemporaryData.Instance.ShowMouseCursor(true);
        m_nowFading = false;
        foreach (CategoryParam param in m_categoryParams) param.m_categoryButton.interactable = true;
        foreach (MenuItemIcon menuIcon in m_menuItemIcons) menuIcon.m_button.interactable = true;
        foreach (MenuFile menuFile in m_menuFiles) menuFile.m_button.interactable = true;
    }

    /// <summary>
    /// 非表示
    /// </summary>
    public void Hide()
    {
        // Buttons are disabled before fading out, so nothing can be clicked or selected during the
        // fade, and m_nowFading blocks Update input.
        TemporaryData.Instance.ShowMouseCursor(false);
        m_nowFading = true;
        foreach (CategoryParam param in m_categoryParams) param.m_categoryButton.interactable = false;
        foreach (MenuItemIcon menuIcon in m_menuItemIcons) menuIcon.m_button.interactable = false;
        foreach (MenuFile menuFile in m_menuFiles) menuFile.m_button.interactable = false;
        m_itemContextMenuCanvasGroup.interactable = false;
        VolumeController.Instance.ResetBlur(m_fadeTime, Ease.Linear, true);
        UICaptionAndChoices.Instance.SetVisible(true, m_fadeTime * 0.5f);
        UIItemSimple.Instance.SetVisible(true, m_fadeTime * 0.5f);
        UITutorialSimple.Instance.SetVisible(true, m_fadeTime * 0.5f);

        // Only File and Map have separate views that must close with the menu.
        switch (m_state)
        {
            case MenuState.File:
                UIFile.Instance.HideFileFromMenu(m_fadeTime);
                break;
            case MenuState.Map:
                UIMap.Instance.HideMapFromMenu(m_fadeTime);
                break;
        }
        // _HideEnd releases the locks and resets everything once this fade has finished.
        m_canvasGroup.DOFade(0, m_fadeTime).SetUpdate(true).OnComplete(() => _HideEnd());
    }

    /// <summary>
    /// 非表示後処理
    /// </summary>
    private void _HideEnd()
    {
        // Locks are released before _Init, and time and audio resume only after the reset, so no
        // gameplay frame runs with half-reset menu state.
        TemporaryData.Instance.ResetControlLock(TemporaryData.ControlLockType.PLAYER);
        TemporaryData.Instance.ResetControlLock(TemporaryData.ControlLockType.CAMERA);
        TemporaryData.Instance.ResetControlLock(TemporaryData.ControlLockType.PAUSE_MENU);
        _Init();
        TimeController.Instance.ChangeTimeScale(1, 0);
        AudioManager.Instance.ResumeAllSeAndVoice();
    }

    /// <summary>
    /// カテゴリー選択
    /// </summary>
    public void DeselectCategory()
    {
        // Focuses the stored item or file for the current tab again. It does nothing for Map, or
        // when there are no regular items.
        switch ((MenuCategory)m_selectedCategoryId)
        {
            case MenuCategory.Inventory:
                if (PlayerData.Instance.m_items.Count <= 0) return;
                UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(m_menuItemIcons[m_selectedItemIconId].m_iconObj);
                break;
            case MenuCategory.File:
                UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(m_menuFiles[m_selectedFileId].m_fileObj);
                break;
        }
    }

    /// <summary>
    /// カテゴリー決定
    /// </summary>
    public void DecideCategory(int id)
    {
        // Compared before wrapping, so only an in-range repeat of the current tab is ignored.
        if (m_selectedCategoryId == id) return;
        // The first call after Show consumes the flag silently; later tab changes play the cursor
        // sound.
        if (m_skipCursorSeFlagTab) m_skipCursorSeFlagTab = false;
        else AudioManager.Instance.PlayPresetSe(AudioManager.PresetSeType.Cursor);
        // The icon or file selection that follows is done by code, so its cursor sound is skipped.
        m_skipCursorSeFlag = true;

        // Wraps both ways: -1 becomes the last tab, and Length becomes 0.
        if (id < 0) id = m_categoryParams.Length - 1;
        else if (id >= m_categoryParams.Length) id = 0;
        m_selectedCategoryId = id;

        // Every tab is restyled, with its old tweens killed first, so quick repeated switching
        // never leaves a tab halfway between the two looks.
        for (int i = 0; i < m_categoryParams.Length; i++)
        {
            m_categoryParams[i].m_categoryBar.DOKill();
            m_categoryParams[i].m_categoryButtonCanvasGroup.DOKill();
            m_categoryParams[i].m_categoryTextCanvasGroup.DOKill();
            m_categoryParams[i].m_categoryText.DOKill();
            if (i == id)
            {
                // The selected tab's button is white in all states, so hovering or pressing it
                // shows no change.
                ColorBlock colorsNomal = new ColorBlock
                {
                    normalColor = Color.white,
                    highlightedColor = Color.white,
                    pressedColor = Color.white,
                    selectedColor = Color.white,
                    disabledColor = Color.white,
                    colorMultiplier = 1.0f,
                    fadeDuration = SCROLL_MOVE_TIME
                };
                m_categoryParams[i].m_categoryButton.colors = colorsNomal;
                m_categoryParams[i].m_categoryImage.sprite = m_categoryImageSelect;
                m_categoryParams[i].m_categoryText.DOFontSize(CATEGORY_TEXT_SIZE_SELECT, SCROLL_MOVE_TIME).SetEase(Ease.OutBack).SetUpdate(true);
                m_categoryParams[i].m_categoryBar.DOScaleX(1, 0.5f).SetEase(Ease.OutBack).SetUpdate(true);
                m_categoryParams[i].m_categoryButtonCanvasGroup.DOFade(1, SCROLL_MOVE_TIME).SetUpdate(true);
                m_categoryParams[i].m_categoryTextCanvasGroup.DOFade(1, SCROLL_MOVE_TIME).SetUpdate(true);
                m_categoryParams[i].m_categoryObj.SetActive(true);
                m_categoryParams[i].m_helpObj.SetActive(true);
            }
            else
            {
                // Unselected tabs are gray when normal or disabled, light gray when highlighted or
                // selected, and white when pressed.
                ColorBlock colorsDisable = new ColorBlock();
                colorsDisable.normalColor = Color.gray;
                colorsDisable.highlightedColor = new Color(CATEGORY_BUTTON_ALPHA, CATEGORY_BUTTON_ALPHA, CATEGORY_BUTTON_ALPHA, 1);
                colorsDisable.pressedColor = Color.white;
                colorsDisable.selectedColor = new Color(CATEGORY_BUTTON_ALPHA, CATEGORY_BUTTON_ALPHA, CATEGORY_BUTTON_ALPHA, 1);
                colorsDisable.normalColor = Color.gray;
                colorsDisable.disabledColor = Color.gray;
                colorsDisable.colorMultiplier = 1.0f;
                colorsDisable.fadeDuration = SCROLL_MOVE_TIME;
                m_categoryParams[i].m_categoryButton.colors = colorsDisable;
                m_categoryParams[i].m_categoryImage.sprite = m_categoryImageDeselect;
                m_categoryParams[i].m_categoryText.DOFontSize(CATEGORY_TEXT_SIZE_DESELECT, SCROLL_MOVE_TIME).SetEase(Ease.OutBack).SetUpdate(true);
                m_categoryParams[i].m_categoryBar.DOScaleX(0, 0.5f).SetEase(Ease.OutBack).SetUpdate(true);
                m_categoryParams[i].m_categoryButtonCanvasGroup.DOFade(CATEGORY_BUTTON_ALPHA, SCROLL_MOVE_TIME).SetUpdate(true);
                m_categoryParams[i].m_categoryTextCanvasGroup.DOFade(CATEGORY_TEXT_ALPHA, SCROLL_MOVE_TIME).SetUpdate(true);
                m_categoryParams[i].m_categoryObj.SetActive(false);
                m_categoryParams[i].m_helpObj.SetActive(false);
            }
        }

        // m_state still names the previous tab here, so its File or Map view is closed before the
        // new tab is set up.
        if (m_state == MenuState.File)
        {
            UIFile.Instance.EndFileFromMenu();
        }
        else if (m_state == MenuState.Map)
        {
            UIMap.Instance.EndMapFromMenu();
        }
        // Turned off for every tab; the inventory case below turns it back on in 3D mode.
        m_menuCameraObj.SetActive(false);

        //ボタン選択解除、無理やり
        UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(null);

        // id has already been wrapped into range, so the cast matches an existing category as long
        // as the enum order follows m_categoryParams.
        switch ((MenuCategory)id)
        {
            case MenuCategory.Inventory:
                //持ち物
                m_state = MenuState.Inventory;
                // In 2D mode the item image is shown by _SetupItems and SelectItemIcon instead.
                if (!m_itemMode2D)
                {
                    m_itemGraphicObj3D.gameObject.SetActive(true);
                    m_menuCameraObj.SetActive(true);
                }
                // Same held-ticket check as in _SetupItems; icons exist if there are regular items
                // or any ticket.
                bool hasTicket = false;
                for (int i = TICKET_ITEM_ID_BEGIN; i <= TICKET_ITEM_ID_END; i++)
                {
                    if (SystemData.Instance.m_variables[i] > 0)
                    {
                        hasTicket = true;
                        break;
                    }
                }

                //チュートリアルの処理
                if (SystemData.Instance.m_switches[TUTORIAL_DETAIL_SYSTEM_SWITCH_ID] == false)
                {
                    // The switch is set and system data is marked for update right away, so the
                    // tutorial is reserved only once.
                    SystemData.Instance.m_switches[TUTORIAL_DETAIL_SYSTEM_SWITCH_ID] = true;
                    TemporaryData.Instance.m_isUpdateSystemData = true;
                    m_reserveInventoryTutorial = true;
                    if ((PlayerData.Instance.m_items.Count > 0) || hasTicket)
                    {
                        // Selects the icon and then clears the selection, so nothing has focus
                        // until Update restores it after the tutorial.
                        UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(m_menuItemIcons[m_selectedItemIconId].m_iconObj);
                        UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(null);
                    }
                }
                else
                {
                    if ((PlayerData.Instance.m_items.Count > 0) || hasTicket)
                    {
                        UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(m_menuItemIcons[m_selectedItemIconId].m_iconObj);
                    }
                }
                break;
            case MenuCategory.File:
                //ファイル
                m_state = MenuState.File;
                // The selected file is focused and scrolled to the middle of the list.
                UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(m_menuFiles[m_selectedFileId].m_fileObj);
                m_fileScrollRect.ScrollToCentering(m_menuFiles[m_selectedFileId].m_fileObj);
                m_categoryParams[m_selectedCategoryId].m_helpObj.SetActive(false);
                break;
            case MenuCategory.Map:
                //マップ
                m_state = MenuState.Map;
                // The category object and help stay visible only if ShowMapFromMenu returns false.
                if (UIMap.Instance.ShowMapFromMenu())
                {
                    m_categoryParams[m_selectedCategoryId].m_categoryObj.SetActive(false);
                    m_categoryParams[m_selectedCategoryId].m_helpObj.SetActive(false);
                }
                break;
        }
    }

    /// <summary>
    /// アイテムのセットアップ
    /// </summary>
    private void _SetupItems(bool interactable)
    {
        // Rebuilds from scratch: icons and models from an earlier build are destroyed and the list
        // is cleared.
        foreach (Transform child in m_itemIconParent) Destroy(child.gameObject);
        foreach (Transform child in m_itemModelParent) Destroy(child.gameObject);
        m_menuItemIcons.Clear();
        bool hasTicket = false;

        for (int i = TICKET_ITEM_ID_BEGIN; i <= TICKET_ITEM_ID_END; i++)
        {
            if (SystemData.Instance.m_variables[i] > 0)
            {
                hasTicket = true;
                break;
            }
        }

        // With neither regular items nor tickets, no icons are built; the no-item branch below
        // runs instead.
        if (PlayerData.Instance.m_items.Count > 0 || hasTicket)
        {
            m_itemDescriptionText.gameObject.SetActive(true);
            if (m_itemMode2D) m_itemGraphicObj2D.gameObject.SetActive(true);
            // Regular items come first, in PlayerData.m_items order. The context menu's "use" code
            // relies on this order to map an icon index to an m_items entry.
            foreach (DataTable.KeyAndValue item in PlayerData.Instance.m_items)
            {
                MenuItemIcon icon = new MenuItemIcon();
                icon.m_itemId = item.Key;
                icon.m_iconObj = GameObject.Instantiate<GameObject>(m_itemIconPrefab, m_itemIconParent);
                icon.m_button = icon.m_iconObj.GetComponent<NsButton>();
                // False while opening, because _ShowEnd enables buttons later. True when
                // rebuilding inside the open menu.
                icon.m_button.interactable = interactable;
                icon.m_baseImage = icon.m_iconObj.GetComponent<Image>();
                icon.m_iconImage = icon.m_iconObj.transform.Find("icon").GetComponent<Image>();
                icon.m_selectCursorObj = icon.m_iconObj.transform.Find("select_frame").gameObject;
                icon.m_numObj = icon.m_iconObj.transform.Find("num").gameObject;
                icon.m_numText = icon.m_numObj.transform.Find("text").GetComponent<TextMeshProUGUI>();
                // Models are created hidden; SelectItemIcon activates only the selected one.
                if (!m_itemMode2D)
                {
                    if (GameData.Instance.m_itemDB.items[item.Key].model)
                    {
                        icon.m_itemModel = GameObject.Instantiate<GameObject>(GameData.Instance.m_itemDB.items[item.Key].model, m_itemModelParent);
                    }

                    if (icon.m_itemModel) icon.m_itemModel.SetActive(false);
                }

                icon.m_iconImage.sprite = GameData.Instance.m_itemDB.items[item.Key].icon;
                // The count badge appears only for 2 or more; a single item shows no number.
                if (item.Value >= 2)
                {
                    //最後の1つでないなら数を表示
                    icon.m_numObj.SetActive(true);
                    icon.m_numText.SetText("{0}", item.Value);
                }
                else icon.m_numObj.SetActive(false);
                // Each lambda captures its own icon instance, so the handlers always receive the
                // object of the button that fired.
                icon.m_button.onClick.AddListener(() => { DecideItemIcon(icon.m_iconObj); });
                icon.m_iconObj.GetComponent<NsEventTrigger>().m_onSelect.AddListener(() => { SelectItemIcon(icon.m_iconObj); });

                //最後に登録
                m_menuItemIcons.Add(icon);
            }

            // Tickets are added in id order 7 to 9, and only those with a count above 0.
            if (hasTicket)
            {
                for (int i = TICKET_ITEM_ID_BEGIN; i <= TICKET_ITEM_ID_END; i++)
                {
                    //所持中のみ表示
                    if (SystemData.Instance.m_variables[i] > 0)
                    {
                        MenuItemIcon icon = new MenuItemIcon();
                        icon.m_itemId = i;
                        icon.m_iconObj = GameObject.Instantiate<GameObject>(m_itemIconPrefab, m_itemIconParent);
                        icon.m_button = icon.m_iconObj.GetComponent<NsButton>();
                        icon.m_button.interactable = interactable;
                        icon.m_baseImage = icon.m_iconObj.GetComponent<Image>();
                        icon.m_iconImage = icon.m_iconObj.transform.Find("icon").GetComponent<Image>();
                        icon.m_selectCursorObj = icon.m_iconObj.transform.Find("select_frame").gameObject;
                        icon.m_numObj = icon.m_iconObj.transform.Find("num").gameObject;
                        icon.m_numText = icon.m_numObj.transform.Find("text").GetComponent<TextMeshProUGUI>();
                        if (!m_itemMode2D)
                        {
                            if (GameData.Instance.m_itemDB.items[i].model)
                            {
                                icon.m_itemModel = GameObject.Instantiate<GameObject>(GameData.Instance.m_itemDB.items[i].model, m_itemModelParent);
                            }

                            if (icon.m_itemModel) icon.m_itemModel.SetActive(false);
                        }

                        icon.m_iconImage.sprite = GameData.Instance.m_itemDB.items[i].icon;
                        // Ticket counts come from SystemData.m_variables rather than from an
                        // m_items entry.
                        if (SystemData.Instance.m_variables[i] >= 2)
                        {
                            //最後の1つでないなら数を表示
                            icon.m_numObj.SetActive(true);
                            icon.m_numText.SetText("{0}", SystemData.Instance.m_variables[i]);
                        }
                        else icon.m_numObj.SetActive(false);
                        icon.m_button.onClick.AddListener(() => { DecideItemIcon(icon.m_iconObj); });
                        icon.m_iconObj.GetComponent<NsEventTrigger>().m_onSelect.AddListener(() => { SelectItemIcon(icon.m_iconObj); });

                        //最後に登録
                        m_menuItemIcons.Add(icon);
                    }
                }
            }

            // Navigation is wired only after all icons, including tickets, are in the list,
            // because links refer to neighbors by index.
            _SetupItemCursorMove();
        }
        else
        {
            // Empty state: description hidden, name text replaced by the no-item label, and the 2D
            // image cleared.
            m_itemDescriptionText.gameObject.SetActive(false);
            m_itemNameText.SetText(TextManager.Instance.GetText(TextManager.TextCategory.System, NO_ITEM_TEXT_LABEL));
            if (m_itemMode2D)
            {
                m_itemGraphicObj2D.gameObject.SetActive(false);
                m_itemGraphicObj2D.sprite = null;
            }
        }

        //空洞の作成
        for (int i = m_itemIconParent.childCount; i < MAX_ITEM_SLOT; i++)
        {
            // Empty slots are added after the real icons, so child order matches m_menuItemIcons
            // for the first Count children.
            GameObject.Instantiate<GameObject>(m_emptyItemIconPrefab, m_itemIconParent);
        }
    }

    /// <summary>
    /// アイテムアイコンの移動のセットアップ
    /// </summary>
    private void _SetupItemCursorMove()
    {
        //アイテムの十字キー操作
        for (int i = 0; i < m_menuItemIcons.Count; i++)
        {
            // Explicit navigation over a grid of ITEM_ROW_COUNT columns. The iconObj equality
            // checks below are true only when the target is the icon itself, so self-links are
            // skipped.
            Navigation n = new Navigation();
            n.mode = Navigation.Mode.Explicit;

            //左
            if (i % ITEM_ROW_COUNT == 0)
            {
                //一行の始めなら、一行の最後に移動する
                for (int j = 3; j >= 0; j--)
                {
                    // In column 0, left wraps to the last existing icon in the same row. With 6
                    // icons, index 4 tries 7 and 6, then links to 5. With 5 icons it reaches index
                    // 4 itself and leaves no link.
                    if (i + j < m_menuItemIcons.Count)
                    {
                        //チケットが並ぶ位置なら無視
                        if (m_menuItemIcons[i].m_iconObj == m_menuItemIcons[i + j].m_iconObj) break;
                        n.selectOnLeft = m_menuItemIcons[i + j].m_button;
                        break;
                    }
                }
            }
            else
            {
                //チケットが並ぶ位置なら無視
                if (m_menuItemIcons[i].m_iconObj != m_menuItemIcons[i - 1].m_iconObj)
                {
                    // Any other column simply links to the previous index.
                    n.selectOnLeft = m_menuItemIcons[i - 1].m_button;
                }
            }

            //右
            if ((i % ITEM_ROW_COUNT) + 1 >= ITEM_ROW_COUNT || i + 1 >= m_menuItemIcons.Count)
            {
                //チケットが並ぶ位置なら無視
                if (m_menuItemIcons[i].m_iconObj != m_menuItemIcons[i - (i % ITEM_ROW_COUNT)].m_iconObj)
                {
                    //一行の最後なら、一行の始めに移動する
                    n.selectOnRight = m_menuItemIcons[i - (i % ITEM_ROW_COUNT)].m_button;
                }
            }
            else
            {
                //チケットが並ぶ位置なら無視
                if (m_menuItemIcons[i].m_iconObj != m_menuItemIcons[i + 1].m_iconObj)
                {
                    // With 6 icons, index 5 is the last icon, so right wraps to row start 5 - 1 =
                    // 4. Index 3 is the end of row 0 and wraps to 0.
                    n.selectOnRight = m_menuItemIcons[i + 1].m_button;
                }
            }

            //上
            if (i >= ITEM_ROW_COUNT)
            {
                //チケットが並ぶ位置なら無視
                if (m_menuItemIcons[i].m_iconObj != m_menuItemIcons[i - ITEM_ROW_COUNT].m_iconObj)
                {
                    // From row 1 onward, up goes to the same column one row above.
                    n.selectOnUp = m_menuItemIcons[i - ITEM_ROW_COUNT].m_button;
                }
            }
            else
            {
                int offsetIndex = i % ITEM_ROW_COUNT;
                // Start index of the last row. With 6 icons this is 4. With 8 icons it is 8, minus
                // 4 because the last row is full, giving 4.
                int lastLineFirstIndex = (m_menuItemIcons.Count / ITEM_ROW_COUNT) * ITEM_ROW_COUNT;
                if ((m_menuItemIcons.Count % ITEM_ROW_COUNT) == 0) lastLineFirstIndex -= ITEM_ROW_COUNT;
                for (int j = offsetIndex; j >= 0; j--)
                {
                    // From row 0, up wraps to the same column of the last row, or to the nearest
                    // existing icon to its left. With 6 icons, index 3 links up to 5. With a
                    // single row the search reaches the icon itself and leaves no link.
                    if (lastLineFirstIndex + j < m_menuItemIcons.Count)
                    {
                        //チケットが並ぶ位置なら無視
                        if (m_menuItemIcons[i].m_iconObj == m_menuItemIcons[lastLineFirstIndex + j].m_iconObj) break;
                        n.selectOnUp = m_menuItemIcons[lastLineFirstIndex + j].m_button;
                        break;
                    }
                }
            }

            //下
            int offset = i % ITEM_ROW_COUNT;
            int row = i / ITEM_ROW_COUNT;
            int lastRow = m_menuItemIcons.Count / ITEM_ROW_COUNT;
            // lastRow is the zero-based index of the last row: 6 icons give 1, 8 icons give 2 - 1
            // = 1, 3 icons give 0.
            if ((m_menuItemIcons.Count % ITEM_ROW_COUNT) == 0) lastRow -= 1;
            // From the last row, down wraps to the same column in row 0. With only one row neither
            // branch applies, so there is no down link.
            if (lastRow != 0 && lastRow == row)
            {
                //一番下なら一番上に移動する
                //チケットが並ぶ位置なら無視
                if (m_menuItemIcons[i].m_iconObj != m_menuItemIcons[offset].m_iconObj)
                {
                    n.selectOnDown = m_menuItemIcons[offset].m_button;
                }
            }
            else if (lastRow != row)
            {
                // Otherwise down goes to the same column of the next row, or the nearest icon to
                // its left if that row is shorter. With 6 icons, index 3 links down to 5.
                for (int j = offset; j >= 0; j--)
                {
                    if ((row + 1) * ITEM_ROW_COUNT + j < m_menuItemIcons.Count)
                    {
                        //チケットが並ぶ位置なら無視
                        if (m_menuItemIcons[i].m_iconObj == m_menuItemIcons[(row + 1) * ITEM_ROW_COUNT + j].m_iconObj) break;
                        n.selectOnDown = m_menuItemIcons[(row + 1) * ITEM_ROW_COUNT + j].m_button;
                        break;
                    }
                }
            }

            // Each icon's navigation is replaced entirely, so calling this again after removing an
            // icon rewires the whole grid.
            m_menuItemIcons[i].m_button.navigation = n;
        }
    }

    /// <summary>
    /// アイテムの決定処理
    /// </summary>
    public void DecideItemIcon(GameObject obj)
    {
        // Finds the icon by object identity. An object not in the list, such as an empty slot,
        // does nothing.
        for (int i = 0; i < m_menuItemIcons.Count; i++)
        {
            if (m_menuItemIcons[i].m_iconObj == obj)
            {
                // Usable items open the context menu. Others play a buzzer and flash, which blocks
                // input until the flash ends.
                if (_CheckMenuItemUsable(m_menuItemIcons[i].m_itemId))
                {
                    AudioManager.Instance.PlayPresetSe(AudioManager.PresetSeType.Decide);
                    _OpenItemContextMenu();
                }
                else
                {
                    AudioManager.Instance.PlayPresetSe(AudioManager.PresetSeType.Buzzer);
                    _SelectDisableItem(i);
                }
                return;
            }
        }
    }

    /// <summary>
    /// アイテムの選択処理
    /// </summary>
    public void SelectItemIcon(GameObject obj)
    {
        // Restyles every icon on each selection: the match gets the cursor frame, the selected
        // base sprite and its model, and all others are reset.
        for (int i = 0; i < m_menuItemIcons.Count; i++)
        {
            if (m_menuItemIcons[i].m_iconObj == obj)
            {
                if (m_selectedItemIconId != i)
                {
                    // Sound plays only when the selection changes and the skip flag is not set.
                    // The flag is cleared after any matching selection.
                    if (!m_skipCursorSeFlag) AudioManager.Instance.PlayPresetSe(AudioManager.PresetSeType.Cursor);
                    m_selectedItemIconId = i;
                }
                m_skipCursorSeFlag = false;
                m_menuItemIcons[i].m_selectCursorObj.SetActive(true);
                m_menuItemIcons[i].m_baseImage.sprite = m_itemIconBaseSelect;
                if (m_menuItemIcons[i].m_itemModel) m_menuItemIcons[i].m_itemModel.SetActive(true);

                int itemId = m_menuItemIcons[i].m_itemId;
                // Name and description come from the item database keys, looked up in the Item
                // text category.
                m_itemNameText.SetText(TextManager.Instance.GetText(TextManager.TextCategory.Item, GameData.Instance.m_itemDB.items[itemId].nameKey));
                m_itemDescriptionText.gameObject.SetActive(true);
                m_itemDescriptionText.SetText(TextManager.Instance.GetText(TextManager.TextCategory.Item, GameData.Instance.m_itemDB.items[itemId].descriptionKey));

                if (m_itemMode2D)
                {
                    m_itemGraphicObj2D.gameObject.SetActive(true);
                    m_itemGraphicObj2D.sprite = GameData.Instance.m_itemDB.items[itemId].icon;
                }

                // Saved so that the next Show reopens on this item.
                PlayerData.Instance.m_latestItemId = itemId;
            }
            else
            {
                m_menuItemIcons[i].m_selectCursorObj.SetActive(false);
                m_menuItemIcons[i].m_baseImage.sprite = m_itemIconBaseNormal;
                if (m_menuItemIcons[i].m_itemModel) m_menuItemIcons[i].m_itemModel.SetActive(false);
            }
        }
    }

    /// <summary>
    /// メニュー内でアイテムを使用できるか
    /// </summary>
    private bool _CheckMenuItemUsable(int itemId)
    {
        // Only item ids 2, 3 and 4 can be used from the menu; every other id is refused.
        switch (itemId)
        {
            case 2:     //タマゴ
                return true;
            case 3:     //テガミ
                return true;
            case 4:     //ソウコチカズ
                return true;
        }

        return false;
    }

    /// <summary>
    /// アイテムコンテキストメニューを開く
    /// </summary>
    private void _OpenItemContextMenu()
    {
        // The flag blocks Update input until the fade-in callback clears it, and the state switch
        // makes Update handle cancel as closing this menu.
        m_nowFadingItemContextMenu = true;
        m_skipCursorSeFlag = true;
        m_state = MenuState.ItemContextMenu;
        m_itemContextMenuBlockObj.SetActive(true);
        m_itemContextMenuObj.SetActive(true);

        //位置セット
        int x = m_selectedItemIconId % ITEM_ROW_COUNT;
        // Grid position of the selected icon. Index 5 gives column 1, row 1, so with the base
        // (374, -292) the menu sits at (518, -436).
        int y = m_selectedItemIconId / ITEM_ROW_COUNT;
        Vector2 menuBasePos = GetItemContextBasePosition();
        m_itemContextMenuRectTransform.anchoredPosition3D = new Vector3(menuBasePos.x + ITEM_CONTEXT_MENU_MOVE_DIST * x, menuBasePos.y - ITEM_CONTEXT_MENU_MOVE_DIST * y, 0);

        // Starts collapsed and grows to full width with OutBack. Earlier tweens are killed so a
        // quick reopen starts cleanly.
        m_itemContextMenuRectTransform.SetLocalScaleX(0);
        m_itemContextMenuRectTransform.DOKill();
        m_itemContextMenuRectTransform.DOScaleX(1, SCROLL_MOVE_TIME).SetUpdate(true).SetEase(Ease.OutBack);

        m_itemContextMenuCanvasGroup.alpha = 0;
        m_itemContextMenuCanvasGroup.DOKill();
        // The menu becomes interactable and the cancel button gets focus only after the fade-in,
        // so no choice can be made mid-animation.
        m_itemContextMenuCanvasGroup.DOFade(1, SCROLL_MOVE_TIME).SetUpdate(true).OnComplete(() =>
        {
            m_nowFadingItemContextMenu = false;
            m_itemContextMenuCanvasGroup.interactable = true;
            UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(m_itemContextCancelButtonObj);
        });
    }

    /// <summary>
    /// アイテムコンテキストメニューを閉じる
    /// </summary>
    private void _CloseItemContextMenu()
    {
        // Input is blocked and the menu made non-interactable at once, but the state stays
        // ItemContextMenu until the fade-out finishes.
        m_nowFadingItemContextMenu = true;
        m_skipCursorSeFlag = true;
        m_itemContextMenuCanvasGroup.interactable = false;
        m_itemContextMenuCanvasGroup.DOKill();
        m_itemContextMenuCanvasGroup.DOFade(0, SCROLL_MOVE_TIME).SetUpdate(true).OnComplete(() =>
        {
            m_nowFadingItemContextMenu = false;
            // This runs after any item consumption in DecideItemContextMenu, so focus goes to the
            // already updated selected index.
            m_state = MenuState.Inventory;
            m_itemContextMenuBlockObj.SetActive(false);
            m_itemContextMenuObj.SetActive(false);
            // When the last icon was removed, nothing is left to focus, so the selection is
            // cleared.
            if (m_menuItemIcons.Count != 0) UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(m_menuItemIcons[m_selectedItemIconId].m_iconObj);
            else UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(null);
        });
    }

    /// <summary>
    /// 使用できないアイテムを選択したときのアニメーション
    /// </summary>
    private void _SelectDisableItem(int id)
    {
        // Dims the base to 0.75 gray and back, 0.2 seconds in total. Only this sequence clears the
        // blocking flag; the icon sequence below has the same length.
        m_nowSelectDisableItem = true;
        DOTween.Sequence()
            .Append(m_menuItemIcons[id].m_baseImage.DOColor(new Color(CATEGORY_BUTTON_ALPHA, CATEGORY_BUTTON_ALPHA, CATEGORY_BUTTON_ALPHA), SCROLL_MOVE_TIME))
            .Append(m_menuItemIcons[id].m_baseImage.DOColor(new Color(1, 1, 1), SCROLL_MOVE_TIME))
            .SetUpdate(true)
            .OnComplete(() => m_nowSelectDisableItem = false)
            .Play();

        // Flashes the icon image in step with the base, with no callback of its own.
        DOTween.Sequence()
            .Append(m_menuItemIcons[id].m_iconImage.DOColor(new Color(CATEGORY_BUTTON_ALPHA, CATEGORY_BUTTON_ALPHA, CATEGORY_BUTTON_ALPHA), SCROLL_MOVE_TIME))
            .Append(m_menuItemIcons[id].m_iconImage.DOColor(new Color(1, 1, 1), SCROLL_MOVE_TIME))
            .SetUpdate(true)
            .Play();
    }

    /// <summary>
    /// コンテキストメニュー:選択
    /// </summary>
    public void SelectItemContextMenu()
    {
        // The skip flag set by _OpenItemContextMenu silences the selection made by code of the
        // cancel button; later moves play the cursor sound.
        if (!m_skipCursorSeFlag) AudioManager.Instance.PlayPresetSe(AudioManager.PresetSeType.Cursor);
        m_skipCursorSeFlag = false;
    }

    /// <summary>
    /// コンテキストメニュー:決定
    /// </summary>
    public void DecideItemContextMenu(string key)
    {
        // "use" and "cancel" are the keys handled here; any other key does nothing.
        switch (key)
        {
            case "use":
                bool endProcess = true;
                // The icon index is used directly as an index into PlayerData.m_items.
                int itemId = PlayerData.Instance.m_items[m_selectedItemIconId].Key;
                switch (itemId)
                {
                    case 2:     //タマゴ
                        // Refused with a buzzer when health and stamina are both full; the item is
                        // then kept and the menu stays open.
                        if (PlayerData.Instance.IsFullHealth() && PlayerData.Instance.IsFullStamina())
                        {
                            AudioManager.Instance.PlayPresetSe(AudioManager.PresetSeType.Buzzer);
                            endProcess = false;
                        }
                        else
                        {
                            AudioManager.Instance.PlayPresetSe(AudioManager.PresetSeType.Decide);
                            // Recovers through the player control object when one exists;
                            // otherwise health and stamina are raised by their maximums directly.
                            if (TemporaryData.Instance.m_playerControl)
                            {
                                TemporaryData.Instance.m_playerControl.MesRecoveryFullStatus();
                            }
                            else
                            {
                                PlayerData.Instance.AddHealth(GameData.Instance.m_maxHealth);
                                PlayerData.Instance.AddStamina(GameData.Instance.m_maxStamina);
                            }
                            _UpdateHealth();
                            _CloseItemContextMenu();
                        }
                        break;
                    case 3:     //テガミ
                        // Usable only while an object tagged "Chick" exists; otherwise it is
                        // refused and kept.
                        GameObject chickObj = GameObject.FindWithTag("Chick");
                        if (chickObj)
                        {
                            // The achievement is unlocked only when the Steam works object is
                            // present.
                            if (TemporaryData.Instance.m_steamWorksObj)
                            {
                                TemporaryData.Instance.m_steamWorksObj.GetComponent<SteamAchievement>().UnlockAchievement("ACH_E");
                            }
                            AudioManager.Instance.PlayPresetSe(AudioManager.PresetSeType.Decide);
                            // DontRequireReceiver makes the message no error when no component
                            // handles "Appear".
                            chickObj.SendMessage("Appear", SendMessageOptions.DontRequireReceiver);
                            _CloseItemContextMenu();
                        }
                        else
                        {
                            AudioManager.Instance.PlayPresetSe(AudioManager.PresetSeType.Buzzer);
                            endProcess = false;
                        }
                        break;
                    case 4:     //ソウコチカズ
                        AudioManager.Instance.PlayPresetSe(AudioManager.PresetSeType.Decide);
                        // Always succeeds; it sets the player switch and closes the menu.
                        PlayerData.Instance.m_switches[EGG_USE_SWITCH_ID] = true;
                        _CloseItemContextMenu();
                        break;
                }

                //使用に成功したら、アイテム削除処理
                if (endProcess)
                {
                    // Removing the last unit removes its icon, so the grid and selection must be
                    // rebuilt; otherwise only the count badge changes.
                    if (PlayerData.Instance.m_items[m_selectedItemIconId].Value == 1)
                    {
                        PlayerData.Instance.GetItem(PlayerData.Instance.m_items[m_selectedItemIconId].Key, -1);
                        // The icon parent's child at this index is the same icon, because icons
                        // were added first and in list order.
                        Destroy(m_itemIconParent.GetChild(m_selectedItemIconId).gameObject);
                        if (!m_itemMode2D && m_menuItemIcons[m_selectedItemIconId].m_itemModel) Destroy(m_menuItemIcons[m_selectedItemIconId].m_itemModel);
                        m_menuItemIcons.RemoveAt(m_selectedItemIconId);
                        // Keeps the selection in range. Removing the last icon of 3 while it is
                        // selected moves the selection to index 1, and removing the only icon
                        // leaves -1.
                        if (m_selectedItemIconId >= m_menuItemIcons.Count)
                        {
                            m_selectedItemIconId = m_menuItemIcons.Count - 1;
                        }
                        // Neighbors shift after a removal, so every navigation link is rebuilt.
                        _SetupItemCursorMove();
                    }
                    else
                    {
                        PlayerData.Instance.GetItem(PlayerData.Instance.m_items[m_selectedItemIconId].Key, -1);
                        // The badge is hidden once only one unit remains, matching the rule in
                        // _SetupItems.
                        if (PlayerData.Instance.m_items[m_selectedItemIconId].Value == 1) m_menuItemIcons[m_selectedItemIconId].m_numObj.SetActive(false);
                        else m_menuItemIcons[m_selectedItemIconId].m_numText.SetText("{0}", PlayerData.Instance.m_items[m_selectedItemIconId].Value);
                    }

                    //アイテム合計が0個なら
                    if (m_menuItemIcons.Count == 0)
                    {
                        // Rebuilt with interactable buttons, since the menu is already open; this
                        // shows the no-item state.
                        _SetupItems(true);
                    }
                }
                break;
            case "cancel":
                // Cancel plays the decide sound, not the cancel sound used by the Cancel input in
                // Update.
                AudioManager.Instance.PlayPresetSe(AudioManager.PresetSeType.Decide);
                _CloseItemContextMenu();
                break;
        }
    }

    /// <summary>
    /// ヘルス表示の更新
    /// </summary>
    private void _UpdateHealth()
    {
        // Unlike Update, this sets the full color and the label text, not only alpha. Show calls
        // it before opening, and the egg calls it after healing.
        for (int i = 0; i < GameData.Instance.m_healthThreshold.Length; i++)
        {
            if (PlayerData.Instance.m_health <= GameData.Instance.m_healthThreshold[i])
            {
                float alpha = m_healthParams[i].m_baseAlpha + Mathf.Sin(Time.realtimeSinceStartup * m_healthParams[i].m_alphaPeriod) * m_healthParams[i].m_alphaAmplitude;
                m_healthBase.color = new Color(m_healthParams[i].m_healthColor.r, m_healthParams[i].m_healthColor.g, m_healthParams[i].m_healthColor.b, alpha);
                m_healthText.SetText(TextManager.Instance.GetText(TextManager.TextCategory.System, m_healthParams[i].m_healthLabel));
                break;
            }
        }
    }

    /// <summary>
    /// ファイルのセットアップ
    /// </summary>
    private void _SetupFiles()
    {
        // Rebuilds the list: old entries are destroyed and the list is cleared.
        foreach (Transform child in m_fileParent) Destroy(child.gameObject);
        m_menuFiles.Clear();

        //サイズ設定
        RectTransform fileParentRectTransform = m_fileParent.GetComponent<RectTransform>();
        // Scrolls the content back to the top and sizes it to hold every entry. 12 entries with a
        // prefab height of 60 make it 720 tall.
        fileParentRectTransform.anchoredPosition = Vector2.zero;
        fileParentRectTransform.sizeDelta = new Vector2(fileParentRectTransform.sizeDelta.x, m_filePrefab.GetComponent<RectTransform>().sizeDelta.y * m_fileIdList.Count);

        for (int i = 0; i < m_fileIdList.Count; i++)
        {
            MenuFile menuFile = new MenuFile();
            menuFile.m_fileObj = GameObject.Instantiate<GameObject>(m_filePrefab, m_fileParent);
            RectTransform fileRectTransform = menuFile.m_fileObj.GetComponent<RectTransform>();
            // Entries are stacked top-down by their own size. With height 60, index 0 is centered
            // at y -30 and index 2 at y -150.
            fileRectTransform.anchoredPosition = new Vector2(-fileRectTransform.rect.width * 0.5f, -fileRectTransform.rect.height * 0.5f - (fileRectTransform.rect.height * i));
            menuFile.m_button = menuFile.m_fileObj.GetComponent<NsButton>();
            menuFile.m_button.interactable = true;
            menuFile.m_image = menuFile.m_fileObj.GetComponent<Image>();
            menuFile.m_nameText = menuFile.m_fileObj.transform.Find("text").GetComponent<TextMeshProUGUI>();
            // Numbers 1 to 9 get an extra leading space, so their label text lines up with
            // two-digit numbers.
            if (i < 9)
            {
                // Files the player does not have show a dashed placeholder name instead of their
                // database name.
                if (PlayerData.Instance.m_files.Contains(m_fileIdList[i]))
                {
                    menuFile.m_nameText.SetText("<b> {0}.</b> " + TextManager.Instance.GetText(TextManager.TextCategory.File, GameData.Instance.m_fileDB.files[m_fileIdList[i]].nameKey), i + 1);
                }
                else
                {
                    menuFile.m_nameText.SetText("<b> {0}.</b> " + NO_FILE_NAME_TEXT, i + 1);
                }
            }
            else
            {
                if (PlayerData.Instance.m_files.Contains(m_fileIdList[i]))
                {
                    menuFile.m_nameText.SetText("<b>{0}.</b> " + TextManager.Instance.GetText(TextManager.TextCategory.File, GameData.Instance.m_fileDB.files[m_fileIdList[i]].nameKey), i + 1);
                }
                else
                {
                    menuFile.m_nameText.SetText("<b>{0}.</b> " + NO_FILE_NAME_TEXT, i + 1);
                }
            }
            // Moving the cursor recenters the scroll even when the selection does not change.
            NsEventTrigger eventTrigger = menuFile.m_fileObj.GetComponent<NsEventTrigger>();
            eventTrigger.m_onSelect.AddListener(() => { SelectFile(menuFile.m_fileObj); });
            eventTrigger.m_onMove.AddListener(() => { CursorMoveFile(); });

            //最後に登録
            m_menuFiles.Add(menuFile);
        }
        // The initial highlight is set directly, without a tween.
        m_menuFiles[m_selectedFileId].m_image.color = m_fileColorSelect;

        // Navigation is wired only after all entries exist.
        _SetupFileCursorMove();
    }

    /// <summary>
    /// Links the entries in a vertical loop: up from the first goes to the last, and down from the
    /// last goes to the first.
    /// </summary>
    private void _SetupFileCursorMove()
    {
        //ファイルの十字キー操作
        for (int i = 0; i < m_menuFiles.Count; i++)
        {
            Navigation n = new Navigation();
            n.mode = Navigation.Mode.Explicit;

            // With a single file both links are null, so up and down do nothing.
            if (m_menuFiles.Count >= 2)
            {
                //上
                if (i == 0)
                {
                    n.selectOnUp = m_menuFiles[m_menuFiles.Count - 1].m_button;
                }
                else
                {
                    n.selectOnUp = m_menuFiles[i - 1].m_button;
                }
                //下
                if (i == m_menuFiles.Count - 1)
                {
                    n.selectOnDown = m_menuFiles[0].m_button;
                }
                else
                {
                    n.selectOnDown = m_menuFiles[i + 1].m_button;
                }
            }
            else
            {
                //上
                n.selectOnUp = null;
                //下
                n.selectOnDown = null;
            }

            //最後に登録
            m_menuFiles[i].m_button.navigation = n;
        }
    }

    /// <summary>
    /// ファイル項目の選択
    /// </summary>
    public void SelectFile(GameObject obj)
    {
        // Kills each entry's color tween before starting a new one, so fast moves never leave two
        // tweens on one image.
        for (int i = 0; i < m_menuFiles.Count; i++)
        {
            m_menuFiles[i].m_image.DOKill();
            if (m_menuFiles[i].m_fileObj == obj)
            {
                if (m_selectedFileId != i)
                {
                    if (!m_skipCursorSeFlag) AudioManager.Instance.PlayPresetSe(AudioManager.PresetSeType.Cursor);
                    m_selectedFileId = i;
                }
                m_skipCursorSeFlag = false;
                m_menuFiles[i].m_image.DOColor(m_fileColorSelect, SCROLL_MOVE_TIME).SetEase(Ease.Linear).SetUpdate(true);

                // Owned files show their content. Unowned ones pass -1 to the file view.
                if (PlayerData.Instance.m_files.Contains(m_fileIdList[i]))
                {
                    UIFile.Instance.ShowFileFromMenu(m_fileIdList[i]);
                }
                else
                {
                    UIFile.Instance.ShowFileFromMenu(-1);
                }

                continue;
            }
            else
            {
                m_menuFiles[i].m_image.DOColor(m_fileColorNormal, SCROLL_MOVE_TIME).SetEase(Ease.Linear).SetUpdate(true);
            }
        }
    }

    /// <summary>
    /// ファイル項目のCursorMove時処理
    /// 反応が無いCursorMoveに対して、スクロール位置を修正する
    /// </summary>
    public void CursorMoveFile()
    {
        // Uses the stored selection, so it recenters on the current file whatever direction was
        // pressed.
        m_fileScrollRect.ScrollToCenteringMove(m_menuFiles[m_selectedFileId].m_fileObj, SCROLL_MOVE_TIME);
    }

    /// <summary>
    /// ファイル数の取得
    /// </summary>
    /// <returns>ファイル数</returns>
    public int GetFileNum()
    {
        // Count of listed entries, owned or not.
        return m_fileIdList.Count;
    }

    /// <summary>
    /// アイテムコンテクストメニューの基準位置の取得
    /// </summary>
    /// <returns>アイテムコンテクストメニューの基準位置</returns>
    public Vector2 GetItemContextBasePosition()
    {
        // The flag chooses the 16:10 base position; otherwise the default is used.
        if (OptionData.Instance.GetAspectRatioFlag())
        {
            return ITEM_CONTEXT_MENU_BASE_POS_16_10;
        }
        else
        {
            return ITEM_CONTEXT_MENU_BASE_POS;
        }
    }

    /// <summary>
    /// カテゴリーIDの取得
    /// </summary>
    /// <returns>カテゴリーID</returns>
    public int GetCategoryId()
    {
        // -1 while the menu is closed, since _Init resets it.
        return m_selectedCategoryId;
    }
}
