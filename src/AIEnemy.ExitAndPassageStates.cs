/*
 * Drives the enemy's retreat, its jumps through holes, through glass and onto set points, and its
 * peek and window-entry sequences as TinyFsm state handlers. Each handler receives ENTER, EXIT,
 * UPDATE and custom EventId signals and returns TinyFsmState.End(). A retreat runs StateExit or
 * StateExitRun, which pick an entrance through _GetEntranceId and store it in m_entranceId;
 * StateExitTurn then faces along that entrance and hands over to StateExitJump, which leaps out
 * and ends in HIDE. The jump and passage states wait for the ANI_JUMP_START animation event to
 * start DOTween movement, then read animator transition names to choose the next state. The shared
 * fields m_stateId, m_timer and m_chaseTimer serve as per-state substeps and countdowns, and the
 * states that read them set them on ENTER; the PlayerData chase, exist and hide switches carry
 * decisions between states.
 */
using DG.Tweening;
using System;
using UnityEngine;

public partial class AIEnemy : MonoBehaviour
{
    /// <summary>
    /// Walks the enemy away to the entrance chosen on ENTER, then runs after a random time.
    /// m_stateId steps through -1 (wait for a path, at most 0.5 s), 0 (pick a turn), 1 (turning), 2
    /// (start walking), 3 (walk countdown), 4 (start running) and 5 (running). A stall in substeps
    /// 3 or 5 hands control to EXIT_TURN.
    /// </summary>
    public TinyFsmState StateExit(TinyFsmEvent fsmEvent)
    {
        switch (fsmEvent.Signal)
        {
            case TinyFsmSignal.ENTER:
                {
                    // Clearing the chase, exist and chase-hide switches marks the enemy as no
                    // longer chasing or present. The INSIGHT_START handler below sets the exist
                    // switch back to true before every state change it makes.
                    SingletonMonoBehaviour<PlayerData>.Instance.m_switches[CHASE_SWITCH_ID] = false;
                    SingletonMonoBehaviour<PlayerData>.Instance.m_switches[EXIST_SWITCH_ID] = false;
                    SingletonMonoBehaviour<PlayerData>.Instance.m_switches[PLAYER_CHASE_HIDE_SWITCH_ID] = false;
                    // Sight length comes from the difficulty table row at the current difficulty,
                    // so m_difficulty cast to int must be a valid index into m_difficultyData. The
                    // same lookup recurs throughout these states.
                    m_fovCollider.Length = SingletonMonoBehaviour<GameData>.Instance.m_difficultyData[(int)SingletonMonoBehaviour<PlayerData>.Instance.m_difficulty].m_enemySightLength;
                    // The normal range sensor is switched on and the chase-range sensor off, which
                    // is the reverse of what StatePeek sets.
                    m_rangeSensor.gameObject.SetActive(true);
                    m_chaseRangeSensor.gameObject.SetActive(false);
                    m_hideStateId = -1;
                    m_npcUtil.StopNpc();
                    // m_entranceId selects the m_entrancePoints entry for every later retreat
                    // step. StateExitTurn and StateExitJump read it without recomputing it.
                    m_entranceId = _GetEntranceId();
                    m_stateId = -1;
                    // m_timer gates INSIGHT_START, so sight events are ignored until it has
                    // counted below zero, here after about 0.5 s of updates. m_chaseTimer also
                    // serves as the 0.5 s limit on waiting for a path in substep -1.
                    m_timer = 0.5f;
                    m_chaseTimer = 0.5f;
                    Vector3 pos = m_entrancePoints[m_entranceId].m_point.position;
                    // This call only requests a path. Substep -1 polls NavMeshAgent.hasPath on
                    // later frames to see whether one was produced.
                    m_npcUtil.GeneratePath(pos);
                    break;
                }
            case TinyFsmSignal.EXIT:
                {
                    _DisableAllAttackTriggers();
                    m_animator.applyRootMotion = false;
                    break;
                }
            case TinyFsmSignal.UPDATE:
                {
                    float deltaTime = fsmEvent.GetDeltaTime;
                    _UpdateBreath(deltaTime);
                    switch (m_stateId)
                    {
                        //パスの生成を待つ　パスが生成できなかったらすぐに離れていく
                        case -1:
                            {
                                if (m_npcUtil.GetNavMeshAgent().hasPath == true)
                                {
                                    m_stateId++;
                                    break;
                                }
                                else
                                {
                                    // Without a path the countdown runs from 0.5. For example, at
                                    // 0.016 s per frame, about 32 frames pass before substep 0
                                    // proceeds and aims straight at the exit point.
                                    m_chaseTimer -= fsmEvent.GetDeltaTime;
                                    if (m_chaseTimer < 0)
                                    {
                                        m_stateId++;
                                        break;
                                    }
                                }
                                break;
                            }
                        //どこからのルートで逃げていくかの判定
                        case 0:
                            {
                                // The turn target is the next path corner when a path exists,
                                // otherwise the exit point itself. With a 45 degree threshold, a
                                // result of 0 leads to TurnL and 1 to TurnR. Any other value means
                                // no turn, and substep 1 is skipped.
                                bool hasPath = m_npcUtil.GetNavMeshAgent().hasPath;
                                Vector3 exitPos = m_entrancePoints[m_entranceId].m_point.position;
                                int turnDir = _IsNeedTurn(45f, hasPath == true ? m_npcUtil.GetMoveNextPosition() : exitPos);
                                if (turnDir == 0)
                                {
                                    // Root motion is enabled so the turn animation moves the body,
                                    // while TurnToPointByTime rotates it toward the target over 2
                                    // s with OutSine easing. Substep 1 switches root motion off
                                    // again.
                                    m_animator.applyRootMotion = true;
                                    if (hasPath == true)
                                    {
                                        m_npcUtil.TurnToPointByTime(m_npcUtil.GetMoveNextPosition(), 2f, Ease.OutSine);

                                    }
                                    else
                                    {
                                        m_npcUtil.TurnToPointByTime(exitPos, 2f, Ease.OutSine);
                                    }
                                    m_animator.CrossFadeInFixedTime("TurnL", 0.25f);
                                    m_stateId++;
                                }
                                else if (turnDir == 1)
                                {
                                    m_animator.applyRootMotion = true;
                                    if (hasPath == true)
                                    {
                                        m_npcUtil.TurnToPointByTime(m_npcUtil.GetMoveNextPosition(), 2f, Ease.OutSine);
                                    }
                                    else
                                    {
                                        m_npcUtil.TurnToPointByTime(exitPos, 2f, Ease.OutSine);
                                    }
                                    m_animator.CrossFadeInFixedTime("TurnR", 0.25f);
                                    m_stateId++;
                                }
                                else
                                {
                                    // With no turn needed, walking starts on the next update
                                    // without waiting for a turn animation.
                                    m_stateId = 2;
                                }
                                break;
                            }
                        //ターン中
                        case 1:
                            {
                                // The turn counts as finished once layer 0 enters the transition
                                // named TurnToIdleBattle. Root motion is switched off before the
                                // walk begins.
                                if (m_animator.GetAnimatorTransitionInfo(0).IsUserName("TurnToIdleBattle") == true)
                                {
                                    m_animator.applyRootMotion = false;
                                    m_stateId++;
                                }
                                break;
                            }
                        //歩き
                        case 2:
                            {
                                Vector3 exitPos = m_entrancePoints[m_entranceId].m_point.position;
                                // Starts the walk toward the exit using the m_walkFrontParam
                                // speed, rotation speed and acceleration. When MoveNpc returns
                                // true, the current position is kept in m_recoveryPos. Substep 2
                                // lasts a single frame, and the countdown then runs in substep 3.
                                if (m_npcUtil.MoveNpc(exitPos, m_walkFrontParam.m_speed, m_walkFrontParam.m_rotateSpeed, m_walkFrontParam.m_acceleration, true, 0.1f, true, false, false, 0f) == true)
                                {
                                    m_recoveryPos = m_transform.position;
                                }
                                //ターンから動きを合わせる
                                if (m_animator.GetCurrentAnimatorStateInfo(0).IsName("TurnL") == true)
                                {
                                    // The fourth argument of CrossFadeInFixedTime is a time offset
                                    // in seconds. Coming out of TurnR, the walk therefore starts
                                    // 1.714 s into WalkFront, and out of TurnL it starts at the
                                    // beginning. Any other state except WalkFront crossfades from
                                    // the default start.
                                    m_animator.CrossFadeInFixedTime("WalkFront", 0.5f, 0, 0.000f);
                                }
                                else if (m_animator.GetCurrentAnimatorStateInfo(0).IsName("TurnR") == true)
                                {
                                    m_animator.CrossFadeInFixedTime("WalkFront", 0.5f, 0, 1.714f);
                                }
                                else if (m_animator.GetCurrentAnimatorStateInfo(0).IsName("WalkFront") == false)
                                {
                                    m_animator.CrossFadeInFixedTime("WalkFront", 0.5f);
                                }
                                // The walk duration is a random float between m_exitWalkTime.x and
                                // m_exitWalkTime.y. For example, with x = 2 and y = 4, a draw of 3
                                // gives about 3 s of walking before substep 4 starts the run.
                                m_chaseTimer = UnityEngine.Random.Range(m_exitWalkTime.x, m_exitWalkTime.y);
                                m_stateId++;
                                break;
                            }
                        case 3:
                            {
                                //一定時間歩くと走りに移行
                                m_chaseTimer -= fsmEvent.GetDeltaTime;
                                // Reaching zero only advances the substep. The stuck and
                                // not-moving checks below still run in the same frame and can
                                // switch to EXIT_TURN instead.
                                if (m_chaseTimer < 0.0f)
                                {
                                    m_stateId++;
                                }

                                //Npcが予期せず奇麗に前向きから動かなくなったらIdelBattleに戻る
                                if (_CheckStuck(fsmEvent.GetDeltaTime) == true)
                                {
                                    // Either a stall reported by _CheckStuck or MoveNpc no longer
                                    // moving ends the walk in EXIT_TURN, which faces along the
                                    // entrance before jumping out.
                                    ChangeState(m_states[(int)EState.EXIT_TURN]);
                                }
                                else if (m_npcUtil.IsMoving() == false)
                                {
                                    ChangeState(m_states[(int)EState.EXIT_TURN]);
                                }
                                break;
                            }
                        case 4:
                            {
                                Vector3 exitPos = m_entrancePoints[m_entranceId].m_point.position;
                                // The difficulty's run multiplier scales both the navigation speed
                                // and the animator float RunMotionSpeedFix.
                                float runMotionSpeedFix = SingletonMonoBehaviour<GameData>.Instance.m_difficultyData[(int)SingletonMonoBehaviour<PlayerData>.Instance.m_difficulty].m_enemyRunSpeedFix;
                                m_animator.SetFloat("RunMotionSpeedFix", runMotionSpeedFix);
                                if (m_npcUtil.MoveNpc(exitPos, m_runParam.m_speed * runMotionSpeedFix, m_runParam.m_rotateSpeed, m_runParam.m_acceleration, true, 0.5f, true, false, false, 0f) == true)
                                {
                                    m_recoveryPos = m_transform.position;
                                }

                                //ターンから動きを合わせる
                                if (m_animator.GetCurrentAnimatorStateInfo(0).IsName("Run") == false)
                                {
                                    m_animator.CrossFadeInFixedTime("Run", 0.5f);
                                }

                                // Attack trigger 2 is armed with m_attackDataExitCharge for the
                                // whole run. EXIT's _DisableAllAttackTriggers switches it off when
                                // the state is left.
                                m_attackTriggers[2].SetOwner(gameObject);
                                m_attackTriggers[2].SetAttackData(m_attackDataExitCharge);
                                m_attackTriggers[2].SetEnable(true);
                                // Like substep 2, substep 4 lasts one frame; substep 5 then runs
                                // every update.
                                m_stateId++;
                                break;
                            }
                        case 5:
                            {
                                //Npcが予期せず奇麗に前向きから動かなくなったらIdelBattleに戻る
                                if (_CheckStuck(fsmEvent.GetDeltaTime) == true)
                                {
                                    ChangeState(m_states[(int)EState.EXIT_TURN]);
                                }
                                else
                                {
                                    // The animator float eases toward runMotionSpeedFix times the
                                    // value MathExtension.Percentile gives for the controller
                                    // speed over 0 to the scaled run speed. That value is held at
                                    // 0.3 or more and snapped to 1 from 0.99 up, and it stays 1
                                    // while the controller touches something at its sides.
                                    // Example: with runMotionSpeedFix 1.2, a value of 0.5 gives a
                                    // target of 0.6, and 0.1 gives 1.2 × 0.3 = 0.36. Lerp moves 8
                                    // × deltaTime of the gap, about 0.13 per frame at 60 fps; at
                                    // 0.125 s or more per frame, Mathf.Lerp clamps t and jumps
                                    // straight to the target.
                                    float runMotionSpeedFix = SingletonMonoBehaviour<GameData>.Instance.m_difficultyData[(int)SingletonMonoBehaviour<PlayerData>.Instance.m_difficulty].m_enemyRunSpeedFix;
                                    float collisionFix = 1.0f;
                                    if ((m_controller.collisionFlags & CollisionFlags.Sides) == 0)
                                    {
                                        collisionFix = MathExtension.Percentile(m_controller.velocity.magnitude, 0f, m_runParam.m_speed * runMotionSpeedFix);
                                        collisionFix = collisionFix >= 0.99f ? 1.0f : collisionFix;
                                    }
                                    m_animator.SetFloat("RunMotionSpeedFix", Mathf.Lerp(m_animator.GetFloat("RunMotionSpeedFix"), runMotionSpeedFix * Mathf.Max(0.3f, collisionFix), 8.0f * fsmEvent.GetDeltaTime));

                                    if (m_npcUtil.IsMoving() == false)
                                    {
                                        // Once MoveNpc has stopped moving, the run ends in
                                        // EXIT_TURN.
                                        ChangeState(m_states[(int)EState.EXIT_TURN]);
                                    }
                                }
                                break;
                            }
                    }
                    // m_timer stops decreasing at its first negative value, so once the 0.5 s gate
                    // has opened it stays open for the rest of this state.
                    if (m_timer >= 0.0f)
                    {
                        m_timer -= fsmEvent.GetDeltaTime;
                    }
                    break;
                }
            case (int)EventId.INSIGHT_START:
                {
                    // A CheckInsight result of 2 or more is treated as a full sighting. Lower
                    // values can still lead to SIGHT_DETECT in the permitted branch below.
                    if (m_timer < 0.0f)
                    {
                        int playerInSight = CheckInsight();
                        // With the appear-permit switch on, a hiding player is noticed only within
                        // the near sight distance: a full sighting gives PEEK, anything less gives
                        // PEEK_READY, and a hiding player farther away is ignored. A non-hiding
                        // player fully seen within that distance gives CONTACT, and any other case
                        // starts SIGHT_DETECT. With the switch off, only a full sighting within
                        // the near distance gets a reaction.
                        if (SingletonMonoBehaviour<PlayerData>.Instance.m_switches[APPEAR_PERMIT_SWITCH_ID] == true)
                        {
                            if (SingletonMonoBehaviour<PlayerData>.Instance.m_switches[PLAYER_HIDE_SWITCH_ID] == true)
                            {
                                if (SingletonMonoBehaviour<PlayerData>.Instance.m_variables_float[SQR_DISTANCE_VARIABLE_ID] <= SingletonMonoBehaviour<GameData>.Instance.m_difficultyData[(int)SingletonMonoBehaviour<PlayerData>.Instance.m_difficulty].m_enemyNearSightSqrDistance)
                                {
                                    m_animator.SetBool("OnBattle", false);
                                    if (playerInSight >= 2)
                                    {
                                        SingletonMonoBehaviour<PlayerData>.Instance.m_switches[EXIST_SWITCH_ID] = true;
                                        ChangeState(m_states[(int)EState.PEEK]);
                                    }
                                    else
                                    {
                                        SingletonMonoBehaviour<PlayerData>.Instance.m_switches[EXIST_SWITCH_ID] = true;
                                        ChangeState(m_states[(int)EState.PEEK_READY]);
                                    }
                                }
                            }
                            //見えていて距離が近かったら
                            else if (playerInSight >= 2 && SingletonMonoBehaviour<PlayerData>.Instance.m_variables_float[SQR_DISTANCE_VARIABLE_ID] <= SingletonMonoBehaviour<GameData>.Instance.m_difficultyData[(int)SingletonMonoBehaviour<PlayerData>.Instance.m_difficulty].m_enemyNearSightSqrDistance)
                            {
                                SingletonMonoBehaviour<PlayerData>.Instance.m_switches[EXIST_SWITCH_ID] = true;
                                ChangeState(m_states[(int)EState.CONTACT]);
                            }
                            else
                            {
                                // SIGHT_DETECT receives its data before ChangeState is called: the
                                // far-sight detect time as its countdown, the player's position in
                                // m_soundDetectPos, and the main camera's position on
                                // m_soundDetectTransform.
                                m_detectSightTimer = SingletonMonoBehaviour<GameData>.Instance.m_difficultyData[(int)SingletonMonoBehaviour<PlayerData>.Instance.m_difficulty].m_enemyFarSightDetectTime;
                                m_soundDetectPos = m_playerTransform.position;
                                m_soundDetectTransform.position = Camera.main.transform.position;
                                m_animator.SetBool("OnBattle", false);
                                SingletonMonoBehaviour<PlayerData>.Instance.m_switches[EXIST_SWITCH_ID] = true;
                                ChangeState(m_states[(int)EState.SIGHT_DETECT]);
                            }
                        }
                        else
                        {
                            if (playerInSight >= 2)
                            {
                                if (SingletonMonoBehaviour<PlayerData>.Instance.m_variables_float[SQR_DISTANCE_VARIABLE_ID] <= SingletonMonoBehaviour<GameData>.Instance.m_difficultyData[(int)SingletonMonoBehaviour<PlayerData>.Instance.m_difficulty].m_enemyNearSightSqrDistance)
                                {
                                    SingletonMonoBehaviour<PlayerData>.Instance.m_switches[EXIST_SWITCH_ID] = true;
                                    ChangeState(m_states[(int)EState.CONTACT]);
                                }
                            }
                        }
                    }

                    break;
                }
        }

        // Every signal, handled or not, returns TinyFsmState.End().
        return TinyFsmState.End();
    }

