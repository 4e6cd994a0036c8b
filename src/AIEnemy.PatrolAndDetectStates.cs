/*
 * Implements the patrol, turning, look-back, detection and investigation behaviours of the enemy's
 * TinyFsm state machine, one handler per state, each reacting to ENTER, UPDATE and EXIT plus the
 * INSIGHT_START, SOUND and CRY events. Patrol walks between points of m_patrolGroups and branches
 * into turn or look-back states, which hand control back to PATROL once the animator enters a
 * named transition. Sight and sound events route to SIGHT_DETECT or SOUND_DETECT, whose detection
 * clip leads to a walking or running investigation toward m_soundDetectPos that ends in IDLE when
 * movement stops. States pass data through shared fields: m_soundDetectPos is the navigation goal,
 * m_soundDetectTransform is the look-at point, and m_detectSightTimer gates the delayed escalation
 * to CONTACT. Every stuck exit restores the previous patrol indices before going IDLE.
 */
using System;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Playables;
using UnityEngine.SceneManagement;
using DG.Tweening;

public partial class AIEnemy : MonoBehaviour
{
    //============================================================================
    //・パトロール状態
    //============================================================================

    public TinyFsmState StatePatrol(TinyFsmEvent fsmEvent)
    {
        // Signal carries either a TinyFsmSignal lifecycle value or an EventId cast to int, so this
        // one switch handles both lifecycle calls and game events.
        switch (fsmEvent.Signal)
        {
            case TinyFsmSignal.ENTER:
                // _BeginPatrol is called here and again on each arrival that does not pause or
                // turn, so it starts movement toward the current point once per leg of the route.
                _BeginPatrol();
                break;

            case TinyFsmSignal.UPDATE:

                //スタックしているかを調べる
                if (_CheckStuck(fsmEvent.GetDeltaTime))
                {
                    // When _CheckStuck reports a stuck enemy, the current indices are rolled back
                    // to the stored previous pair before IDLE takes over, so the unreachable point
                    // stops being the current target.
                    m_patrolGroupId = m_patrolGroupIdPrev;
                    m_patrolPointId = m_patrolPointIdPrev;
                    ChangeState(m_states[(int)EState.IDLE]);
                }
                else
                {
                    float deltaTime = fsmEvent.GetDeltaTime;
                    // Breathing is updated with true in every moving or turning state of this
                    // file, each frame before any movement logic.
                    _UpdateBreath(deltaTime, true);

                    //振り返りタイマー
                    m_lookBackTimer -= deltaTime;

                    //パトロール中に時間経過で振り返り
                    if (m_lookBackTimer < 0f)
                    {
                        //振り返りタイマーリセット
                        if (SingletonMonoBehaviour<PlayerData>.Instance.m_variables_float[SQR_DISTANCE_VARIABLE_ID] <= m_farSqrDist &&
                            Vector3.Dot(m_transform.forward, (m_playerTransform.position - m_transform.position)) <= 0f)
                        {
                            //短い振り返りへ
                            m_lookBackTimer = UnityEngine.Random.Range(m_lookBackInterval.x, m_lookBackInterval.y);
                            // The look-back condition uses the distance stored in PlayerData
                            // rather than transform positions, and the dot product is zero or
                            // negative when the player is level with or behind the enemy's facing;
                            // e.g. a player 3 units straight behind gives a negative dot, so if
                            // that squared distance is within m_farSqrDist the look-back runs. The
                            // timer is rearmed first so patrol begins a fresh interval when it
                            // returns.
                            ChangeState(m_states[(int)EState.PATROL_LOOK_BACK]);
                            // This break leaves the switch at once, so the arrival check is
                            // skipped for this frame.
                            break;
                        }
                        else
                        {
                            // The timer is rearmed even when no look-back happens, so the check is
                            // only repeated after another random interval drawn from
                            // m_lookBackInterval, not every frame.
                            m_lookBackTimer = UnityEngine.Random.Range(m_lookBackInterval.x, m_lookBackInterval.y);
                        }
                    }

                    //現在のターゲット位置との距離を調べる
                    float chechDistance = m_patrolGroups[m_patrolGroupId].m_points[m_patrolPointId].m_point.position.SqrDistance(m_transform.position);

                    //徘徊ポイントに到着したか
                    if (!m_npcUtil.IsMoving() ||
                        chechDistance < STUCK_CHECK_DISTANCE ||
                        (m_patrolGroups[m_patrolGroupId].m_points[m_patrolPointId].m_nonStop && chechDistance < 1f)) //走っている場合に到着せず走り抜けるので
                    {
                        //低確率で逆順
                        if (UnityEngine.Random.value <= 0.01f)
                        {
                            // Each arrival has a 1 percent chance of flipping the direction of
                            // travel, and the flip persists for all later arrivals until another
                            // flip.
                            m_patrolReverseFlag = !m_patrolReverseFlag;
                        }

                        // After the indices advance, the stop rules below are read from the point
                        // at the Prev indices, while turns and _BeginPatrol aim at the point at
                        // the current indices.
                        if (m_patrolReverseFlag)
                        {
                            //徘徊ポイントを逆順に更新
                            _UpdatePatrolPointReverse();
                        }
                        else
                        {
                            //徘徊ポイントを順に更新
                            _UpdatePatrolPoint();
                        }

                        //現在プレイヤーが遠い
                        bool isFar = Vector3.SqrMagnitude(m_playerTransform.position - m_transform.position) >= m_farSqrDist;

                        //非表示状態を解除した直後、止まらないポイント、遠い場合に止まらないポイントはそのまま移動を継続
                        if (m_hideEndTimer > 0f ||
                            m_patrolGroups[m_patrolGroupIdPrev].m_points[m_patrolPointIdPrev].m_nonStop ||
                            m_patrolGroups[m_patrolGroupIdPrev].m_points[m_patrolPointIdPrev].m_farNonStop & isFar)
                        {
                            // The keep-moving branch is taken just after hiding ends
                            // (m_hideEndTimer above zero), at a non-stop point, or at a
                            // far-non-stop point while the player is far; isFar here compares
                            // transform positions with m_farSqrDist. A turn animation is only
                            // considered while the player is near.
                            if (!isFar)
                            {
                                // The sign of cross.y tells which side of the facing the next
                                // point lies on.
                                Vector3 cross = Vector3.Cross(m_transform.forward, m_patrolGroups[m_patrolGroupId].m_points[m_patrolPointId].m_point.transform.position - m_transform.position);
                                // Vector3.Angle gives 0 to 180 degrees; signing it by cross.y and
                                // dividing by 180 maps it to -1..1, so the 0.7 thresholds mean 126
                                // degrees. A next point 150 degrees off with negative cross.y
                                // gives -0.83 and TURN_LEFT runs; at 90 degrees the value is ±0.5
                                // and the enemy simply walks on.
                                float angle = Vector3.Angle(m_transform.forward, m_patrolGroups[m_patrolGroupId].m_points[m_patrolPointId].m_point.transform.position - m_transform.position) * (cross.y < 0 ? -1 : 1) / 180f;
                                if (angle < -0.7f)
                                {
                                    // Breaking out before _BeginPatrol leaves movement to PATROL's
                                    // ENTER, which runs again when the turn state hands back
                                    // control.
                                    ChangeState(m_states[(int)EState.PATROL_TURN_LEFT]);
                                    break;
                                }
                                else if (angle > 0.7f)
                                {
                                    ChangeState(m_states[(int)EState.PATROL_TURN_RIGHT]);
                                    break;
                                }
                            }
                            // With no sharp turn needed, or with the player far, movement toward
                            // the new point starts straight away.
                            _BeginPatrol();
                        }
                        else
                        {
                            // m_stopProbability of the point just reached decides whether to
                            // pause: 0.25 sends about one arrival in four to IDLE, and 1 always
                            // pauses because Random.value never exceeds 1.
                            if (UnityEngine.Random.value <= m_patrolGroups[m_patrolGroupIdPrev].m_points[m_patrolPointIdPrev].m_stopProbability)
                            {
                                //待機ステートに移行
                                ChangeState(m_states[(int)EState.IDLE]);
                            }
                            else
                            {
                                // Same turn check as the keep-moving branch, used when the enemy
                                // decides not to pause at this point.
                                if (!isFar)
                                {
                                    Vector3 cross = Vector3.Cross(m_transform.forward, m_patrolGroups[m_patrolGroupId].m_points[m_patrolPointId].m_point.transform.position - m_transform.position);
                                    float angle = Vector3.Angle(m_transform.forward, m_patrolGroups[m_patrolGroupId].m_points[m_patrolPointId].m_point.transform.position - m_transform.position) * (cross.y < 0 ? -1 : 1) / 180f;
                                    if (angle < -0.7f)
                                    {
                                        ChangeState(m_states[(int)EState.PATROL_TURN_LEFT]);
                                        break;
                                    }
                                    else if (angle > 0.7f)
                                    {
                                        ChangeState(m_states[(int)EState.PATROL_TURN_RIGHT]);
                                        break;
                                    }
                                }
                                _BeginPatrol();
                            }
                        }
                    }
                    // This break only leaves the switch; the outer break below is reached only
                    // from the stuck branch.
                    break;
                }
                break;
            // CheckInsight is called once and its result reused by every branch; a value of 2 or
            // more is what each branch treats as the player being seen.
            case (int)EventId.INSIGHT_START:

                //視界イベント開始
                int Insight = CheckInsight();

                //プレイヤー非表示状態で近い
                if (SingletonMonoBehaviour<PlayerData>.Instance.m_switches[PLAYER_HIDE_SWITCH_ID])
                {
                    // While the player is hidden, events farther than the difficulty's
                    // m_enemyNearSightSqrDistance are ignored and patrol continues; closer in,
                    // seeing the player leads to HIDE_FOUND and not seeing them leads to
                    // HIDE_RESEARCH.
                    if (SingletonMonoBehaviour<PlayerData>.Instance.m_variables_float[SQR_DISTANCE_VARIABLE_ID] <=
                        SingletonMonoBehaviour<GameData>.Instance.m_difficultyData[(int)SingletonMonoBehaviour<PlayerData>.Instance.m_difficulty].m_enemyNearSightSqrDistance)
                    {
                        //非表示を見つける事で空走り防止
                        if (Insight >= 2)
                        {
                            //非表示
                            ChangeState(m_states[(int)EState.HIDE_FOUND]);
                        }
                        else
                        {
                            //見つからなかったので
                            //最後に見つけた位置を調査する
                            ChangeState(m_states[(int)EState.HIDE_RESEARCH]);
                        }
                    }
                }
                else
                {
                    //近い
                    if (Insight >= 2 && SingletonMonoBehaviour<PlayerData>.Instance.m_variables_float[SQR_DISTANCE_VARIABLE_ID] <=
                    SingletonMonoBehaviour<GameData>.Instance.m_difficultyData[(int)SingletonMonoBehaviour<PlayerData>.Instance.m_difficulty].m_enemyNearSightSqrDistance)
                    {
                        //視界発見ステートへ
                        ChangeState(m_states[(int)EState.CONTACT]);
                    }
                    else
                    {
                        //それ以外は音の発見ステートに直行
                        m_detectSightTimer = SingletonMonoBehaviour<GameData>.Instance.m_difficultyData[(int)SingletonMonoBehaviour<PlayerData>.Instance.m_difficulty].m_enemyFarSightDetectTime;
                        // Any sighting that is not both clear and close becomes a delayed
                        // detection: the player's position becomes the investigation goal, the
                        // look-at transform moves to the camera position, and m_detectSightTimer
                        // is armed with the difficulty's far-sight detect time for the later
                        // CONTACT check.
                        m_soundDetectPos = m_playerTransform.position;
                        m_soundDetectTransform.position = Camera.main.transform.position;
                        ChangeState(m_states[(int)EState.SIGHT_DETECT]);
                    }
                }
                break;

            case (int)EventId.SOUND:
                // m_soundDetectPos is not written in this state for sound or cry events, so
                // SOUND_DETECT uses whatever value it holds on entry.
                ChangeState(m_states[(int)EState.SOUND_DETECT]);
                break;

            case (int)EventId.CRY:
                // A cry is handled exactly like a sound.
                ChangeState(m_states[(int)EState.SOUND_DETECT]);
                break;

            case TinyFsmSignal.EXIT:
                break;
        }

        return TinyFsmState.End();
    }

