/*
 * Drives an enemy character's scripted event idle states, its patrol route selection, player
 * detection, stuck recovery and a few rendering and door helpers, all as part of one partial
 * behaviour class. Outside scripts call the public Force and EventMode methods, which write shared
 * flags and counters in the PlayerData singleton and then switch the state machine through
 * ChangeState. The TinyFsm state handlers react to ENTER, EXIT and UPDATE signals and run the
 * setup or teardown for each event pose. The patrol helpers share the current and previous group
 * and point indices, which _BeginPatrol later reads to pick and walk to a destination.
 * CheckInsight and _IsNeedTurn supply the detection and turn decisions that _StuckCommonAction
 * turns into state changes.
 */
using RootMotion.Dynamics;
using RootMotion.FinalIK;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Rendering;
using UnityEngine.UI;

public partial class AIEnemy : MonoBehaviour
{
	/// <summary>
	/// Scripted idle in which the enemy ignores detection events: on ENTER it marks the event mode
	/// as StepInRoom in PlayerData, clears the chase flag, sets the exist flag and resets the
	/// sensors and animation to a calm idle.
	/// </summary>
	public TinyFsmState StateEventIdle(TinyFsmEvent fsmEvent)
	{
        switch (fsmEvent.Signal)
        {
            case TinyFsmSignal.ENTER:
                {
                    var playerData = SingletonMonoBehaviour<PlayerData>.Instance;
                    playerData.m_variables_int[EVENT_MODE_VARIABLE_ID] = (int)e_EventMode.StepInRoom;
                    playerData.m_switches[CHASE_SWITCH_ID] = false;
                    playerData.m_switches[EXIST_SWITCH_ID] = true;
                    // Sight length comes from the difficulty table indexed by the player's current
                    // difficulty, so it follows the difficulty setting each time the state is
                    // entered.
                    m_fovCollider.Length = SingletonMonoBehaviour<GameData>.Instance.m_difficultyData[(int)playerData.m_difficulty].m_enemySightLength;
                    m_rangeSensor.gameObject.SetActive(true);
                    // Only the normal range sensor is left on, so CheckInsight uses the non-chase
                    // sensors while this state runs.
                    m_chaseRangeSensor.gameObject.SetActive(false);
                    m_animator.SetBool("OnBattle", false);
                    m_npcUtil.StopNpc();
                    m_npcUtil.DeleteLookAtTarget(0.5f);
                    // Cross-fading only when the current clip is not tagged Idle keeps an idle
                    // that is already playing from restarting.
                    if (!m_animator.GetCurrentAnimatorStateInfo(0).IsTag("Idle")) m_animator.CrossFadeInFixedTime("Idle", 0.5f);
                    break;
                }
            case TinyFsmSignal.EXIT:
                {
                    // The PlayerData check is there because EXIT can run while that singleton no
                    // longer exists; Unity's object bool operator returns false for a destroyed
                    // instance.
                    if (SingletonMonoBehaviour<PlayerData>.Instance)
                    {
                        SingletonMonoBehaviour<PlayerData>.Instance.m_variables_int[EVENT_MODE_VARIABLE_ID] = (int)e_EventMode.None;
                    }
                    // The look-back and vomit timers are rolled again here so that whatever state
                    // follows starts with fresh random intervals instead of leftover values.
                    m_lookBackTimer = Random.Range(m_lookBackInterval.x, m_lookBackInterval.y);
                    m_vomitTimer = Random.Range(m_vomitInterval.x, m_vomitInterval.y);
                    break;
                }
            case TinyFsmSignal.UPDATE:
                {
                    float deltaTime = fsmEvent.GetDeltaTime;
                    // Breathing gets the default volumeFix while the player is in the room flagged
                    // by this switch, and volumeFix 1 otherwise.
                    if (SingletonMonoBehaviour<PlayerData>.Instance.m_switches[PLAYER_INSIDE_SECRET_ROOM_SWITCH_ID]) _UpdateBreath(deltaTime);
                    else _UpdateBreath(deltaTime, volumeFix: 1);
                    break;
                }
        }
		return TinyFsmState.End();
	}

	/// <summary>
	/// Same setup as StateEventIdle, but it records StepInRoom_CanNotice and also handles
	/// INSIGHT_START, so in this state the enemy can notice the player.
	/// </summary>
	public TinyFsmState StateEventIdleCanNotice(TinyFsmEvent fsmEvent)
	{
        switch (fsmEvent.Signal)
        {
            case TinyFsmSignal.ENTER:
                {
                    var playerData = SingletonMonoBehaviour<PlayerData>.Instance;
                    playerData.m_variables_int[EVENT_MODE_VARIABLE_ID] = (int)e_EventMode.StepInRoom_CanNotice;
                    playerData.m_switches[CHASE_SWITCH_ID] = false;
                    playerData.m_switches[EXIST_SWITCH_ID] = true;
                    m_fovCollider.Length = SingletonMonoBehaviour<GameData>.Instance.m_difficultyData[(int)playerData.m_difficulty].m_enemySightLength;
                    m_rangeSensor.gameObject.SetActive(true);
                    m_chaseRangeSensor.gameObject.SetActive(false);
                    m_animator.SetBool("OnBattle", false);
                    m_npcUtil.StopNpc();
                    m_npcUtil.DeleteLookAtTarget(0.5f);
                    if (!m_animator.GetCurrentAnimatorStateInfo(0).IsTag("Idle")) m_animator.CrossFadeInFixedTime("Idle", 0.5f);
                    break;
                }
            case TinyFsmSignal.EXIT:
                {
                    if (SingletonMonoBehaviour<PlayerData>.Instance)
                    {
                        SingletonMonoBehaviour<PlayerData>.Instance.m_variables_int[EVENT_MODE_VARIABLE_ID] = (int)e_EventMode.None;
                    }
                    m_lookBackTimer = Random.Range(m_lookBackInterval.x, m_lookBackInterval.y);
                    m_vomitTimer = Random.Range(m_vomitInterval.x, m_vomitInterval.y);
                    break;
                }
            case TinyFsmSignal.UPDATE:
                {
                    float deltaTime = fsmEvent.GetDeltaTime;
                    if (SingletonMonoBehaviour<PlayerData>.Instance.m_switches[PLAYER_INSIDE_SECRET_ROOM_SWITCH_ID]) _UpdateBreath(deltaTime);
                    else _UpdateBreath(deltaTime, volumeFix: 1);
                    break;
                }
            // A sighting moves straight to CONTACT unless the player's hide switch is on, in which
            // case the event is ignored and the idle goes on.
            case (int)EventId.INSIGHT_START:
                {
                    if (!SingletonMonoBehaviour<PlayerData>.Instance.m_switches[PLAYER_HIDE_SWITCH_ID])
                    {
                        ChangeState(m_states[(int)EState.CONTACT]);
                    }
                    break;
                }
        }
		return TinyFsmState.End();
	}