    /// <summary>
    /// Retreats at a run from the first frame, with no path wait, turn or walk phase. ENTER repeats
    /// StateExit's switch and sensor resets, starts MoveNpc toward the chosen entrance at the
    /// difficulty-scaled run speed, and arms attack trigger 2.
    /// </summary>
    public TinyFsmState StateExitRun(TinyFsmEvent fsmEvent)
    {
        switch (fsmEvent.Signal)
        {
            case TinyFsmSignal.ENTER:
                {
                    SingletonMonoBehaviour<PlayerData>.Instance.m_switches[CHASE_SWITCH_ID] = false;
                    SingletonMonoBehaviour<PlayerData>.Instance.m_switches[EXIST_SWITCH_ID] = false;
                    SingletonMonoBehaviour<PlayerData>.Instance.m_switches[PLAYER_CHASE_HIDE_SWITCH_ID] = false;
                    m_fovCollider.Length = SingletonMonoBehaviour<GameData>.Instance.m_difficultyData[(int)SingletonMonoBehaviour<PlayerData>.Instance.m_difficulty].m_enemySightLength;
                    m_rangeSensor.gameObject.SetActive(true);
                    m_chaseRangeSensor.gameObject.SetActive(false);
                    m_hideStateId = -1;
                    // Unlike StateExit, ENTER calls neither StopNpc nor GeneratePath before
                    // MoveNpc.
                    m_entranceId = _GetEntranceId();
                    Vector3 exitPos = m_entrancePoints[m_entranceId].m_point.position;
                    float runMotionSpeedFix = SingletonMonoBehaviour<GameData>.Instance.m_difficultyData[(int)SingletonMonoBehaviour<PlayerData>.Instance.m_difficulty].m_enemyRunSpeedFix;
                    m_animator.SetFloat("RunMotionSpeedFix", runMotionSpeedFix);
                    if (m_npcUtil.MoveNpc(exitPos, m_runParam.m_speed * runMotionSpeedFix, m_runParam.m_rotateSpeed, m_runParam.m_acceleration, true, 0.5f, true, false, false, 0f) == true)
                    {
                        m_recoveryPos = m_transform.position;
                    }

                    //ターンから動きを合わせる
                    if (m_animator.GetCurrentAnimatorStateInfo(0).IsName("Run") == false)
                    {
                        m_animator.CrossFadeInFixedTime("Run", 0.5f);
                    }

                    // Light-avoidance data is cleared on entry: m_avoidLightReserveFlag becomes
                    // false and m_avoidLightEventObj becomes null.
                    m_avoidLightReserveFlag = false;
                    m_avoidLightEventObj = null;
                    // With m_timer at 9999, the INSIGHT_START reaction below stays closed for 9999
                    // s of updates, so in practice sight does not interrupt this run.
                    m_timer = 9999.0f;

                    m_attackTriggers[2].SetOwner(gameObject);
                    m_attackTriggers[2].SetAttackData(m_attackDataExitCharge);
                    m_attackTriggers[2].SetEnable(true);
                    break;
                }
            case TinyFsmSignal.EXIT:
                {
                    _DisableAllAttackTriggers();
                    break;
                }
            case TinyFsmSignal.UPDATE:
                {
                    //Npcが予期せず奇麗に前向きから動かなくなったらIdelBattleに戻る
                    if (_CheckStuck(fsmEvent.GetDeltaTime) == true)
                    {
                        // A stall goes to EXIT_TURN at once and skips that frame's breath, timer
                        // and animation-speed updates.
                        ChangeState(m_states[(int)EState.EXIT_TURN]);
                    }
                    else
                    {
                        float deltaTime = fsmEvent.GetDeltaTime;
                        _UpdateBreath(deltaTime);

                        if (m_timer >= 0.0f)
                        {
                            m_timer -= fsmEvent.GetDeltaTime;
                        }
                        // This is the same easing as substep 5 of StateExit: the target is
                        // runMotionSpeedFix × max(0.3, speed value), approached by 8 × deltaTime
                        // per update.
                        float runMotionSpeedFix = SingletonMonoBehaviour<GameData>.Instance.m_difficultyData[(int)SingletonMonoBehaviour<PlayerData>.Instance.m_difficulty].m_enemyRunSpeedFix;
                        float collisionFix = 1.0f;
                        if ((m_controller.collisionFlags & CollisionFlags.Sides) == 0)
                        {
                            collisionFix = MathExtension.Percentile(m_controller.velocity.magnitude, 0f, m_runParam.m_speed * runMotionSpeedFix);
                            collisionFix = collisionFix >= 0.99f ? 1.0f : collisionFix;
                        }
                        m_animator.SetFloat("RunMotionSpeedFix", Mathf.Lerp(m_animator.GetFloat("RunMotionSpeedFix"), runMotionSpeedFix * Mathf.Max(0.3f, collisionFix), 8.0f * fsmEvent.GetDeltaTime));

                        if (m_npcUtil.IsMoving() == false)
                        {
                            ChangeState(m_states[(int)EState.EXIT_TURN]);
                        }
                    }
                    break;
                }
            case (int)EventId.INSIGHT_START:
                {
                    // Once the timer has expired, any sight event while the player is not hiding
                    // leads straight to CONTACT, with no distance or sighting-level check.
                    if (m_timer < 0.0f)
                    {
                        if (SingletonMonoBehaviour<PlayerData>.Instance.m_switches[PLAYER_HIDE_SWITCH_ID] == false)
                        {
                            ChangeState(m_states[(int)EState.CONTACT]);
                        }
                    }
                    break;
                }

        }

        return TinyFsmState.End();
    }

