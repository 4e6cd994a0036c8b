/*
 * Runs the enemy's chase and attack behaviour as TinyFsm state handlers that react to ENTER,
 * UPDATE, EXIT and a few game event ids. Contact states mark the chase in the PlayerData switches,
 * swap the range sensors and, once the shout animation ends, pass control on. The chase states
 * steer the nav agent toward the player and hand over to an attack once the player is seen and
 * close. Attack states rotate and move the body by hand, load data into m_attackTriggers on entry,
 * disable them on exit and choose the next state at random.
 */
using DG.Tweening;
using UnityEngine;

/// <summary>
/// AI敵クラス.
/// </summary>
public partial class AIEnemy : MonoBehaviour {
	//=============================================================.
	/// <summary>
	/// 接触ステート.
	/// </summary>
	public TinyFsmState StateContact(TinyFsmEvent fsmEvent) {
		// Each case returns TinyFsmState.End() after its work, so state changes are made only
		// through ChangeState calls, never through the return value.
		switch (fsmEvent.Signal) {
			case TinyFsmSignal.ENTER: {
					SingletonMonoBehaviour<AudioManager>.Instance.StopAllBgmSe(2.0f);
					// The chase duration is cleared only when no chase was already running, so a
					// fresh contact during an ongoing chase keeps the time already counted.
					if (!SingletonMonoBehaviour<PlayerData>.Instance.m_switches[CHASE_SWITCH_ID]) {
						m_chaseDuration = 0.0f;
					}
					// The out-of-sight timer is reloaded from the difficulty table, indexed by the
					// player's current difficulty, every time contact begins.
					m_outSightTimer = SingletonMonoBehaviour<GameData>.Instance.m_difficultyData[(int)SingletonMonoBehaviour<PlayerData>.Instance.m_difficulty].m_enemyOutSightTime;
					SingletonMonoBehaviour<PlayerData>.Instance.m_switches[CHASE_SWITCH_ID] = true;
					SingletonMonoBehaviour<PlayerData>.Instance.m_switches[EXIST_SWITCH_ID] = true;
					// Widening the view collider and swapping the normal range sensor for the
					// chase one keeps the player tracked over a much larger area while the chase
					// lasts.
					m_fovCollider.Length = 100.0f;
					m_rangeSensor.gameObject.SetActive(false);
					m_chaseRangeSensor.gameObject.SetActive(true);
					_ResetSwitches();
					// Root motion is on so the shout animation moves and turns the body; EXIT
					// turns it off again before the next state takes over.
					m_animator.applyRootMotion = true;
					m_animator.SetBool("OnBattle", true);
					m_npcUtil.StopNpc();
					// The body is turned toward where the player stands at this moment, over one
					// second with an ease-out curve.
					m_npcUtil.TurnToPointByTime(m_playerTransform.position, 1.0f, Ease.OutSine, false);
					m_npcUtil.DeleteLookAtTarget(0.25f);
					m_animator.CrossFadeInFixedTime("Shout", 0.25f);
					m_animator.CrossFadeInFixedTime("ContactLowerBody", 0.2f, LOWER_BODY_LAYER_ID);
					m_animator.Play("F_Shout", FACIAL_LAYER_ID);
					m_animator.Play("Empty", FACIAL_BREATH_LAYER_ID);
					// The sign of the cross product's y tells which side the player is on. For
					// example, forward (0,0,1) and a player straight to the right (1,0,0) give
					// cross.y = 1 and an angle of 90, so MoveAngle becomes 90 / 180 = +0.5;
					// straight left gives -0.5 and directly behind gives ±1.
					Vector3 cross = Vector3.Cross(m_transform.forward, m_playerTransform.position - m_transform.position);
					float angle = Vector3.Angle(m_transform.forward, m_playerTransform.position - m_transform.position) * (cross.y < 0.0f ? -1 : 1) / 180.0f;
					m_animator.SetFloat("MoveAngle", angle);
					break;
				}
			// Clearing the shout flag and timer here keeps a shout cut short by a state change
			// from leaking into later states.
			case TinyFsmSignal.EXIT: {
					m_animator.applyRootMotion = false;
					m_npcUtil.DeleteLookAtTarget(0.5f);
					if (m_isShouting)
					{
						m_isShouting = false;
						m_shoutTimer = 0f;
					}
					break;
				}
			case TinyFsmSignal.UPDATE: {
					Vector3 cross = Vector3.Cross(m_transform.forward, m_playerTransform.position - m_transform.position);
					float angle = Vector3.Angle(m_transform.forward, m_playerTransform.position - m_transform.position) * (cross.y < 0.0f ? -1 : 1) / 180.0f;
					// The angle is recomputed each frame and eased toward with factor 4·dt, about
					// 0.067 of the gap per frame at 60 fps, so the blend does not snap.
					m_animator.SetFloat("MoveAngle", Mathf.Lerp(m_animator.GetFloat("MoveAngle"), angle, 4.0f * fsmEvent.GetDeltaTime));
					// The state leaves only when the animator starts the transition named
					// ShoutToIdleBattle, so the shout always plays out first.
					if (m_animator.GetAnimatorTransitionInfo(0).IsUserName("ShoutToIdleBattle")) {
						// Coming from a chase run, the enemy walks forward instead of running
						// again.
						if (m_prevState == m_states[(int)EState.CHASE_RUN]) {
							ChangeState(m_states[(int)EState.WALK_FRONT]);
						} else {
							// One draw splits the outcome: below 0.1 back step, 0.1 up to 0.2 dash
							// jump, otherwise chase run, so 10%, 10% and 80%.
							float random = UnityEngine.Random.value;
							if (random < 0.1f) {
								ChangeState(m_states[(int)EState.BACK_STEP]);
							} else if (random < 0.2f) {
								ChangeState(m_states[(int)EState.DASH_JUMP]);
							} else {
								ChangeState(m_states[(int)EState.CHASE_RUN]);
							}
						}
					}
					break;
				}
		}
		return TinyFsmState.End();
	}