	/// <summary>
	/// Variant of the event idle that leaves the event mode variable untouched on both ENTER and
	/// EXIT and always breathes with volumeFix 1.
	/// </summary>
	public TinyFsmState StateEventIdleNoSave(TinyFsmEvent fsmEvent)
	{
        switch (fsmEvent.Signal)
        {
            case TinyFsmSignal.ENTER:
                {
                    var playerData = SingletonMonoBehaviour<PlayerData>.Instance;
                    playerData.m_switches[CHASE_SWITCH_ID] = false;
                    playerData.m_switches[EXIST_SWITCH_ID] = true;
                    m_fovCollider.Length = SingletonMonoBehaviour<GameData>.Instance.m_difficultyData[(int)playerData.m_difficulty].m_enemySightLength;
                    m_rangeSensor.gameObject.SetActive(true);
                    m_chaseRangeSensor.gameObject.SetActive(false);
                    m_animator.SetBool("OnBattle", false);
                    m_npcUtil.StopNpc();
                    m_npcUtil.DeleteLookAtTarget(0.5f);
                    if (!m_animator.GetCurrentAnimatorStateInfo(0).IsTag("Idle")) m_animator.CrossFadeInFixedTime("Idle", 0.5f);
                    break;
                }
            case TinyFsmSignal.EXIT:
                {
                    m_lookBackTimer = Random.Range(m_lookBackInterval.x, m_lookBackInterval.y);
                    m_vomitTimer = Random.Range(m_vomitInterval.x, m_vomitInterval.y);
                    break;
                }
            case TinyFsmSignal.UPDATE:
                {
                    _UpdateBreath(fsmEvent.GetDeltaTime, volumeFix: 1);
                    break;
                }
        }
		return TinyFsmState.End();
	}

	/// <summary>
	/// Combat-pose idle with the same flag and sensor reset as the other event idles; it has no
	/// UPDATE case, so no breathing update runs while it is active.
	/// </summary>
	public TinyFsmState StateEventIdleBattleNoSave(TinyFsmEvent fsmEvent)
	{
		switch (fsmEvent.Signal)
		{
		case TinyFsmSignal.ENTER:
		{
			var playerData = SingletonMonoBehaviour<PlayerData>.Instance;
			playerData.m_switches[CHASE_SWITCH_ID] = false;
			playerData.m_switches[EXIST_SWITCH_ID] = true;
			m_fovCollider.Length = SingletonMonoBehaviour<GameData>.Instance.m_difficultyData[(int)SingletonMonoBehaviour<PlayerData>.Instance.m_difficulty].m_enemySightLength;
			m_rangeSensor.gameObject.SetActive(value: true);
			m_chaseRangeSensor.gameObject.SetActive(value: false);
			m_animator.SetBool("OnBattle", value: false);
			m_npcUtil.StopNpc();
			m_npcUtil.DeleteLookAtTarget(0.5f);
			// Unlike the other idles, this cross-fades into IdleBattle on every ENTER without
			// first checking the current clip.
			m_animator.CrossFadeInFixedTime("IdleBattle", 0.5f);
			break;
		}
		case TinyFsmSignal.EXIT:
			m_lookBackTimer = Random.Range(m_lookBackInterval.x, m_lookBackInterval.y);
			m_vomitTimer = Random.Range(m_vomitInterval.x, m_vomitInterval.y);
			break;
		}
		return TinyFsmState.End();
	}

    public int GetPatrolGroupId()
    {
        return m_patrolGroupId;
    }

    public int GetPatrolPointId()
    {
        return m_patrolPointId;
    }

    /// <summary>
    /// Only acts while the enemy is in HIDE; it allows appearing, sets the appear timer to -1 and
    /// moves to ENTER. Calls from any other state do nothing.
    /// </summary>
    public void ForceEnter()
    {
        if (m_fsmBehavior.GetCurrentState() == m_states[(int)EState.HIDE])
        {
            SingletonMonoBehaviour<PlayerData>.Instance.m_switches[APPEAR_PERMIT_SWITCH_ID] = true;
            SingletonMonoBehaviour<PlayerData>.Instance.m_variables_float[APPEAR_TIMER_VARIABLE_ID] = -1f;
            ChangeState(m_states[(int)EState.ENTER]);
        }
    }

