using UnityEngine;

// 持ち主の音の再生
public class AudioPlayer : MonoBehaviour
{
	// 音量補正の設定
	public void SetVolumeRate(float rate)
	{
	}
}
