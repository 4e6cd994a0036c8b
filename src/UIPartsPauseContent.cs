/*
 * Drives one entry of the pause menu: Select plays the cursor sound through the UIPause singleton,
 * and Decide passes this entry's type to UIPause.Decide. A Checkpoint entry re-reads
 * TemporaryData's retry save id each time it is enabled. When that id is outside -1..3, the entry
 * greys its text and Decide does nothing. Other types keep m_isEnabled at true.
 */
using TMPro;
using UnityEngine;


public class UIPartsPauseContent : MonoBehaviour
{
	[Header("動作タイプ")]
	[SerializeField] private UIPause.PauseContentType	m_type;				// 動作タイプ

	[Header("テキスト")]
	[SerializeField] private TextMeshProUGUI			m_text				= null;			// テキスト

	// プライベート変数
	private bool										m_isEnabled			= true;			// 決定できるか



	//----------------------------------------------
	//	@brief	起動時処理
	//----------------------------------------------
	private void OnEnable()
	{
		if( m_type == UIPause.PauseContentType.Checkpoint )
		{
			UpdateCheckPointContent();
		}
	}


	//----------------------------------------------
	//	@brief	動作タイプの取得
	//----------------------------------------------
	public UIPause.PauseContentType GetContentType()
	{
		return m_type;
	}


	//----------------------------------------------
	//	@brief	チェックポイント(中断セーブ)の有無を反映
	//----------------------------------------------
	public void UpdateCheckPointContent()
	{
		int retrySaveId = SingletonMonoBehaviour<TemporaryData>.Instance.m_retrySaveId;
		// For example, ids -1 and 3 enable the entry, while -2 and 4 disable it.
		m_isEnabled = ( -1 <= retrySaveId && retrySaveId < 4 );

		// Without an assigned text the flag still changes; only the colour update is skipped.
		if( m_text )
		{
			m_text.color = m_isEnabled ? Color.white : Color.gray;
		}
	}


	//----------------------------------------------
	//	@brief	選択時通知
	//----------------------------------------------
	public void Select()
	{
		SingletonMonoBehaviour<UIPause>.Instance.PlayCursorSe();
	}


	//----------------------------------------------
	//	@brief  決定時通知
	//----------------------------------------------
	public void Decide()
	{
		if( !m_isEnabled )
		{
			return;
		}

		SingletonMonoBehaviour<UIPause>.Instance.Decide( m_type );
	}
}