    /// <summary>
    /// Lines the enemy up with the chosen entrance by turning toward a point one unit along the
    /// entrance point's forward vector. It hands over to EXIT_JUMP once the animator settles into
    /// IdleBattle.
    /// </summary>
    public TinyFsmState StateExitTurn(TinyFsmEvent fsmEvent)
    {
        switch (fsmEvent.Signal)
        {
            case TinyFsmSignal.ENTER:
                {
                    m_npcUtil.StopNpc();
                    // _IsNeedTurn uses a 30 degree threshold here, tighter than the 45 degrees
                    // used elsewhere. A negative result gives a quick 0.5 s rotation, a crossfade
                    // to IdleBattle and no root motion. A result of 0 plays TurnL and any other
                    // value plays TurnR, both with root motion on and a 2 s rotation.
                    int turnDir = _IsNeedTurn(30f, m_entrancePoints[m_entranceId].m_point.position + m_entrancePoints[m_entranceId].m_point.forward);

                    if (turnDir < 0)
                    {
                        m_npcUtil.TurnToPointByTime(m_entrancePoints[m_entranceId].m_point.position + m_entrancePoints[m_entranceId].m_point.forward, 0.5f, Ease.OutSine);
                        m_animator.CrossFadeInFixedTime("IdleBattle", 0.1f);
                    }
                    else
                    {
                        m_animator.applyRootMotion = true;
                        m_npcUtil.TurnToPointByTime(m_entrancePoints[m_entranceId].m_point.position + m_entrancePoints[m_entranceId].m_point.forward, 2f, Ease.OutSine);
                        if (turnDir == 0)
                        {
                            m_animator.CrossFadeInFixedTime("TurnL", 0.25f);
                        }
                        else
                        {
                            m_animator.CrossFadeInFixedTime("TurnR", 0.25f);
                        }
                    }
                    break;
                }
            case TinyFsmSignal.EXIT:
                {
                    // Root motion switched on for a turn is cleared on leaving, whichever branch
                    // ENTER took.
                    m_animator.applyRootMotion = false;
                    break;
                }
            case TinyFsmSignal.UPDATE:
                {
                    float deltaTime = fsmEvent.GetDeltaTime;
                    _UpdateBreath(deltaTime);
                    // Any of three conditions ends the turn: layer 0 is already in IdleBattle (as
                    // after the negative-turn branch once its crossfade completes), or it is in
                    // the transition named TurnToIdle or TurnToIdleBattle.
                    if ((m_animator.GetCurrentAnimatorStateInfo(0).IsName("IdleBattle") == true)
                        || (m_animator.GetAnimatorTransitionInfo(0).IsUserName("TurnToIdle") == true)
                        || (m_animator.GetAnimatorTransitionInfo(0).IsUserName("TurnToIdleBattle") == true))
                    {
                        ChangeState(m_states[(int)EState.EXIT_JUMP]);
                    }
                    break;
                }
            // Sight events are swallowed while turning.
            case (int)EventId.INSIGHT_START:
                break;
        }

        return TinyFsmState.End();
    }