    /// <summary>
    /// Exit and contact are only forced while the exist switch is on, so calls made while the enemy
    /// is absent are ignored.
    /// </summary>
    public void ForceExit()
    {
        if (SingletonMonoBehaviour<PlayerData>.Instance.m_switches[EXIST_SWITCH_ID])
        {
            ChangeState(m_states[(int)EState.EXIT]);
        }
    }

    public void ForceContact()
    {
        if (SingletonMonoBehaviour<PlayerData>.Instance.m_switches[EXIST_SWITCH_ID])
        {
            // The player's current position is stored as the chase target before CONTACT, so the
            // contact state starts from where the player stands at call time.
            m_chasePos = m_playerTransform.position;
            ChangeState(m_states[(int)EState.CONTACT]);
        }
    }

    /// <summary>
    /// Turning on resets the patrol to group 0 point 0, rolls new look-back and vomit timers and
    /// goes to IDLE; turning off fades out any enemy voice over 0.5 s, clears the chase and exist
    /// switches and goes to HIDE.
    /// </summary>
    public void ForceSetEnabled(bool enabled)
    {
        if (enabled)
        {
            SingletonMonoBehaviour<PlayerData>.Instance.m_switches[APPEAR_PERMIT_SWITCH_ID] = true;
            SingletonMonoBehaviour<PlayerData>.Instance.m_variables_float[APPEAR_TIMER_VARIABLE_ID] = -1f;
            m_patrolGroupId = 0;
            m_patrolGroupIdPrev = 0;
            m_patrolPointId = 0;
            m_patrolPointIdPrev = 0;
            m_lookBackTimer = Random.Range(m_lookBackInterval.x, m_lookBackInterval.y);
            m_vomitTimer = Random.Range(m_vomitInterval.x, m_vomitInterval.y);
            ChangeState(m_states[(int)EState.IDLE]);
        }
        else
        {
            if (SingletonMonoBehaviour<AudioManager>.Instance.IsPlayVoice(null, null, "Enemy"))
            {
                SingletonMonoBehaviour<AudioManager>.Instance.StopVoice(null, null, "Enemy", 0.5f);
            }
            SingletonMonoBehaviour<PlayerData>.Instance.m_switches[CHASE_SWITCH_ID] = false;
            SingletonMonoBehaviour<PlayerData>.Instance.m_switches[EXIST_SWITCH_ID] = false;
            ChangeState(m_states[(int)EState.HIDE]);
        }
    }

