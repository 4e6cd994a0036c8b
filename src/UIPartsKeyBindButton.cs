/*
 * Shows which keyboard key, mouse element or joystick element is bound to one input action, and
 * starts rebinding it when clicked. Init finds the first matching element in the Default maps and
 * shows its icon, or its name when no icon exists. It then wires the click to BeginKeyBinding with
 * that mapping's id. BeginKeyBinding puts the button into a waiting state and hands the rebind to
 * UIOption. The button stays non-interactable until Init runs again.
 */
using DG.Tweening;
using Rewired;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UIPartsKeyBindButton : MonoBehaviour
{
	[Header("ボタン")]
	[SerializeField]
	private NsButton m_button = default;

	[Header("テキスト")]
	[SerializeField]
	private TextMeshProUGUI m_text = default;

	[Header("アイコン")]
	[SerializeField]
	private Image m_icon = default;

	[Header("スライダー")]
	[SerializeField]
	private Slider m_slider = default;

	[Header("アクション名")]
	[SerializeField]
	private string m_actionName = default;

	[Header("軸範囲")]
	[SerializeField]
	private AxisRange m_axisRange = default;

	[Header("コントローラーか")]
	[SerializeField]
	private bool m_isController = false;

	private bool m_isAssigned;     // キーに設定されているかどうか

	public NsButton GetButton()
	{
		return m_button;
	}

	public bool IsAssigned()
	{
		return m_isAssigned;
	}

	public void Init()
	{
		m_button.interactable = true;
		m_slider.DOKill();
		m_slider.value = 0.0f;

		var action = ReInput.mapping.GetAction(m_actionName);

		var text = "-";
		// -1 means no matching element was found. It leaves the text "-", marks the button
		// unassigned and is passed to BeginKeyBinding unchanged.
		var actionElementMapId = -1;

		//キーボードかマウスかコントローラーか
		if (m_isController)
		{
			var controllerMap = NsInputManager.Instance.GetPlayer().controllers.maps.GetMap(
				ControllerType.Joystick
				, NsInputManager.Instance.GetCurrentControllerId()
				, "Default"
				, "Default");
			if (controllerMap != null)
			{
				foreach (var tmp in controllerMap.ElementMapsWithAction(action.id))
				{
					// Only elements matching this button's axis range count, and the first such
					// element wins.
					if (tmp.ShowInField(m_axisRange))
					{
						text = tmp.elementIdentifierName;
						actionElementMapId = tmp.id;
						break;
					}
				}
			}
		}
		else
		{
			// The keyboard is searched first and the mouse only if no keyboard element matched. An
			// action bound to both a key and a mouse button therefore shows the key.
			for (int i = 0; i < 2; ++i)
			{
				var type = (i == 0) ? ControllerType.Keyboard : ControllerType.Mouse;
				var controllerMap = NsInputManager.Instance.GetPlayer().controllers.maps.GetMap(type, 0, "Default", "Default");
				if (controllerMap != null)
				{
					foreach (var tmp in controllerMap.ElementMapsWithAction(action.id))
					{
						if (tmp.ShowInField(m_axisRange))
						{
							text = tmp.elementIdentifierName;
							actionElementMapId = tmp.id;
							break;
						}
					}
				}

				if (0 <= actionElementMapId)
				{
					break;
				}
			}
		}

		//アイコンを探す
		var controller = NsInputManager.ControllerKind.MOUSE_KEYBOARD;
		if (m_isController)
		{
			controller = NsInputManager.Instance.GetConnectedJoystickKind();
			if (controller == NsInputManager.ControllerKind.MOUSE_KEYBOARD)
			{
				//未接続ならゲームパッドにしておく
				controller = NsInputManager.ControllerKind.GAMEPAD;
			}
		}
		var sprite = NsInputManager.Instance.GetButtonIconByIdentifierName(text, controller);
		// The element name doubles as the icon lookup key; "-" for an unbound action falls through
		// to plain text when no sprite is returned.
		if (sprite)
		{
			m_text.SetText("");
			m_icon.sprite = sprite;
			m_icon.enabled = true;
		}
		else
		{
			m_text.SetText(text);
			m_icon.sprite = null;
			m_icon.enabled = false;
		}

		// Old listeners are removed first, so repeated Init calls never stack several rebind
		// handlers.
		m_button.onClick.RemoveAllListeners();
		m_button.onClick.AddListener(() =>
		{
			BeginKeyBinding(action.id, actionElementMapId);
		});

		m_isAssigned = (0 <= actionElementMapId);
	}

	public void BeginKeyBinding(int actionId, int actionElementMapId)
	{
		//左クリックのインターバル期間中なら開始しない
		if (UIOption.Instance.IsLeftClickInterval())
		{
			return;
		}

		m_button.interactable = false;
		m_text.SetText("...");
		m_icon.sprite = null;
		m_icon.enabled = false;
		m_slider.value = 1f;
		// SetUpdate(true) makes the 5.1-second drain ignore the time scale, so it still runs when
		// the time scale is zero.
		m_slider.DOValue(0f, 5.1f).SetUpdate(true);

		UIOption.Instance.BeginKeyBinding(this, m_isController, actionId, m_axisRange, actionElementMapId);
	}
} //class UIPartsKeyBindButton : MonoBehaviour