    //============================================================================
    //・パトロール中待機状態(左振り返り用)
    //============================================================================

    public TinyFsmState StatePatrolTurnLeft(TinyFsmEvent fsmEvent)
    {
        switch (fsmEvent.Signal)
        {
            case TinyFsmSignal.ENTER:

                // The agent is stopped and root motion enabled so the turn clip and the timed turn
                // move the body until PATROL restarts navigation.
                m_npcUtil.StopNpc();

                //左振り向き　のアニメーション再生
                m_animator.applyRootMotion = true;
                // While the agent still holds a path, the turn aims at the next position along it;
                // otherwise it aims straight at the current patrol point. The left turn lasts 2
                // seconds against 1.5 for the right.
                if (m_npcUtil.GetNavMeshAgent().hasPath)
                {
                    m_npcUtil.TurnToPointByTime(m_npcUtil.GetMoveNextPosition(), 2f, Ease.OutSine, false);
                }
                else
                {
                    m_npcUtil.TurnToPointByTime(m_patrolGroups[m_patrolGroupId].m_points[m_patrolPointId].m_point.position, 2f, Ease.OutSine, false);
                }

                // TurnToWalk is raised right after the crossfade so the animator can take its
                // transition out of TurnL; UPDATE watches for that transition by name.
                m_animator.CrossFadeInFixedTime("TurnL", 0.25f);
                m_animator.SetBool("TurnToWalk", true);
                break;

            case TinyFsmSignal.EXIT:
                // EXIT undoes ENTER by turning root motion off and clearing TurnToWalk, so the
                // next turn starts from a reset flag; this also runs when an insight event cuts
                // the turn short.
                m_animator.applyRootMotion = false;
                m_animator.SetBool("TurnToWalk", false);
                break;

            case TinyFsmSignal.UPDATE:

                //呼吸
                float deltaTime = fsmEvent.GetDeltaTime;
                // The state ends as soon as layer 0 is inside the transition named TurnToWalk,
                // sending control back to PATROL, whose ENTER starts the walk toward the point
                // just faced.
                _UpdateBreath(deltaTime, true);

                //パトロールへのトランジションに入ったらパトロールに変更
                if(m_animator.GetAnimatorTransitionInfo(0).IsUserName("TurnToWalk"))
                ChangeState(m_states[(int)EState.PATROL]);
                break;
            // Insight handling matches patrol; SOUND and CRY have no case in this state, so they
            // are ignored while turning.
            case (int)EventId.INSIGHT_START:

                //視界イベント開始
                int Insight = CheckInsight();

                //プレイヤー非表示状態で近い
                if (SingletonMonoBehaviour<PlayerData>.Instance.m_switches[PLAYER_HIDE_SWITCH_ID])
                {
                    if (SingletonMonoBehaviour<PlayerData>.Instance.m_variables_float[SQR_DISTANCE_VARIABLE_ID] <=
                        SingletonMonoBehaviour<GameData>.Instance.m_difficultyData[(int)SingletonMonoBehaviour<PlayerData>.Instance.m_difficulty].m_enemyNearSightSqrDistance)
                    {
                        //非表示を見つける事で空走り防止
                        if (Insight >= 2)
                        {
                            //非表示
                            ChangeState(m_states[(int)EState.HIDE_FOUND]);
                        }
                        else
                        {
                            //見つからなかったので
                            //最後に見つけた位置を調査する
                            ChangeState(m_states[(int)EState.HIDE_RESEARCH]);
                        }
                    }
                }
                else
                {
                    //近い
                    if (Insight >= 2 && SingletonMonoBehaviour<PlayerData>.Instance.m_variables_float[SQR_DISTANCE_VARIABLE_ID] <=
                    SingletonMonoBehaviour<GameData>.Instance.m_difficultyData[(int)SingletonMonoBehaviour<PlayerData>.Instance.m_difficulty].m_enemyNearSightSqrDistance)
                    {
                        //視界発見ステートへ
                        ChangeState(m_states[(int)EState.CONTACT]);
                    }
                    else
                    {
                        //それ以外は音の発見ステートに直行
                        m_detectSightTimer = SingletonMonoBehaviour<GameData>.Instance.m_difficultyData[(int)SingletonMonoBehaviour<PlayerData>.Instance.m_difficulty].m_enemyFarSightDetectTime;
                        // As in patrol, a distant or unclear sighting arms m_detectSightTimer and
                        // sends the enemy to SIGHT_DETECT with the player's position as its goal.
                        m_soundDetectPos = m_playerTransform.position;
                        m_soundDetectTransform.position = Camera.main.transform.position;
                        ChangeState(m_states[(int)EState.SIGHT_DETECT]);
                    }
                }
                break;
        }

        return TinyFsmState.End();
    }