	/// <summary>
	/// Dispatches scripted event commands by numeric id to set patrol positions, flags and the next
	/// state; ids outside 0 to 13 only apply the distance reset below.
	/// </summary>
	public void EventMode(int id)
	{
        // The stored squared distance is reset to a large value before any case runs, including
        // unknown ids.
        SingletonMonoBehaviour<PlayerData>.Instance.m_variables_float[SQR_DISTANCE_VARIABLE_ID] = 9999f;

        switch (id)
        {
            case 0:
                {
                    SingletonMonoBehaviour<PlayerData>.Instance.m_switches[APPEAR_PERMIT_SWITCH_ID] = true;
                    SingletonMonoBehaviour<PlayerData>.Instance.m_variables_float[APPEAR_TIMER_VARIABLE_ID] = -1f;

                    // A random 50/50 picks the patrol direction, and the current and previous
                    // indices are set to the same group and point so the route starts there.
                    m_patrolReverseFlag = Random.value < 0.5f;
                    m_patrolGroupId = 7;
                    m_patrolGroupIdPrev = 7;
                    m_patrolPointId = 1;
                    m_patrolPointIdPrev = 1;
                    ChangeState(m_states[(int)EState.ENTER]);
                }
                break;
            case 1:
                {
                    ChangeState(m_states[(int)EState.KURA_ENTER_READY]);
                }
                break;
            case 2:
                {
                    m_lookBackTimer = Random.Range(m_lookBackInterval.x, m_lookBackInterval.y);
                    ChangeState(m_states[(int)EState.PATROL]);
                }
                break;
            case 3:
                {
                    SingletonMonoBehaviour<PlayerData>.Instance.m_switches[APPEAR_PERMIT_SWITCH_ID] = true;
                    SingletonMonoBehaviour<PlayerData>.Instance.m_variables_float[APPEAR_TIMER_VARIABLE_ID] = -1f;

                    // This entry fixes the direction to forward and gives different current and
                    // previous indices, so the recorded last step is from group 1 point 1 to group
                    // 2 point 0.
                    m_patrolReverseFlag = false;
                    m_patrolGroupId = 2;
                    m_patrolGroupIdPrev = 1;
                    m_patrolPointId = 0;
                    m_patrolPointIdPrev = 1;
                    if (SingletonMonoBehaviour<AudioManager>.Instance.IsPlayVoice(null, null, "Enemy"))
                    {
                        SingletonMonoBehaviour<AudioManager>.Instance.StopVoice(null, null, "Enemy", 0f);
                    }
                    m_lookBackTimer = Random.Range(m_lookBackInterval.x, m_lookBackInterval.y);
                    // Setting the breath timer to 1 delays the next breath voice by one second
                    // after the voice that was playing is stopped.
                    m_breathTimer = 1f;
                    ChangeState(m_states[(int)EState.PATROL]);
                }
                break;
            case 4:
                {
                    ChangeState(m_states[(int)EState.PEEK_DOWN]);
                }
                break;
            case 5:
                {
                    SingletonMonoBehaviour<PlayerData>.Instance.m_switches[APPEAR_PERMIT_SWITCH_ID] = false;
                    ChangeState(m_states[(int)EState.HIDE]);
                }
                break;
            case 6:
                {
                    if (SingletonMonoBehaviour<AudioManager>.Instance.IsPlayVoice(null, null, "Enemy"))
                    {
                        SingletonMonoBehaviour<AudioManager>.Instance.StopVoice(null, null, "Enemy", 0f);
                    }
                    ChangeState(m_states[(int)EState.EVENT_IDLE]);
                }
                break;
            case 7:
                {
                    ChangeState(m_states[(int)EState.EVENT_IDLE_CAN_NOTICE]);
                }
                break;
            case 8:
                {
                    ChangeState(m_states[(int)EState.EVENT_IDLE_NO_SAVE]);
                }
                break;
            case 9:
                {
                    ChangeState(m_states[(int)EState.CONTACT]);
                }
                break;
            case 10:
                {
                    SingletonMonoBehaviour<PlayerData>.Instance.m_switches[APPEAR_PERMIT_SWITCH_ID] = true;
                    SingletonMonoBehaviour<PlayerData>.Instance.m_variables_float[APPEAR_TIMER_VARIABLE_ID] = -1f;
                    m_patrolReverseFlag = Random.value < 0.5f;
                    m_patrolGroupId = 20;
                    m_patrolGroupIdPrev = 20;
                    m_patrolPointId = 1;
                    m_patrolPointIdPrev = 1;
                    _ResetSwitches();
                    ChangeState(m_states[(int)EState.ENTER]);
                }
                break;
            case 11:
                {
                    ChangeState(m_states[(int)EState.IDLE]);
                }
                break;
            case 12:
                {
                    if (SingletonMonoBehaviour<AudioManager>.Instance.IsPlayVoice(null, null, "Enemy"))
                    {
                        SingletonMonoBehaviour<AudioManager>.Instance.StopVoice(null, null, "Enemy", 0f);
                    }
                    m_lookBackTimer = Random.Range(m_lookBackInterval.x, m_lookBackInterval.y);
                    m_vomitTimer = Random.Range(m_vomitInterval.x, m_vomitInterval.y);
                    m_callTimer = Random.Range(m_voiceCallInterval.x, m_voiceCallInterval.y);
                    m_breathTimer = Random.Range(m_voiceBreathIdleInterval.x, m_voiceBreathIdleInterval.y);
                    // The chick object is shown only when the chick state variable says it rides
                    // on the enemy.
                    if (SingletonMonoBehaviour<PlayerData>.Instance.m_variables_int[CHICK_STATE_VARIABLE_ID] == (int)CMN.CHICK_VAR.CHILD_ON_ENEMY)
                    {
                        m_chickObj.SetActive(true);
                    }
                    ChangeState(m_states[(int)EState.EVENT_IDLE_BATTLE_NO_SAVE]);
                }
                break;
            // Reverses patrol direction only when the last recorded step matches one specific
            // transition for the current direction, and halts the NPC if it is patrolling at that
            // moment. For example, moving in reverse from group 12 point 0 to group 10 point 4
            // flips the direction to forward.
            case 13:
                {
                    if (m_patrolReverseFlag)
                    {
                        if (m_patrolGroupIdPrev == 12 && m_patrolPointIdPrev == 0 && m_patrolGroupId == 10 && m_patrolPointId == 4)
                        {
                            m_patrolReverseFlag = !m_patrolReverseFlag;
                            if (m_fsmBehavior.GetCurrentState() == m_states[(int)EState.PATROL])
                            {
                                m_npcUtil.StopNpc();
                            }
                        }
                    }
                    else
                    {
                        if (m_patrolGroupIdPrev == 28 && m_patrolPointIdPrev == 4 && m_patrolGroupId == 28 && m_patrolPointId == 5)
                        {
                            m_patrolReverseFlag = !m_patrolReverseFlag;
                            if (m_fsmBehavior.GetCurrentState() == m_states[(int)EState.PATROL])
                            {
                                m_npcUtil.StopNpc();
                            }
                        }
                    }
                }
                break;
            default:
                {
                    break;
                }
        }
	}
    /// <summary>
    /// Writes the same id into both the current and previous group, so no transition between groups
    /// is recorded.
    /// </summary>
    public void ChangePatrolGroup(int id)
    {
        m_patrolGroupId = id;
        m_patrolGroupIdPrev = id;
    }
    public void ChangePatrolPoint(int id)
    {
        m_patrolPointId = id;
        m_patrolPointIdPrev = id;
    }
    /// <summary>
    /// Returns one of four patrol indices: isPoint picks point over group, and isPrev picks the
    /// previous value over the current one.
    /// </summary>
    public int GetPatrolId(bool isPoint, bool isPrev)
    {
        if (isPoint)
        {
            if (isPrev)
            {
                return m_patrolPointIdPrev;
            }
            return m_patrolPointId;
        }
        if (isPrev) return m_patrolGroupIdPrev;
        return m_patrolGroupId;
    }