	/// <summary>
	/// 接触ショートステート.
	/// </summary>
	public TinyFsmState StateContactShort(TinyFsmEvent fsmEvent) {
		switch (fsmEvent.Signal) {
			case TinyFsmSignal.ENTER: {
					// Unlike the full contact state, this one always clears the chase duration,
					// whether or not a chase was already marked.
					m_chaseDuration = 0.0f;
					m_outSightTimer = SingletonMonoBehaviour<GameData>.Instance.m_difficultyData[(int)SingletonMonoBehaviour<PlayerData>.Instance.m_difficulty].m_enemyOutSightTime;
					SingletonMonoBehaviour<PlayerData>.Instance.m_switches[CHASE_SWITCH_ID] = true;
					SingletonMonoBehaviour<PlayerData>.Instance.m_switches[EXIST_SWITCH_ID] = true;
					m_fovCollider.Length = 100.0f;
					m_rangeSensor.gameObject.SetActive(false);
					m_chaseRangeSensor.gameObject.SetActive(true);
					_ResetSwitches();
					m_animator.applyRootMotion = true;
					m_animator.SetBool("OnBattle", true);
					m_npcUtil.StopNpc();
					m_npcUtil.DeleteLookAtTarget(0.25f);
					// Body and face both start 0.475 seconds into their shout clips, so the
					// shortened shout stays in step across the two layers; the turn toward the
					// player from the full contact is not done here.
					m_animator.CrossFadeInFixedTime("Shout", 0.25f, 0, 0.475f);
					m_animator.PlayInFixedTime("F_Shout", FACIAL_LAYER_ID, 0.475f);
					m_animator.Play("Empty", FACIAL_BREATH_LAYER_ID);
					break;
				}
			case TinyFsmSignal.EXIT: {
					m_animator.applyRootMotion = false;
					m_npcUtil.DeleteLookAtTarget(0.5f);
					if (m_isShouting)
					{
						m_isShouting = false;
						m_shoutTimer = 0f;
					}
					break;
				}
			case TinyFsmSignal.UPDATE: {
					if (m_animator.GetAnimatorTransitionInfo(0).IsUserName("ShoutToIdleBattle")) {
						// When the player-blow-off switch is set the enemy walks forward rather
						// than running at the player.
						if (SingletonMonoBehaviour<PlayerData>.Instance.m_switches[PLAYER_BLOW_OFF_SWITCH_ID]) {
							ChangeState(m_states[(int)EState.WALK_FRONT]);
						} else {
							ChangeState(m_states[(int)EState.CHASE_RUN]);
						}
					}
					break;
				}
		}
		return TinyFsmState.End();
	}