    //============================================================================
    //・パトロール中待機状態(右振り返り用)
    //============================================================================

    public TinyFsmState StatePatrolTurnRight(TinyFsmEvent fsmEvent)
    {
        switch (fsmEvent.Signal)
        {
            case TinyFsmSignal.ENTER:

                // Mirror of the left turn, using the TurnR clip and a shorter 1.5 second timed
                // turn.
                m_npcUtil.StopNpc();

                //右振り向き　のアニメーション再生
                m_animator.applyRootMotion = true;
                if (m_npcUtil.GetNavMeshAgent().hasPath)
                {
                    m_npcUtil.TurnToPointByTime(m_npcUtil.GetMoveNextPosition(), 1.5f, Ease.OutSine, false);
                }
                else
                {
                    m_npcUtil.TurnToPointByTime(m_patrolGroups[m_patrolGroupId].m_points[m_patrolPointId].m_point.position, 1.5f, Ease.OutSine, false);
                }

                m_animator.CrossFadeInFixedTime("TurnR", 0.25f);
                m_animator.SetBool("TurnToWalk", true);
                break;

            case TinyFsmSignal.EXIT:
                // Same reset as the left turn's EXIT, so either turn state can follow the other.
                m_animator.applyRootMotion = false;
                m_animator.SetBool("TurnToWalk", false);
                break;

            case TinyFsmSignal.UPDATE:

                //呼吸
                float deltaTime = fsmEvent.GetDeltaTime;
                // Control returns to PATROL once layer 0 enters the TurnToWalk transition.
                _UpdateBreath(deltaTime, true);

                //パトロールへのトランジションに入ったらパトロールに変更
                if (m_animator.GetAnimatorTransitionInfo(0).IsUserName("TurnToWalk"))
                    ChangeState(m_states[(int)EState.PATROL]);

                break;
            // Same insight rules as patrol; sound and cry events are ignored here as in the left
            // turn.
            case (int)EventId.INSIGHT_START:

                //視界イベント開始
                int Insight = CheckInsight();

                //プレイヤー非表示状態で近い
                if (SingletonMonoBehaviour<PlayerData>.Instance.m_switches[PLAYER_HIDE_SWITCH_ID])
                {
                    if (SingletonMonoBehaviour<PlayerData>.Instance.m_variables_float[SQR_DISTANCE_VARIABLE_ID] <=
                        SingletonMonoBehaviour<GameData>.Instance.m_difficultyData[(int)SingletonMonoBehaviour<PlayerData>.Instance.m_difficulty].m_enemyNearSightSqrDistance)
                    {
                        //非表示を見つける事で空走り防止
                        if (Insight >= 2)
                        {
                            //非表示
                            ChangeState(m_states[(int)EState.HIDE_FOUND]);
                        }
                        else
                        {
                            //見つからなかったので
                            //最後に見つけた位置を調査する
                            ChangeState(m_states[(int)EState.HIDE_RESEARCH]);
                        }
                    }
                }
                else
                {
                    //近い
                    if (Insight >= 2 && SingletonMonoBehaviour<PlayerData>.Instance.m_variables_float[SQR_DISTANCE_VARIABLE_ID] <=
                    SingletonMonoBehaviour<GameData>.Instance.m_difficultyData[(int)SingletonMonoBehaviour<PlayerData>.Instance.m_difficulty].m_enemyNearSightSqrDistance)
                    {
                        //視界発見ステートへ
                        ChangeState(m_states[(int)EState.CONTACT]);
                    }
                    else
                    {
                        //それ以外は音の発見ステートに直行
                        m_detectSightTimer = SingletonMonoBehaviour<GameData>.Instance.m_difficultyData[(int)SingletonMonoBehaviour<PlayerData>.Instance.m_difficulty].m_enemyFarSightDetectTime;
                        // A sighting that is not clear and close again becomes a delayed
                        // SIGHT_DETECT with the timer armed.
                        m_soundDetectPos = m_playerTransform.position;
                        m_soundDetectTransform.position = Camera.main.transform.position;
                        ChangeState(m_states[(int)EState.SIGHT_DETECT]);
                    }
                }
                break;
        }

        return TinyFsmState.End();
    }

