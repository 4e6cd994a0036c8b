/*
 * Hits the player at most once per enable period. Enter and stay both call _CheckHit, which does
 * nothing while disabled, after a hit, or when the collider has no living PlayerControl above it.
 * A hit plays the attack data's hit sounds at the player, applies damage with a horizontal
 * direction when the damage is positive, and notifies the owner.
 */
using DataTable;
using UnityEngine;

// 攻撃判定(有効な間にプレイヤーに触れたら一度だけヒットし、持ち主に MesReplyAttackTriggerHit で知らせる)
public class AttackTrigger : MonoBehaviour
{
	[Header("ダメージ")]
	[SerializeField]
	private float m_damage;

	private bool m_enable;

	private bool m_isHit;

	private GameObject m_owner;

	private AttackData m_attackData;

	// 攻撃判定の有効化・無効化
	public void SetEnable(bool enable)
	{
		m_enable = enable;
		// Re-arming clears the hit flag, so each SetEnable call allows one new hit.
		m_isHit = false;
	}

	// 持ち主の設定
	public void SetOwner(GameObject owner)
	{
		m_owner = owner;
	}

	// 攻撃データの設定
	public void SetAttackData(AttackData attackData)
	{
		m_attackData = attackData;
	}

	private void OnTriggerEnter(Collider other)
	{
		_CheckHit(other);
	}

	private void OnTriggerStay(Collider other)
	{
		_CheckHit(other);
	}

	private void _CheckHit(Collider other)
	{
		if (!m_enable || m_isHit)
		{
			return;
		}
		PlayerControl player = other.GetComponentInParent<PlayerControl>();
		if (player == null || player.IsDead())
		{
			return;
		}
		m_isHit = true;

		// ヒット音
		if (m_attackData != null && m_attackData.hitSound != null)
		{
			foreach (var data in m_attackData.hitSound.GetPlayDatas())
			{
				if (data != null)
				{
					SingletonMonoBehaviour<AudioManager>.Instance.PlaySe(
						data.clip, data.volume, data.pitch, player.transform,
						4.0f, 4.0f + 4.0f * 7, false, "",
						AudioManager.AudioSourcePriorityType.Medium, false, false, 0.0f, false);
				}
			}
		}

		// ダメージ
		if (m_damage > 0.0f)
		{
			Vector3 dir = player.transform.position - transform.position;
			// Flattening y keeps the hit direction horizontal; if both positions coincide
			// horizontally, the normalized vector is zero.
			dir.y = 0.0f;
			player.ApplyDamage(m_damage, dir.normalized);
		}

		// 持ち主に返信
		if (m_owner)
		{
			m_owner.SendMessage("MesReplyAttackTriggerHit", this, SendMessageOptions.DontRequireReceiver);
		}
	}
}
