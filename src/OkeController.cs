/*
 * Waits until the object has fallen to a set height, then plays particles and a sound once. After
 * a further delay it enables a SmoothFollower that pulls the talisman along.
 */
using DG.Tweening;
using UnityEngine;

public class OkeController : MonoBehaviour
{
	[Header("再生するエフェクト")]
	[SerializeField] private ParticleController m_particles;
	[Header("エフェクトを再生する高さ")]
	[SerializeField] private float m_playHeight;
	[Header("札を引き寄せ始める時間")]
	[SerializeField] private float m_beginFollowTime;
	[Header("札の追従コントローラー")]
	[SerializeField] private SmoothFollower m_smoothFollower;
	[Header("再生するSE")]
	[SerializeField] private DataTable.AudioPlayData m_audioData;

	private int m_stateId;
	private float m_timer;

	void Start()
	{
		m_stateId = 0;
		m_timer = 0f;
	}

	void Update()
	{
		// State 0 waits for the height, state 1 counts the delay, and state 2 does nothing more.
		switch (m_stateId) {
			case 0:
				if (transform.position.y <= m_playHeight) {
					m_particles.PlayParticles();
					AudioManager.Instance.PlaySe(m_audioData.clip, m_audioData.volume, m_audioData.pitch, transform, 2f, 8f);
					m_stateId++;
				}
				break;
			case 1:
				m_timer += Time.deltaTime;
				if (m_timer >= m_beginFollowTime) {
					m_smoothFollower.enabled = true;
					m_stateId++;
				}
				break;
		}
	}
}