    //============================================================================
    //・パトロール中振り返り状態
    //============================================================================

    public TinyFsmState StatePatrolLookBack(TinyFsmEvent fsmEvent)
    {
        switch (fsmEvent.Signal)
        {
            case TinyFsmSignal.ENTER:

                // The enemy halts and root motion is enabled so the look-back clip, not the agent,
                // moves it.
                m_npcUtil.StopNpc();

                // 振り返りアニメーション再生
                m_animator.applyRootMotion = true;

                // The look-at point is placed 5 units behind and 1 unit above the enemy: at the
                // origin facing +Z it lands at (0, 1, -5). m_soundDetectPos is overwritten here,
                // so any earlier investigation goal is replaced.
                m_soundDetectPos = m_transform.position - (m_transform.forward * 5f) + (Vector3.up);
                m_soundDetectTransform.position = m_soundDetectPos;

                // The eyes blend to that point over 0.5 seconds with strong weights; both EXIT and
                // the 2.5 second check in UPDATE put the default weights back.
                m_npcUtil.SetLookAtTarget(m_soundDetectTransform, 0.5f);
                m_npcUtil.SetLookAtWeights(1f, 1f, 1f, 0.8f, 0.65f, 0.5f, 0.25f);

                //ターゲットに向く方向(右-1,左1)を取得
                Vector3 cross = Vector3.Cross(m_transform.forward, m_playerTransform.position - m_transform.position);

                //角度取得
                float angle = Vector3.Angle(m_transform.forward, m_playerTransform.position - m_transform.position) * (cross.y < 0 ? -1 : 1);

                //振り返り開始
                if (angle < 0f)
                {
                    // The clip follows the sign of the player's side: a negative cross.y gives a
                    // negative angle and picks LookBackShort_L, while zero or positive picks
                    // LookBackShort_R.
                    m_animator.CrossFadeInFixedTime("LookBackShort_L", 0.3f);
                }
                else
                {
                    m_animator.CrossFadeInFixedTime("LookBackShort_R", 0.3f);
                }

                // m_timer measures time spent in this state for the look-at release, and
                // m_detectSightTimer is set to 0.3 so the non-hidden insight branch below holds
                // off until it has dropped below zero.
                m_timer = 0f;
                m_detectSightTimer = 0.3f;

                break;

            case TinyFsmSignal.EXIT:
                // The look-at is released and default weights restored on every exit, including
                // exits caused by insight events.
                m_npcUtil.DeleteLookAtTarget(0.5f);
                m_npcUtil.SetLookAtWeights(0.2f, 1f, 1f, 0.8f, 0.8f, 0.5f, 1f);
                m_animator.applyRootMotion = false;
                break;

            case TinyFsmSignal.UPDATE:

                //呼吸
                float deltaTime = fsmEvent.GetDeltaTime;
                _UpdateBreath(deltaTime, true);

                // m_timer advances each frame, and PATROL resumes as soon as layer 0 enters the
                // LookBackShortToWalkFront transition.
                m_timer += deltaTime;

                // After 2.5 seconds, if a look-at target is still set, it is released and default
                // weights restored so the head returns before the clip finishes.
                if (m_timer > 2.5f && m_npcUtil.GetLookAtTarget())
                {
                    m_npcUtil.DeleteLookAtTarget(0.5f);
                    m_npcUtil.SetLookAtWeights(0.2f, 1f, 1f, 0.8f, 0.8f, 0.5f, 1f);
                }

                //パトロールへのトランジションに入ったらパトロールに変更
                if (m_animator.GetAnimatorTransitionInfo(0).IsUserName("LookBackShortToWalkFront"))
                    ChangeState(m_states[(int)EState.PATROL]);
                break;

            // Unlike the other states, a clear sighting first retargets the eyes to the camera,
            // whether or not the rules below change state.
            case (int)EventId.INSIGHT_START:

                //視界イベント開始
                int Insight = CheckInsight();

                //視界に入ったらプレイヤーを見る
                if (Insight >= 2)
                {
                    // The comparison keeps the look-at and its 0.5 second blend from being
                    // restarted on every insight event once the camera is already the target.
                    if(m_npcUtil.GetLookAtTarget() != Camera.main.transform)
                    {
                        m_npcUtil.SetLookAtTarget(Camera.main.transform, 0.5f);
                        m_npcUtil.SetLookAtWeights(1f, 1f, 1f, 0.8f, 0.65f, 0.5f, 0.25f);
                    }
                }

                //プレイヤー非表示状態で近い
                if (SingletonMonoBehaviour<PlayerData>.Instance.m_switches[PLAYER_HIDE_SWITCH_ID])
                {
                    // Hidden-player handling is the same as in patrol and is not delayed by the
                    // timer.
                    if (SingletonMonoBehaviour<PlayerData>.Instance.m_variables_float[SQR_DISTANCE_VARIABLE_ID] <=
                        SingletonMonoBehaviour<GameData>.Instance.m_difficultyData[(int)SingletonMonoBehaviour<PlayerData>.Instance.m_difficulty].m_enemyNearSightSqrDistance)
                    {
                        //非表示を見つける事で空走り防止
                        if (Insight >= 2)
                        {
                            //非表示
                            ChangeState(m_states[(int)EState.HIDE_FOUND]);
                        }
                        else
                        {
                            //見つからなかったので
                            //最後に見つけた位置を調査する
                            ChangeState(m_states[(int)EState.HIDE_RESEARCH]);
                        }
                    }
                }
                else
                {
                    // For a visible player, escalation waits until m_detectSightTimer, set to 0.3
                    // on entry, is below zero; until then the enemy only looks.
                    if (m_detectSightTimer < 0f)
                    {
                        //近い
                        if (Insight >= 2 && SingletonMonoBehaviour<PlayerData>.Instance.m_variables_float[SQR_DISTANCE_VARIABLE_ID] <=
                        SingletonMonoBehaviour<GameData>.Instance.m_difficultyData[(int)SingletonMonoBehaviour<PlayerData>.Instance.m_difficulty].m_enemyNearSightSqrDistance)
                        {
                            //視界発見ステートへ
                            ChangeState(m_states[(int)EState.CONTACT]);
                        }
                        else
                        {
                            //それ以外は音の発見ステートに直行
                            m_detectSightTimer = SingletonMonoBehaviour<GameData>.Instance.m_difficultyData[(int)SingletonMonoBehaviour<PlayerData>.Instance.m_difficulty].m_enemyFarSightDetectTime;
                            // Once allowed, a distant or unclear sighting arms the far-sight timer
                            // and moves to SIGHT_DETECT as in patrol.
                            m_soundDetectPos = m_playerTransform.position;
                            m_soundDetectTransform.position = Camera.main.transform.position;
                            ChangeState(m_states[(int)EState.SIGHT_DETECT]);
                        }
                    }
                }
                break;
        }

        return TinyFsmState.End();
    }

