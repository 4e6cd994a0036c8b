/*
 * Drives one row of the new-game setup screen. A Select row cycles an index through a list of
 * labels, while a Button row holds no value. Left and right input on the focused Select row steps
 * the value with wraparound, and each change is reported to the owning UINewGame. SetNewGameUI
 * must therefore be called before any value is set or the row is confirmed. OnEnable adapts the
 * value range and header to system switches, and the select image fades with the row's focus.
 */
using DG.Tweening;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UIPartsNewGameItem : MonoBehaviour
{
	private const int CLEAR_SWITCH_ID = 30;
	private const int UNLOCK_NIGHTMARE_SYSTEM_SWITCH_ID = 31;
	private const float SELECT_IMAGE_ALPHA = 0.5f;

	/// <summary>
	/// One label per value. When m_isKey is set, m_text is a key looked up in the System text
	/// category instead of being shown as written.
	/// </summary>
	[Serializable]
	public class NewGameItemText
	{
		public bool m_isKey;
		public string m_text;
	}
	public enum NewGameItemKind
	{
		Select,
		Button
	}


	[Header("項目種別")]
	[SerializeField]
	private NewGameItemKind m_kind = default;
	[Header("項目タイプ")]
	[SerializeField]
	private UINewGame.NewGameItemType m_type = default;
	[Header("最大数")]
	[SerializeField]
	private int m_maxNum = default;
	[Header("デフォルト値")]
	[SerializeField]
	private int m_defaultValue = default;
	[Header("選択イメージ")]
	[SerializeField]
	private Image m_selectImage = default;
	[Header("ボタン")]
	[SerializeField]
	private NsButton m_button = default;
	[Header("ボタンテキスト")]
	[SerializeField]
	private TextMeshProUGUI m_buttonText = default;
	[Header("表示文字")]
	[SerializeField]
	private NewGameItemText[] m_texts = default;
	[Header("有効になるシステムスイッチID")]
	[SerializeField]
	private int m_enableSystemSwitchId = default;
	[Header("カンバスグループ(無効になる項目のみ使用)")]
	[SerializeField]
	private CanvasGroup m_canvasGroup = default;
	[Header("ヘッダーオブジェクト")]
	[SerializeField]
	private GameObject m_headerObj = default;
	[Header("ヘッダーオブジェクト(不明)")]
	[SerializeField]
	private GameObject m_headerUnknownObj = default;
	[Header("有効時にオンにする通常スイッチID")]
	[SerializeField]
	private int m_activateSwitchId = default;

	private int m_value;
	private UINewGame m_newgameUI;
	private bool m_isEnableSelected = true;   // このメニューを選択できるかどうか

	private void OnEnable()
	{
		if (m_selectImage)
		{
			// A zero-duration fade hides the highlight at once, so a row re-enabled after having
			// focus does not come back lit.
			m_selectImage.DOFade(0f, 0f).SetUpdate(true);
		}

		if (m_type == UINewGame.NewGameItemType.Difficulty)
		{
			// For Difficulty rows this overrides the Inspector's m_maxNum, so m_texts needs at
			// least four entries once this switch is on.
			if (SystemData.Instance.m_switches[UNLOCK_NIGHTMARE_SYSTEM_SWITCH_ID])
			{
				//悪夢解放
				m_maxNum = 4;
			}
			else
			{
				m_maxNum = 3;
			}
		}

		//クリアしているかどうかでヘッダーを変える
		if (m_type != UINewGame.NewGameItemType.Difficulty && m_type != UINewGame.NewGameItemType.GameStart)
		{
			if (SystemData.Instance.m_switches[CLEAR_SWITCH_ID])
			{
				m_headerObj.SetActive(true);
				m_headerUnknownObj.SetActive(false);
			}
			else
			{
				m_headerObj.SetActive(false);
				m_headerUnknownObj.SetActive(true);
			}
		}
	}

	private void OnDisable()
	{
		if (m_selectImage)
		{
			m_selectImage.DOFade(0f, 0f).SetUpdate(true);
		}
	}

	private void Update()
	{
		// Stepping reacts only while this row's button holds EventSystem focus, and only on Select
		// rows.
		if (m_button.gameObject == EventSystem.current.currentSelectedGameObject
			&& m_kind == NewGameItemKind.Select)
		{
			if (NsInputManager.Instance.GetNegativeButtonDown("UIHorizontal"))
			{
				PrevValue();
			}
			else if (NsInputManager.Instance.GetButtonDown("UIHorizontal"))
			{
				NextValue();
			}
		}
	}

	public void SetNewGameUI(UINewGame newgameUI)
	{
		m_newgameUI = newgameUI;
	}

	public void PrevValue()
	{
		SetValue(m_value - 1);
	}

	public void NextValue()
	{
		SetValue(m_value + 1);
	}

	public int GetDefaultValue()
	{
		return m_defaultValue;
	}

	public int GetValue()
	{
		return m_value;
	}

	public void SetValue(int value)
	{
		if (m_kind == NewGameItemKind.Button)
		{
			//ボタンの場合は値を持たない
			return;
		}

		//値の制限をかける
		if (value < 0)
		{
			// Anything below 0 becomes the last index and anything at or above m_maxNum becomes 0.
			// With m_maxNum 3, SetValue(-1) gives 2 and SetValue(3) gives 0.
			value = m_maxNum - 1;
		}
		else if (value >= m_maxNum)
		{
			value = 0;
		}

		m_value = value;
		if (m_kind == NewGameItemKind.Select)
		{
			//テキスト変更
			if (m_texts[m_value].m_isKey)
			{
				m_buttonText.SetText(TextManager.Instance.GetText(TextManager.TextCategory.System, m_texts[m_value].m_text));
			}
			else
			{
				m_buttonText.SetText(m_texts[m_value].m_text);
			}
		}

		// The owner is notified on every accepted change, including changes that land on the same
		// value.
		m_newgameUI.ChangeValue(this);
	}

	public void EventSelect()
	{
		EventSystem.current.SetSelectedGameObject(m_button.gameObject);
	}

	/// <summary>
	///「決定」を実行
	/// </summary>
	public void Select()
	{
		if (m_selectImage)
		{
			// Like every fade here, this ignores the time scale through SetUpdate(true).
			m_selectImage.DOFade(SELECT_IMAGE_ALPHA, 0.1f).SetUpdate(true);
		}
		m_newgameUI.SelectNewGameItem(this);
	}

	public void Deselect()
	{
		if (m_selectImage)
		{
			m_selectImage.DOFade(0f, 0.1f).SetUpdate(true);
		}
	}

	public bool IsEnableSelected()
	{
		return m_isEnableSelected;
	}

	public void SetEnableSelected(bool enabled)
	{
		m_isEnableSelected = enabled;
		//半透明にして操作できなくする
		if (enabled)
		{
			m_canvasGroup.alpha = 1f;
			m_canvasGroup.interactable = true;
			m_canvasGroup.blocksRaycasts = true;
		}
		else
		{
			// Disabled rows drop to quarter opacity and stop receiving clicks and navigation.
			// m_canvasGroup must be assigned on any row this is called for.
			m_canvasGroup.alpha = 0.25f;
			m_canvasGroup.interactable = false;
			m_canvasGroup.blocksRaycasts = false;
		}
	}

	public Selectable GetSelectable()
	{
		return m_button;
	}

	public UINewGame.NewGameItemType GetItemType()
	{
		return m_type;
	}

	public int GetEnableSystemSwitchId()
	{
		return m_enableSystemSwitchId;
	}

	public int GetActivateSwitchId()
	{
		return m_activateSwitchId;
	}

} //class UIPartsNewGameItem : MonoBehaviour