    /// <summary>
    /// Plays Jump and, on the ANI_JUMP_START animation event, leaps off the entrance point into
    /// HIDE. Every other signal is ignored.
    /// </summary>
    public TinyFsmState StateExitJump(TinyFsmEvent fsmEvent)
    {
        switch (fsmEvent.Signal)
        {
            case TinyFsmSignal.ENTER:
                {
                    m_animator.CrossFadeInFixedTime("Jump", 0.1f);
                    break;
                }
            case (int)EventId.ANI_JUMP_START:
                {
                    // The landing point is m_jumpDist units along the entrance point's forward
                    // vector from its position; for example, m_jumpDist 3 lands 3 units ahead.
                    // DOJump arcs the transform there in a single jump of height m_jumpHeight over
                    // m_jumpDuration seconds, and OnComplete switches to HIDE. This state's EXIT
                    // does not kill that tween.
                    Vector3 currentPos = m_entrancePoints[m_entranceId].m_point.position + m_entrancePoints[m_entranceId].m_point.forward * m_jumpDist;
                    m_transform.DOJump(currentPos, m_jumpHeight, 1, m_jumpDuration).OnComplete(() => ChangeState(m_states[(int)EState.HIDE]));
                    break;
                }
            case TinyFsmSignal.EXIT:
                break;
            case (int)EventId.THROUGH_HOLE:
                break;
            case (int)EventId.THROUGH_GLASS:
                break;
            case TinyFsmSignal.UPDATE:
                break;
        }

        return TinyFsmState.End();
    }

