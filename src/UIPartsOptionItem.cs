/*
 * One row of an option menu. A Select row holds an int between min and max, steps it with
 * horizontal input while its button is the EventSystem selection, and shows either a mapped text
 * (literal or through a text key) or the number. A Button row holds no value. Every value set
 * reports the row to UIOption via SetChangeFlag, and selection fades a highlight image and
 * notifies UIOption. FpsLimit and DynamicResolution rows recheck VSync and FPS state each frame,
 * and disable and fade themselves through a CanvasGroup.
 */
using DG.Tweening;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UIPartsOptionItem : MonoBehaviour
{
	/// <summary>
	/// Highlight alpha while this row is selected.
	/// </summary>
	private const float SELECT_IMAGE_ALPHA = 0.5f;

	[Serializable]
	public class OptionItemText
	{
		public bool m_isKey;
		public string m_text;
	}
	public enum OptionItemKind
	{
		Select,
		Button
	}


	[Header("項目種別")]
	[SerializeField]
	private OptionItemKind m_kind = default;
	[Header("項目タイプ")]
	[SerializeField]
	private UIOption.OptionItemType m_type = default;
	[Header("最小値")]
	[SerializeField]
	private int m_minValue = default;
	[Header("最大値")]
	[SerializeField]
	private int m_maxValue = default;
	[Header("端でループする")]
	[SerializeField]
	private bool m_loop = default;
	[Header("デフォルト値(-1で初期化しない)")]
	[SerializeField]
	private int m_defaultValue = -1;
	[Header("説明テキストラベル")]
	[SerializeField]
	private string m_descriptionLabel = default;
	[Header("選択イメージ")]
	[SerializeField]
	private Image m_selectImage = default;
	[Header("ボタン")]
	[SerializeField]
	private NsButton m_button = default;
	[Header("値テキスト")]
	[SerializeField]
	private TextMeshProUGUI m_valueText = default;
	[Header("表示文字(最小値から順に。空なら数値を表示)")]
	[SerializeField]
	private OptionItemText[] m_texts = default;
	[Header("カンバスグループ(無効になる項目のみ使用)")]
	[SerializeField]
	private CanvasGroup m_canvasGroup = default;

	private int m_value;
	private bool m_isEnableSelected = true;   // この項目を選択できるかどうか

	private void OnEnable()
	{
		if (m_selectImage)
		{
			// A zero-length fade snaps the highlight off at once; SetUpdate(true) runs it on
			// unscaled time, so it works while the game is paused.
			m_selectImage.DOFade(0f, 0f).SetUpdate(true);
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
		// 垂直同期・フレームレートによって使えない項目
		if (m_type == UIOption.OptionItemType.FpsLimit)
		{
			// Checked every frame; SetEnableSelected returns early when nothing changed.
			SetEnableSelected(!UIOption.Instance.IsEnabledVSync());
		}
		else if (m_type == UIOption.OptionItemType.DynamicResolution)
		{
			SetEnableSelected(!UIOption.Instance.IsEnabledVSync() && !UIOption.Instance.IsFpsUnlimited());
		}

		// Input is read only while this row's button is the current EventSystem selection, so only
		// one row reacts.
		if (m_button.gameObject == EventSystem.current.currentSelectedGameObject
			&& m_kind == OptionItemKind.Select)
		{
			// The negative direction is checked first, so it wins if both report a press.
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

	public void PrevValue()
	{
		_ChangeValue(m_value - 1);
	}

	public void NextValue()
	{
		_ChangeValue(m_value + 1);
	}

	private void _ChangeValue(int value)
	{
		//端で止まる場合は変化が無ければ何もしない
		if (!m_loop && (value < m_minValue || value > m_maxValue))
		{
			return;
		}
		SetValue(value);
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
		if (m_kind == OptionItemKind.Button)
		{
			//ボタンの場合は値を持たない
			return;
		}

		//値の制限をかける
		if (value < m_minValue)
		{
			// Wrapping jumps to the opposite end however far out the value is: with min 0 and max
			// 2, a value of 5 becomes 0 with looping and 2 without.
			value = m_loop ? m_maxValue : m_minValue;
		}
		else if (value > m_maxValue)
		{
			value = m_loop ? m_minValue : m_maxValue;
		}

		m_value = value;
		UpdateText();

		// Reported even when the value did not change, such as when the same value is set again.
		UIOption.Instance.SetChangeFlag(this);
	}

	/// <summary>
	/// 値のテキストを更新(言語変更時にも呼ばれる)
	/// </summary>
	public void UpdateText()
	{
		if (m_kind != OptionItemKind.Select || !m_valueText)
		{
			return;
		}

		// Texts are indexed from the minimum: with min 1 and value 3, m_texts[2] is shown; an
		// index out of range shows the number instead.
		int textId = m_value - m_minValue;
		if (m_texts != null && 0 <= textId && textId < m_texts.Length)
		{
			if (m_texts[textId].m_isKey)
			{
				m_valueText.SetText(TextManager.Instance.GetText(TextManager.TextCategory.System, m_texts[textId].m_text));
			}
			else
			{
				m_valueText.SetText(m_texts[textId].m_text);
			}
		}
		else
		{
			m_valueText.SetText(m_value.ToString());
		}
	}

	public void EventSelect()
	{
		EventSystem.current.SetSelectedGameObject(m_button.gameObject);
	}

	/// <summary>
	/// 選択時通知
	/// </summary>
	public void Select()
	{
		if (m_selectImage)
		{
			m_selectImage.DOFade(SELECT_IMAGE_ALPHA, 0.1f).SetUpdate(true);
		}
		// The fade starts before UIOption is notified, and both happen on every selection.
		UIOption.Instance.SelectOptionItem(this);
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
		// The early return keeps the per-frame calls from Update from rewriting the CanvasGroup.
		if (m_isEnableSelected == enabled)
		{
			return;
		}
		m_isEnableSelected = enabled;
		// The flag changes even without a CanvasGroup; only the visual and input blocking are
		// skipped.
		if (!m_canvasGroup)
		{
			return;
		}
		//半透明にして操作できなくする
		if (enabled)
		{
			m_canvasGroup.alpha = 1f;
			m_canvasGroup.interactable = true;
			m_canvasGroup.blocksRaycasts = true;
		}
		else
		{
			// Dimmed to a quarter alpha, with interaction and raycasts both blocked.
			m_canvasGroup.alpha = 0.25f;
			m_canvasGroup.interactable = false;
			m_canvasGroup.blocksRaycasts = false;
		}
	}

	public Selectable GetSelectable()
	{
		return m_button;
	}

	public UIOption.OptionItemType GetItemType()
	{
		return m_type;
	}

	public string GetDescriptionLabel()
	{
		return m_descriptionLabel;
	}

} //class UIPartsOptionItem : MonoBehaviour
