/*
 * Once its switch is on, this trigger forces an AI enemy patrol a random delay after the player
 * enters, then waits out a cooldown before re-arming. The collider acts as the armed flag: it
 * stays disabled while m_timer counts down a delay or a cooldown. An end switch deactivates the
 * object permanently.
 */
using UnityEngine;

public class PatrolTrigger : MonoBehaviour
{
	[Header("パトロールグループID")]
	[SerializeField] private int m_patrolGroupId;
	[Header("パトロールポイントID")]
	[SerializeField] private int m_patrolPointId;
	[Header("パトロール反転フラグ")]
	[SerializeField] private bool m_patrolReverseFlag;
	[Header("有効にするスイッチID")]
	[SerializeField] private int m_switchId = -1;
	[Header("完全停止するスイッチID")]
	[SerializeField] private int m_endSwitchId = -1;
	[Header("発動確率")]
	[SerializeField] private float[] m_probabilities;
	[Header("発動遅延")]
	[SerializeField] private Vector2 m_delayTimeRange;
	[Header("クールタイム")]
	[SerializeField] private float m_coolTime;

	private bool m_booted, m_activated;
	private float m_timer;
	private Collider m_collider;

	void Start()
	{
		// 起動フラグを初期化し起動していなければ自身のコンポーネントを無効化
		m_booted = true;
		m_activated = false;
		m_timer = 0f;
		m_collider = GetComponent<Collider>();
		// When m_booted is false, Update polls m_switchId until it turns on. With -1 the trigger
		// is armed from the start.
		if (m_switchId >= 0 && !SingletonMonoBehaviour<PlayerData>.Instance.m_switches[m_switchId]) {
			m_booted = false;
		}
		if (m_endSwitchId >= 0 && SingletonMonoBehaviour<PlayerData>.Instance.m_switches[m_endSwitchId]) {
			gameObject.SetActive(false);
		}
	}

	void Update()
	{
		if (m_endSwitchId >= 0 && SingletonMonoBehaviour<PlayerData>.Instance.m_switches[m_endSwitchId]) {
			gameObject.SetActive(false);
			return;
		}
		
		if (m_booted) {
			if (!m_collider.enabled) {
				if (m_activated) {
					m_timer -= Time.deltaTime;
					if (m_timer < 0f) {
						m_activated = false;
						m_timer = m_coolTime;
						// The probability is picked by difficulty cast to int, so difficulty 1
						// reads m_probabilities[1] and the array needs an entry for each
						// difficulty. After firing, m_timer holds m_coolTime for the branch below.
						SingletonMonoBehaviour<TemporaryData>.Instance.m_aiEnemy.ForcePatrol(m_patrolGroupId, m_patrolPointId, m_patrolReverseFlag, m_probabilities[(int)SingletonMonoBehaviour<PlayerData>.Instance.m_difficulty]);
					}
				}
				else {
					m_timer -= Time.deltaTime;
					if (m_timer < 0f) {
						m_timer = 0f;
						m_collider.enabled = true;
					}
				}
			}
		}
		else {
			if (SingletonMonoBehaviour<PlayerData>.Instance.m_switches[m_switchId]) {
				m_booted = true;
			}
		}
	}

	void OnTriggerEnter(Collider other)
	{
		if (m_booted && other.CompareTag("Player")) {
			m_activated = true;
			// A range of (1,3) picks a delay from 1 to 3 seconds. Disabling the collider blocks
			// re-entry until the cooldown ends.
			m_timer = Random.Range(m_delayTimeRange.x, m_delayTimeRange.y);
			m_collider.enabled = false;
		}
	}
}