	/// <summary>
	/// 追跡走りステート.
	/// </summary>
	public TinyFsmState StateChaseRun(TinyFsmEvent fsmEvent) {
		switch (fsmEvent.Signal) {
			case TinyFsmSignal.ENTER: {
					//プレイヤーに注目.
					m_npcUtil.SetLookAtTarget(Camera.main.transform, 0.5f);
					m_npcUtil.SetLookAtWeights(0.2f, 1.0f, 1.0f, 1.0f, 0.9f, 0.5f, 0.5f);
					// Visibility is read before moving because the agent call below is given
					// !isHit, the only argument here that depends on whether the player is seen.
					bool isHit = (CheckInsight() >= 1);
					m_chasePos = _GetChasePosition();
					float moveSpeedFix = SingletonMonoBehaviour<GameData>.Instance.m_difficultyData[(int)SingletonMonoBehaviour<PlayerData>.Instance.m_difficulty].m_enemyRunSpeedFix;
					m_animator.SetFloat("RunMotionSpeedFix", moveSpeedFix);
					// If the agent cannot be given this destination, the stuck flag is set and
					// handled on the next UPDATE instead of during ENTER.
					if (m_npcUtil.MoveNpc(m_chasePos, m_runParam.m_speed * moveSpeedFix, m_runParam.m_rotateSpeed, m_runParam.m_acceleration,
						true, 0.25f, true, false, !isHit, 0.25f)) {
						// The current position becomes the recovery point, and the timers start
						// fresh for this run.
						m_recoveryPos = m_transform.position;
						m_timer = 0.0f;
						m_updateChasePosPeriod = _GetUpdateChasePositionPeriod();
						// A random run time between m_runTime.x and m_runTime.y limits how long
						// this state chases before choosing its next move.
						m_chaseTimer = UnityEngine.Random.Range(m_runTime.x, m_runTime.y);
						// The run clip is cross-faded only when it is not already playing, so
						// re-entering this state keeps the running motion smooth.
						if (!m_animator.GetCurrentAnimatorStateInfo(0).IsName("Run")) {
							m_animator.CrossFadeInFixedTime("Run", 0.5f);
						}
					} else {
						m_navMeshStuckFlag = true;
					}
					break;
				}
			case TinyFsmSignal.EXIT: {
					m_npcUtil.DeleteLookAtTarget(0.5f);
					m_npcUtil.SetLookAtWeights(0.2f, 1.0f, 1.0f, 0.8f, 0.8f, 0.5f, 0.5f);
					break;
				}
			case TinyFsmSignal.UPDATE: {
					// The order of checks matters: a failed path from ENTER is handled first, then
					// general stuck detection, and only after that the normal chase logic.
					if (m_navMeshStuckFlag) {
						m_navMeshStuckFlag = false;
						_StuckCommonAction();
					} else if (_CheckStuck(fsmEvent.GetDeltaTime)) {
						ChangeState(m_states[(int)EState.LOOK_AROUND]);
					} else {
						_UpdateBreath(fsmEvent.GetDeltaTime, false, 1.0f);
						bool isHit = (CheckInsight() >= 1);
						if (isHit && _CheckAttackHeight()) {
							float distance;
							// On the stepladder the distance is measured with the player's height
							// flattened to the enemy's, so a height difference alone cannot keep
							// an attack out of reach.
							if ( SingletonMonoBehaviour<PlayerData>.Instance.m_switches[ STEP_LADDER_SWITCH_ID ] ) {
								distance = Vector3.Distance( new Vector3( m_playerTransform.position.x, m_transform.position.y, m_playerTransform.position.z ), m_transform.position );
							} else {
								distance = Vector3.Distance( m_playerTransform.position, m_transform.position );
							}
							if ( distance < m_attackDist) {
								// With no difficulty bonus, 10% of attacks in range are throws and
								// 90% claw attacks; the bonus raises the throw share.
								if (UnityEngine.Random.value < 0.1f + SingletonMonoBehaviour<GameData>.Instance.m_difficultyData[(int)SingletonMonoBehaviour<PlayerData>.Instance.m_difficulty].m_enemyActionProbabilityAdd) {
									ChangeState(m_states[(int)EState.THROW_ATTACK]);
								} else {
									ChangeState(m_states[(int)EState.ATTACK]);
								}
								// This break leaves the whole switch, so the chase timer and
								// movement below are skipped on the frame an attack starts.
								break;
							}
						}
						m_chaseTimer -= fsmEvent.GetDeltaTime;
						if (m_chaseTimer < 0.0f) {
							// Two separate draws are made, so the odds are 25% chase run, 0.75 ×
							// 0.5 = 37.5% chase jump and 37.5% dash jump.
							if (UnityEngine.Random.value < 0.25f) {
								ChangeState(m_states[(int)EState.CHASE_RUN]);
							} else if (UnityEngine.Random.value < 0.5f) {
								ChangeState(m_states[(int)EState.CHASE_JUMP]);
							} else {
								ChangeState(m_states[(int)EState.DASH_JUMP]);
							}
						} else {
							float moveSpeedFix = SingletonMonoBehaviour<GameData>.Instance.m_difficultyData[(int)SingletonMonoBehaviour<PlayerData>.Instance.m_difficulty].m_enemyRunSpeedFix;
							float animMoveSpeedFix = 1.0f;
							// The speed ratio is measured only when the controller touched nothing
							// at its sides; pressed against a wall, the factor stays at 1 so the
							// run animation does not slow to a crawl.
							if (((int)m_controller.collisionFlags & (int)CollisionFlags.Sides) == 0) {
								animMoveSpeedFix = MathExtension.Percentile(m_controller.velocity.magnitude, 0.0f, m_runParam.m_speed * moveSpeedFix);
								// Values from 0.99 up snap to exactly 1, so small speed noise at
								// full speed does not show in the animation.
								animMoveSpeedFix = (animMoveSpeedFix >= 0.99f) ? 1.0f : animMoveSpeedFix;
							}
							// Animation speed is never set below 0.3 of the difficulty speed
							// factor; for example, with factor 1.2 and a ratio of 0.1 the target
							// is 1.2 × 0.3 = 0.36, eased toward at 8·dt.
							m_animator.SetFloat("RunMotionSpeedFix", Mathf.Lerp(m_animator.GetFloat("RunMotionSpeedFix"), moveSpeedFix * Mathf.Max(0.3f, animMoveSpeedFix),
								8.0f * fsmEvent.GetDeltaTime));
							if (m_npcUtil.IsMoving()) {
								m_timer += fsmEvent.GetDeltaTime;
								// While the player is seen, the target is reset to the player's
								// real position every m_updateChasePositionInterval.x seconds;
								// when not seen, a point from _GetChasePosition is used at a
								// random period that is redrawn after each update.
								if (isHit) {
									if (m_timer >= m_updateChasePositionInterval.x) {
										m_chasePos = m_playerTransform.position;
										float moveSpeedFixIn = SingletonMonoBehaviour<GameData>.Instance.m_difficultyData[(int)SingletonMonoBehaviour<PlayerData>.Instance.m_difficulty].m_enemyRunSpeedFix;
										m_npcUtil.MoveNpc(m_chasePos, m_runParam.m_speed * moveSpeedFixIn, m_runParam.m_rotateSpeed, m_runParam.m_acceleration,
										true, 0.25f, true, false, false, 0.0f);
										m_timer = 0.0f;
									}
								} else if (m_timer >= m_updateChasePosPeriod) {
									m_chasePos = _GetChasePosition();
									float moveSpeedFixIn = SingletonMonoBehaviour<GameData>.Instance.m_difficultyData[(int)SingletonMonoBehaviour<PlayerData>.Instance.m_difficulty].m_enemyRunSpeedFix;
									m_npcUtil.MoveNpc(m_chasePos, m_runParam.m_speed * moveSpeedFixIn, m_runParam.m_rotateSpeed, m_runParam.m_acceleration,
										true, 0.25f, true, false, true, 0.25f);
									m_timer = 0.0f;
									m_updateChasePosPeriod = _GetUpdateChasePositionPeriod();
								}
							} else if (isHit) {
								m_chasePos = m_playerTransform.position;
								float moveSpeedFixIn = SingletonMonoBehaviour<GameData>.Instance.m_difficultyData[(int)SingletonMonoBehaviour<PlayerData>.Instance.m_difficulty].m_enemyRunSpeedFix;
								m_npcUtil.MoveNpc(m_chasePos, m_runParam.m_speed * moveSpeedFixIn, m_runParam.m_rotateSpeed, m_runParam.m_acceleration,
										true, 0.25f, true, false, false, 0.0f);
								m_timer = 0.0f;
							} else {
								ChangeState(m_states[(int)EState.LOOK_AROUND]);
							}
						}
					}
					break;
				}
			// Hiding-place and other game events override the chase immediately, whatever the
			// movement state.
			case (int)EventId.CLOSET_KNOW_REQUEST: {
					ChangeState(m_states[(int)EState.HIDE_RESEARCH]);
					break;
				}
			case (int)EventId.BED_KNOW_REQUEST: {
					if (_CheckHideFoundSurprise()) {
						// The surprise variant depends on the kind of hiding object: closet gets
						// its own state, every other type uses the cabinet one.
						if (m_hideObjType == (int)HideType.CLOSET) {
							ChangeState(m_states[(int)EState.HIDE_FOUND_SURPRISE_CLOSET]);
						} else {
							ChangeState(m_states[(int)EState.HIDE_FOUND_SURPRISE_CABINET]);
						}
					} else {
						ChangeState(m_states[(int)EState.HIDE_FOUND]);
					}
					break;
				}
			case (int)EventId.VOMIT_START: {
					ChangeState(m_states[(int)EState.VOMIT]);
					break;
				}
			case (int)EventId.AVOID_LIGHT_REQUEST: {
					ChangeState(m_states[(int)EState.AVOID_LIGHT_WAIT]);
					break;
				}
			// When the player dies, the chase drops to looking around.
			case (int)EventId.PLAYER_DEAD_EVENT: {
					ChangeState(m_states[(int)EState.LOOK_AROUND]);
					break;
				}
		}
		return TinyFsmState.End();
	}

