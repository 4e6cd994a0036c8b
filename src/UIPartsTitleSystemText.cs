/*
 * While the UIOption window is showing, sets this group's alpha to the inverse of the window's
 * alpha, so the text fades out as the window fades in. When the component is disabled, it restores
 * the alpha it had when enabled.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;


public class UIPartsTitleSystemText : MonoBehaviour
{
	[Header("カンバスグループ")]
	[SerializeField] private CanvasGroup	m_canvasGroup	= null;		// カンバスグループ

	// プライベート変数
	private float							m_recoveryAlpha	= 1.0f;		// リカバリー用アルファ値
	private bool							m_updateFlag	= false;	// 更新フラグ



	//----------------------------------------------
	//	@brief	起動時処理
	//----------------------------------------------
	private void OnEnable()
	{
		m_updateFlag	= false;
		// This saved value is restored in OnDisable.
		m_recoveryAlpha	= m_canvasGroup.alpha;

		_UpdateAlpha();
	}


	//----------------------------------------------
	//	@brief	終了時処理
	//----------------------------------------------
	private void OnDisable()
	{
		m_canvasGroup.alpha = m_recoveryAlpha;
	}


	//----------------------------------------------
	//	@brief	更新
	//----------------------------------------------
	private void Update()
	{
		_UpdateAlpha();
	}


	//----------------------------------------------
	//	@brief	アルファ値更新
	//----------------------------------------------
	private void _UpdateAlpha()
	{
		if( SingletonMonoBehaviour<UIOption>.Instance.IsShowing )
		{
			// With the option window at alpha 0.3, this group is set to 0.7.
			m_updateFlag = true;
			m_canvasGroup.alpha = (1.0f - SingletonMonoBehaviour<UIOption>.Instance.GetAlpha());
		}
		else
		if( m_updateFlag )
		{
			m_updateFlag = false;
			m_canvasGroup.alpha = (1.0f - SingletonMonoBehaviour<UIOption>.Instance.GetAlpha());
		}
	}
}
