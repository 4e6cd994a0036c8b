/*
 * Pausing the enemy disables every listed behaviour and unpausing re-enables them, skipping null
 * entries.
 */
using UnityEngine;

// 敵の一時停止時に合わせて止めるもの
public class AIEnemyPauseExtension : MonoBehaviour
{
	[Header("一時停止中は無効にするコンポーネント")]
	[SerializeField]
	private Behaviour[] m_behaviours;

	// 一時停止の設定(trueで停止)
	public void SetEnabled(bool enabled)
	{
		foreach (var behaviour in m_behaviours)
		{
			if (behaviour)
			{
				behaviour.enabled = !enabled;
			}
		}
	}
}