	/// <summary>
	/// 追跡ジャンプステート.
	/// </summary>
	public TinyFsmState StateChaseJump(TinyFsmEvent fsmEvent) {
		switch (fsmEvent.Signal) {
			case TinyFsmSignal.ENTER: {
					//プレイヤーに注目.
					m_npcUtil.SetLookAtTarget(Camera.main.transform, 0.5f);
					m_npcUtil.SetLookAtWeights(0.2f, 1.0f, 1.0f, 1.0f, 0.9f, 0.5f, 0.5f);
					bool isHit = (CheckInsight() >= 1);
					m_chasePos = _GetChasePosition();
					float moveSpeedFix = SingletonMonoBehaviour<GameData>.Instance.m_difficultyData[(int)SingletonMonoBehaviour<PlayerData>.Instance.m_difficulty].m_enemyRunSpeedFix;
					m_animator.SetFloat("RunMotionSpeedFix", moveSpeedFix);
					if (m_npcUtil.MoveNpc(m_chasePos, m_runParam.m_speed * moveSpeedFix, m_runParam.m_rotateSpeed, m_runParam.m_acceleration,
						true, 0.25f, true, false, !isHit, 0.25f)) {
						m_recoveryPos = m_transform.position;
						m_timer = 0.0f;
						m_updateChasePosPeriod = _GetUpdateChasePositionPeriod();
						if (!m_animator.GetCurrentAnimatorStateInfo(0).IsName("Run")) {
							m_animator.CrossFadeInFixedTime("Run", 0.5f);
						}
					} else {
						m_navMeshStuckFlag = true;
					}
					break;
				}
			case TinyFsmSignal.EXIT: {
					m_npcUtil.DeleteLookAtTarget(0.5f);
					m_npcUtil.SetLookAtWeights(0.2f, 1.0f, 1.0f, 0.8f, 0.8f, 0.5f, 0.5f);
					break;
				}
			case TinyFsmSignal.UPDATE: {
					if (m_navMeshStuckFlag) {
						m_navMeshStuckFlag = false;
						_StuckCommonAction();
					} else if (_CheckStuck(fsmEvent.GetDeltaTime)) {
						ChangeState(m_states[(int)EState.LOOK_AROUND]);
					} else {
						_UpdateBreath(fsmEvent.GetDeltaTime, false, 1.0f);
						bool isHit = (CheckInsight() >= 1);
						if (isHit && _CheckAttackHeight()) {
							float distance;
							if ( SingletonMonoBehaviour<PlayerData>.Instance.m_switches[ STEP_LADDER_SWITCH_ID ] ) {
								distance = Vector3.Distance( new Vector3( m_playerTransform.position.x, m_transform.position.y, m_playerTransform.position.z ), m_transform.position );
							} else {
								distance = Vector3.Distance( m_playerTransform.position, m_transform.position );
							}
							if (distance < m_attackDist) {
								// Throws are more likely here than in the chase run: 25% plus the
								// difficulty bonus rather than 10%.
								if (UnityEngine.Random.value < 0.25f + SingletonMonoBehaviour<GameData>.Instance.m_difficultyData[(int)SingletonMonoBehaviour<PlayerData>.Instance.m_difficulty].m_enemyActionProbabilityAdd) {
									ChangeState(m_states[(int)EState.THROW_ATTACK]);
								} else {
									ChangeState(m_states[(int)EState.ATTACK]);
								}
								break;
							} else if (distance < m_jumpAttackDist && !SingletonMonoBehaviour<PlayerData>.Instance.m_switches[DENY_JUMP_ATTACK_SWITCH_ID]) {
								Vector3 direction = m_playerTransform.position - m_transform.position;
								direction.y = 0.0f;
								// The height is dropped from the direction so that only the
								// horizontal angle counts.
								if (Vector3.Angle(m_transform.forward, direction) <= m_jumpAttackAngle) {
									ChangeState(m_states[(int)EState.JUMP_ATTACK]);
									break;
								}
							}
						}
						float moveSpeedFix = SingletonMonoBehaviour<GameData>.Instance.m_difficultyData[(int)SingletonMonoBehaviour<PlayerData>.Instance.m_difficulty].m_enemyRunSpeedFix;
						float animMoveSpeedFix = 1.0f;
						if (((int)m_controller.collisionFlags & (int)CollisionFlags.Sides) == 0) {
							animMoveSpeedFix = MathExtension.Percentile(m_controller.velocity.magnitude, 0.0f, m_runParam.m_speed * moveSpeedFix);
							animMoveSpeedFix = (animMoveSpeedFix >= 0.99f) ? 1.0f : animMoveSpeedFix;
						}
						m_animator.SetFloat("RunMotionSpeedFix", Mathf.Lerp(m_animator.GetFloat("RunMotionSpeedFix"), moveSpeedFix * Mathf.Max(0.3f, animMoveSpeedFix),
							8.0f * fsmEvent.GetDeltaTime));
						if (m_npcUtil.IsMoving()) {
							m_timer += fsmEvent.GetDeltaTime;
							if (isHit) {
								if (m_timer >= m_updateChasePositionInterval.x) {
									m_chasePos = m_playerTransform.position;
									float moveSpeedFixIn = SingletonMonoBehaviour<GameData>.Instance.m_difficultyData[(int)SingletonMonoBehaviour<PlayerData>.Instance.m_difficulty].m_enemyRunSpeedFix;
									m_npcUtil.MoveNpc(m_chasePos, m_runParam.m_speed * moveSpeedFixIn, m_runParam.m_rotateSpeed, m_runParam.m_acceleration,
										true, 0.25f, true, false, false, 0.0f);
									m_timer = 0.0f;
								}
							} else if (m_timer >= m_updateChasePosPeriod) {
								m_chasePos = _GetChasePosition();
								float moveSpeedFixIn = SingletonMonoBehaviour<GameData>.Instance.m_difficultyData[(int)SingletonMonoBehaviour<PlayerData>.Instance.m_difficulty].m_enemyRunSpeedFix;
								m_npcUtil.MoveNpc(m_chasePos, m_runParam.m_speed * moveSpeedFixIn, m_runParam.m_rotateSpeed, m_runParam.m_acceleration,
									true, 0.25f, true, false, true, 0.25f);
								m_timer = 0.0f;
								m_updateChasePosPeriod = _GetUpdateChasePositionPeriod();
							}
						} else if (isHit) {
							m_chasePos = m_playerTransform.position;
							float moveSpeedFixIn = SingletonMonoBehaviour<GameData>.Instance.m_difficultyData[(int)SingletonMonoBehaviour<PlayerData>.Instance.m_difficulty].m_enemyRunSpeedFix;
							m_npcUtil.MoveNpc(m_chasePos, m_runParam.m_speed * moveSpeedFixIn, m_runParam.m_rotateSpeed, m_runParam.m_acceleration,
									true, 0.25f, true, false, false, 0.0f);
							m_timer = 0.0f;
						} else {
							ChangeState(m_states[(int)EState.LOOK_AROUND]);
						}
					}
					break;
				}
			case (int)EventId.CLOSET_KNOW_REQUEST: {
					ChangeState(m_states[(int)EState.HIDE_RESEARCH]);
					break;
				}
			case (int)EventId.BED_KNOW_REQUEST: {
					if (_CheckHideFoundSurprise()) {
						if (m_hideObjType == (int)HideType.CLOSET) {
							ChangeState(m_states[(int)EState.HIDE_FOUND_SURPRISE_CLOSET]);
						} else {
							ChangeState(m_states[(int)EState.HIDE_FOUND_SURPRISE_CABINET]);
						}
					} else {
						ChangeState(m_states[(int)EState.HIDE_FOUND]);
					}
					break;
				}
			case (int)EventId.VOMIT_START: {
					ChangeState(m_states[(int)EState.VOMIT]);
					break;
				}
			case (int)EventId.AVOID_LIGHT_REQUEST: {
					ChangeState(m_states[(int)EState.AVOID_LIGHT_WAIT]);
					break;
				}
			case (int)EventId.PLAYER_DEAD_EVENT: {
					ChangeState(m_states[(int)EState.LOOK_AROUND]);
					break;
				}
		}
		return TinyFsmState.End();
	}

