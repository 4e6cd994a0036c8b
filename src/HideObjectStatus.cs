/*
 * Inspector data per hiding spot: patrol group, point and reverse flag.
 */
using UnityEngine;

// 隠れ場所の情報(隠れたプレイヤーを見失った後の敵の徘徊先)
public class HideObjectStatus : MonoBehaviour
{
	public int m_patrolGroupId;

	public int m_patrolPointId;

	public bool m_patrolReverseFlag;
}