    //============================================================================
    //・視界発見状態
    //============================================================================

    public TinyFsmState StateSightDetect(TinyFsmEvent fsmEvent)
    {
        switch (fsmEvent.Signal)
        {
            case TinyFsmSignal.ENTER:
                // The confusion voice plays and SOUND_DETECT_SWITCH_ID in PlayerData is raised for
                // as long as this state lasts; EXIT lowers it.
                PlayVoice((int)AfterSnapVoiceId.CONFUSION);
                SingletonMonoBehaviour<PlayerData>.Instance.m_switches[SOUND_DETECT_SWITCH_ID] = true;
                //徘徊情報を破棄して
                //プレイヤー視界発見中は全ての処理を中断してその場に留まる
                m_npcUtil.StopNpc();

                //目をターゲットの方向に向ける
                m_npcUtil.SetLookAtTarget(m_soundDetectTransform, 0.5f);
                // The eyes follow m_soundDetectTransform, which the sending states moved to the
                // camera position.
                m_npcUtil.SetLookAtWeights(1f, 1f, 1f, 0.8f, 0.5f, 0.5f, 0.25f); //目の向き微調整

                //胴体を停止
                //アニメーション再生
                m_animator.applyRootMotion = true;

                // _ResetSwitches runs on entry, after the detect switch is raised and before the
                // SightDetect clip starts.
                _ResetSwitches();

                m_animator.CrossFadeInFixedTime("SightDetect", 0.25f);
                break;

            case TinyFsmSignal.EXIT:
                // The singleton is tested first so EXIT does not touch PlayerData once that
                // instance no longer exists.
                if (SingletonMonoBehaviour<PlayerData>.Instance)
                    SingletonMonoBehaviour<PlayerData>.Instance.m_switches[SOUND_DETECT_SWITCH_ID] = false;
                m_npcUtil.DeleteLookAtTarget(0.5f);
                m_npcUtil.SetLookAtWeights(0.2f, 1f, 1f, 0.8f, 0.8f, 0.5f, 1f);
                m_animator.applyRootMotion = false;
                break;

            case TinyFsmSignal.UPDATE:

                //アニメーションが終わったら難易度に応じて走りか歩きで探査
                if (m_animator.GetAnimatorTransitionInfo(0).IsUserName("NoticeToWalkFront"))
                {
                    // When the detection clip enters its NoticeToWalkFront transition, HARD and
                    // any difficulty ordered above it investigate at a run, lower ones at a walk.
                    if (SingletonMonoBehaviour<PlayerData>.Instance.m_difficulty >= PlayerData.Difficulty.HARD)
                        ChangeState(m_states[(int)EState.SOUND_RESEARCH_RUN]);
                    else
                        ChangeState(m_states[(int)EState.SOUND_RESEARCH_WALK]);
                }

                break;
            // While the player is hidden, insight events are ignored here. A close, clear sighting
            // goes straight to CONTACT; otherwise CONTACT follows only once m_detectSightTimer,
            // armed by the sending state, is below zero.
            case (int)EventId.INSIGHT_START:
                //発見直後なので
                if (!SingletonMonoBehaviour<PlayerData>.Instance.m_switches[PLAYER_HIDE_SWITCH_ID])
                {
                    //中央視界内に入っている
                    if (CheckInsight() >= 2 &&
                        SingletonMonoBehaviour<PlayerData>.Instance.m_variables_float[SQR_DISTANCE_VARIABLE_ID] <= SingletonMonoBehaviour<GameData>.Instance.m_difficultyData[(int)SingletonMonoBehaviour<PlayerData>.Instance.m_difficulty].m_enemyNearSightSqrDistance)
                    {
                        ChangeState(m_states[(int)EState.CONTACT]);
                    }
                    else if (m_detectSightTimer < 0f)
                    {
                        //タイマーが経過した
                        ChangeState(m_states[(int)EState.CONTACT]);
                    }
                }
                break;
        }

        return TinyFsmState.End();
    }

    //============================================================================
    //・音発見状態
    //============================================================================

