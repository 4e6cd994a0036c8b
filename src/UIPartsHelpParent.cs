/*
 * Fades this group out as the confirmation dialog fades in, and restores its earlier alpha when
 * disabled.
 */
using UnityEngine;

public class UIPartsHelpParent : MonoBehaviour
{
	[Header("カンバスグループ")]
	[SerializeField]
	private CanvasGroup m_canvasGroup = default;

	private bool m_updateFlag;
	private float m_recoveryAlpha = 1.0f;

	private void OnEnable()
	{
		m_updateFlag = false;
		// Captured before the first update, so OnDisable can put back the alpha from before any
		// dialog.
		m_recoveryAlpha = m_canvasGroup.alpha;
		_UpdateAlpha();
	}

	private void OnDisable()
	{
		m_canvasGroup.alpha = m_recoveryAlpha;
	}

	private void Update()
	{
		_UpdateAlpha();
	}

	private void _UpdateAlpha()
	{
		if (UIConfirm.Instance.IsShowing)
		{
			m_updateFlag = true;
			m_canvasGroup.alpha = 1f - UIConfirm.Instance.GetAlpha();
		}
		else
		{
			// Once the dialog closes, one last write applies its final alpha; after that the alpha
			// is left alone until the dialog shows again.
			if (m_updateFlag)
			{
				m_updateFlag = false;
				m_canvasGroup.alpha = 1f - UIConfirm.Instance.GetAlpha();
			}
		}
	}
} //class UIPartsHelpParent : MonoBehaviour
