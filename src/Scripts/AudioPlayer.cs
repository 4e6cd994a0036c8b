using UnityEngine;

// 持ち主の音の再生(距離などによる音量補正を持つ)
public class AudioPlayer : MonoBehaviour
{
	private float m_volumeRate = 1.0f;

	// 音量補正の設定
	public void SetVolumeRate(float rate)
	{
		m_volumeRate = rate;
	}
}
