/*
 * Scales every AudioSource on this object by a rate, always from volumes captured on the first
 * call, so repeated calls never compound.
 */
using UnityEngine;

// 持ち主の音の再生(距離などによる音量補正を持つ)
public class AudioPlayer : MonoBehaviour
{
	private AudioSource[] m_sources;	// 持ち主の音
	private float[] m_volumes;			// 補正前の音量

	// 音量補正の設定
	public void SetVolumeRate(float rate)
	{
		if (m_sources == null)
		{
			m_sources = GetComponents<AudioSource>();
			m_volumes = System.Array.ConvertAll(m_sources, s => s.volume);
		}
		for (int i = 0; i < m_sources.Length; i++)
		{
			m_sources[i].volume = m_volumes[i] * rate;
		}
	}
}
