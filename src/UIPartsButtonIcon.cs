/*
 * Keeps this object's Image showing the button icon named in m_iconName through
 * NsInputManager.SetButtonIcon. It reapplies the icon whenever the controller kind reported by
 * NsInputManager changes from the kind cached at the last update.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// ボタンアイコン
/// </summary>
public class UIPartsButtonIcon : MonoBehaviour
{
    // ボタンアイコン名
    [Header("ボタンアイコン名")]
    [SerializeField]
    private string m_iconName;

    // イメージ
    private Image m_image;

    // コントローラーの種類
    private NsInputManager.ControllerKind m_controllerKind;

    /// <summary>
    /// 有効化時処理
    /// </summary>
    private void OnEnable()
    {
        // The Image is fetched once and reused on later enables.
        if (m_image == null)
        {
            // イメージ設定
            m_image = GetComponent<Image>();
        }

        // コントローラーの種類設定
        m_controllerKind = SingletonMonoBehaviour<NsInputManager>.Instance.GetControllerKind();

        // アイコン設定
        SingletonMonoBehaviour<NsInputManager>.Instance.SetButtonIcon(m_image, m_iconName);
    }

    /// <summary>
    /// 更新処理
    /// </summary>
    private void Update()
    {
        // The kind is polled every frame, but the icon is reset only when the kind has changed.
        if (m_controllerKind != SingletonMonoBehaviour<NsInputManager>.Instance.GetControllerKind())
        {
            // コントローラーの種類設定
            m_controllerKind = SingletonMonoBehaviour<NsInputManager>.Instance.GetControllerKind();

            // アイコン設定
            SingletonMonoBehaviour<NsInputManager>.Instance.SetButtonIcon(m_image, m_iconName);
        }
    }
}