    public TinyFsmState StateSoundDetect(TinyFsmEvent fsmEvent)
    {
        switch (fsmEvent.Signal)
        {
            case TinyFsmSignal.ENTER:
                // As in sight detection, the voice plays and the detect switch stays raised until
                // EXIT.
                PlayVoice((int)AfterSnapVoiceId.CONFUSION);
                SingletonMonoBehaviour<PlayerData>.Instance.m_switches[SOUND_DETECT_SWITCH_ID] = true;
                //徘徊情報を破棄して
                //プレイヤー発見中は全ての処理を中断してその場に留まる
                m_npcUtil.StopNpc();

                //目をターゲットの方向に向ける
                m_npcUtil.SetLookAtTarget(m_soundDetectTransform, 2f);

                //胴体を停止
                //アニメーション再生
                m_animator.applyRootMotion = true;

                // MoveAngle is the signed angle to the sound position scaled into -1..1: a sound
                // straight behind gives ±1, one 45 degrees off gives ±0.25, and the sign follows
                // cross.y. It is set before the SoundDetect crossfade starts.
                Vector3 cross = Vector3.Cross(m_transform.forward, m_soundDetectPos - m_transform.position);
                float angle = Vector3.Angle(m_transform.forward, m_soundDetectPos - m_transform.position) * (cross.y < 0 ? -1 : 1) / 180f;
                m_animator.SetFloat("MoveAngle", angle);

                _ResetSwitches();

                m_animator.CrossFadeInFixedTime("SoundDetect", 0.5f);
                break;

            case TinyFsmSignal.EXIT:
                // Same singleton test and switch reset as in sight detection.
                if (SingletonMonoBehaviour<PlayerData>.Instance)
                    SingletonMonoBehaviour<PlayerData>.Instance.m_switches[SOUND_DETECT_SWITCH_ID] = false;
                m_npcUtil.DeleteLookAtTarget(0.5f);
                m_animator.applyRootMotion = false;
                // When IsTurning reports true, DOKill stops every DOTween tween targeting this
                // transform, so no leftover rotation keeps running into the next state.
                if (m_npcUtil.IsTurning())
                {
                    m_transform.DOKill();
                }
                break;

            case TinyFsmSignal.UPDATE:

                //アニメーションが終わったら難易度に応じて走りか歩きで探査
                if (m_animator.GetAnimatorTransitionInfo(0).IsUserName("NoticeToWalkFront"))
                {
                    // The same NoticeToWalkFront transition picks a run or a walk by difficulty,
                    // as in sight detection.
                    if (SingletonMonoBehaviour<PlayerData>.Instance.m_difficulty >= PlayerData.Difficulty.HARD)
                        ChangeState(m_states[(int)EState.SOUND_RESEARCH_RUN]);
                    else
                        ChangeState(m_states[(int)EState.SOUND_RESEARCH_WALK]);
                }

                break;

            // Insight rules match sight detection: ignored while hidden, immediate CONTACT when
            // clear and close, otherwise CONTACT once the timer is below zero.
            case (int)EventId.INSIGHT_START:
                //発見直後なので
                if (!SingletonMonoBehaviour<PlayerData>.Instance.m_switches[PLAYER_HIDE_SWITCH_ID])
                {
                    //中央視界内に入っている
                    if (CheckInsight() >= 2 &&
                        SingletonMonoBehaviour<PlayerData>.Instance.m_variables_float[SQR_DISTANCE_VARIABLE_ID] <= SingletonMonoBehaviour<GameData>.Instance.m_difficultyData[(int)SingletonMonoBehaviour<PlayerData>.Instance.m_difficulty].m_enemyNearSightSqrDistance)
                    {
                        ChangeState(m_states[(int)EState.CONTACT]);
                    }
                    else if (m_detectSightTimer < 0f)
                    {
                        //タイマーが経過した
                        ChangeState(m_states[(int)EState.CONTACT]);
                    }
                }
                break;
        }

        return TinyFsmState.End();
    }

    //============================================================================
    //・音発見後探査歩き状態
    //============================================================================

