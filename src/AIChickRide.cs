/*
 * Animates a chick riding a character: while the Idle clip plays it triggers a random idle
 * variation at random intervals, and it plays a Chick call sound on its own timer. LookAtIK aims
 * it at the main camera, set once in Awake.
 */
using UnityEngine;
using DataTable;
using RootMotion.FinalIK;

public class AIChickRide : MonoBehaviour
{
	[Header("待機モーション間隔")]
	[SerializeField] private Vector2 m_animInterval;
	[Header("鳴き声SE")]
	[SerializeField] private AudioRandomPlayDataRange m_callAudios = null;
	[Header("鳴き声間隔")]
	[SerializeField] private Vector2 m_callInterval;

	private Transform m_transform;
	private Animator m_animator;
	private float m_animTimer;
	private float m_callTimer;
	private LookAtIK m_lookAtIK;

	private void Awake()
	{
		m_transform = transform;
		m_animator = GetComponent<Animator>();
		m_animTimer = Random.Range(m_animInterval.x, m_animInterval.y);
		m_callTimer = Random.Range(m_callInterval.x, m_callInterval.y);

		m_lookAtIK = GetComponent<LookAtIK>();
		// Needs a camera tagged MainCamera when Awake runs.
		m_lookAtIK.solver.target = Camera.main.transform;
	}

	private void Update()
	{
		float deltaTime = Time.deltaTime;

		if (m_animator.GetCurrentAnimatorStateInfo(0).IsName("Idle"))
		{
			m_animTimer -= deltaTime;
			if(m_animTimer < 0)
			{
				m_animTimer = Random.Range(m_animInterval.x, m_animInterval.y);
				// Integer Random.Range excludes 7, so IdleVariation1 to IdleVariation6 are picked.
				m_animator.CrossFadeInFixedTime("IdleVariation" + Random.Range(1, 7).ToString(), 0.2f);
			}
		}

		//通常鳴き声
		m_callTimer -= deltaTime;
		if(m_callTimer < 0)
		{
			// Checks for any playing sound tagged Chick, the same tag AIChick uses; while one
			// plays, the timer is not refilled and the call is retried each frame.
			if(!SingletonMonoBehaviour<AudioManager>.Instance.IsPlaySe(null, null, "Chick"))
			{
				m_callTimer = Random.Range(m_callInterval.x, m_callInterval.y);

				AudioPlayData data = m_callAudios.GetPlayData();
				SingletonMonoBehaviour<AudioManager>.Instance.PlaySe(data.clip, data.volume, data.pitch,
																	m_transform, 0.5f, 8.0f, false, "Chick",
																	AudioManager.AudioSourcePriorityType.Medium, false, false, 0, false);
			}
		}
	}
}
