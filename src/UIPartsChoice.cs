/*
 * Animates one entry of a choice list between an unselected and a selected look, and records which
 * entry was confirmed. Select fades the group and the marker icon in, and slides the row by moving
 * a fixed padding from the spacer before the content to the spacer after it. Deselect reverses
 * each of these steps. Start puts the row in the unselected state at once, so the first tween
 * always starts from a known baseline.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UIPartsChoice : MonoBehaviour
{
	/// <summary>
	/// Gray level of the marker while selected: 200/256 is about 0.78, brighter than the 0.5 gray
	/// it keeps while hidden.
	/// </summary>
	private const float SELECT_COLOR = 200f / 256f;

	[Header("カンバスグループ")]
	[SerializeField] private CanvasGroup m_canvasGroup = default;
	[Header("選択時アイコン")]
	[SerializeField] private Image m_selectIcon = default;
	[Header("テキストオブジェクト")]
	[SerializeField] private TextMeshProUGUI m_textObj = default;
	[Header("移動用レイアウトエレメント(前)")]
	[SerializeField] private LayoutElement m_layoutElementBefore = default;
	[Header("移動用レイアウトエレメント(後)")]
	[SerializeField] private LayoutElement m_layoutElementAfter = default;
	[Header("移動の遷移タイプ")]
	[SerializeField] private Ease m_moveEaseType = default;
	[Header("選択時の移動距離")]
	[SerializeField] private float m_selectPadding = default;
	[Header("移動時間")]
	[SerializeField] private float m_moveTime = default;
	[Header("選択時の透明度")]
	[SerializeField] private float m_selectAlpha = default;
	[Header("非選択時の透明度")]
	[SerializeField] private float m_deselectAlpha = default;
	[Header("透明度の遷移時間")]
	[SerializeField] private float m_alphaTransitTime = default;

	private void Start()
	{
		m_canvasGroup.alpha = m_deselectAlpha;
		m_selectIcon.color = new Color(0.5f, 0.5f, 0.5f, 0f);
		// Unselected rows keep the padding on the leading spacer. Selecting moves it to the
		// trailing one, so the row's total width stays fixed and only the content shifts.
		m_layoutElementBefore.minWidth = m_selectPadding;
		m_layoutElementAfter.minWidth = 0f;
	}

	public void SetText(string text)
	{
		m_textObj.SetText(text);
	}

	public void Select()
	{
		AudioManager.Instance.PlayPresetSe(AudioManager.PresetSeType.Cursor);
		// Each target's running tween is killed before a new one starts, so fast cursor moves
		// never leave two fades or slides competing.
		m_canvasGroup.DOKill();
		m_canvasGroup.DOFade(m_selectAlpha, m_alphaTransitTime);
		m_selectIcon.DOKill();
		m_selectIcon.DOColor(new Color(SELECT_COLOR, SELECT_COLOR, SELECT_COLOR, 1f), m_alphaTransitTime);
		m_layoutElementBefore.DOKill();
		m_layoutElementBefore.DOMinSize(new Vector2(0f, 0f), m_moveTime).SetEase(m_moveEaseType);
		m_layoutElementAfter.DOKill();
		m_layoutElementAfter.DOMinSize(new Vector2(m_selectPadding, 0f), m_moveTime).SetEase(m_moveEaseType);
	}

	public void Deselect()
	{
		m_canvasGroup.DOKill();
		m_canvasGroup.DOFade(m_deselectAlpha, m_alphaTransitTime);
		m_selectIcon.DOKill();
		m_selectIcon.DOColor(new Color(0.5f, 0.5f, 0.5f, 0f), m_alphaTransitTime);
		m_layoutElementBefore.DOKill();
		m_layoutElementBefore.DOMinSize(new Vector2(m_selectPadding, 0f), m_moveTime).SetEase(m_moveEaseType);
		m_layoutElementAfter.DOKill();
		m_layoutElementAfter.DOMinSize(new Vector2(0f, 0f), m_moveTime).SetEase(m_moveEaseType);
	}

	public void Decide()
	{
		AudioManager.Instance.PlayPresetSe(AudioManager.PresetSeType.Decide);
		// The answer is the row's position among its siblings, so the order of the child objects
		// must match the order of the choices.
		TemporaryData.Instance.m_selectChoiceIndex = transform.GetSiblingIndex();
	}
}
