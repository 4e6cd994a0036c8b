/*
 * Drives one option row of the bonus contents menu. While its button is selected, horizontal input
 * steps the row through m_itemDatas, skipping entries whose system switch is off. Every value
 * change updates the label and is reported to the UIBonusContents singleton through ChangeValue.
 * Each frame it also asks UIBonusContents whether its type is enabled, and it dims and blocks
 * itself through its CanvasGroup when the type is not. The disabled item types attached to the
 * current value are exposed through GetDisableItemTypes.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// UIPartsBonusContentsItem
/// </summary>
public class UIPartsBonusContentsItem : MonoBehaviour 
{
    /// <summary>
    /// Alpha that the selection highlight fades to, over 0.1 seconds, in Select.
    /// </summary>
    const float SELECT_IMAGE_ALPHA = 0.5f;

    [System.Serializable]
    public class BonusContentsItemData
    {
        /// <summary>
        /// A negative id means the entry is always available. Otherwise the entry is reachable only
        /// while SystemData.m_switches at that id is true.
        /// </summary>
        public int m_systemSwitchId;
        public string m_nameTextKey;
        public UIBonusContents.BonusContentsItemType[] m_disableItemTypes;
    }

    // 項目タイプ
    [Header("項目タイプ")]
    [SerializeField]
    private UIBonusContents.BonusContentsItemType m_type;

    // システム変数ID
    [Header("システム変数ID")]
    [SerializeField]
    private int m_systemVariableId;

    // アイテムデータ
    [Header("アイテムデータ")]
    [SerializeField]
    private BonusContentsItemData[] m_itemDatas;

    // 選択イメージ
    [Header("選択イメージ")]
    [SerializeField]
    private Image m_selectImage;

    // ボタン
    [Header("ボタン")]
    [SerializeField] 
    private NsButton m_button;

    // テキスト
    [Header("テキスト")]
    [SerializeField] 
    private TextMeshProUGUI m_buttonText;

    // カンバスグループ
    [Header("カンバスグループ(無効になる項目のみ使用)")]
    [SerializeField]
    private CanvasGroup m_canvasGroup;

    // 値
    private int m_value = 0;

    // 選択可能フラグ
    private bool m_isEnableSelected = true;

    /// <summary>
    /// 有効化時処理
    /// </summary>
    private void OnEnable()
    {
        // The highlight is cleared instantly on enable and disable, so a row that was selected
        // when the menu closed does not reopen highlighted.
        if (m_selectImage)
        {
            // 選択イメージを非表示
            m_selectImage.DOFade(0, 0f).SetUpdate(true);
        }
    }

    /// <summary>
    /// 無効化時処理
    /// </summary>
    private void OnDisable()
    {
        if (m_selectImage)
        {
            // 選択イメージを非表示
            m_selectImage.DOFade(0, 0f).SetUpdate(true);
        }
    }

    /// <summary>
    /// 更新時処理
    /// </summary>
    private void Update()
    {
        // 選択可能かチェック
        if(SingletonMonoBehaviour<UIBonusContents>.Instance.IsEnabledType(m_type))
        {
            // Enabled state is recomputed from UIBonusContents every frame. This also applies the
            // CanvasGroup look.
            SetEnableSelected(true);
        }
        else
        {
            SetEnableSelected(false);
        }

        if(m_button)
        {
            // 現在の選択オブジェクトがボタンか
            if(m_button.gameObject == EventSystem.current.currentSelectedGameObject)
            {
                // The negative direction is checked first. Each early return limits the row to one
                // step per frame.
                if(SingletonMonoBehaviour<NsInputManager>.Instance.GetNegativeButtonDown("UIHorizontal"))
                {
                    // 前の値を更新
                    PrevValue();
                    return;
                }
                if (SingletonMonoBehaviour<NsInputManager>.Instance.GetButtonDown("UIHorizontal"))
                {
                    // 次の値を更新
                    NextValue();
                    return;
                }
            }
        }
    }

    /// <summary>
    /// システム変数IDを取得
    /// </summary>
    /// <returns>システム変数ID</returns>
    public int GetSystemVariableId()
    {
        return m_systemVariableId;
    }

    /// <summary>
    /// 無効になるタイプを取得
    /// </summary>
    /// <returns></returns>
    public UIBonusContents.BonusContentsItemType[] GetDisableItemTypes()
    {
        // m_value indexes m_itemDatas, so the array must contain at least one entry.
        return m_itemDatas[m_value].m_disableItemTypes;
    }

    /// <summary>
    /// 前の値に移動
    /// </summary>
    public void PrevValue()
    {
        // count is the number of steps taken backward from m_value. For example, with 4 entries,
        // m_value 0 and entry 3 locked: step 1 gives -1, which wraps to 3 and is locked; step 2
        // gives -2, which wraps to 2 and is unlocked; SetValue(2) is called.
        int count = 0;
        int value;

        do
        {
            // After Length steps the search has come back around to m_value itself. If even that
            // entry is locked, the method returns without changing anything.
            if (count >= m_itemDatas.Length) return;

            ++count;
            value = m_value - count;
            // One wrap is enough because count never exceeds Length.
            if (value < 0)  // 番兵処理
            {
                value += m_itemDatas.Length;
            }

        }while(m_itemDatas[value].m_systemSwitchId >= 0 && !SingletonMonoBehaviour<SystemData>.Instance.m_switches[m_itemDatas[value].m_systemSwitchId]);

        // 値設定
        SetValue(value);
    }

    /// <summary>
    /// 次の値に移動
    /// </summary>
    public void NextValue()
    {
        // Mirror of PrevValue, stepping forward. For example, with 3 entries and m_value 2, step 1
        // gives 3, which wraps to 0.
        int count = 0;
        int value;

        do
        {
            // Stops once every entry, including the current one, has been checked and found
            // locked.
            if (count >= m_itemDatas.Length) return;

            ++count;
            value = m_value + count;
            if (value >= m_itemDatas.Length)  // 番兵処理
            {
                value -= m_itemDatas.Length;
            }

        }while(m_itemDatas[value].m_systemSwitchId >= 0 && !SingletonMonoBehaviour<SystemData>.Instance.m_switches[m_itemDatas[value].m_systemSwitchId]);

        // 値設定
        SetValue(value);
    }

    /// <summary>
    /// 値を取得
    /// </summary>
    /// <returns>値</returns>
    public int GetValue()
    {
        return m_value;
    }

    /// <summary>
    /// 値を設定
    /// </summary>
    /// <param name="value">値</param>
    public void SetValue(int value)
    {
        // 値を設定
        m_value = value;

        // テキストを設定
        m_buttonText.SetText(SingletonMonoBehaviour<TextManager>.Instance.GetText(TextManager.TextCategory.Item, m_itemDatas[m_value].m_nameTextKey));

        // マネージャーに通知
        SingletonMonoBehaviour<UIBonusContents>.Instance.ChangeValue(this);
    }

    /// <summary>
    /// イベントでの選択処理
    /// </summary>
    public void EventSelect()
    {
        // ボタンを選択する
        EventSystem.current.SetSelectedGameObject(m_button.gameObject);
    }

    /// <summary>
    /// 選択処理
    /// </summary>
    public void Select()
    {
        // Fades the highlight in, then tells UIBonusContents this row is now the selected one.
        if (m_selectImage)
        {
            // 選択イメージを表示
            m_selectImage.DOFade(SELECT_IMAGE_ALPHA, 0.1f).SetUpdate(true);
        }

        // マネージャーに通知
        SingletonMonoBehaviour<UIBonusContents>.Instance.SelectItem(this);
    }

    /// <summary>
    /// 選択解除処理
    /// </summary>
    public void Deselect()
    {
        // Only the highlight is faded out. The manager is not notified.
        if (m_selectImage)
        {
            // 選択イメージを非表示
            m_selectImage.DOFade(0f, 0.1f).SetUpdate(true);
        }

    }

    /// <summary>
    /// 選択できるか
    /// </summary>
    /// <returns></returns>
    public bool IsEnableSelected()
    {
        return m_isEnableSelected;
    }

    /// <summary>
    /// 選択可能の設定
    /// </summary>
    /// <param name="enabled"></param>
    public void SetEnableSelected(bool enabled)
    {
        // The flag is stored even when there is no CanvasGroup. Only rows with one assigned are
        // visibly dimmed.
        m_isEnableSelected = enabled;
        if (!m_canvasGroup) return;
        if (enabled)
        {
            m_canvasGroup.alpha = 1f;
            m_canvasGroup.interactable = true;
            m_canvasGroup.blocksRaycasts = true;
        }
        else
        {
            // A disabled row drops to 25% alpha and stops taking both navigation and pointer
            // input.
            m_canvasGroup.alpha = 0.25f;
            m_canvasGroup.interactable = false;
            m_canvasGroup.blocksRaycasts = false;
        }
    }

    /// <summary>
    /// 選択できるSelectableを取得
    /// </summary>
    /// <returns></returns>
    public Selectable GetSelectable()
    {
        // NsButton is returned typed as Selectable, for callers that need a Selectable.
        return m_button;
    }
}
