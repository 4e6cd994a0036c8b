/*
 * Wraps Rewired player 0 as a singleton input service: Init fetches the player and subscribes to
 * connect and disconnect events, and the query methods then forward straight to that player.
 * Update watches for button presses and sorts the last active controller into a ControllerKind,
 * which the vibration, icon and camera-sensitivity methods read. Button icons come from two
 * inspector tables: m_buttonIcons, searched by name for the current kind, and m_buttonIconMaps,
 * indexed by a kind the caller passes. A controller connection reloads key bindings from
 * OptionData and notifies UIOption, while a disconnection only notifies UIOption.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using Rewired;
using UnityEngine.Assertions;


/// <summary>
/// 入力管理
/// Rewired
/// </summary>
public class NsInputManager : SingletonMonoBehaviour<NsInputManager>
{
	//
	// enum
	//
	public enum ControllerKind
	{
		/// <summary>
		/// Declared first, so it is the value 0 and the default of any unassigned ControllerKind
		/// field; the order also fixes the indexes into m_buttonIconMaps.
		/// </summary>
		MOUSE_KEYBOARD,
		GAMEPAD,
		XBOX,
		PLAYSTATION,
		PLAYSTATION5
	}

	/// <summary>
	/// BOTH drives motor indexes 0 and 1, LEFT drives only motor 0, and RIGHT drives only motor 1.
	/// </summary>
	public enum VibrationMotorType
	{
		BOTH,
		LEFT,
		RIGHT
	}


	//
	// struct、class
	//
	[Serializable]
	public class ButtonIconParam
	{
		/// <summary>
		/// Compared with == by GetButtonIcon and SetButtonIcon, and the first entry that matches
		/// wins, so a duplicate name later in the array is never reached.
		/// </summary>
		public string	iconName;					//!< 画像の名前
		public Sprite	mouseKeyBoardIcon;			//!< マウスキーボード画像
		public Vector2	mouseKeyBoardSize;			//!< マウスキーボード画像サイズ
		public Sprite	xboxIcon;					//!< Xbox画像
		public Vector2	xboxSize;					//!< Xbox画像サイズ
		public Sprite	playstationIcon;			//!< Playstation画像
		public Vector2	playstationSize;			//!< Playstation画像サイズ
	}

	/// <summary>
	/// One entry per ControllerKind, looked up by the enum's integer value, so the array order must
	/// be MOUSE_KEYBOARD, GAMEPAD, XBOX, PLAYSTATION, PLAYSTATION5.
	/// </summary>
	[Serializable]
	public class ButtonIconMaps
	{
		public ButtonIconMapOne[]	maps;
	}

	[Serializable]
	public class ButtonIconMapOne
	{
		/// <summary>
		/// Matched exactly and case-sensitively against the caller's identifier; the first match in
		/// the list is used.
		/// </summary>
		public string	identifierName;		//!< 識別子
		public Sprite	sprite;				//!< 画像
	}



	//
	// インスペクタ設定フィールド
	//
	[Header("カメラ感度(マウス)")]
	[SerializeField]
	Vector3					m_cameraSensitivityRangeMouse;
								//!< カメラ感度レンジ X:最小、Y:デフォルト、Z:最大
	
	[Header("カメラ感度(コントローラー)")]
	[SerializeField]
	Vector3					m_cameraSensitivityRangePad;		
								//!< カメラ感度レンジ X:最小、Y:デフォルト、Z:最大

	[Header("ボタン画像設定")]
	[SerializeField]
	ButtonIconParam[]		m_buttonIcons;
	
	/// <summary>
	/// Indexed by (int)ControllerKind, so it needs at least five elements before every kind can be
	/// looked up; a shorter array throws IndexOutOfRangeException for the missing kinds.
	/// </summary>
	[Header("ボタン画像マップ")]
	[SerializeField]
	ButtonIconMaps[]		m_buttonIconMaps;



	//
	// メンバ変数
	//
	private Rewired.Player		m_player;						// コントローラのインスタンス	MEMO:メニュー以外に使いたかったらmatchmoveのようにアクティブコントローラか否かを組む必要がある。
	/// <summary>
	/// Changes only in Update when a button is pressed, so until the first press it stays at
	/// MOUSE_KEYBOARD, and vibration is skipped even if a pad is plugged in.
	/// </summary>
	private ControllerKind		m_controllerKind;				// 現在使用中のコントローラ種類
	/// <summary>
	/// Assigned only in OnControllerConnected while at most one joystick is connected, and it stays
	/// 0 until then.
	/// </summary>
	private int					m_currentControllerId;			// 現在操作に使用しているコントローラのID

	//
	// メンバメソッド
	//

	/// <summary>
	/// 初期化
	/// </summary>
	public void Init()
	{
		// 自プレイヤーを取得
		m_player = ReInput.players.GetPlayer( 0 );

		// コントローラが差し込まれたとき・抜かれた時のイベントを登録
		ReInput.ControllerConnectedEvent += OnControllerConnected;
		// Init must run before the first Update and before any query, because m_player is null
		// until this method assigns it.
		ReInput.ControllerDisconnectedEvent += OnControllerDisconnected;
	}

	/// <summary>
	/// 毎フレーム更新
	/// </summary>
	void Update()
	{
		// 多分なんかのRewiredイベントにあったほうが効率に良さそうだがとりあえず動いたのでヨシ
		if( m_player.GetAnyButton() )
		{
			// Only the device that was used last decides the kind, so pressing a key and a pad
			// button in turn makes the kind switch back and forth.
			Rewired.Controller controller = m_player.controllers.GetLastActiveController();

			// コントローラの種類ごとにオブジェクトを有効にする
			if( controller.type == ControllerType.Joystick )
			{
				Rewired.Joystick	joystick = controller as Rewired.Joystick;
				// The hardware type GUID is turned into a string so that it can be compared with
				// the fixed strings below.
				string				hardwareTypeGuid = joystick.hardwareTypeGuid.ToString();
				switch( hardwareTypeGuid )
				{
				case "d74a350e-fe8b-4e9e-bbcd-efff16d34115":		// XBox360ゲームパッド(VidPid: 045E_028E)
				case "19002688-7406-4f4a-8340-8d25335406c8":		// XBoxOneゲームパッド(VidPid: 045E_02D1)
					m_controllerKind = ControllerKind.XBOX;
					break;
				case "71dfe6c8-9e81-428f-a58e-c7e664b7fbed":		// PlayStation5ゲームパッド(VidPid:054C_0CE6)
				case "cd9718bf-a87a-44bc-8716-60a0def28a9f":		// PlayStation4ゲームパッド(VidPid:054C_09CC)
					m_controllerKind = ControllerKind.PLAYSTATION;
					break;
				// This GUID is the only one that maps to PLAYSTATION5; the two above it share
				// PLAYSTATION.
				case "5286706d-19b4-4a45-b635-207ce78d8394":		// LCStation5ゲームパッド(VidPid:01F7_0100)
					m_controllerKind = ControllerKind.PLAYSTATION5;
					break;
				default:
					// Any joystick whose GUID is not listed falls back to GAMEPAD, which the icon
					// methods show with the XBOX artwork.
					m_controllerKind = ControllerKind.GAMEPAD;
					break;
				}
			}
			else
			{
				// Every controller that is not a joystick, whether keyboard, mouse or another
				// type, counts as MOUSE_KEYBOARD here.
				m_controllerKind = ControllerKind.MOUSE_KEYBOARD;
			}
		}
	}

	/// <summary>
	/// 使用中のゲームパッド種類を取得
	/// </summary>
	public ControllerKind GetConnectedJoystickKind()
	{
		// Every case in the switch returns, so only the first joystick in the player's list is
		// ever checked.
		foreach( Rewired.Joystick connectedJoystick in m_player.controllers.Joysticks )
		{
			string hardwareTypeGuid = connectedJoystick.hardwareTypeGuid.ToString();
			switch( hardwareTypeGuid )
			{
			case "d74a350e-fe8b-4e9e-bbcd-efff16d34115":		// XBox360ゲームパッド(VidPid: 045E_028E)
			case "19002688-7406-4f4a-8340-8d25335406c8":		// XBoxOneゲームパッド(VidPid: 045E_02D1)
				return ControllerKind.XBOX;
			case "71dfe6c8-9e81-428f-a58e-c7e664b7fbed":		// PlayStation5ゲームパッド(VidPid:054C_0CE6)
			case "cd9718bf-a87a-44bc-8716-60a0def28a9f":		// PlayStation4ゲームパッド(VidPid:054C_09CC)
				return ControllerKind.PLAYSTATION;
			case "5286706d-19b4-4a45-b635-207ce78d8394":		// LCStation5ゲームパッド(VidPid:01F7_0100)
				return ControllerKind.PLAYSTATION5;
			default:
				return ControllerKind.GAMEPAD;
			}
		}

		// Reached only when the player has no joysticks assigned.
		return ControllerKind.MOUSE_KEYBOARD;
	}


	/// <summary>
	/// アナログ入力デバイスの値を取得する
	/// </summary>
	public float GetAxis( string name )
	{
		return m_player.GetAxis( name );
	}

	/// <summary>
	/// 2つのアナログ入力デバイスの値を取得する
	/// </summary>
	public Vector2 GetAxis2D( string xName, string yName )
	{
		return m_player.GetAxis2D( xName, yName );
	}

	/// <summary>
	/// アナログ入力デバイスの値を取得する(GetAxisと違ってスムーズ処理とかがされてない生の値)
	/// </summary>
	public float GetAxisRaw( string name )
	{
		return m_player.GetAxisRaw( name );
	}

	/// <summary>
	/// 2つのアナログ入力デバイスの値を取得する(GetAxis2Dと違ってスムーズ処理とかがされてない生の値)
	/// </summary>
	public Vector2 GetAxis2DRaw( string xName, string yName )
	{
		return m_player.GetAxis2DRaw( xName, yName );
	}

	/// <summary>
	/// ボタンの判定を取得する
	/// </summary>
	public bool GetButton( string name )
	{
		return m_player.GetButton( name );
	}

	/// <summary>
	/// 押したボタンを取得する
	/// </summary>
	public bool GetButtonDown( string name )
	{
		return m_player.GetButtonDown( name );
	}

	/// <summary>
	/// 離したボタンを取得する
	/// </summary>
	public bool GetButtonUp( string name )
	{
		return m_player.GetButtonUp( name );
	}

	/// <summary>
	/// 反転したボタンの判定を取得する
	/// </summary>
	public bool GetNegativeButton( string name )
	{
		return m_player.GetNegativeButton( name );
	}

	/// <summary>
	/// Negativeボタンで押したボタンを取得する
	/// </summary>
	public bool GetNegativeButtonDown( string name )
	{
		return m_player.GetNegativeButtonDown( name );
	}

	/// <summary>
	/// ボタンの判定を取得(押されてから一定時間が経過した場合はfalseを返す)
	/// </summary>
	public bool GetButtonShortPress	( string name )
	{
		return m_player.GetButtonShortPress( name );
	}
	/// <summary>
	///押したボタンを取得(押されてから一定時間が経過した場合はfalseを返す)
	/// </summary>
	public bool GetButtonShortPressDown( string name )
	{
		return m_player.GetButtonShortPressDown( name );
	}
	/// <summary>
	/// 離したボタンを取得(押されてから一定時間が経過した場合はfalseを返す)
	/// </summary>
	public bool GetButtonShortPressUp( string name )
	{
		return m_player.GetButtonShortPressUp( name );
	}

	/// <summary>
	/// ボタンの判定を取得(一定時間押され続けた場合にtrueを返す)
	/// </summary>
	public bool GetButtonLongPress	( string name )
	{
		return m_player.GetButtonLongPress( name );
	}
	/// <summary>
	///押したボタンを取得(一定時間押され続けた場合にtrueを返す)
	/// </summary>
	public bool GetButtonLongPressDown( string name )
	{
		return m_player.GetButtonLongPressDown( name );
	}
	/// <summary>
	/// 離したボタンを取得(一定時間押され続けた後に離した場合にtrueを返す)
	/// </summary>
	public bool GetButtonLongPressUp( string name )
	{
		return m_player.GetButtonLongPressUp( name );
	}

	/// <summary>
	/// 何か押したか(キーボード・コントローラのどちらでも反応)
	/// </summary>
	public bool GetAnyKeyDown()
	{
		// Unity's Input.anyKeyDown catches keyboard and mouse presses, and the OR adds the five
		// Rewired UI actions so that pad presses mapped to them also count.
		return ((Input.anyKeyDown) || (GetAnySystemButtonDown()));
	}
	
	/// <summary>
	/// コントローラで何か押したか
	/// </summary>
	public bool GetAnyButtonDown()
	{
		return m_player.GetAnyButtonDown();
	}

	/// <summary>
	/// 何か押したか(システムインプットのみに定義されているボタンの判定)
	/// </summary>
	public bool GetAnySystemButtonDown()
	{
		// True if any of the five UI actions went down this frame; any other action returns false.
		if( m_player.GetButtonDown("UIClick") ||
			m_player.GetButtonDown("UISubmit") ||
			m_player.GetButtonDown("UICancel") ||
			m_player.GetButtonDown("UIApply") ||
			m_player.GetButtonDown("UIDefault") )
		{
			return true;
		}

		return false;
	}

	/// <summary>
	/// バイブレーション
	/// </summary>
	public void PlayVibration( float power, float duration, VibrationMotorType motorType = VibrationMotorType.BOTH )
	{
		// パッドがキーボードを使っている時はreturn
		if( (m_controllerKind == ControllerKind.MOUSE_KEYBOARD) ||
			(SingletonMonoBehaviour<OptionData>.Instance.m_enableVibration == false) )
		{
			// This also returns when a pad is plugged in but the kind is still MOUSE_KEYBOARD
			// because no pad button has been pressed since the last key press.
			return;
		}

		//持続時間0ならシステム側が常に再生し続ける
		if( Mathf.Approximately( duration, 0f ) )
		{
			switch( motorType )
			{
			case VibrationMotorType.BOTH:
				// Motor 0 is the left motor and motor 1 is the right one, as VibrationMotorType
				// describes.
				m_player.SetVibration( 0, power );
				m_player.SetVibration( 1, power );
				break;
			case VibrationMotorType.LEFT:
				m_player.SetVibration( 0, power );
				break;
			case VibrationMotorType.RIGHT:
				m_player.SetVibration( 1, power );
				break;
			}
		}
		else
		{
			switch( motorType )
			{
			case VibrationMotorType.BOTH:
				// With a nonzero duration, for example 0.5, Rewired stops each motor by itself
				// after that many seconds.
				m_player.SetVibration( 0, power, duration );
				m_player.SetVibration( 1, power, duration );
				break;
			case VibrationMotorType.LEFT:
				m_player.SetVibration( 0, power, duration );
				break;
			case VibrationMotorType.RIGHT:
				m_player.SetVibration( 1, power, duration );
				break;
			}
		}
	}

	/// <summary>
	/// バイブレーションの停止
	/// </summary>
	public void StopVibration()
	{
		m_player.StopVibration();
	}

	/// <summary>
	/// バイブレーションの状態を取得
	/// </summary>
	public bool IsVibrated()
	{
		// Reports true while either motor reads a strength that is not about zero, so a single
		// motor vibrating is enough.
		if( (Mathf.Approximately( m_player.GetVibration( 0 ), 0f ) == false) ||
			(Mathf.Approximately( m_player.GetVibration( 1 ), 0f ) == false) )
		{
			return true;
		}

		return false;
	}


	/// <summary>
	/// ボタンアイコンの取得
	/// </summary>
	public Sprite GetButtonIcon( string iconName )
	{
		// Returns null when no entry matches the name, and the missing case is left to the caller.
		foreach( ButtonIconParam buttonParam in m_buttonIcons )
		{
			if( buttonParam.iconName == iconName )
			{
				switch( m_controllerKind )
				{
				case ControllerKind.MOUSE_KEYBOARD:
					return buttonParam.mouseKeyBoardIcon;
				case ControllerKind.GAMEPAD:
				case ControllerKind.XBOX:
					// GAMEPAD shares the XBOX sprite, and PLAYSTATION5 shares the PLAYSTATION
					// sprite.
					return buttonParam.xboxIcon;
				case ControllerKind.PLAYSTATION:
				case ControllerKind.PLAYSTATION5:
					return buttonParam.playstationIcon;
				default:
					return null;
				}
			}
		}

		return null;
	}

	/// <summary>
	/// ボタンアイコンの設定
	/// </summary>
	public void SetButtonIcon( Image image, string iconName )
	{
		foreach( ButtonIconParam buttonParam in m_buttonIcons )
		{
			if( buttonParam.iconName == iconName )
			{
				// LayoutElement is optional; when it is present its preferred size is set too, so
				// that a layout group does not override the new sizeDelta.
				var component = image.GetComponent<LayoutElement>();

				switch( m_controllerKind )
				{
				case ControllerKind.MOUSE_KEYBOARD:
					image.sprite					= buttonParam.mouseKeyBoardIcon;
					image.rectTransform.sizeDelta	= buttonParam.mouseKeyBoardSize;
					if( component != null )
					{
						component.preferredWidth	= buttonParam.mouseKeyBoardSize.x;
						component.preferredHeight	= buttonParam.mouseKeyBoardSize.y;
					}
					break;
				case ControllerKind.GAMEPAD:
				case ControllerKind.XBOX:
					image.sprite					= buttonParam.xboxIcon;
					image.rectTransform.sizeDelta	= buttonParam.xboxSize;
					if( component != null )
					{
						component.preferredWidth	= buttonParam.xboxSize.x;
						component.preferredHeight	= buttonParam.xboxSize.y;
					}
					break;
				case ControllerKind.PLAYSTATION:
				case ControllerKind.PLAYSTATION5:
					image.sprite					= buttonParam.playstationIcon;
					image.rectTransform.sizeDelta	= buttonParam.playstationSize;
					if( component != null )
					{
						component.preferredWidth	= buttonParam.playstationSize.x;
						component.preferredHeight	= buttonParam.playstationSize.y;
					}
					break;
				}

				// Only the first matching entry is applied; if no name matches, the image keeps
				// its sprite and size.
				return;
			}
		}
	}
	
	/// <summary>
	/// ボタンアイコンが存在するか
	/// </summary>
	/// <param name="identifierName">識別名</param>
	/// <param name="controllerKind">コントローラタイプ</param>
	/// <returns>bool</returns>
	public bool IsExistButtonIconByIdentifierName( string identifierName, ControllerKind controllerKind )
	{
		// Uses the controllerKind argument, not m_controllerKind, so a caller can check the icons
		// of any kind.
		foreach( ButtonIconMapOne iconOne in m_buttonIconMaps[(int)controllerKind].maps )
		{
			if( identifierName == iconOne.identifierName )
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// ボタンアイコンを取得
	/// </summary>
	/// <param name="identifierName">識別名</param>
	/// <param name="controllerKind">コントローラタイプ</param>
	/// <returns>スプライト</returns>
	public Sprite GetButtonIconByIdentifierName( string identifierName, ControllerKind controllerKind )
	{
		// Returns null when the identifier is not in that kind's map.
		foreach( ButtonIconMapOne iconOne in m_buttonIconMaps[(int)controllerKind].maps )
		{
			if( identifierName == iconOne.identifierName )
			{
				return iconOne.sprite;
			}
		}
		return null;
	}

	
	/// <summary>
	/// プレイヤーの取得
	/// </summary>
	public Rewired.Player GetPlayer()
	{
		return m_player;
	}

	/// <summary>
	/// コントローラ種類の取得
	/// </summary>
	public ControllerKind GetControllerKind()
	{
		return m_controllerKind;
	}

	/// <summary>
	/// カメラ感度を取得
	/// </summary>
	/// <param name="deltaTime">デルタタイム</param>
	/// <returns>カメラ感度</returns>
	public float GetCameraSensitivity( float deltaTime )
	{
		// The option values run from 0 up, with 20 as the midpoint: the range 0 to 20 goes from
		// min to default, and the range 20 to 40 goes from default to max. With a range of (1,5,9)
		// and an option value of 30, Lerp(5,9,0.5) gives 7.
		if( m_controllerKind == ControllerKind.MOUSE_KEYBOARD )
		{
			if( SingletonMonoBehaviour<OptionData>.Instance.m_cameraSensitivityMouse <= 20 )
			{
				return Mathf.Lerp( m_cameraSensitivityRangeMouse.x, m_cameraSensitivityRangeMouse.y, SingletonMonoBehaviour<OptionData>.Instance.m_cameraSensitivityMouse / 20f );
			}
			else
			{
				// Mathf.Lerp clamps t to [0,1], so an option value above 40 still returns z.
				return Mathf.Lerp( m_cameraSensitivityRangeMouse.y, m_cameraSensitivityRangeMouse.z, (SingletonMonoBehaviour<OptionData>.Instance.m_cameraSensitivityMouse - 20) / 20f );
			}
		}
		else
		{
			if( SingletonMonoBehaviour<OptionData>.Instance.m_cameraSensitivityController <= 20 )
			{
				// Only the pad result is scaled by deltaTime, so with the same (1,5,9) range, a
				// value of 30 and a deltaTime of 0.016, the result is 0.112; the mouse result is
				// not scaled by frame time.
				return (Mathf.Lerp( m_cameraSensitivityRangePad.x, m_cameraSensitivityRangePad.y, SingletonMonoBehaviour<OptionData>.Instance.m_cameraSensitivityController / 20f )) * deltaTime;
			}
			else
			{
				return (Mathf.Lerp( m_cameraSensitivityRangePad.y, m_cameraSensitivityRangePad.z, (SingletonMonoBehaviour<OptionData>.Instance.m_cameraSensitivityController - 20) / 20f )) * deltaTime;
			}
		}
	}
	
	/// <summary>
	/// 操作に関与しているコントローラのIDを取得
	/// </summary>
	public int GetCurrentControllerId()
	{
		return m_currentControllerId;
	}


	// イベント
	private void OnControllerConnected( ControllerStatusChangedEventArgs args )
	{
		// Keyboard and mouse connections are ignored, so only joysticks change the controller id
		// or reload bindings.
		if( args.controllerType != ControllerType.Joystick )
		{
			return;
		}

		// The id is recorded only while this is the first or only joystick; a second pad that
		// connects later leaves it unchanged.
		if( ReInput.controllers.joystickCount <= 1 )
		{
			m_currentControllerId = args.controllerId;
		}

		// 新規コントローラステータスの読み直し
		SingletonMonoBehaviour<OptionData>.Instance.LoadKeyBindData();

		// バインド情報の更新
		SingletonMonoBehaviour<UIOption>.Instance.OnConnectController();
	}

	/// <summary>
	/// Unlike connecting, disconnecting does not reset m_currentControllerId or reload the binding
	/// data.
	/// </summary>
	private void OnControllerDisconnected( ControllerStatusChangedEventArgs args )
	{
		// バインド情報の更新
		SingletonMonoBehaviour<UIOption>.Instance.OnDisconnectController();
	}

	/// <summary>
	/// 入力の有効無効の設定
	/// </summary>
	public void SetEnableInput( bool enabled )
	{
		// Enables or disables the player's maps in map categories 0 and 1 on all its controllers;
		// maps in other categories are left as they are.
		for( int i = 0; i < 2; ++i )
		{
			m_player.controllers.maps.SetMapsEnabled( enabled, i );
		} 
	}
}