    // 次の目的地を生成
    private void _BeginPatrol()
    {
        // The idle timer is rolled from m_idleInterval each time a new destination is chosen.
        m_timer = Random.Range(m_idleInterval.x, m_idleInterval.y);
        // A random angle over a full circle (2π radians) places the destination on a ring of the
        // patrol point's m_radius around it. For example, with radius 2 and angle 0 the offset is
        // (2, 0, 0).
        float angle = Random.Range(0f, 6.28318548f);
        Vector3 destination = new Vector3(m_patrolGroups[m_patrolGroupId].m_points[m_patrolPointId].m_radius * Mathf.Cos(angle), 0f, m_patrolGroups[m_patrolGroupId].m_points[m_patrolPointId].m_radius * Mathf.Sin(angle));
        destination += m_patrolGroups[m_patrolGroupId].m_points[m_patrolPointId].m_point.position;
        // The ring point is snapped to the NavMesh within 2 units; if sampling fails the patrol
        // point itself is used, so the agent never gets an off-mesh target.
        if (NavMesh.SamplePosition(destination, out m_hit, 2f, NavMesh.AllAreas))
        {
            destination = m_hit.position;
        }
        else
        {
            destination = m_patrolGroups[m_patrolGroupId].m_points[m_patrolPointId].m_point.position;
        }
        // With the player at or beyond m_farSqrDist (compared squared, so no square root is
        // needed) the enemy uses the faster WalkFront gait and can show the chick.
        if (Vector3.SqrMagnitude(m_playerTransform.position - m_transform.position) >= m_farSqrDist)
        {
            // m_recoveryPos is updated only when MoveNpc reports success, so it keeps the last
            // position from which a move was accepted.
            if (m_npcUtil.MoveNpc(destination, m_walkFrontParam.m_speed, m_walkFrontParam.m_rotateSpeed, m_walkFrontParam.m_acceleration))
                m_recoveryPos = m_transform.position;
            if (!m_animator.GetCurrentAnimatorStateInfo(0).IsName("WalkFront"))
            {
                m_animator.CrossFadeInFixedTime("WalkFront", 0.5f);
            }
            if (!m_chickObj.activeInHierarchy && SingletonMonoBehaviour<PlayerData>.Instance.m_variables_int[CHICK_STATE_VARIABLE_ID] == (int)CMN.CHICK_VAR.CHILD_ON_ENEMY)
            {
                m_chickObj.SetActive(true);
            }
        }
        else if (m_volumeRate < 0.75f || m_hideEndTimer > 0f || Random.value <= m_fastWalkProbability || m_prevState == m_states[(int)EState.ENTER])
        {
            if (m_npcUtil.MoveNpc(destination, m_walkFrontParam.m_speed, m_walkFrontParam.m_rotateSpeed, m_walkFrontParam.m_acceleration))
                m_recoveryPos = m_transform.position;
            if (!m_animator.GetCurrentAnimatorStateInfo(0).IsName("WalkFront"))
            {
                m_animator.CrossFadeInFixedTime("WalkFront", 0.5f);
            }
        }
        else
        {
            if (m_npcUtil.MoveNpc(destination, m_walkParam.m_speed, m_walkParam.m_rotateSpeed, m_walkParam.m_acceleration))
                m_recoveryPos = m_transform.position;
            if (!m_animator.GetCurrentAnimatorStateInfo(0).IsName("Walk"))
            {
                m_animator.CrossFadeInFixedTime("Walk", 0.5f);
            }
        }
    }

    // 順方向に目的地を更新
    private void _UpdatePatrolPoint()
    {
        // Negative indices are treated as unset and reset everything to group 0 point 0 rather
        // than advancing.
        if (m_patrolGroupId >= 0 && m_patrolPointId >= 0)
        {
            // The current position becomes the previous one before advancing, so the previous
            // indices always describe the step just taken.
            m_patrolGroupIdPrev = m_patrolGroupId;
            m_patrolPointIdPrev = m_patrolPointId;
            m_patrolPointId++;
            // Passing the end of the group starts a search for the next usable group. For example,
            // a group of 3 points at point 2 goes to 3, which is not less than 3, so a new group
            // is picked and the point goes to 0.
            if (m_patrolPointId >= m_patrolGroups[m_patrolGroupId].m_points.Length)
            {
                bool found;
                do
                {
                    // On the first pass the group still equals the previous group, so a configured
                    // m_nextGroupId is followed; after the group has changed, later passes step
                    // through the groups one by one, wrapping to 0 at the end.
                    if (m_patrolGroupId == m_patrolGroupIdPrev
                         && m_patrolGroups[m_patrolGroupId].m_nextGroupId >= 0)
                    {
                        m_patrolGroupId = m_patrolGroups[m_patrolGroupId].m_nextGroupId;
                    }
                    else
                    {
                        m_patrolGroupId++;
                    }
                    if (m_patrolGroupId >= m_patrolGroups.Length)
                    {
                        m_patrolGroupId = 0;
                    }
                    bool usable = true;
                    // The random value is clamped to at least 0.01, so a group is skipped when its
                    // m_skipRatio exceeds the roll; a ratio of 0.3 skips roughly 30% of visits,
                    // and a ratio at or below 0.01 never causes a skip.
                    if (m_patrolGroups[m_patrolGroupId].m_skipRatio > Mathf.Clamp(Random.value, 0.01f, 1f))
                    {
                        usable = false;
                    }
                    // A group with an active switch is only usable while that switch is on, and
                    // one with a skip switch only while it is off; a negative id turns off each
                    // check.
                    if (m_patrolGroups[m_patrolGroupId].m_activeSwitchId >= 0 &&
                        !SingletonMonoBehaviour<PlayerData>.Instance.m_switches[m_patrolGroups[m_patrolGroupId].m_activeSwitchId])
                    {
                        usable = false;
                    }
                    if (m_patrolGroups[m_patrolGroupId].m_skipSwitchId >= 0 &&
                        SingletonMonoBehaviour<PlayerData>.Instance.m_switches[m_patrolGroups[m_patrolGroupId].m_skipSwitchId])
                    {
                        usable = false;
                    }
                    // Groups marked m_useFarSkip are passed over while the player is at or beyond
                    // m_farSqrDist.
                    if (m_patrolGroups[m_patrolGroupId].m_useFarSkip && Vector3.SqrMagnitude(m_playerTransform.position - m_transform.position) >= m_farSqrDist)
                    {
                        usable = false;
                    }
                    found = usable;
                }
                while (!found);
                // After a group is chosen, its on and off switches are written once, so entering a
                // group can change global flags that other groups' checks read.
                if (m_patrolGroups[m_patrolGroupId].m_onSwitchId >= 0)
                {
                    SingletonMonoBehaviour<PlayerData>.Instance.m_switches[m_patrolGroups[m_patrolGroupId].m_onSwitchId] = true;
                }
                if (m_patrolGroups[m_patrolGroupId].m_offSwitchId >= 0)
                {
                    SingletonMonoBehaviour<PlayerData>.Instance.m_switches[m_patrolGroups[m_patrolGroupId].m_offSwitchId] = false;
                }
                m_patrolPointId = 0;
            }
        }
        else
        {
            m_patrolGroupId = 0;
            m_patrolGroupIdPrev = 0;
            m_patrolPointId = 0;
            m_patrolPointIdPrev = 0;
        }
    }