	/// <summary>
	/// ダッシュジャンプステート.
	/// </summary>
	public TinyFsmState StateDashJump(TinyFsmEvent fsmEvent) {
		switch (fsmEvent.Signal) {
			case TinyFsmSignal.ENTER: {
					// The back-step voice is skipped when arriving from a back step, so the same
					// cry is not played twice in a row.
					if (m_prevState != m_states[(int)EState.BACK_STEP]) {
						PlayVoice((int)AfterSnapVoiceId.BACK_STEP);
					}
					m_npcUtil.StopNpc();
					m_animator.applyRootMotion = true;
					m_animator.CrossFadeInFixedTime("DashJump", 0.1f);
					m_attackTriggers[0].SetAttackData(m_attackDataClaw);
					// m_stateId tracks the phase: 0 is the dash with its optional attack, 1 is
					// standing back up.
					m_stateId = 0;
					break;
				}
			case TinyFsmSignal.EXIT: {
					m_animator.applyRootMotion = false;
					m_animator.SetBool("DashJumpAttack", false);
					_DisableAllAttackTriggers();
					break;
				}
			case TinyFsmSignal.UPDATE: {
					float deltaTime = fsmEvent.GetDeltaTime;
					// Forward speed is shaped by the animator's SpeedRatio curve. The second term
					// pushes down by -gravity.y per second, 9.81 with Unity's default gravity, at
					// a constant rate that does not build up like a real fall.
					m_controller.Move(m_transform.forward * m_dashJumpSpeed * m_animator.GetFloat("SpeedRatio") * deltaTime + Vector3.down * -Physics.gravity.y * deltaTime);
					Vector3 direction = m_playerTransform.position - m_transform.position;
					direction.y = 0.0f;
					Quaternion rotation = Quaternion.LookRotation(direction);
					// Rotation toward the player is scaled by the animator's RotateRatio, so the
					// clip itself decides when the enemy can turn during the jump.
					m_transform.rotation = Quaternion.Lerp(m_transform.rotation, rotation, m_dashJumpRotateSpeed * m_animator.GetFloat("RotateRatio") * deltaTime);
					switch (m_stateId) {
						case 0: {
								// The attack flag is set below once the player comes within the
								// squared distance m_dashJumpAttackSqrDist, so no square root is
								// needed.
								if (m_animator.GetBool("DashJumpAttack")) {
									if (m_animator.GetAnimatorTransitionInfo(0).IsUserName("DashJumpToAttack")) {
										m_animator.applyRootMotion = true;
									} else if (m_animator.GetAnimatorTransitionInfo(0).IsUserName("AttackToIdleBattle")) {
										// From the turn check, 0 leads to a left turn, 1 to a
										// right turn, and any other value to walking forward.
										int result = _IsNeedTurn(45.0f, m_playerTransform.position);
										if (result == 0) {
											ChangeState(m_states[(int)EState.TURN_LEFT]);
										} else if (result == 1) {
											ChangeState(m_states[(int)EState.TURN_RIGHT]);
										} else {
											ChangeState(m_states[(int)EState.WALK_FRONT]);
										}
									} else if (m_animator.GetCurrentAnimatorStateInfo(0).IsName("DashJump") && !m_animator.IsInTransition(0) &&
										_IsNeedTurn(30.0f, m_playerTransform.position) >= 0) {
											m_animator.SetBool("DashJumpAttack", false);
									}
								} else if (m_animator.GetAnimatorTransitionInfo(0).IsUserName("DashJumpToStandup")) {
									// Without the difficulty bonus there is a 50% chance to run on
									// right away, and only when no turn is needed; otherwise the
									// state waits for the stand-up to finish in phase 1.
									if (UnityEngine.Random.value < 0.5f + SingletonMonoBehaviour<GameData>.Instance.m_difficultyData[(int)SingletonMonoBehaviour<PlayerData>.Instance.m_difficulty].m_enemyActionProbabilityAdd
										&& _IsNeedTurn(45.0f, m_playerTransform.position) < 0) {
										ChangeState(m_states[(int)EState.CHASE_RUN]);
									} else {
										++m_stateId;
									}
								} else if (Vector3.SqrMagnitude(m_playerTransform.position - m_transform.position) < m_dashJumpAttackSqrDist) {
									m_animator.SetBool("DashJumpAttack", true);
								}
								break;
							}
						case 1: {
								if (m_animator.GetAnimatorTransitionInfo(0).IsUserName("StandupToIdleBattle")) {
									int result = _IsNeedTurn(45.0f, m_playerTransform.position);
									if (result == 0) {
										ChangeState(m_states[(int)EState.TURN_LEFT]);
									} else if (result == 1) {
										ChangeState(m_states[(int)EState.TURN_RIGHT]);
									} else {
										ChangeState(m_states[(int)EState.WALK_FRONT]);
									}
								}
								break;
							}
					}
					break;
				}
		}
		return TinyFsmState.End();
	}

