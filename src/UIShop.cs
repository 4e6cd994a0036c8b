/*
 * Runs a points shop overlay. Show fades a canvas in and rebuilds one button per configured item
 * from the shared SystemData switch and variable tables. Update then works as a small state
 * machine: by priority it opens a one-time tutorial, a dialog that converts three item counters
 * into points, or a purchase confirmation, and otherwise closes the shop on the cancel button.
 * Purchases and conversions write SystemData, raise the TemporaryData update flag, and rebuild the
 * buttons so their colors and labels follow the new balance. Hiding fades out, resets state
 * through Init, and saves if the flag is set.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;
using static UIConfirm;

/// <summary>
/// ショップ
/// </summary>
public class UIShop : MonoBehaviour
{
    // ===========================================================================================
    // 定数宣言
    // ===========================================================================================
    /// <summary>
    /// チュートリアル詳細表示のシステムデータスイッチID
    /// </summary>
    private const int TUTORIAL_DETAIL_SYSTEM_SWITCH_ID = 27;

    /// <summary>
    /// 所持ポイント（単独）のシステムデータ変数ID 1
    /// </summary>
    private const int POINT_ITEM_SYSTEM_VARIABLE_ID_1 = 7;
    /// <summary>
    /// 所持ポイント（単独）のシステムデータ変数ID 2
    /// </summary>
    private const int POINT_ITEM_SYSTEM_VARIABLE_ID_2 = 8;
    /// <summary>
    /// 所持ポイント（単独）のシステムデータ変数ID 3
    /// </summary>
    private const int POINT_ITEM_SYSTEM_VARIABLE_ID_3 = 9;
    /// <summary>
    /// 所持ポイント（単独）のシステムデータ一時表示用変数ID 1
    /// </summary>
    private const int POINT_TEMP_SHOW_SYSTEM_VARIABLE_ID_1 = 12;
    /// <summary>
    /// 所持ポイント（単独）の一時表示システムデータ変数ID 2
    /// </summary>
    private const int POINT_TEMP_SHOW_SYSTEM_VARIABLE_ID_2 = 13;
    /// <summary>
    /// 所持ポイント（単独）の一時表示システムデータ変数ID 3
    /// </summary>
    private const int POINT_TEMP_SHOW_SYSTEM_VARIABLE_ID_3 = 14;
    /// <summary>
    /// 所持ポイント（合計）の一時表示システムデータ変数ID
    /// </summary>
    private const int POINT_TEMP_SHOW_SYSTEM_VARIABLE_ID_SUM = 15;

    /// <summary>
    /// 所持ポイントのシステムデータ変数ID
    /// </summary>
    private const int POINT_SYSTEM_VARIABLE_ID = 10;

    /// <summary>
    /// 購入時合算ポイントのシステムデータ変数ID
    /// </summary>
    private const int POINT_PURCHASED_SYSTEM_VARIABLE_ID = 11;
    
    /// <summary>
    /// スクロール時間
    /// </summary>
    private const float SCROLL_MOVE_TIME = 0.1f;

    // ===========================================================================================
    // メンバ変数
    // ===========================================================================================
    [Header("商品データ")]
    [SerializeField]
    private ShopItemData[] m_shopItemDatas = null; // ショップ商品のデータ

    /// <summary>
    /// Text key looked up in the Item category; its text follows the number in both the balance
    /// label and each row's cost label.
    /// </summary>
    [Header("ポイントのテキストラベル")]
    [SerializeField]
    private string m_pointLabel = null; // ポイントのテキストラベル

    /// <summary>
    /// Text key whose text replaces a row's cost label once that item's switch is on.
    /// </summary>
    [Header("購入済みのテキストラベル")]
    [SerializeField]
    private string m_purchasedLabel = null; // 購入済のテキストラベル


    // 内部利用のメンバ変数
    private bool m_reserveTutorial = false; // ショップ項目選択時の詳細チュートリアルの予約フラグ
    /// <summary>
    /// The reserve/show pairs are two-step phases for Update: the reserve flag opens a dialog on
    /// the next active frame, then the show flag waits for that dialog to finish.
    /// </summary>
    private bool m_showTutorial = false; // ショップ項目選択時の詳細チュートリアルの表示フラグ
    private bool m_reserveConvertPoint = false; // ショップ項目選択時のポイント変換の予約フラグ
    private bool m_showConvertPoint = false; // ショップ項目選択時のポイント変換の表示フラグ
    private bool m_showConfirm = false; // 確認の表示フラグ
    private bool m_nowFading = false; // フェード中フラグ
    /// <summary>
    /// While true, a change of selected row plays no cursor sound; the next matching SelectItem
    /// call clears it.
    /// </summary>
    private bool m_skipCursorSeFlag = false; // カーソルSE再生スキップのフラグ
    /// <summary>
    /// Index into both m_shopItems and m_shopItemDatas; Init does not reset it, so a reopened shop
    /// returns to the last chosen row.
    /// </summary>
    private int m_selectedItemId = 0; // ショップ項目の選択されたID

    /// <summary>
    /// ショップ商品
    /// </summary>
    [System.Serializable]
    public class ShopItemData
    {
        public string m_nameLabel; // 項目名のテキストラベル

        public string m_descriptionLabel; // 項目説明文のテキストラベル

        /// <summary>
        /// Compared with the balance variable to pick the row colors and to allow Decide to open
        /// the confirmation.
        /// </summary>
        public int m_cost; // 項目のコスト

        /// <summary>
        /// Index into SystemData.m_switches; when true the row shows as purchased, and Decide
        /// ignores presses on it.
        /// </summary>
        public int m_systemSwitchId; // 購入済か判定に使うシステムスイッチID

        public Color m_textColor; // 項目文字色

        /// <summary>
        /// When true, the detail pane shows m_sprite and hides the render texture object; when
        /// false, it shows the render texture driven by the fields below.
        /// </summary>
        public bool m_useSprite = false; // スプライト使用かどうか

        public Sprite m_sprite = null; // スプライト

        /// <summary>
        /// Passed together with m_id and m_disableTypes to
        /// UIBonusContents.UpdateBonusContentsOnShop when this row is selected.
        /// </summary>
        public int[] m_partsId = null; // パーツID（数に制限はなし）

        public int[] m_id = null; // パーツID以外のコンテンツID（数に制限はなし）

        public UIBonusContents.BonusContentsItemType[] m_disableTypes = null; // 非表示にするパーツの種類

        /// <summary>
        /// Applied with m_enemyRot through SetEnemyPositionAndRotation before the bonus contents
        /// are updated.
        /// </summary>
        public Vector3 m_enemyPos; // 敵の表示位置

        public Vector3 m_enemyRot; // 敵の表示角度
    }

    /// <summary>
    /// ショップの項目
    /// </summary>
    public class ShopItem
    {
        /// <summary>
        /// Runtime wrapper filled by _SetupShopItems for each instantiated row; it holds the
        /// components it finds on the prefab instance.
        /// </summary>
        public GameObject m_itemObj = null; // 項目オブジェクト

        public NsButton m_button = null; // ボタン

        public Image m_image = null; // 項目画像

        public TextMeshProUGUI m_nameText = null; // 項目名のテキスト

        public TextMeshProUGUI m_pointText = null; // 項目コストテキスト
    }

    /// <summary>
    /// 表示中かどうか
    /// </summary>
    public bool IsShowing { get; private set; }


    // カンバス関係
    [Header("カンバス")]
    [SerializeField]
    private GameObject m_canvas = null; // カンバス

    [Header("カンバスグループ")]
    [SerializeField]
    private CanvasGroup m_canvasGroup = null; // カンバスグループ

    /// <summary>
    /// Duration in seconds of both the fade-in in Show and the fade-out in _Hide.
    /// </summary>
    [Header("フェード時間")]
    [SerializeField]
    private float m_fadeTime; // フェードにかかる時間


    // 土台オブジェクト関係
    [Header("土台オブジェクト")]
    [SerializeField]
    private RectTransform m_baseObj = null; // 土台オブジェクト


    // ショップ項目関係
    [Header("アイテム項目プレハブ")]
    [SerializeField]
    private GameObject m_itemPrefab = null; // アイテム項目プレハブ

    [Header("アイテム項目親オブジェクト")]
    [SerializeField]
    private Transform m_itemParent = null; // アイテム項目の親オブジェクト

    /// <summary>
    /// Used to center the selected row, either at once in Show and after a purchase, or animated
    /// over SCROLL_MOVE_TIME in CursorMove.
    /// </summary>
    [Header("アイテムスクロール矩形")]
    [SerializeField]
    private ScrollRect m_itemScrollRect = null; // アイテムスクロール矩形

    [Header("アイテム画像")]
    [SerializeField]
    private Image m_itemImage = null; // アイテム画像

    [Header("アイテム説明文")]
    [SerializeField]
    private TextMeshProUGUI m_itemDescriptionText = null; // アイテム説明文

    /// <summary>
    /// Shown instead of m_itemImage for rows whose m_useSprite is false.
    /// </summary>
    [Header("レンダーテクスチャオブジェクト")]
    [SerializeField]
    private GameObject m_renderTextureObj = null; // レンダーテクスチャオブジェクト

    [Header("所持ポイントテキスト")]
    [SerializeField]
    private TextMeshProUGUI m_hasPointText = null; // 所持ポイントテキスト


    /// <summary>
    /// Written into the button's pressed color only for unpurchased rows, depending on whether the
    /// balance covers the cost.
    /// </summary>
    [Header("アイテム項目色(購入可押下時)")]
    [SerializeField]
    private Color m_itemColorPressedAvailable; // 項目色（購入可押下時）

    [Header("アイテム項目色(購入不可押下時)")]
    [SerializeField]
    private Color m_itemColorPressedUnavailable; // アイテム項目色（購入不可押下時）

    [Header("アイテム文字色(購入可)")]
    [SerializeField]
    private Color m_itemTextColorAvailable; // アイテム文字色（購入可）

    [Header("アイテム文字色(購入済み)")]
    [SerializeField]
    private Color m_itemTextColorAlready; // アイテム文字色（購入済み）

    [Header("アイテム文字色(購入不可)")]
    [SerializeField]
    private Color m_itemTextColorUnavailable; // アイテム文字色（購入不可）

    // ショップ項目
    private List<ShopItem> m_shopItems = null;


    // Start is called before the first frame update
    private void Start()
    {
        // The list is created before Init runs because Init calls Clear on it.
        m_selectedItemId = 0;

        m_shopItems = new List<ShopItem>();

        Init();
    }

    /// <summary>
    /// 削除前に呼ばれる処理
    /// </summary>
    private void OnDestroy()
    {
        // Drops only the ShopItem wrappers; the row objects are not destroyed here.
        m_shopItems.Clear();
        m_shopItems = null;
    }

    /// <summary>
    /// 初期化処理
    /// </summary>
    public void Init()
    {
        // カンバスの初期化
        m_canvasGroup.alpha = 0;
        // Alpha starts at zero so the next Show fades in from fully transparent.
        m_canvas.SetActive(false);

        // 状態変数の初期化
        IsShowing = false;

        // All phase flags are cleared, so a reopened shop starts with no pending tutorial,
        // conversion or confirmation. Init also sets enabled to false, so Update stops running
        // until Show turns it back on.
        m_reserveTutorial = false;
        m_showTutorial = false;
        m_reserveConvertPoint = false;
        m_showConvertPoint = false;
        m_showConfirm = false;
        m_nowFading = false;
        m_skipCursorSeFlag = false;

        // 更新有効のリセット
        enabled = false;

        // ショップ項目の初期化
        foreach (Transform t in m_itemParent)
        {
            // Unity defers Destroy until the end of the frame, so destroying children while
            // iterating them does not disturb the loop.
            Destroy(t.gameObject);
        }
        m_shopItems.Clear();
    }

    // Update is called once per frame
    private void Update()
    {
        // 表示中かつフェード中でないときのみ
        if (IsShowing && !m_nowFading)
        {
            // Only one branch runs per frame, in this priority order. When _ShowEnd reserves both
            // the tutorial and the conversion, the conversion waits until the tutorial has closed,
            // because the m_showTutorial branch comes first.
            if (m_reserveTutorial)
            {
                // 予約中は詳細チュートリアル表示
                m_reserveTutorial = false;
                m_showTutorial = true;
                // Clearing the selection keeps navigation and submit input away from the rows
                // while the dialog is open.
                EventSystem.current.SetSelectedGameObject(null);
                UITutorialDetail.Instance.Show(UITutorialDetail.TutorialDetailType.Shop, false);
            }
            else if (m_showTutorial)
            {
                // 表示が終わったら終了
                if (!UITutorialDetail.Instance.IsShowing)
                {
                    m_showTutorial = false;
                    // Puts focus back on the last chosen row once the tutorial reports it is no
                    // longer showing.
                    EventSystem.current.SetSelectedGameObject(m_shopItems[m_selectedItemId].m_itemObj);
                }
            }
            else if(m_reserveConvertPoint)
            {
                // 予約中はポイント変換表示
                m_reserveConvertPoint = false;
                m_showConvertPoint = true;
                EventSystem.current.SetSelectedGameObject(null);

                AudioManager.Instance.PlayPresetSe(AudioManager.PresetSeType.Item);

                // The three counters are weighted by 1, 5 and 20 and summed for display. For
                // example, counters 3, 2 and 1 give 3, 10 and 20, so the sum is 33.
                SystemData.Instance.m_variables[POINT_TEMP_SHOW_SYSTEM_VARIABLE_ID_1] = SystemData.Instance.m_variables[POINT_ITEM_SYSTEM_VARIABLE_ID_1];
                SystemData.Instance.m_variables[POINT_TEMP_SHOW_SYSTEM_VARIABLE_ID_2] = 5 * SystemData.Instance.m_variables[POINT_ITEM_SYSTEM_VARIABLE_ID_2];
                SystemData.Instance.m_variables[POINT_TEMP_SHOW_SYSTEM_VARIABLE_ID_3] = 20 * SystemData.Instance.m_variables[POINT_ITEM_SYSTEM_VARIABLE_ID_3];
                SystemData.Instance.m_variables[POINT_TEMP_SHOW_SYSTEM_VARIABLE_ID_SUM] =
                    SystemData.Instance.m_variables[POINT_TEMP_SHOW_SYSTEM_VARIABLE_ID_1] +
                    SystemData.Instance.m_variables[POINT_TEMP_SHOW_SYSTEM_VARIABLE_ID_2] +
                    SystemData.Instance.m_variables[POINT_TEMP_SHOW_SYSTEM_VARIABLE_ID_3];

                // An OK-only dialog; the outcome arrives later through
                // TemporaryData.m_confirmStatus.
                ConfirmParam cp = new ConfirmParam();
                cp.m_type = ConfirmType.OK;
                cp.m_keepMouseCursorOk = true;
                cp.m_keepShowingOk = false;
                UIConfirm.Instance.ShowConfirm("SYS_CONFIRM_CONVERT_POINT1", "SYS_CONFIRM_CONVERT_POINT2", cp, true, false, TextManager.TextCategory.System);

            }
            else if (m_showConvertPoint)
            {
                // 表示が終わったら終了
                if (TemporaryData.Instance.m_confirmStatus == TemporaryData.ConfirmStatus.OK)
                {
                    // This phase ends only on OK; any other status keeps it waiting on later
                    // frames.
                    m_showConvertPoint = false;

                    // Zeroing the counters stops _ShowEnd from reserving another conversion the
                    // next time the shop opens.
                    SystemData.Instance.m_variables[POINT_ITEM_SYSTEM_VARIABLE_ID_1] = 0;
                    SystemData.Instance.m_variables[POINT_ITEM_SYSTEM_VARIABLE_ID_2] = 0;
                    SystemData.Instance.m_variables[POINT_ITEM_SYSTEM_VARIABLE_ID_3] = 0;

                    // The balance is capped at 9999. For example, 9990 plus 33 gives 10023, which
                    // is stored as 9999.
                    SystemData.Instance.m_variables[POINT_SYSTEM_VARIABLE_ID] += SystemData.Instance.m_variables[POINT_TEMP_SHOW_SYSTEM_VARIABLE_ID_SUM];
                    if (SystemData.Instance.m_variables[POINT_SYSTEM_VARIABLE_ID] > 9999)
                    {
                        SystemData.Instance.m_variables[POINT_SYSTEM_VARIABLE_ID] = 9999;
                    }
                    // Marks SystemData as changed; _HideEnd saves it when the shop closes.
                    TemporaryData.Instance.m_isUpdateSystemData = true;

                    _UpdatePoints();
                    // The rows are rebuilt because the new balance can change which items are
                    // affordable.
                    _SetupShopItems();
                    EventSystem.current.SetSelectedGameObject(m_shopItems[m_selectedItemId].m_itemObj);
                }
            }
            else if (m_showConfirm)
            {
                // A status other than YES or NO leaves the confirmation open.
                if (TemporaryData.Instance.m_confirmStatus == TemporaryData.ConfirmStatus.NO)
                {
                    _ConfirmDecide(false);
                }
                else if (TemporaryData.Instance.m_confirmStatus == TemporaryData.ConfirmStatus.YES)
                {
                    _ConfirmDecide(true);
                }
            }
            else
            {
                // Cancel closes the shop only when no dialog phase is active.
                if (NsInputManager.Instance.GetButtonDown("UICancel"))
                {
                    AudioManager.Instance.PlayPresetSe(AudioManager.PresetSeType.Cancel);
                    _Hide();
                }
            }
        }
    }

    /// <summary>
    /// 表示処理
    /// </summary>
    /// <param name="posX"></param>
    public void Show(float posX = 0.0f)
    {
        // 土台位置調整
        m_baseObj.SetLocalPositionX(posX);

        // 敵アイコンを表示する
        UIBonusContents.Instance.SetActiveRenderObject(true);

        // カンバス操作
        _UpdatePoints();
        // The rows must exist before the selection lines below index m_shopItems with
        // m_selectedItemId.
        _SetupShopItems();
        m_canvas.SetActive(true);
        m_nowFading = true;
        // SetUpdate(true) makes the tween ignore Time.timeScale. Update does nothing while
        // m_nowFading is set, and _ShowEnd clears it when the fade completes.
        m_canvasGroup.DOFade(1.0f, m_fadeTime).SetUpdate(true).OnComplete(_ShowEnd);

        // 各種フラグ切り替え
        IsShowing = true;
        // Suppresses the cursor sound for the programmatic selection below. That selection is made
        // so the scroll can center on the saved row, and it is then cleared again until the fade
        // ends.
        m_skipCursorSeFlag = true;

        // 更新有効の切り替え
        enabled = true;

        // 現在の選択されているボタンの切り替え
        EventSystem.current.SetSelectedGameObject(m_shopItems[m_selectedItemId].m_itemObj);

        // スクロール移動
        m_itemScrollRect.ScrollToCentering(m_shopItems[m_selectedItemId].m_itemObj);

        // 選択解除
        EventSystem.current.SetSelectedGameObject(null);
    }

    /// <summary>
    /// 表示終了処理
    /// </summary>
    private void _ShowEnd()
    {
        // フェードを終わらせる
        m_nowFading = false;
        // Gives focus to the saved row once the fade has finished.
        EventSystem.current.SetSelectedGameObject(m_shopItems[m_selectedItemId].m_itemObj);


        // 初回のみ、一度だけチュートリアル詳細を表示
        if (!SystemData.Instance.m_switches[TUTORIAL_DETAIL_SYSTEM_SWITCH_ID])
        {
            // 初回は予約する
            SystemData.Instance.m_switches[TUTORIAL_DETAIL_SYSTEM_SWITCH_ID] = true;
            // The switch is saved as on, so the tutorial is reserved only on the first opening.
            TemporaryData.Instance.m_isUpdateSystemData = true;

            // チュートリアル予約
            m_reserveTutorial = true;
            // Clears the focus again so the tutorial opens on the next Update without a row
            // selected.
            EventSystem.current.SetSelectedGameObject(null);
        }

        // ポイント変換の表示を予約
        if(SystemData.Instance.m_variables[POINT_ITEM_SYSTEM_VARIABLE_ID_1] > 0 ||
            SystemData.Instance.m_variables[POINT_ITEM_SYSTEM_VARIABLE_ID_2] > 0 ||
            SystemData.Instance.m_variables[POINT_ITEM_SYSTEM_VARIABLE_ID_3] > 0)
        {
            // Any positive counter reserves the conversion dialog; Update runs it after any
            // tutorial.
            m_reserveConvertPoint = true;
            EventSystem.current.SetSelectedGameObject(null);
        }
    }

    /// <summary>
    /// 非表示処理
    /// </summary>
    private void _Hide()
    {
        // フェード処理開始
        m_nowFading = true;
        // Update stays idle during the fade-out, and _HideEnd finishes the teardown.
        m_canvasGroup.DOFade(0.0f, m_fadeTime).SetUpdate(true).OnComplete(_HideEnd);
    }

    /// <summary>
    /// 非表示終了処理
    /// </summary>
    private void _HideEnd()
    {
        // 土台を中央に移動
        m_baseObj.SetLocalPositionX(0.0f);

        // 敵アイコンを消す
        UIBonusContents.Instance.SetActiveRenderObject(false);
        // The enemy model is returned to its initial position with zero rotation, so the next Show
        // starts from a neutral pose.
        UIBonusContents.Instance.SetEnemyPositionAndRotation(UIBonusContents.Instance.GetEnemyInitPosition(), Vector3.zero);

        // 初期化
        Init();

        // システムデータ変更があれば保存する
        if (TemporaryData.Instance.m_isUpdateSystemData)
        {
            // Saves only when a tutorial, conversion or purchase set the flag during this visit.
            UISaveIcon.Instance.ShowSavingIcon();
            SystemData.Instance.SaveSystemData(false);
        }
    }

    /// <summary>
    /// ポイント更新処理
    /// </summary>
    private void _UpdatePoints()
    {
        // 所持ポイント
        string pointStr = TextManager.Instance.GetText(TextManager.TextCategory.Item, m_pointLabel);
        // For example, a balance of 1200 shows as "1200 " followed by the point label.
        m_hasPointText.SetText("{0} " + pointStr, SystemData.Instance.m_variables[POINT_SYSTEM_VARIABLE_ID]);
    }

    /// <summary>
    /// ショップ項目の準備処理
    /// </summary>
    private void _SetupShopItems()
    {
        // 一度、ショップ項目を削除
        foreach (Transform t in m_itemParent)
        {
            // The destroyed children are removed at the end of the frame, so the old and new rows
            // coexist under the parent until then.
            Destroy(t.gameObject);
        }
        m_shopItems.Clear();

        // ショップ項目の親オブジェクトの調整
        RectTransform container = m_itemParent.GetComponent<RectTransform>();
        container.anchoredPosition = Vector2.zero;
        // The container height is the prefab row height times the item count. For example, 80 per
        // row with 5 items gives 400.
        container.sizeDelta = new Vector2(container.sizeDelta.x, m_itemPrefab.GetComponent<RectTransform>().sizeDelta.y * m_shopItemDatas.Length);

        // データ分、ショップ項目オブジェクトを作る
        for (int i = 0; i < m_shopItemDatas.Length; ++i)
        {
            // ショップ項目を追加
            ShopItem newShopItem = new ShopItem();

            // オブジェクトの取得とコンテナの設定を代入
            newShopItem.m_itemObj = Instantiate(m_itemPrefab, m_itemParent);

            // 位置調整
            RectTransform itemRect = newShopItem.m_itemObj.GetComponent<RectTransform>();
            // Rows stack downward from the container's anchor. For a row 80 high, row 2 is
            // centered at -40 - 160 = -200.
            itemRect.anchoredPosition = new Vector2(-itemRect.rect.width * 0.5f, -itemRect.rect.height * 0.5f - itemRect.rect.height * i);

            // 各オブジェクトの取得
            newShopItem.m_button = newShopItem.m_itemObj.GetComponent<NsButton>();
            // Purchased and unaffordable rows stay interactable, so the press still reaches
            // Decide, which decides what happens.
            newShopItem.m_button.interactable = true;
            newShopItem.m_image = newShopItem.m_itemObj.GetComponent<Image>();
            // The prefab must contain children named "name" and "cost" with TextMeshProUGUI
            // components.
            newShopItem.m_nameText = newShopItem.m_itemObj.transform.Find("name").GetComponent<TextMeshProUGUI>();
            newShopItem.m_pointText = newShopItem.m_itemObj.transform.Find("cost").GetComponent<TextMeshProUGUI>();

            // テキストラベルの設定
            newShopItem.m_nameText.SetText(TextManager.Instance.GetText(TextManager.TextCategory.Item, m_shopItemDatas[i].m_nameLabel), true);


            string pointStr = TextManager.Instance.GetText(TextManager.TextCategory.Item, m_pointLabel);
            // The numeric cost is filled into the format, for example "300 " followed by the point
            // label.
            newShopItem.m_pointText.SetText("{0} " + pointStr, m_shopItemDatas[i].m_cost);

            // 購入済の場合
            if (SystemData.Instance.m_switches[m_shopItemDatas[i].m_systemSwitchId])
            {
                // The purchased label replaces the cost label; the pressed color is left as the
                // prefab's.
                newShopItem.m_pointText.SetText(TextManager.Instance.GetText(TextManager.TextCategory.Item, m_purchasedLabel), true);

                // 押下色はそのままで、文字色は購入済
                newShopItem.m_nameText.color = m_itemTextColorAlready;
                newShopItem.m_pointText.color = m_itemTextColorAlready;
            }
            else
            {
                // ColorBlock is a struct, so the copy is edited and then assigned back for the
                // change to take effect.
                ColorBlock cb = newShopItem.m_button.colors;
                // 未購入の場合、押下色を切り替える
                if (SystemData.Instance.m_variables[POINT_SYSTEM_VARIABLE_ID] >= m_shopItemDatas[i].m_cost)
                {
                    // The balance is compared with the cost using >=, so a cost equal to the
                    // balance counts as affordable.
                    cb.pressedColor = m_itemColorPressedAvailable;
                    newShopItem.m_nameText.color = m_itemTextColorAvailable;
                    newShopItem.m_pointText.color = m_itemTextColorAvailable;
                }
                else
                {
                    cb.pressedColor = m_itemColorPressedUnavailable;
                    newShopItem.m_nameText.color = m_itemTextColorUnavailable;
                    newShopItem.m_pointText.color = m_itemTextColorUnavailable;
                }
                newShopItem.m_button.colors = cb;
            }

            // ボタン押下時の処理
            int id = i;
            // The loop variable is copied into a local so that each listener keeps its own row
            // index instead of sharing i.
            newShopItem.m_button.onClick.AddListener(() => { Decide(id); });

            // NsEventTrigger取得
            NsEventTrigger eventTrigger = newShopItem.m_itemObj.GetComponent<NsEventTrigger>();

            // イベント登録（選択時）
            eventTrigger.m_onSelect.AddListener(() => { SelectItem(newShopItem.m_itemObj); });

            // イベント登録（選択移動時）
            eventTrigger.m_onMove.AddListener(() => { CursorMove(); });


            // リストに登録
            m_shopItems.Add(newShopItem);
        }

        // カーソル移動の再設定
        _SetupCursorMove();
    }

    /// <summary>
    /// カーソル設定
    /// </summary>
    private void _SetupCursorMove()
    {
        // Navigation is explicit and wraps around. With 3 rows, up from row 0 goes to row 2, and
        // down from row 2 goes to row 0.
        for (int i = 0; i < m_shopItems.Count; ++i)
        {
            Navigation n = new Navigation();
            n.mode = Navigation.Mode.Explicit;  // 個別にナビゲーションを設定するモードに変更
            // With fewer than two rows, no targets are set, so up and down do not move the
            // selection.
            if (m_shopItems.Count >= 2)
            {
                if (i == 0)
                {
                    // 選択されているのが一番上のときは一番下に飛ぶ
                    n.selectOnUp = m_shopItems[m_shopItems.Count - 1].m_button;
                }
                else
                {
                    // それ以外のときは保存されているIDの一つ上の項目に移動
                    n.selectOnUp = m_shopItems[i - 1].m_button;
                }

                if (i == m_shopItems.Count - 1)
                {
                    // 選択されているのが一番下のときは一番上に飛ぶ
                    n.selectOnDown = m_shopItems[0].m_button;
                }
                else
                {
                    // それ以外のときは保存されているIDの一つ下の項目に移動
                    n.selectOnDown = m_shopItems[i + 1].m_button;
                }
            }
            // The navigation is assigned as a whole struct for the same reason as ColorBlock.
            m_shopItems[i].m_button.navigation = n;
        }
    }

    /// <summary>
    /// アイテム項目選択処理
    /// </summary>
    /// <param name="obj"></param>
    public void SelectItem(GameObject obj)
    {
        // DOKill is called on every row image before the matching row is handled.
        for (int i = 0; i < m_shopItems.Count; ++i)
        {
            m_shopItems[i].m_image.DOKill();

            if (m_shopItems[i].m_itemObj == obj)
            {
                // 違うオブジェクトが選択されたらIDを保存しSEを再生
                if (m_selectedItemId != i)
                {
                    // The sound plays only when the selected index actually changes and the skip
                    // flag is off.
                    if (!m_skipCursorSeFlag)
                    {
                        AudioManager.Instance.PlayPresetSe(AudioManager.PresetSeType.Cursor);
                    }
                    m_selectedItemId = i;
                }
                // The skip flag is cleared on any selection of a listed row, even when the index
                // did not change.
                m_skipCursorSeFlag = false;

                // 商品詳細の更新
                _UpdateItemDetail(i);
            }
        }
    }

    /// <summary>
    /// アイテム項目の移動処理
    /// </summary>
    public void CursorMove()
    {
        // スクロールの中央表示
        m_itemScrollRect.ScrollToCenteringMove(m_shopItems[m_selectedItemId].m_itemObj, SCROLL_MOVE_TIME);
    }

    /// <summary>
    /// ショップで使用する画像に置き換え
    /// </summary>
    /// <param name="id">選択されたアイテム項目のID</param>
    private void _UpdateItemDetail(int id)
    {
        // コンテンツ確認
        if (m_shopItemDatas[id].m_useSprite)
        {
            // レンダーテクスチャを非表示にして画像を表示
            m_renderTextureObj.SetActive(false);
            // A missing sprite hides the image object instead of showing an empty image.
            m_itemImage.gameObject.SetActive(m_shopItemDatas[id].m_sprite != null);
            m_itemImage.sprite = m_shopItemDatas[id].m_sprite;
        }
        else
        {
            // 画像を非表示にしてレンダーテクスチャを表示
            m_itemImage.gameObject.SetActive(false);
            // Showing the render texture object goes together with positioning the enemy and
            // updating the parts for this row.
            m_renderTextureObj.SetActive(true);

            // 敵アイコンの初期化
            UIBonusContents.Instance.SetEnemyPositionAndRotation(m_shopItemDatas[id].m_enemyPos, m_shopItemDatas[id].m_enemyRot);

            // ボーナスコンテンツの更新
            UIBonusContents.Instance.UpdateBonusContentsOnShop(m_shopItemDatas[id].m_partsId, m_shopItemDatas[id].m_id, m_shopItemDatas[id].m_disableTypes);
        }

        // テキスト更新
        m_itemDescriptionText.SetText(TextManager.Instance.GetText(TextManager.TextCategory.Item, m_shopItemDatas[id].m_descriptionLabel), true);
    }

    /// <summary>
    /// 決定処理
    /// </summary>
    public void Decide(int id)
    {
        // 購入済でなければ
        if (!SystemData.Instance.m_switches[m_shopItemDatas[id].m_systemSwitchId])
        {
            // ポイントが足りていれば
            if(SystemData.Instance.m_variables[POINT_SYSTEM_VARIABLE_ID] >= m_shopItemDatas[id].m_cost)
            {
                // Runs only for unpurchased, affordable rows. Presses on purchased rows do
                // nothing, and unaffordable rows play the buzzer instead.
                AudioManager.Instance.PlayPresetSe(AudioManager.PresetSeType.Decide);

                // 確認の表示
                m_showConfirm = true;
                EventSystem.current.SetSelectedGameObject(null);

                // Stores the balance left after buying. For example, 500 points and a cost of 300
                // store 200.
                SystemData.Instance.m_variables[POINT_PURCHASED_SYSTEM_VARIABLE_ID] = SystemData.Instance.m_variables[POINT_SYSTEM_VARIABLE_ID] - m_shopItemDatas[id].m_cost;

                ConfirmParam cp = new ConfirmParam();
                cp.m_type = ConfirmType.YesOrNo;
                cp.m_keepMouseCursorNo = true;
                cp.m_keepMouseCursorYes = true;
                cp.m_keepShowingNo = false;
                cp.m_keepShowingYes = false;
                // The item's name key is the first argument of the Yes/No dialog; Update reads the
                // answer through m_showConfirm.
                UIConfirm.Instance.ShowConfirm(m_shopItemDatas[id].m_nameLabel, "BON_CONFIRM_SHOP_PURCHASED", cp, true, false, TextManager.TextCategory.Item);
                
            }
            else
            {
                AudioManager.Instance.PlayPresetSe(AudioManager.PresetSeType.Buzzer);
            }
        }
    }

    /// <summary>
    /// 確認表示からの復帰処理
    /// </summary>
    /// <param name="isYes">Yesを選択していたらtrue、Noを選択していたらfalse</param>
    private void _ConfirmDecide(bool isYes)
    {
        // Uses m_selectedItemId rather than Decide's id, relying on the pressed row having been
        // stored as selected.
        if (isYes)
        {
            AudioManager.Instance.PlayPresetSe(AudioManager.PresetSeType.Purchase);

            // Turning the switch on marks the item as purchased everywhere its switch is checked.
            SystemData.Instance.m_switches[m_shopItemDatas[m_selectedItemId].m_systemSwitchId] = true;
            SystemData.Instance.m_variables[POINT_SYSTEM_VARIABLE_ID] -= m_shopItemDatas[m_selectedItemId].m_cost;
            TemporaryData.Instance.m_isUpdateSystemData = true;

            _UpdatePoints();
            // The rebuild makes the bought row show the purchased label and color.
            _SetupShopItems();

            m_showConfirm = false;
            m_skipCursorSeFlag = true;
            // The skip flag keeps the cursor sound silent when focus returns to the row.
            EventSystem.current.SetSelectedGameObject(m_shopItems[m_selectedItemId].m_button.gameObject);
            m_itemScrollRect.ScrollToCentering(m_shopItems[m_selectedItemId].m_itemObj);

        }
        else
        {
            // On No, the confirmation ends and focus returns to the same row with no data changed.
            m_showConfirm = false;
            m_skipCursorSeFlag = true;
            EventSystem.current.SetSelectedGameObject(m_shopItems[m_selectedItemId].m_button.gameObject);
        }
    }

}
