/*
 * Animates one title-menu entry between resting, highlighted and decided looks, and passes a
 * confirmed choice to the owning UITitle. OnEnable resets the entry to its resting look. Select
 * and Deselect run mirrored tweens on alpha, on two spacer LayoutElements and on a slider. Decide
 * ends the entry in its resting position with the slider full, and sets a flag that makes later
 * Deselect calls do nothing until Select clears it. Shop and BonusContents entries are greyed out
 * and cannot be decided until system switch CLEAR_SYSTEM_SWITCH_ID is on.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;


public class UIPartsTitleContent : MonoBehaviour
{
	private const int	CLEAR_SYSTEM_SWITCH_ID	= 30;	// クリア体験済みシステムスイッチ


	[Header("タイトルUI")]
	[SerializeField] private UITitle					m_uiTitle			= null;			// タイトルUI

	[Header("動作タイプ")]
	[SerializeField] private UITitle.TitleContentType	m_type;				// 動作タイプ

	[Header("カンバスグループ")]
	[SerializeField] private CanvasGroup				m_canvasGroup		= null;			// カンバスグループ

	[Header("移動用レイアウトエレメント(前)")]
	[SerializeField] private LayoutElement				m_layoutElementBefore = null;			// 移動用レイアウトエレメント

	[Header("移動用レイアウトエレメント(後)")]
	[SerializeField] private LayoutElement				m_layoutElementAfter = null;			// 移動用レイアウトエレメント

	[Header("選択用スライダー")]
	[SerializeField] private Slider						m_slider			= null;			// 選択用スライダー

	[Header("移動の遷移タイプ")]
	[SerializeField] private Ease						m_moveEaseType;		// 移動の遷移タイプ

	[Header("選択時の移動距離")]
	[SerializeField] private float						m_selectPadding		= 0.0f;			// 選択時の移動距離

	[Header("移動時間")]
	[SerializeField] private float						m_moveTime			= 0.0f;			// 移動時間

	[Header("選択時の透明度")]
	[SerializeField] private float						m_selectAlpha		= 0.0f;			// 選択時の透明度

	[Header("非選択時の透明度")]
	[SerializeField] private float						m_deselectAlpha		= 0.0f;			// 非選択時の透明度

	[Header("透明度の遷移時間")]
	[SerializeField] private float						m_alphaTransitTime	= 0.0f;			// 透明度の遷移時間

	[Header("スライダーの移動時間")]
	[SerializeField] private float						m_sliderMoveTime	= 0.0f;			// スライダーの移動時間

	// プライベート変数
	private bool										m_isSelected		= false;		// 選択済みか



	//----------------------------------------------
	//	@brief	起動時処理
	//----------------------------------------------
	private void OnEnable()
	{
		// Resting look: with m_selectPadding 20, the before spacer is 0 wide and the after spacer
		// 20, so the two widths add up to the padding.
		m_canvasGroup.alpha = m_deselectAlpha;

		m_layoutElementBefore.minWidth = 0.0f;
		m_layoutElementAfter.minWidth  = m_selectPadding;

		m_slider.value = 0.0f;

		// Expects a direct child named "text" that carries a TextMeshProUGUI; this is read again
		// on every enable.
		TextMeshProUGUI text = transform.Find("text").GetComponent<TextMeshProUGUI>();
		text.color = Color.white;

		// The switch is only read here and in Decide, so the grey colour updates only when the
		// entry is re-enabled.
		if( m_type == UITitle.TitleContentType.Shop ||
			m_type == UITitle.TitleContentType.BonusContents )
		{
			if( !SingletonMonoBehaviour<SystemData>.Instance.m_switches[CLEAR_SYSTEM_SWITCH_ID] )
			{
				text.color = Color.gray;
			}
		}

		m_isSelected = false;
	}


	//----------------------------------------------
	//	@brief	選択時通知
	//----------------------------------------------
	public void Select()
	{
		// DOKill(false) stops a running tween without completing it, so the new tween starts from
		// the current value and does not jump. SetUpdate(true) lets the tweens run even when
		// Time.timeScale is zero.
		m_canvasGroup		.DOKill	( false );
		m_canvasGroup		.DOFade	( m_selectAlpha, m_alphaTransitTime ).SetUpdate( true );

		m_layoutElementBefore.DOKill( false );
		// Both spacers share the same ease and duration, so their widths keep adding up to
		// m_selectPadding during the tween. With a padding of 20, the content moves from before 0
		// / after 20 to before 20 / after 0.
		m_layoutElementBefore.DOMinSize( new Vector2( m_selectPadding, 0.0f ), m_moveTime ).SetUpdate( true ).SetEase( m_moveEaseType );

		m_layoutElementAfter.DOKill( false );
		m_layoutElementAfter.DOMinSize( new Vector2( 0.0f, 0.0f ), m_moveTime ).SetUpdate( true ).SetEase( m_moveEaseType );

		m_slider			.DOKill	( false );
		m_slider			.DOValue( 0.0f, m_moveTime ).SetUpdate( true ).SetEase( Ease.OutQuad );

		// Moving the highlight clears a previous decision, so Deselect works on this entry again.
		m_isSelected = false;

		m_uiTitle.PlayCursorSe();
	}


	//----------------------------------------------
	//	@brief	非選択時通知
	//----------------------------------------------
	public void Deselect()
	{
		// A decided entry keeps its look when the cursor leaves it.
		if( !m_isSelected )
		{
			m_canvasGroup		.DOKill	( false );
			m_canvasGroup		.DOFade	( m_deselectAlpha, m_alphaTransitTime ).SetUpdate( true );

			m_layoutElementBefore.DOKill( false );
			m_layoutElementBefore.DOMinSize( new Vector2( 0.0f, 0.0f ), m_moveTime ).SetUpdate( true ).SetEase( m_moveEaseType );

			m_layoutElementAfter.DOKill( false );
			m_layoutElementAfter.DOMinSize( new Vector2( m_selectPadding, 0.0f ), m_moveTime ).SetUpdate( true ).SetEase( m_moveEaseType );

			m_slider			.DOKill	( false );
			m_slider			.DOValue( 0.0f, m_moveTime ).SetUpdate( true ).SetEase( Ease.OutQuad );
		}
	}


	//----------------------------------------------
	//	@brief  決定時通知
	//----------------------------------------------
	public void Decide()
	{
		// A locked entry returns before setting m_isSelected or notifying m_uiTitle, so the press
		// does nothing.
		if( m_type == UITitle.TitleContentType.Shop ||
			m_type == UITitle.TitleContentType.BonusContents )
		{
			if( !SingletonMonoBehaviour<SystemData>.Instance.m_switches[CLEAR_SYSTEM_SWITCH_ID] )
			{
				return;
			}
		}

		m_isSelected = true;

		m_canvasGroup		.DOKill	( false );
		m_canvasGroup		.DOFade	( m_selectAlpha, m_alphaTransitTime ).SetUpdate( true );

		m_layoutElementBefore.DOKill( false );
		// The spacers return to their resting positions, but over m_sliderMoveTime so they move in
		// step with the slider filling to 1.
		m_layoutElementBefore.DOMinSize( new Vector2( 0.0f, 0.0f ), m_sliderMoveTime ).SetUpdate( true ).SetEase( m_moveEaseType );

		m_layoutElementAfter.DOKill( false );
		m_layoutElementAfter.DOMinSize( new Vector2( m_selectPadding, 0.0f ), m_sliderMoveTime ).SetUpdate( true ).SetEase( m_moveEaseType );

		m_slider.DOKill( false );
		m_slider.DOValue( 1.0f, m_sliderMoveTime ).SetUpdate( true ).SetEase( Ease.OutQuad );

		// m_uiTitle is told which entry type was confirmed only after the tweens have started.
		m_uiTitle.Decide( m_type );
	}
}