    /// <summary>
    /// Jumps the enemy onto m_jumpPos. m_stateId 0 waits for the jump tween, which sets 1 on
    /// landing; 1 becomes 2 after one frame; and 2 waits until the current animator state is half
    /// played before choosing the next state.
    /// </summary>
    public TinyFsmState StateJumpToGameObject(TinyFsmEvent fsmEvent)
    {
        switch (fsmEvent.Signal)
        {
            case TinyFsmSignal.ENTER:
                {
                    m_npcUtil.StopNpc();
                    m_animator.CrossFadeInFixedTime("Jump", 0.1f);
                    // m_jumpPos must be set before this state is entered, since both this turn and
                    // the jump tween read it.
                    m_npcUtil.TurnToPointByTime(m_jumpPos, 0.5f, Ease.OutSine);
                    // Attack trigger 3 is given its owner and m_attackDataExitCharge. EXIT
                    // disables every trigger when the state is left.
                    m_attackTriggers[3].SetOwner(gameObject);
                    m_attackTriggers[3].SetAttackData(m_attackDataExitCharge);
                    m_stateId = 0;
                    break;
                }
            case TinyFsmSignal.EXIT:
                {
                    _DisableAllAttackTriggers();
                    break;
                }
            case TinyFsmSignal.UPDATE:
                {
                    switch (m_stateId)
                    {
                        //ターン待ち
                        case 0:
                            break;
                        //ジャンプ
                        case 1:
                            {
                                m_stateId++;
                                break;
                            }
                        //ロッカーに飛び込む
                        case 2:
                            // normalizedTime 0.5 means halfway through the current layer 0 state,
                            // which after the landing callback is Land.
                            if (m_animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 0.5f)
                            {
                                // While chasing, the two coin flips give a 50% chance of turning
                                // or walking toward the player, and 25% each for ROAR and
                                // BACK_STEP. For example, a first draw of 0.7 and a second of 0.2
                                // selects ROAR.
                                if (SingletonMonoBehaviour<PlayerData>.Instance.m_switches[CHASE_SWITCH_ID] == true)
                                {
                                    if (UnityEngine.Random.value < 0.5f)
                                    {
                                        int turnDir = _IsNeedTurn(45f, m_playerTransform.position);
                                        //隠れた後の待機方向によって状態を変える
                                        if (turnDir == 0)
                                        {
                                            ChangeState(m_states[(int)EState.TURN_LEFT]);
                                        }
                                        else if (turnDir == 1)
                                        {
                                            ChangeState(m_states[(int)EState.TURN_RIGHT]);
                                        }
                                        else
                                        {
                                            ChangeState(m_states[(int)EState.WALK_FRONT]);
                                        }
                                    }
                                    else
                                    {
                                        if (UnityEngine.Random.value < 0.5f)
                                        {
                                            ChangeState(m_states[(int)EState.ROAR]);
                                        }
                                        else
                                        {
                                            ChangeState(m_states[(int)EState.BACK_STEP]);
                                        }
                                    }
                                }
                                else
                                {
                                    //プレイヤに見えていない場合は逃げていく
                                    if (SingletonMonoBehaviour<PlayerData>.Instance.m_switches[EXIST_SWITCH_ID] == false)
                                    {
                                        // EXIT_JUMP reuses the entrance that the last retreat
                                        // stored in m_entranceId.
                                        ChangeState(m_states[(int)EState.EXIT_JUMP]);
                                    }
                                    else
                                    {
                                        m_enterFlag = true;
                                        ChangeState(m_states[(int)EState.LOOK_AROUND]);
                                    }
                                }
                            }
                            break;
                    }
                    break;
                }
            //着地走行移行
            case (int)EventId.ANI_JUMP_START:
                {
                    //アニメーションと同期が取れずｚれてしまう場合はアニメーションイベントのSR_Jump後に設定する
                    m_transform.DOJump(m_jumpPos, 3.1f, 1, 1f)
                        .OnComplete(() =>
                        {
                            // When the 1 s jump of height 3.1 to m_jumpPos finishes, Land plays
                            // immediately and m_stateId becomes 1. Until then, UPDATE stays in
                            // substep 0.
                            m_animator.Play("Land");
                            m_stateId = 1;
                        });
                    break;
                }
            // Passage events are ignored during this jump.
            case (int)EventId.THROUGH_HOLE:
                break;
            case (int)EventId.THROUGH_GLASS:
                break;
        }

        return TinyFsmState.End();
    }