	/// <summary>
	/// ひっかき攻撃ステート.
	/// </summary>
	public TinyFsmState StateAttack(TinyFsmEvent fsmEvent) {
		switch (fsmEvent.Signal) {
			case TinyFsmSignal.ENTER: {
					m_animator.applyRootMotion = true;
					m_npcUtil.StopNpc();
					m_animator.CrossFadeInFixedTime("Attack", 0.1f);
					m_animator.CrossFadeInFixedTime("F_Attack", 0.1f, FACIAL_LAYER_ID);
					m_animator.Play("Empty", FACIAL_BREATH_LAYER_ID);
					// Both claw triggers get their attack data here; EXIT disables every trigger
					// so no hit carries over into the next state.
					m_attackTriggers[0].SetAttackData(m_attackDataClaw);
					m_attackTriggers[1].SetAttackData(m_attackDataClaw);
					break;
				}
			case TinyFsmSignal.EXIT: {
					m_animator.applyRootMotion = false;
					_DisableAllAttackTriggers();
					break;
				}
			case TinyFsmSignal.UPDATE: {
					Vector3 direction = m_playerTransform.position - m_transform.position;
					direction.y = 0.0f;
					Quaternion rotation = Quaternion.LookRotation(direction);
					// The enemy keeps turning toward the player during the swing, at a rate shaped
					// by the animator's RotateRatio curve.
					m_transform.rotation = Quaternion.Lerp(m_transform.rotation, rotation, m_attackRotateSpeed * m_animator.GetFloat("RotateRatio") * fsmEvent.GetDeltaTime);
					if (m_animator.GetAnimatorTransitionInfo(0).IsUserName("AttackToIdleBattle")) {
						// With no bonus the outcome is 25% chase run, 0.75 × 0.75 = 56.25% walk
						// forward and 18.75% back step; a bonus raises both thresholds and makes a
						// back step rarer.
						if (UnityEngine.Random.value < 0.25f + SingletonMonoBehaviour<GameData>.Instance.m_difficultyData[(int)SingletonMonoBehaviour<PlayerData>.Instance.m_difficulty].m_enemyActionProbabilityAdd) {
							ChangeState(m_states[(int)EState.CHASE_RUN]);
						} else if (UnityEngine.Random.value < 0.75f + SingletonMonoBehaviour<GameData>.Instance.m_difficultyData[(int)SingletonMonoBehaviour<PlayerData>.Instance.m_difficulty].m_enemyActionProbabilityAdd) {
							ChangeState(m_states[(int)EState.WALK_FRONT]);
						} else {
							ChangeState(m_states[(int)EState.BACK_STEP]);
						}
					}
					break;
				}
		}
		return TinyFsmState.End();
	}

