/*
 * Shows the input bound to a named Rewired action as a sprite, or as the element's name when no
 * sprite exists. It does this once in Start. The sprite comes either straight from the action name
 * or from the first visible binding in the "Default" map for the active controller kind. On
 * mouse-and-keyboard, mouse bindings are checked before keyboard bindings; on a gamepad, only the
 * current joystick's map is checked. If nothing is found, neither the icon nor the text is
 * activated.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Rewired;


// チュートリアルボタンアイコン
public class UIPartsTutorialButtonIcon : MonoBehaviour 
{
	[Header("アクション名")]
	[SerializeField] private string			m_actionName;						// アクション名
	[Header("アイコン")]
	[SerializeField] private Image			m_icon					= null;		// アイコン
	[Header("テキスト")]
	[SerializeField] private TextMeshProUGUI m_text					= null;		// テキスト
	[Header("軸範囲")]
	[SerializeField] private AxisRange		m_axisRange				= AxisRange.Full;
	[Header("ボタン画像マップを使用")]
	[SerializeField] private bool			m_useButtonIconMaps		= false;



	//----------------------------------------------
	//	@brief	起動時処理
	//----------------------------------------------
	private void Start()
	{
		// An empty action name leaves both the icon and the text untouched.
		if( m_actionName != "" )
		{
			// ボタンアイコンマップから取得
			if( m_useButtonIconMaps )
			{
				Sprite icon = SingletonMonoBehaviour<NsInputManager>.Instance.GetButtonIcon( m_actionName );
				// If no sprite is found in this mode, the text is not used as a fallback.
				if( icon )
				{
					m_icon.sprite = icon;
					m_icon.gameObject.SetActive( true );
				}
			}
			// 割り当て情報から取得
			else
			{
				InputAction ia	= ReInput.mapping.GetAction( m_actionName );

				bool exists = false;	// 割り当てされているか
				string identifierName = "";	// 識別タイプ名

				// 操作がキーボードマウスかゲームパッドか
				if( SingletonMonoBehaviour<NsInputManager>.Instance.GetControllerKind() == NsInputManager.ControllerKind.MOUSE_KEYBOARD )
				{
					// キーボードマウス操作の場合はキーボードマウスの割り当て情報のみ使用する。

					// マウスを最初にキーボードを次に探査
					for( int i = 0; i < 2; ++i )
					{
						// Pass 0 checks the mouse and pass 1 checks the keyboard, so a visible
						// mouse binding takes priority.
						ControllerType type = (i == 0) ? ControllerType.Mouse : ControllerType.Keyboard;

						// コントローラーのビジュアル情報を取得
						ControllerMap controllerMapVisual = SingletonMonoBehaviour<NsInputManager>.Instance.GetPlayer().controllers.maps.GetMap( type, 0, "Default", "Default" );
						if( controllerMapVisual != null )
						{
							// アクションが割り当てされているか探査
							foreach( ActionElementMap actionElementMapVisual in controllerMapVisual.ElementMapsWithAction( ia.id ) )
							{
								// フィールド上で見えているか
								if( actionElementMapVisual.ShowInField( m_axisRange ) )
								{
									exists = true;
									identifierName = actionElementMapVisual.elementIdentifierName;
									break;
								}
							}
						}

						// This skips the keyboard pass once the mouse pass has found a binding.
						if( identifierName != "" ) { break; }	// 見つかった
					}
				}
				else
				{
					// ゲームパッド操作の場合はゲームパッドの割り当て情報を使用する

					// コントローラーのビジュアル情報を取得
					ControllerMap controllerMapVisual = SingletonMonoBehaviour<NsInputManager>.Instance.GetPlayer().controllers.maps.GetMap( ControllerType.Joystick, SingletonMonoBehaviour<NsInputManager>.Instance.GetCurrentControllerId(), "Default", "Default" );
					if( controllerMapVisual != null )
					{
						// アクションが割り当てされているか探査
						foreach( ActionElementMap actionElementMapVisual in controllerMapVisual.ElementMapsWithAction( ia.id ) )
						{
							// フィールド上で見えているか
							if( actionElementMapVisual.ShowInField( m_axisRange ) )
							{
								exists = true;
								identifierName = actionElementMapVisual.elementIdentifierName;
								break;
							}
						}
					}
				}

				// 割り当てが見つかった
				if( exists )
				{
					// アイコン化
					Sprite icon = SingletonMonoBehaviour<NsInputManager>.Instance.GetButtonIconByIdentifierName( identifierName, SingletonMonoBehaviour<NsInputManager>.Instance.GetControllerKind() );
					// The name is shown only when the manager has no sprite for this identifier
					// and controller kind.
					if( icon )
					{
						m_icon.sprite = icon;
						m_icon.gameObject.SetActive( true );
					}
					else
					{
						// テキスト化
						m_text.SetText( identifierName );
						m_text.gameObject.SetActive( true );
					}
				}
			}
		}
	}
}