    /// <summary>
    /// Carries the enemy through a hole. It snaps to m_throughHoleTrans, lunges forward on the
    /// animation event, and once the stand-up transition starts either leaves or turns toward the
    /// player.
    /// </summary>
    public TinyFsmState StateThroughHole(TinyFsmEvent fsmEvent)
    {
        switch (fsmEvent.Signal)
        {
            case TinyFsmSignal.ENTER:
                {
                    m_npcUtil.StopNpc();
                    m_animator.CrossFadeInFixedTime("ThroughHole", 0.1f);
                    // DOKill stops any tween already running on the transform, such as a jump
                    // still in flight, before the 0.5 s move and rotate onto m_throughHoleTrans
                    // begin. Without it, two tweens would drive the transform at once.
                    m_transform.DOKill();
                    m_transform.DOMove(m_throughHoleTrans.position, 0.5f).SetEase(Ease.OutQuad);
                    m_transform.DORotate(m_throughHoleTrans.rotation.eulerAngles, 0.5f).SetEase(Ease.OutQuad);
                    m_attackTriggers[3].SetOwner(gameObject);
                    m_attackTriggers[3].SetAttackData(m_attackDataExitCharge);
                    break;
                }
            case TinyFsmSignal.EXIT:
                {
                    _DisableAllAttackTriggers();
                    break;
                }
            case TinyFsmSignal.UPDATE:
                {
                    // The choice is made only when layer 0 enters the transition named
                    // StandupToIdleBattle.
                    if (m_animator.GetAnimatorTransitionInfo(0).IsUserName("StandupToIdleBattle") == true)
                    {
                        // If the player is dead, as reported by TemporaryData's player control,
                        // the enemy leaves through EXIT_JUMP. Otherwise it turns or walks toward
                        // the player using the 45 degree test.
                        if (SingletonMonoBehaviour<TemporaryData>.Instance.m_playerControl.IsDead() == true)
                        {
                            ChangeState(m_states[(int)EState.EXIT_JUMP]);
                        }
                        else
                        {
                            int turnDir = _IsNeedTurn(45f, m_playerTransform.position);
                            //隠れた後の待機方向によって状態を変える
                            if (turnDir == 0)
                            {
                                ChangeState(m_states[(int)EState.TURN_LEFT]);
                            }
                            else if (turnDir == 1)
                            {
                                ChangeState(m_states[(int)EState.TURN_RIGHT]);
                            }
                            else
                            {
                                ChangeState(m_states[(int)EState.WALK_FRONT]);
                            }
                        }
                    }
                    break;
                }
            //着地走行移行
            case (int)EventId.ANI_JUMP_START:
                {
                    // The animation event pushes the body 2.1 units along its current forward
                    // vector over 0.33 s with OutSine easing.
                    m_transform.DOMove(m_transform.position + m_transform.forward * 2.1f, 0.33f).SetEase(Ease.OutSine);
                    break;
                }
        }

        return TinyFsmState.End();
    }

    /// <summary>
    /// Crashes through glass. m_stateId stays 0 until ANI_JUMP_START starts the jump to m_jumpPos
    /// and sets it to 1; after that, the transition named StandupGlassToIdleBattle triggers the
    /// choice of next state.
    /// </summary>
    public TinyFsmState StateThroughGlass(TinyFsmEvent fsmEvent)
    {
        switch (fsmEvent.Signal)
        {
            case TinyFsmSignal.ENTER:
                {
                    m_npcUtil.StopNpc();
                    m_animator.CrossFadeInFixedTime("ThroughGlass", 0.1f);
                    m_attackTriggers[3].SetOwner(gameObject);
                    m_attackTriggers[3].SetAttackData(m_attackDataExitCharge);
                    // Root motion is off on both ENTER and EXIT, so the DOTween jump alone
                    // positions the body.
                    m_animator.applyRootMotion = false;

                    m_stateId = 0;
                    break;
                }
            case TinyFsmSignal.EXIT:
                {
                    _DisableAllAttackTriggers();
                    m_animator.applyRootMotion = false;
                    break;
                }
            case TinyFsmSignal.UPDATE:
                {
                    switch (m_stateId)
                    {
                        case 0:
                            break;
                        case 1:
                            {
                                if (m_animator.GetAnimatorTransitionInfo(0).IsUserName("StandupGlassToIdleBattle") == true)
                                {
                                    // While chasing and the player hides, PEEK resumes only if it
                                    // was the previous state; otherwise the enemy goes to
                                    // HIDE_FOUND. If the player is not hiding, the odds match
                                    // StateJumpToGameObject: 50% turn or walk, 25% ROAR, 25%
                                    // BACK_STEP.
                                    if (SingletonMonoBehaviour<PlayerData>.Instance.m_switches[CHASE_SWITCH_ID] == true)
                                    {
                                        if (SingletonMonoBehaviour<PlayerData>.Instance.m_switches[PLAYER_HIDE_SWITCH_ID] == true)
                                        {
                                            if (m_prevState == m_states[(int)EState.PEEK])
                                            {
                                                ChangeState(m_states[(int)EState.PEEK]);
                                            }
                                            else
                                            {
                                                ChangeState(m_states[(int)EState.HIDE_FOUND]);
                                            }
                                        }
                                        else if (UnityEngine.Random.value < 0.5f)
                                        {
                                            int turnDir = _IsNeedTurn(45f, m_playerTransform.position);
                                            if (turnDir == 0)
                                            {
                                                ChangeState(m_states[(int)EState.TURN_LEFT]);
                                            }
                                            else if (turnDir == 1)
                                            {
                                                ChangeState(m_states[(int)EState.TURN_RIGHT]);
                                            }
                                            else
                                            {
                                                ChangeState(m_states[(int)EState.WALK_FRONT]);
                                            }
                                        }
                                        else if (UnityEngine.Random.value < 0.5f)
                                        {
                                            ChangeState(m_states[(int)EState.ROAR]);
                                        }
                                        else
                                        {
                                            ChangeState(m_states[(int)EState.BACK_STEP]);
                                        }
                                    }
                                    else if (SingletonMonoBehaviour<PlayerData>.Instance.m_switches[EXIST_SWITCH_ID] == false)
                                    {
                                        // Not chasing and not present leads out through EXIT_JUMP.
                                        // If present, the enemy returns to CHASE_RUN, CHASE_JUMP
                                        // or PEEK when m_prevState holds that state, and otherwise
                                        // goes to LOOK_AROUND with m_enterFlag set.
                                        ChangeState(m_states[(int)EState.EXIT_JUMP]);
                                    }
                                    else if (m_prevState == m_states[(int)EState.CHASE_RUN])
                                    {
                                        ChangeState(m_states[(int)EState.CHASE_RUN]);
                                    }
                                    else if (m_prevState == m_states[(int)EState.CHASE_JUMP])
                                    {
                                        ChangeState(m_states[(int)EState.CHASE_JUMP]);
                                    }
                                    else if (m_prevState == m_states[(int)EState.PEEK])
                                    {
                                        ChangeState(m_states[(int)EState.PEEK]);
                                    }
                                    else
                                    {
                                        m_enterFlag = true;
                                        ChangeState(m_states[(int)EState.LOOK_AROUND]);
                                    }
                                }
                                break;
                            }
                    }
                    break;
                }
            //着地走行移行
            case (int)EventId.ANI_JUMP_START:
                {
                    // Starts the 0.7 s jump tween to m_jumpPos and advances m_stateId at once
                    // without waiting for the tween to end. The stand-up transition check
                    // therefore begins on the next update.
                    m_transform.DOJump(m_jumpPos, -0.05f, 1, 0.7f);
                    m_stateId++;
                    break;
                }
        }

        return TinyFsmState.End();
    }