	/// <summary>
	/// 飛びつきひっかき攻撃ステート.
	/// </summary>
	public TinyFsmState StateJumpAttack(TinyFsmEvent fsmEvent) {
		switch (fsmEvent.Signal) {
			case TinyFsmSignal.ENTER: {
					PlayVoice((int)AfterSnapVoiceId.ATTACK);
					m_npcUtil.StopNpc();
					m_animator.applyRootMotion = true;
					m_animator.CrossFadeInFixedTime("JumpAttack", 0.1f);
					m_animator.CrossFadeInFixedTime("F_JumpAttack", 0.1f, FACIAL_LAYER_ID);
					m_animator.Play("Empty", FACIAL_BREATH_LAYER_ID);
					// Only the second trigger is given jump claw data in this state.
					m_attackTriggers[1].SetAttackData(m_attackDataJumpClaw);
					float distance = Vector3.Distance(m_playerTransform.position, m_transform.position);
					// Whatever Percentile returns, the max raises it to at least 0.3, the +0.1
					// lifts that to at least 0.4 and Clamp01 caps it at 1, so a nearby player
					// shortens the lunge but never below 0.4 of full speed.
					m_moveSpeedFix = Mathf.Clamp01(Mathf.Max(MathExtension.Percentile(distance, 0.0f, m_jumpAttackDist), 0.3f) + 0.1f);
					break;
				}
			case TinyFsmSignal.EXIT: {
					m_animator.applyRootMotion = false;
					_DisableAllAttackTriggers();
					break;
				}
			case TinyFsmSignal.UPDATE: {
					float deltaTime = fsmEvent.GetDeltaTime;
					// Same hand-driven move as the dash jump, with the forward speed also scaled
					// by the distance factor fixed at entry.
					m_controller.Move(m_transform.forward * m_jumpAttackSpeed * m_moveSpeedFix * m_animator.GetFloat("SpeedRatio") * deltaTime + Vector3.down * -Physics.gravity.y * deltaTime);
					Vector3 direction = m_playerTransform.position - m_transform.position;
					direction.y = 0.0f;
					Quaternion rotation = Quaternion.LookRotation(direction);
					m_transform.rotation = Quaternion.Lerp(m_transform.rotation, rotation, m_jumpAttackRotateSpeed * m_animator.GetFloat("RotateRatio") * deltaTime);
					// After landing, a turn toward the player takes priority; only when none is
					// needed is the choice made at random between walking forward and a back step.
					if (m_animator.GetAnimatorTransitionInfo(0).IsUserName("JumpAttackToIdleBattle")) {
						int result = _IsNeedTurn(45.0f, m_playerTransform.position);
						if (result == 0) {
							ChangeState(m_states[(int)EState.TURN_LEFT]);
						} else if (result == 1) {
							ChangeState(m_states[(int)EState.TURN_RIGHT]);
						} else if (UnityEngine.Random.value < 0.75f + SingletonMonoBehaviour<GameData>.Instance.m_difficultyData[(int)SingletonMonoBehaviour<PlayerData>.Instance.m_difficulty].m_enemyActionProbabilityAdd) {
							ChangeState(m_states[(int)EState.WALK_FRONT]);
						} else {
							ChangeState(m_states[(int)EState.BACK_STEP]);
						}
					}
					break;
				}
		}
		return TinyFsmState.End();
	}