    public TinyFsmState StateSoundResearchWalk(TinyFsmEvent fsmEvent)
    {
        switch (fsmEvent.Signal)
        {
            case TinyFsmSignal.ENTER:
                // The eyes stay on m_soundDetectTransform for the whole walk; EXIT releases them
                // over 1 second.
                m_npcUtil.SetLookAtTarget(m_soundDetectTransform, 0.5f);

                Vector3 target = m_soundDetectPos;

                //ナビメッシュ内に収める
                if (NavMesh.SamplePosition(target, out m_hit, 1f, NavMesh.AllAreas))
                {
                    // If a NavMesh point exists within 1 unit of the goal, the walk targets it;
                    // otherwise the raw position goes to MoveNpc unchanged. m_hit is a field, so
                    // this overwrites its previous value.
                    target = m_hit.position;
                }

                //報告位置へゆっくり歩く
                if (m_npcUtil.MoveNpc(
                    target,
                    m_walkFrontParam.m_speed,
                    m_walkFrontParam.m_rotateSpeed,
                    m_walkFrontParam.m_acceleration,
                    true,
                    0.1f,
                    true,
                    false,
                    true,
                    0.3f))
                {
                    //現在位置を保存してタイマー(汎用)を初期化
                    m_recoveryPos = m_transform.position;
                    // Only when MoveNpc accepts the move are the start position stored in
                    // m_recoveryPos and the general timer reset; on refusal m_timer keeps whatever
                    // value it had.
                    m_timer = 0f;
                }
                // Clearing the flag makes UPDATE measure the planned path once, on the first frame
                // the agent has one.
                m_detectPathLengthFlag = false;

                // The crossfade is skipped when WalkFront already plays, so entering from a
                // walking state does not restart the walk cycle.
                if (!m_animator.GetCurrentAnimatorStateInfo(0).IsName("WalkFront"))
                {
                    m_animator.CrossFadeInFixedTime("WalkFront", 0.5f);
                }
                break;

            case TinyFsmSignal.EXIT:
                m_npcUtil.DeleteLookAtTarget(1f);
                break;

            case TinyFsmSignal.UPDATE:

                //スタックしているかを調べる
                if (_CheckStuck(fsmEvent.GetDeltaTime))
                {
                    m_patrolGroupId = m_patrolGroupIdPrev;
                    m_patrolPointId = m_patrolPointIdPrev;
                    // Same stuck handling as patrol: the previous patrol indices are restored
                    // before IDLE.
                    ChangeState(m_states[(int)EState.IDLE]);
                }
                else
                {
                    //呼吸
                    float deltaTime = fsmEvent.GetDeltaTime;
                    _UpdateBreath(deltaTime, true);

                    // IsMoving doubles as the arrival test; once it reports false the enemy goes
                    // IDLE.
                    if (m_npcUtil.IsMoving())
                    {
                        if (m_detectPathLengthFlag)
                        {
                            //時間経過で走りに切り替え
                            if (m_chaseTimer >= 0f)
                            {
                                // A negative m_chaseTimer means no switch to running; with a drawn
                                // value of 3, the enemy walks for 3 seconds of moving time and
                                // then enters SOUND_RESEARCH_RUN.
                                m_chaseTimer -= deltaTime;
                                if (m_chaseTimer < 0f)
                                {
                                    ChangeState(m_states[(int)EState.SOUND_RESEARCH_RUN]);
                                }
                            }
                        }
                        else
                        {
                            //最初(1回)だけナビエージェントから移動予定の経路を取得します
                            if (m_npcUtil.GetNavMeshAgent().hasPath)
                            {
                                // The flag is set as soon as a path exists, so the length check
                                // runs at most once per entry.
                                m_detectPathLengthFlag = true;

                                // Paths at least m_detectRunPathLength long get a walk duration
                                // drawn from m_detectWalkTime before running; shorter paths get
                                // -1, which the countdown above never counts down.
                                if (m_npcUtil.GetPathLength() >= m_detectRunPathLength)
                                {
                                    m_chaseTimer = UnityEngine.Random.Range(m_detectWalkTime.x, m_detectWalkTime.y);
                                }
                                else
                                {
                                    m_chaseTimer = -1f;
                                }
                            }
                        }

                        // Every second of movement the destination is sent again, this time the
                        // raw m_soundDetectPos without NavMesh sampling, so changes to that field
                        // during the walk are picked up; the return value is ignored.
                        m_timer += deltaTime;
                        if (m_timer >= 1f)
                        {
                            m_npcUtil.MoveNpc(
                                m_soundDetectPos,
                                m_walkFrontParam.m_speed,
                                m_walkFrontParam.m_rotateSpeed,
                                m_walkFrontParam.m_acceleration,
                                true,
                                0.1f,
                                true,
                                false,
                                true,
                                0.3f);

                            m_timer = 0f;
                        }
                    }
                    else
                    {
                        // Movement has stopped, whether by arrival or otherwise, so the
                        // investigation ends in IDLE.
                        ChangeState(m_states[(int)EState.IDLE]);
                    }
                }
                break;

            // Same rules as patrol, except that a distant or unclear sighting does not start a new
            // detection; it reaches CONTACT only when m_detectSightTimer is already below zero.
            case (int)EventId.INSIGHT_START:

                //視界イベント開始
                int Insight = CheckInsight();

                //プレイヤー非表示状態で近い
                if (SingletonMonoBehaviour<PlayerData>.Instance.m_switches[PLAYER_HIDE_SWITCH_ID])
                {
                    if (SingletonMonoBehaviour<PlayerData>.Instance.m_variables_float[SQR_DISTANCE_VARIABLE_ID] <=
                        SingletonMonoBehaviour<GameData>.Instance.m_difficultyData[(int)SingletonMonoBehaviour<PlayerData>.Instance.m_difficulty].m_enemyNearSightSqrDistance)
                    {
                        //非表示を見つける事で空走り防止
                        if (Insight >= 2)
                        {
                            //非表示
                            ChangeState(m_states[(int)EState.HIDE_FOUND]);
                        }
                        else
                        {
                            //見つからなかったので
                            //最後に見つけた位置を調査する
                            ChangeState(m_states[(int)EState.HIDE_RESEARCH]);
                        }
                    }
                }
                else
                {
                    //近い
                    if (Insight >= 2 && SingletonMonoBehaviour<PlayerData>.Instance.m_variables_float[SQR_DISTANCE_VARIABLE_ID] <=
                    SingletonMonoBehaviour<GameData>.Instance.m_difficultyData[(int)SingletonMonoBehaviour<PlayerData>.Instance.m_difficulty].m_enemyNearSightSqrDistance)
                    {
                        //視界発見ステートへ
                        ChangeState(m_states[(int)EState.CONTACT]);
                    }
                    else
                    {
                        //視界発見タイマーが経過した場合
                        if (m_detectSightTimer < 0f)
                        {
                            ChangeState(m_states[(int)EState.CONTACT]);
                        }
                    }
                }
                break;

            case (int)EventId.SOUND:
                // A new sound or cry abandons this walk and restarts detection in SOUND_DETECT.
                ChangeState(m_states[(int)EState.SOUND_DETECT]);
                break;

            case (int)EventId.CRY:
                ChangeState(m_states[(int)EState.SOUND_DETECT]);
                break;
        }

        return TinyFsmState.End();
    }

    //============================================================================
    //・音発見後探査走り状態
    //============================================================================