    /// <summary>
    /// Puts the enemy into the PeekReady pose. It moves the GameObject to layer 26, hides
    /// m_insightObj, marks the enemy present but not chasing, and stops movement and look-at. None
    /// of its handlers calls ChangeState.
    /// </summary>
    public TinyFsmState StatePeekReady(TinyFsmEvent fsmEvent)
    {
        switch (fsmEvent.Signal)
        {
            case TinyFsmSignal.ENTER:
                {
                    // Layer 26 and the hidden m_insightObj are undone by StatePeekDown's EXIT,
                    // which restores layer 21 and reactivates the object.
                    m_transform.gameObject.layer = 26;
                    m_insightObj.SetActive(false);
                    SingletonMonoBehaviour<PlayerData>.Instance.m_switches[CHASE_SWITCH_ID] = false;
                    SingletonMonoBehaviour<PlayerData>.Instance.m_switches[EXIST_SWITCH_ID] = true;
                    m_fovCollider.Length = SingletonMonoBehaviour<GameData>.Instance.m_difficultyData[(int)SingletonMonoBehaviour<PlayerData>.Instance.m_difficulty].m_enemySightLength;
                    m_rangeSensor.gameObject.SetActive(true);
                    m_chaseRangeSensor.gameObject.SetActive(false);
                    m_animator.SetBool("OnBattle", false);
                    m_npcUtil.StopNpc();
                    m_npcUtil.DeleteLookAtTarget();
                    m_animator.Play("PeekReady");
                    break;
                }
            case TinyFsmSignal.EXIT:
                break;
            case TinyFsmSignal.UPDATE:
                break;
            case (int)EventId.INSIGHT_START:
                break;
        }

        return TinyFsmState.End();
    }

    /// <summary>
    /// Begins the peek proper: the chase switch goes on, the chase-range sensor replaces the normal
    /// one, and the head tracks the main camera with the given look-at weights. UPDATE only
    /// advances breathing.
    /// </summary>
    public TinyFsmState StatePeek(TinyFsmEvent fsmEvent)
    {
        switch (fsmEvent.Signal)
        {
            case TinyFsmSignal.ENTER:
                {
                    SingletonMonoBehaviour<PlayerData>.Instance.m_switches[CHASE_SWITCH_ID] = true;
                    // A sight length of 100 replaces the difficulty value while peeking.
                    // StateExit, StateExitRun, StatePeekReady and StateKuraEnterReady set it back
                    // from the table.
                    m_fovCollider.Length = 100f;
                    m_rangeSensor.gameObject.SetActive(false);
                    m_chaseRangeSensor.gameObject.SetActive(true);
                    m_npcUtil.SetLookAtTarget(Camera.main.transform);
                    m_npcUtil.SetLookAtWeights(0f, 1f, 1f, 0.8f, 0f, 0.5f, 0.5f);
                    m_animator.Play("PeekBegin");
                    // m_breathTimer is set to 1 for _UpdateBreath, which UPDATE calls every frame.
                    m_breathTimer = 1f;
                    break;
                }
            case TinyFsmSignal.EXIT:
                break;
            case TinyFsmSignal.UPDATE:
                {
                    float deltaTime = fsmEvent.GetDeltaTime;
                    _UpdateBreath(deltaTime);
                    break;
                }
            case (int)EventId.INSIGHT_START:
                break;
        }

        return TinyFsmState.End();
    }