	/// <summary>
	/// 投げ攻撃ステート.
	/// </summary>
	public TinyFsmState StateThrowAttack(TinyFsmEvent fsmEvent) {
		switch (fsmEvent.Signal) {
			case TinyFsmSignal.ENTER: {
					m_animator.applyRootMotion = true;
					m_npcUtil.StopNpc();
					m_animator.CrossFadeInFixedTime("ThrowAttack", 0.25f);
					m_animator.CrossFadeInFixedTime("F_ThrowAttack", 0.1f, FACIAL_LAYER_ID);
					m_animator.Play("Empty", FACIAL_BREATH_LAYER_ID);
					// Both triggers are given this enemy as their owner before being loaded with
					// throw data.
					m_attackTriggers[0].SetOwner(this.gameObject);
					m_attackTriggers[1].SetOwner(this.gameObject);
					m_attackTriggers[0].SetAttackData(m_attackDataThrow);
					m_attackTriggers[1].SetAttackData(m_attackDataThrow);
					break;
				}
			case TinyFsmSignal.EXIT: {
					m_animator.applyRootMotion = false;
					_DisableAllAttackTriggers();
					break;
				}
			case TinyFsmSignal.UPDATE: {
					// Breathing keeps updating during the throw, unlike the claw and jump attacks.
					_UpdateBreath(fsmEvent.GetDeltaTime, false, 1.0f);
					Vector3 direction = m_playerTransform.position - m_transform.position;
					direction.y = 0.0f;
					Quaternion rotation = Quaternion.LookRotation(direction);
					m_transform.rotation = Quaternion.Lerp(m_transform.rotation, rotation, m_throwAttackRotateSpeed * m_animator.GetFloat("RotateRatio") * fsmEvent.GetDeltaTime);
					if (m_animator.GetAnimatorTransitionInfo(0).IsUserName("ThrowAttackToIdleBattle")) {
						if (UnityEngine.Random.value < 0.25f + SingletonMonoBehaviour<GameData>.Instance.m_difficultyData[(int)SingletonMonoBehaviour<PlayerData>.Instance.m_difficulty].m_enemyActionProbabilityAdd) {
							ChangeState(m_states[(int)EState.CHASE_RUN]);
						} else if (UnityEngine.Random.value < 0.75f + SingletonMonoBehaviour<GameData>.Instance.m_difficultyData[(int)SingletonMonoBehaviour<PlayerData>.Instance.m_difficulty].m_enemyActionProbabilityAdd) {
							ChangeState(m_states[(int)EState.WALK_FRONT]);
						} else {
							ChangeState(m_states[(int)EState.BACK_STEP]);
						}
					}
					break;
				}
			// The throw is the one attack state here that gives way to a light-avoid request
			// partway through.
			case (int)EventId.AVOID_LIGHT_REQUEST: {
					ChangeState(m_states[(int)EState.AVOID_LIGHT_WAIT]);
					break;
				}
		}
		return TinyFsmState.End();
	}
}