    public TinyFsmState StateSoundResearchRun(TinyFsmEvent fsmEvent)
    {
        switch (fsmEvent.Signal)
        {
            case TinyFsmSignal.ENTER:

                //目ではなく音の発生場所を見る
                m_npcUtil.SetLookAtTarget(m_soundDetectTransform, 0.5f);
                // Head and eye weights differ from the walk so the run looks toward the sound
                // source.
                m_npcUtil.SetLookAtWeights(0.2f, 1f, 1f, 1f, 0.9f, 0.5f, 0.5f); //目の向き微調整

                Vector3 target = m_soundDetectPos;

                //ナビメッシュ内に収める
                if (NavMesh.SamplePosition(target, out m_hit, 1f, NavMesh.AllAreas))
                {
                    // Same NavMesh sampling within 1 unit as the walk state; a failed sample
                    // leaves the raw goal.
                    target = m_hit.position;
                }

                // m_enemyRunSpeedFix from the difficulty table scales both the agent speed and the
                // animator's RunMotionSpeedFix; with 1.2 the agent runs at 1.2 times
                // m_runParam.m_speed.
                float runSpeedFix = SingletonMonoBehaviour<GameData>.Instance.m_difficultyData[(int)SingletonMonoBehaviour<PlayerData>.Instance.m_difficulty].m_enemyRunSpeedFix;
                m_animator.SetFloat("RunMotionSpeedFix", runSpeedFix);

                //報告位置へ走って移動
                if (m_npcUtil.MoveNpc(
                    target,
                    m_runParam.m_speed * runSpeedFix,
                    m_runParam.m_rotateSpeed,
                    m_runParam.m_acceleration,
                    true,
                    0.5f,
                    true,
                    false,
                    true,
                    0.3f))
                {
                    //現在位置を保存してタイマー(汎用)を初期化
                    m_recoveryPos = m_transform.position;
                    // Same acceptance handling as the walk state; the sixth argument is 0.5 here
                    // against 0.1 in the walk.
                    m_timer = 0f;
                }

                // As with the walk, an already playing Run clip is not restarted.
                if (!m_animator.GetCurrentAnimatorStateInfo(0).IsName("Run"))
                {
                    m_animator.CrossFadeInFixedTime("Run", 0.5f);
                }
                break;

            case TinyFsmSignal.EXIT:
                // EXIT releases the look-at over 1 second and restores the default weights set at
                // the end of the look-back.
                m_npcUtil.DeleteLookAtTarget(1f);
                m_npcUtil.SetLookAtWeights(0.2f, 1f, 1f, 0.8f, 0.8f, 0.5f, 1f); //目の向き微調整
                break;

            case TinyFsmSignal.UPDATE:

                //スタックしているかを調べる
                if (_CheckStuck(fsmEvent.GetDeltaTime))
                {
                    m_patrolGroupId = m_patrolGroupIdPrev;
                    m_patrolPointId = m_patrolPointIdPrev;
                    // Same stuck rollback to the previous patrol indices as patrol and the walk.
                    ChangeState(m_states[(int)EState.IDLE]);
                }
                else
                {
                    float deltaTime = fsmEvent.GetDeltaTime;
                    _UpdateBreath(deltaTime, true);

                    // runSpeedFix is the local declared in the ENTER section; all switch sections
                    // share one scope, so it is reassigned here from the difficulty table on each
                    // frame.
                    runSpeedFix = SingletonMonoBehaviour<GameData>.Instance.m_difficultyData[(int)SingletonMonoBehaviour<PlayerData>.Instance.m_difficulty].m_enemyRunSpeedFix;
                    // speedRatio stays 1 while the controller touches something at its sides, so
                    // pushing into a wall does not slow the animation; otherwise it is Percentile
                    // of the controller speed between 0 and the full run speed.
                    float speedRatio = 1f;
                    if (((int)m_controller.collisionFlags & (int)CollisionFlags.Sides) == 0)
                    {
                        //速さ割合
                        speedRatio = MathExtension.Percentile(m_controller.velocity.magnitude, 0f, m_runParam.m_speed * runSpeedFix);
                        // Values from 0.99 count as full speed. The animator rate then eases
                        // toward runSpeedFix times max(0.3, speedRatio) by 8 times deltaTime per
                        // frame: with runSpeedFix 1.2, speedRatio 0.5 and a 0.016 second frame,
                        // the target is 0.6 and a rate of 1.2 falls by about 0.077 to 1.123; the
                        // 0.3 floor keeps a near-stopped enemy at 0.36.
                        speedRatio = speedRatio >= 0.99f ? 1f : speedRatio;
                    }
                    //アニメーションの速さのみにしか反映出来ないので妥協
                    m_animator.SetFloat("RunMotionSpeedFix", Mathf.Lerp(m_animator.GetFloat("RunMotionSpeedFix"), runSpeedFix * Mathf.Max(0.3f, speedRatio), 8f * fsmEvent.GetDeltaTime));

                    if (m_npcUtil.IsMoving())
                    {
                        m_timer += deltaTime;
                        if (m_timer >= 1f)
                        {
                            // The run speed is read again each second, so a difficulty change
                            // mid-run affects the next MoveNpc call, which re-sends the raw
                            // m_soundDetectPos like the walk does.
                            float runSpeedFix2 = SingletonMonoBehaviour<GameData>.Instance.m_difficultyData[(int)SingletonMonoBehaviour<PlayerData>.Instance.m_difficulty].m_enemyRunSpeedFix;
                            m_npcUtil.MoveNpc(
                                m_soundDetectPos,
                                m_runParam.m_speed * runSpeedFix2,
                                m_runParam.m_rotateSpeed,
                                m_runParam.m_acceleration,
                                true,
                                0.5f,
                                true,
                                false,
                                true,
                                0.3f);

                            m_timer = 0f;
                        }
                    }
                    else
                    {
                        // Once the agent stops moving the run ends in IDLE, with no walk-to-run
                        // timer in this state.
                        ChangeState(m_states[(int)EState.IDLE]);
                    }
                }
                break;

            // Insight rules match the walk state: hidden-player checks first, then CONTACT when
            // clear and close or when m_detectSightTimer is below zero.
            case (int)EventId.INSIGHT_START:

                //視界イベント開始
                int Insight = CheckInsight();

                //プレイヤー非表示状態で近い
                if (SingletonMonoBehaviour<PlayerData>.Instance.m_switches[PLAYER_HIDE_SWITCH_ID])
                {
                    if (SingletonMonoBehaviour<PlayerData>.Instance.m_variables_float[SQR_DISTANCE_VARIABLE_ID] <=
                        SingletonMonoBehaviour<GameData>.Instance.m_difficultyData[(int)SingletonMonoBehaviour<PlayerData>.Instance.m_difficulty].m_enemyNearSightSqrDistance)
                    {
                        //非表示を見つける事で空走り防止
                        if (Insight >= 2)
                        {
                            //非表示
                            ChangeState(m_states[(int)EState.HIDE_FOUND]);
                        }
                        else
                        {
                            //見つからなかったので
                            //最後に見つけた位置を調査する
                            ChangeState(m_states[(int)EState.HIDE_RESEARCH]);
                        }
                    }
                }
                else
                {
                    //近い
                    if (Insight >= 2 && SingletonMonoBehaviour<PlayerData>.Instance.m_variables_float[SQR_DISTANCE_VARIABLE_ID] <=
                    SingletonMonoBehaviour<GameData>.Instance.m_difficultyData[(int)SingletonMonoBehaviour<PlayerData>.Instance.m_difficulty].m_enemyNearSightSqrDistance)
                    {
                        //視界発見ステートへ
                        ChangeState(m_states[(int)EState.CONTACT]);
                    }
                    else
                    {
                        //視界発見タイマーが経過した場合
                        if (m_detectSightTimer < 0f)
                        {
                            ChangeState(m_states[(int)EState.CONTACT]);
                        }
                    }
                }
                break;

            case (int)EventId.SOUND:
                // A new sound or cry sends the enemy back to SOUND_DETECT, as in the walk.
                ChangeState(m_states[(int)EState.SOUND_DETECT]);
                break;

            case (int)EventId.CRY:
                ChangeState(m_states[(int)EState.SOUND_DETECT]);
                break;
        }

        return TinyFsmState.End();
    }
}