    /// <summary>
    /// Ends the peek. The look-at weights change their first and fifth values from StatePeek's 0 to
    /// 0.2 and 0.8, PeekDown is crossfaded, and _ResetSwitches runs. Once the stand-up transition
    /// starts, the enemy either resumes the chase or goes to look around.
    /// </summary>
    public TinyFsmState StatePeekDown(TinyFsmEvent fsmEvent)
    {
        switch (fsmEvent.Signal)
        {
            case TinyFsmSignal.ENTER:
                {
                    m_npcUtil.SetLookAtWeights(0.2f, 1f, 1f, 0.8f, 0.8f, 0.5f, 0.5f);
                    m_animator.CrossFadeInFixedTime("PeekDown", 0.25f);
                    _ResetSwitches();
                    break;
                }
            case TinyFsmSignal.EXIT:
                {
                    // Leaving undoes StatePeekReady's changes: the look-at target is released with
                    // a 2 s argument, layer 21 is restored and m_insightObj is reactivated.
                    m_npcUtil.DeleteLookAtTarget(2f);
                    m_npcUtil.SetLookAtWeights(0.2f, 1f, 1f, 0.8f, 0.8f, 0.5f, 0.5f);
                    m_transform.gameObject.layer = 21;
                    m_insightObj.SetActive(true);
                    break;
                }
            case TinyFsmSignal.UPDATE:
                {
                    float deltaTime = fsmEvent.GetDeltaTime;
                    _UpdateBreath(deltaTime);

                    if (m_animator.GetAnimatorTransitionInfo(0).IsUserName("PeekStandupToIdleBattle") == true)
                    {
                        // When chasing, the chase duration resets, the out-of-sight countdown is
                        // loaded from the difficulty table, and OnBattle turns on before the 45
                        // degree turn test. Otherwise, the patrol group and point are set to 14
                        // and 3 before LOOK_AROUND.
                        if (SingletonMonoBehaviour<PlayerData>.Instance.m_switches[CHASE_SWITCH_ID] == true)
                        {
                            m_chaseDuration = 0f;
                            m_outSightTimer = SingletonMonoBehaviour<GameData>.Instance.m_difficultyData[(int)SingletonMonoBehaviour<PlayerData>.Instance.m_difficulty].m_enemyOutSightTime;
                            m_animator.SetBool("OnBattle", true);
                            int turnDir = _IsNeedTurn(45f, m_playerTransform.position);
                            if (turnDir == 0)
                            {
                                ChangeState(m_states[(int)EState.TURN_LEFT]);
                            }
                            else if (turnDir == 1)
                            {
                                ChangeState(m_states[(int)EState.TURN_RIGHT]);
                            }
                            else
                            {
                                ChangeState(m_states[(int)EState.WALK_FRONT]);
                            }
                        }
                        else
                        {
                            m_patrolGroupId = 14;
                            m_patrolPointId = 3;
                            ChangeState(m_states[(int)EState.LOOK_AROUND]);
                        }
                    }
                    break;
                }
            case (int)EventId.INSIGHT_START:
                break;
        }

        return TinyFsmState.End();
    }

    /// <summary>
    /// Holds the enemy idle for 2 s, present but not chasing, then moves on to KURA_ENTER_JUMP. For
    /// example, at 60 updates per second that is about 120 frames.
    /// </summary>
    public TinyFsmState StateKuraEnterReady(TinyFsmEvent fsmEvent)
    {
        switch (fsmEvent.Signal)
        {
            case TinyFsmSignal.ENTER:
                {
                    SingletonMonoBehaviour<PlayerData>.Instance.m_switches[CHASE_SWITCH_ID] = false;
                    SingletonMonoBehaviour<PlayerData>.Instance.m_switches[EXIST_SWITCH_ID] = true;
                    m_fovCollider.Length = SingletonMonoBehaviour<GameData>.Instance.m_difficultyData[(int)SingletonMonoBehaviour<PlayerData>.Instance.m_difficulty].m_enemySightLength;
                    m_rangeSensor.gameObject.SetActive(true);
                    m_chaseRangeSensor.gameObject.SetActive(false);
                    m_animator.SetBool("OnBattle", false);
                    m_npcUtil.StopNpc();
                    m_npcUtil.DeleteLookAtTarget();
                    // The Idle crossfade is skipped when the current state already carries the
                    // Idle tag, so an idling enemy does not restart its animation.
                    if (m_animator.GetCurrentAnimatorStateInfo(0).IsTag("Idle") == false)
                    {
                        m_animator.CrossFadeInFixedTime("Idle", 0.5f);
                    }
                    m_timer = 2.0f;
                    break;
                }
            case TinyFsmSignal.UPDATE:
                {
                    m_timer -= fsmEvent.GetDeltaTime;
                    if(m_timer < 0.0f)
                    {
                        ChangeState(m_states[(int)EState.KURA_ENTER_JUMP]);
                    }
                    break;
                }
            case TinyFsmSignal.EXIT:
                break;
        }
        return TinyFsmState.End();
    }

    /// <summary>
    /// 窓から侵入するジャンプ
    /// </summary>
    /// <param name="fsmEvent"></param>
    /// <returns></returns>
    public TinyFsmState StateKuraEnterJump(TinyFsmEvent fsmEvent)
    {
        // Runs like StateJumpToGameObject, with the same substeps 0 to 2, but toward a fixed world
        // point. After landing, the enemy goes to CONTACT if the exist switch is on and to
        // EXIT_JUMP otherwise.
        switch (fsmEvent.Signal)
        {
            case TinyFsmSignal.ENTER:
                {
                    m_npcUtil.StopNpc();
                    m_animator.CrossFadeInFixedTime("Jump", 0.1f);
                    // The turn here and the jump tween below both aim at the same hard-coded
                    // point, so changing one means changing the other.
                    m_npcUtil.TurnToPointByTime(new Vector3(50.5f, 10.9f, 17.25f), 0.5f, Ease.OutSine);
                    m_attackTriggers[3].SetOwner(gameObject);
                    m_attackTriggers[3].SetAttackData(m_attackDataExitCharge);
                    m_stateId = 0;
                    break;
                }
            case TinyFsmSignal.EXIT:
                {
                    _DisableAllAttackTriggers();
                    break;
                }
            case TinyFsmSignal.UPDATE:
                {
                    switch (m_stateId)
                    {
                        //回転待ち
                        case 0:
                            break;
                        //ジャンプ
                        case 1:
                            {
                                m_stateId++;
                                break;
                            }
                        case 2:
                            // The next state is chosen halfway through the current animator state,
                            // which after landing is Land. EXIT_JUMP uses whichever entrance
                            // m_entranceId last held.
                            if (m_animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 0.5f)
                            {
                                if (SingletonMonoBehaviour<PlayerData>.Instance.m_switches[EXIST_SWITCH_ID] == false)
                                {
                                    ChangeState(m_states[(int)EState.EXIT_JUMP]);
                                }
                                else
                                {
                                    ChangeState(m_states[(int)EState.CONTACT]);
                                }
                            }
                            break;
                    }
                    break;
                }
            //着地走行移行
            case (int)EventId.ANI_JUMP_START:
                {
                    //アニメーションと同期が取れずズレてしまう場合はアニメーションイベントのSR_Jump後に設定する
                    m_transform.DOJump(new Vector3(50.5f, 10.9f, 17.25f), 3.1f, 1, 1f)
                        .OnComplete(() =>
                        {
                            // When the 1 s jump of height 3.1 lands, Land plays immediately and
                            // m_stateId becomes 1, which UPDATE turns into 2 on the next frame.
                            m_animator.Play("Land");
                            m_stateId = 1;
                        });
                    break;
                }
            // Hole and glass events are ignored during this jump.
            case (int)EventId.THROUGH_HOLE:
                break;
            case (int)EventId.THROUGH_GLASS:
                break;
        }

        return TinyFsmState.End();
    }
}