    // ルート上を逆方向に目的地を更新
    private void _UpdatePatrolPointReverse()
    {
        // Mirror of _UpdatePatrolPoint that walks points and groups backwards; it ignores
        // m_nextGroupId and always takes the group just before, wrapping from 0 to the last group.
        if (m_patrolGroupId >= 0 && m_patrolPointId >= 0)
        {
            m_patrolGroupIdPrev = m_patrolGroupId;
            m_patrolPointIdPrev = m_patrolPointId;
            m_patrolPointId--;
            if (m_patrolPointId < 0)
            {
                var found = false;
                do
                {
                    m_patrolGroupId--;
                    if (m_patrolGroupId < 0)
                    {
                        m_patrolGroupId = m_patrolGroups.Length - 1;
                    }
                    var usable = true;
                    // The usability rules match the forward search, so a group skipped going
                    // forward is judged the same way going backward.
                    if (m_patrolGroups[m_patrolGroupId].m_skipRatio > Mathf.Clamp(Random.value, 0.01f, 1f))
                    {
                        usable = false;
                    }
                    if (m_patrolGroups[m_patrolGroupId].m_activeSwitchId >= 0 &&
                        !SingletonMonoBehaviour<PlayerData>.Instance.m_switches[m_patrolGroups[m_patrolGroupId].m_activeSwitchId])
                    {
                        usable = false;
                    }
                    if (m_patrolGroups[m_patrolGroupId].m_skipSwitchId >= 0 &&
                        SingletonMonoBehaviour<PlayerData>.Instance.m_switches[m_patrolGroups[m_patrolGroupId].m_skipSwitchId])
                    {
                        usable = false;
                    }
                    if (m_patrolGroups[m_patrolGroupId].m_useFarSkip && Vector3.SqrMagnitude(m_playerTransform.position - m_transform.position) >= m_farSqrDist)
                    {
                        usable = false;
                    }
                    found = usable;
                }
                while (!found);
                if (m_patrolGroups[m_patrolGroupId].m_onSwitchId >= 0)
                {
                    SingletonMonoBehaviour<PlayerData>.Instance.m_switches[m_patrolGroups[m_patrolGroupId].m_onSwitchId] = true;
                }
                if (m_patrolGroups[m_patrolGroupId].m_offSwitchId >= 0)
                {
                    SingletonMonoBehaviour<PlayerData>.Instance.m_switches[m_patrolGroups[m_patrolGroupId].m_offSwitchId] = false;
                }
                // Entering a group from behind starts at its last point, so the reverse walk
                // covers the group's points in descending order.
                m_patrolPointId = m_patrolGroups[m_patrolGroupId].m_points.Length - 1;
            }
        }
        else
        {
            m_patrolGroupId = 0;
            m_patrolGroupIdPrev = 0;
            m_patrolPointId = 0;
            m_patrolPointIdPrev = 0;
        }
    }

    /// <summary>
    /// Snaps the patrol to the point closest to the enemy among all groups allowed by their active
    /// and skip switches; the random skip ratio and far-skip rules are not applied here.
    /// </summary>
    private void _UpdatePatrolPointNearest()
    {
        if (m_patrolGroupId >= 0 && m_patrolPointId >= 0)
        {
            m_patrolGroupIdPrev = m_patrolGroupId;
            m_patrolPointIdPrev = m_patrolPointId;
        }
        else
        {
            m_patrolGroupIdPrev = 0;
            m_patrolPointIdPrev = 0;
        }
        // 現在位置に最も近い感知グループを選出
        var groupId = 0;
        // If no group is allowed or none has points, the search leaves group 0 point 0 as the
        // result because the starting distance is float.MaxValue.
        var pointId = 0;
        var len = float.MaxValue;
        for (int iGroup = 0; iGroup < m_patrolGroups.Length; iGroup++)
        {
            if (m_patrolGroups[iGroup].m_activeSwitchId >= 0 && 
                SingletonMonoBehaviour<PlayerData>.Instance.m_switches[m_patrolGroups[iGroup].m_activeSwitchId] == false)
            {
                continue;
            }
            if (m_patrolGroups[iGroup].m_skipSwitchId >= 0 && 
                SingletonMonoBehaviour<PlayerData>.Instance.m_switches[m_patrolGroups[iGroup].m_skipSwitchId] == true)
            {
                continue;
            }
            for (int iPoint = 0; iPoint < m_patrolGroups[iGroup].m_points.Length; iPoint++)
            {
                // Points are compared by the SqrDistance value, and only a strictly smaller value
                // replaces the best, so on a tie the first point found wins.
                var sqrLen = m_transform.position.SqrDistance(m_patrolGroups[iGroup].m_points[iPoint].m_point.position);
                if (sqrLen < len)
                {
                    groupId = iGroup;
                    pointId = iPoint;
                    len = sqrLen;
                }
            }
        }
        m_patrolGroupId = groupId;
        m_patrolPointId = pointId;
    }

