/*
 * Shows, on this object's Image, the icon of the input element bound to the Rewired action named
 * in m_actionName, and redraws it whenever the controller kind reported by NsInputManager changes.
 * OnEnable caches the Image and the current kind and then draws once. Update compares the kind
 * each frame and redraws only on a change. _UpdateIcon looks for a binding in the mouse, keyboard
 * or joystick map and asks NsInputManager for its sprite. If nothing is found it falls back to the
 * icon named in m_buttonIconName.
 */
using Rewired;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// UIパーツ/アクションボタンアイコン
/// （このコンポーネントが設定されたオブジェクトに対応するアクションのボタンアイコンを表示する）
/// </summary>
public class UIPartsActionButtonIcon : MonoBehaviour
{
    // アクション名
    [Header("アクション名")]
    [SerializeField]
    private string m_actionName;

    // 軸範囲
    [Header("軸範囲")]
    [SerializeField]
    private AxisRange m_axisRange;

    // ボタンアイコン名 (フォールバック用)
    [Header("ボタンアイコン名 (フォールバック用)")]
    [SerializeField]
    private string m_buttonIconName;

    // イメージ
    private Image m_image;

    // コントローラーの種類
    private NsInputManager.ControllerKind m_controllerKind;

    /// <summary>
    /// 有効化時処理
    /// </summary>
    private void OnEnable()
    {
        // The Image is looked up once and reused on later enables.
        if (m_image == null)
        {
            // イメージ設定
            m_image = GetComponent<Image>();
        }

        // コントローラーの種類設定
        m_controllerKind = SingletonMonoBehaviour<NsInputManager>.Instance.GetControllerKind();

        // アイコン更新
        _UpdateIcon();
    }
 
    /// <summary>
    /// 更新処理
    /// </summary>
    private void Update()
    {
        // Polling every frame catches a switch such as gamepad to keyboard. The icon is redrawn
        // only when the kind differs from the kind cached at the last draw.
        if (m_controllerKind != SingletonMonoBehaviour<NsInputManager>.Instance.GetControllerKind())
        {
            // コントローラーの種類設定
            m_controllerKind = SingletonMonoBehaviour<NsInputManager>.Instance.GetControllerKind();

            // アイコン更新
            _UpdateIcon();
        }
    }

    /// <summary>
    /// アイコン更新
    /// </summary>
    private void _UpdateIcon()
    {
        // An empty action name skips the binding search and goes straight to the fallback icon.
        if (m_actionName != "")
        {
            InputAction action = ReInput.mapping.GetAction(m_actionName);

            // flag records that a matching element map was found, and identifierName holds that
            // element's name.
            bool flag = false;
            string identifierName = "";

            if (SingletonMonoBehaviour<NsInputManager>.Instance.GetControllerKind() == NsInputManager.ControllerKind.MOUSE_KEYBOARD)
            {
                // Pass 0 reads the mouse map and pass 1 the keyboard map. A mouse binding
                // therefore wins over a keyboard binding for the same action.
                for (int i = 0; i < 2; ++i)
                {
                    ControllerMap controllerMap = SingletonMonoBehaviour<NsInputManager>.Instance.GetPlayer().controllers.maps.GetMap(
                        i == 0 ? ControllerType.Mouse : ControllerType.Keyboard,
                        0, "Default", "Default"
                    );
                    if (controllerMap != null)
                    {
                        foreach (ActionElementMap elementMap in controllerMap.ElementMapsWithAction(action.id))
                        {
                            if (elementMap.ShowInField(m_axisRange))
                            {
                                flag = true;
                                identifierName = elementMap.elementIdentifierName;
                                break;
                            }
                        }
                    }

                    // Once a name has been found the keyboard pass is skipped.
                    if (identifierName != "")
                    {
                        break;
                    }
                }
            }
            else
            {
                // For any kind other than mouse and keyboard, only the joystick map of the
                // controller id NsInputManager reports as current is searched.
                ControllerMap controllerMap = SingletonMonoBehaviour<NsInputManager>.Instance.GetPlayer().controllers.maps.GetMap(
                    ControllerType.Joystick, 
                    SingletonMonoBehaviour<NsInputManager>.Instance.GetCurrentControllerId(), 
                    "Default", "Default"
                );
                if (controllerMap != null)
                {
                    foreach (ActionElementMap elementMap in controllerMap.ElementMapsWithAction(action.id))
                    {
                        // The first element map that passes ShowInField for the configured axis
                        // range is used. Later matches are ignored.
                        if (elementMap.ShowInField(m_axisRange))
                        {
                            flag = true;
                            identifierName = elementMap.elementIdentifierName;
                            break;
                        }
                    }
                }
            }

            if (flag)
            {
                Sprite sprite = SingletonMonoBehaviour<NsInputManager>.Instance.GetButtonIconByIdentifierName(
                    identifierName, SingletonMonoBehaviour<NsInputManager>.Instance.GetControllerKind()
                );
                // A null sprite falls through to the fallback below instead of blanking the Image.
                if (sprite)
                {
                    m_image.sprite = sprite;
                    // Returning here keeps the fallback from overwriting the sprite that was
                    // found.
                    return;
                }
            }
        }

        // アイコン設定
        if (m_buttonIconName != "")
        {
            // Reached when the action name is empty, no element matched, or no sprite exists for
            // the identifier. If m_buttonIconName is also empty, the Image keeps whatever sprite
            // it already had.
            SingletonMonoBehaviour<NsInputManager>.Instance.SetButtonIcon(m_image, m_buttonIconName);
        }
    }
}