    /// <summary>
    /// Picks a random entrance, and if its active switch is off, steps forward through the list,
    /// wrapping at the end, until it reaches an entrance that is allowed.
    /// </summary>
    private int _GetEntranceId()
    {
        var entranceId = Random.Range(0, m_entrancePoints.Length);
        while (m_entrancePoints[entranceId].m_useActiveSwitch && 
               !SingletonMonoBehaviour<PlayerData>.Instance.m_switches[m_entrancePoints[entranceId].m_activeSwitchId])
        {
            entranceId++;
            if (entranceId >= m_entrancePoints.Length) entranceId = 0;
        }
        return entranceId;
    }

    /// <summary>
    /// Counts down m_stuckTimer and, each time it runs out, compares the enemy's position with the
    /// one saved at the previous check. Moving less than STUCK_CHECK_DISTANCE in that interval
    /// returns true, and the timer and saved position are reset on every check.
    /// </summary>
    private bool _CheckStuck(float deltaTime)
    {
        m_stuckTimer -= deltaTime;
        if (m_stuckTimer < 0f)
        {
            float distance = Vector3.Distance(m_transform.position, m_stuckPos);
            m_stuckTimer = STUCK_CHECK_INTERVAL;
            m_stuckPos = m_transform.position;
            if (distance < STUCK_CHECK_DISTANCE)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Chooses a recovery state when stuck: first a turn toward the player if they are more than 45
    /// degrees off forward, then a possible attack, and otherwise a 50/50 choice between walking
    /// forward and stepping back.
    /// </summary>
    private void _StuckCommonAction()
    {
        int turn = _IsNeedTurn(45f, m_playerTransform.position);
        if (turn == 0)
        {
            ChangeState(m_states[(int)EState.TURN_LEFT]);
            return;
        }
        if (turn == 1)
        {
            ChangeState(m_states[(int)EState.TURN_RIGHT]);
            return;
        }
        // An attack is tried only if the player is at least detected, the height check passes and
        // a 75% roll succeeds; within m_attackDist it then throws 25% of the time and does a
        // normal attack otherwise.
        if (CheckInsight() >= 1 && _CheckAttackHeight() && Random.value < 0.75f)
        {
            float distance = Vector3.Distance(m_playerTransform.position, m_transform.position);
            if (distance < m_attackDist)
            {
                if (Random.value < 0.25f)
                {
                    ChangeState(m_states[(int)EState.THROW_ATTACK]);
                    return;
                }
                ChangeState(m_states[(int)EState.ATTACK]);
                return;
            }
            // A jump attack also needs the deny switch to be off and the player within
            // m_jumpAttackAngle of forward on the flat plane, since the vertical offset is zeroed
            // first.
            if (distance < m_jumpAttackDist && !SingletonMonoBehaviour<PlayerData>.Instance.m_switches[DENY_JUMP_ATTACK_SWITCH_ID])
            {
                Vector3 to = m_playerTransform.position - m_transform.position;
                to.y = 0f;
                if (Vector3.Angle(m_transform.forward, to) <= m_jumpAttackAngle)
                {
                    ChangeState(m_states[(int)EState.JUMP_ATTACK]);
                    return;
                }
            }
        }
        if (Random.value < 0.5f)
        {
            ChangeState(m_states[(int)EState.WALK_FRONT]);
        }
        else
        {
            ChangeState(m_states[(int)EState.BACK_STEP]);
        }
    }

    /// <summary>
    /// Returns 0 when nothing is detected, 1 when a sensor detects something, and 2 when the
    /// detected object is tagged PlayerInsightBody. While chasing, any nearest object from the
    /// sight or chase-range sensor counts as 2.
    /// </summary>
    public int CheckInsight()
    {
        int result = 0;

        // When the player is hiding, the same sight-then-range scan as the default branch runs,
        // and only sensors active in the hierarchy are read.
        if (SingletonMonoBehaviour<PlayerData>.Instance.m_switches[PLAYER_HIDE_SWITCH_ID])
        {
            if (m_sightSensor.gameObject.activeInHierarchy)
            {
                // result becomes 1 as soon as any object is found, but the method returns 2 at
                // once if a PlayerInsightBody is found, so later sensors are not scanned.
                foreach (var item in m_sightSensor.GetDetected())
                {
                    result = 1;
                    if (item.CompareTag("PlayerInsightBody"))
                    {
                        return 2;
                    }
                }
            }
            if (m_rangeSensor.gameObject.activeInHierarchy)
            {
                foreach (var item in m_rangeSensor.GetDetected())
                {
                    result = 1;
                    if (item.CompareTag("PlayerInsightBody"))
                    {
                        return 2;
                    }
                }
            }
        }
        else if (SingletonMonoBehaviour<PlayerData>.Instance.m_switches[CHASE_SWITCH_ID])
        {
            GameObject sightNearest = null;
            GameObject chaseNearest = null;
            if (m_sightSensor.gameObject.activeInHierarchy)
            {
                sightNearest = m_sightSensor.GetNearest();
            }
            if (m_chaseRangeSensor.gameObject.activeInHierarchy)
            {
                chaseNearest = m_chaseRangeSensor.GetNearest();
            }
            // Unity's object bool operator is used here, so a missing or destroyed nearest object
            // counts as no detection and the method returns 0.
            if (sightNearest || chaseNearest)
            {
                return 2;
            }
        }
        else
        {
            if (m_sightSensor.gameObject.activeInHierarchy)
            {
                foreach (var item in m_sightSensor.GetDetected())
                {
                    result = 1;
                    if (item.CompareTag("PlayerInsightBody"))
                    {
                        return 2;
                    }
                }
            }
            if (m_rangeSensor.gameObject.activeInHierarchy)
            {
                foreach (var item in m_rangeSensor.GetDetected())
                {
                    result = 1;
                    if (item.CompareTag("PlayerInsightBody"))
                    {
                        return 2;
                    }
                }
            }
        }

        return result;
    }

    /// <summary>
    /// Turns off every attack trigger in m_attackTriggers through its SetEnable method.
    /// </summary>
    private void _DisableAllAttackTriggers()
    {
        foreach (var item in m_attackTriggers)
        {
            item.SetEnable(false);
        }
    }

    // レンダラー可視化
    private void _SetVisible(bool visible)
    {
        foreach (var item in m_renderers)
        {
            item.enabled = visible;
        }
        m_sightSensor.gameObject.SetActive(visible);
        // While chasing, a visible enemy uses the chase range sensor and a hidden one uses the
        // normal range sensor; outside a chase it is the other way round. For example, visible and
        // not chasing gives range on and chase range off.
        if (SingletonMonoBehaviour<PlayerData>.Instance &&
            SingletonMonoBehaviour<PlayerData>.Instance.m_switches[CHASE_SWITCH_ID])
        {
            m_rangeSensor.gameObject.SetActive(!visible);
            m_chaseRangeSensor.gameObject.SetActive(visible);
        }
        else
        {
            m_rangeSensor.gameObject.SetActive(visible);
            m_chaseRangeSensor.gameObject.SetActive(!visible);
        }
        foreach (var item in m_activeSwitchObjs)
        {
            item.SetActive(visible);
        }
    }

    /// <summary>
    /// Turns shadow casting on or off for every renderer in m_renderers without changing whether
    /// the renderers draw.
    /// </summary>
    private void _SetShadowVisible(bool visible)
    {
        foreach (var item in m_renderers)
        {
            if (visible)
            {
                item.shadowCastingMode = ShadowCastingMode.On;
            }
            else
            {
                item.shadowCastingMode = ShadowCastingMode.Off;
            }
        }
    }

    // 次の目的地にオブジェクトがあれば、ドアを空ける
    private void _CheckOpenDoor(float checkDist)
    {
        // The controller velocity is the fallback direction; with a NavMesh path the direction
        // toward the next path position is used instead, and the check stops when the agent is
        // nearly stationary or the velocity is almost zero.
        Vector3 direction = m_controller.velocity;
        if (m_npcUtil.GetNavMeshAgent().hasPath)
        {
            if (m_npcUtil.GetNowMoveSpeed() < 0.1f)
            {
                return;
            }
            direction = m_npcUtil.GetMoveNextPosition() - m_transform.position;
        }
        else if (direction.sqrMagnitude < 0.01f)
        {
            return;
        }
        // The direction is flattened before normalising so that slopes do not tilt the probe up or
        // down.
        direction.y = 0f;
        direction.Normalize();
        // The probe is a capsule of radius 0.1 starting 0.5 units above the feet and reaching
        // checkDist along the direction.
        Vector3 capsuleStart = m_transform.position + Vector3.up * 0.5f;
        Vector3 capsuleEnd = capsuleStart + direction * checkDist;
        // The non-allocating overlap fills the preallocated m_doorOpenColliders buffer, so at most
        // that many colliders are seen per call and no new array is created each frame.
        int hitCount = Physics.OverlapCapsuleNonAlloc(capsuleStart, capsuleEnd, 0.1f, m_doorOpenColliders, m_doorOpenLayerMask);
        if (hitCount > 0)
        {
            for (int i = 0; i < hitCount; i++)
            {
                if (m_doorOpenColliders[i].transform.gameObject.CompareTag("Door"))
                {
                    // DontRequireReceiver lets doors without a handler for the message ignore it
                    // without raising an error.
                    m_doorOpenColliders[i].transform.gameObject.SendMessage("MsgTempSwitchOnMoment", 7, SendMessageOptions.DontRequireReceiver);
                }
            }
        }
    }

    /// <summary>
    /// Returns 0 when the target lies beyond needAngle to one side, 1 when it lies beyond needAngle
    /// to the other side, and -1 when no turn is needed; the caller maps 0 to TURN_LEFT and 1 to
    /// TURN_RIGHT.
    /// </summary>
    private int _IsNeedTurn(float needAngle, Vector3 pos)
    {
        // The angle and the threshold are both divided by 180 so they compare on a -1 to 1 scale.
        // For example, with needAngle 45 the threshold is 0.25, a target 90 degrees to the
        // positive side gives 0.5 and returns 1, and one at 30 degrees gives about 0.17 and
        // returns -1.
        float threshold = needAngle / 180f;
        Vector3 cross = Vector3.Cross(m_transform.forward, pos - m_transform.position);
        // The sign comes from the y component of the cross product of forward and the direction to
        // the target, which tells which side of the enemy the target is on.
        float signedAngle = Vector3.Angle(m_transform.forward, pos - m_transform.position) * (float)((cross.y < 0f)? -1: 1) / 180f;
        if (signedAngle <= -threshold)
        {
            return 0;
        }
        if (signedAngle >= threshold)
        {
            return 1;
        }
        return -1;
    }
}
