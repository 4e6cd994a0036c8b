/*
 * Implements part of the enemy's state machine: the grab-and-throw sequence and the close-range
 * battle moves (turning, walking at the player, back step, roar, vomit and backing away from the
 * light object). Each handler takes a TinyFsmEvent, sets up on ENTER, tears down on EXIT, works
 * per frame on UPDATE, may react to game event ids, and moves on by calling ChangeState before
 * returning TinyFsmState.End(). Most states advance only when animator layer 0 enters a named
 * transition, so those transition names in the controller are part of the logic. The grab path
 * runs THROW_HOLD, then THROW or THROW_FINISH depending on player health, then THROW_ROAR, then
 * WALK_FRONT. Along it m_hideThrowObj carries a turn target from the hold to the throw, and
 * m_throwHoldVolume is faded in by the hold and faded out and deactivated by the throw. The fields
 * m_timer and m_stateId are reused as counters by several states, and difficulty data shifts many
 * random choices through m_enemyActionProbabilityAdd.
 */
using UnityEngine;
using UnityEngine.AI;
using DG.Tweening;
using IE.RichFX;

public partial class AIEnemy : MonoBehaviour
{
    /// <summary>
    /// 掴み演出ステート
    /// </summary>
    /// <param name="fsmEvent">FSMイベント</param>
    /// <returns>遷移先のステート</returns>
    public TinyFsmState StateThrowHold(TinyFsmEvent fsmEvent)
    {
        // The hold lasts a fixed time: ENTER sets m_timer to 4 seconds and UPDATE counts it down
        // before choosing which finishing state follows.
        switch (fsmEvent.Signal)
        {
            // 開始処理
            case TinyFsmSignal.ENTER:
                // プレイヤー側
                TemporaryData.Instance.m_playerControl.BeginExternalThrowHold(m_throwPlayerHeadTransform, m_throwEnemyHeadTransform, false);
                TemporaryData.Instance.m_playerControl.PlayHoldVoice();
                // AI側
                m_npcUtil.SetLookAtTarget(Camera.main.transform, 2.0f);
                // When the player-hide switch is on, the enemy turns away and the hide event's
                // throw_dir child is kept in m_hideThrowObj; StateThrow or StateThrowFinish later
                // turns toward it and clears the field. Otherwise the enemy just turns to the
                // player in 0.5 s.
                if (PlayerData.Instance.m_switches[PLAYER_HIDE_SWITCH_ID] == true)
                {
                    m_hideThrowObj = m_hideEventObj.transform.Find("throw_dir");
                    TemporaryData.Instance.m_playerControl.BeginExternalSetLookAtTarget();// プレイヤーも注視点処理後に行う
                    // The target is one unit behind the enemy plus a 0.01 sideways nudge, so the
                    // 1.5 s turn is close to a half turn while the point is not exactly on the
                    // backward axis.
                    m_npcUtil.TurnToPointByTime(m_transform.position - m_transform.forward + m_transform.right * 0.01f, 1.5f, Ease.OutSine, false);    // プレイヤー目線欲しいのでプレイヤーを見るための処理をここにおいてる
                }
                else
                {
                    m_npcUtil.TurnToPointByTime(m_playerTransform.position, 0.5f, Ease.OutSine, false);
                }
                // The fourth argument of CrossFadeInFixedTime is a time offset in seconds, so each
                // hold starts the clip at a random point between 0 and 12 seconds in.
                m_animator.CrossFadeInFixedTime("ThrowHold", 0.5f, 0, Random.Range(0.0f, 12.0f));
                // Blending the facial layer to Empty clears any expression the previous state left
                // there.
                m_animator.CrossFadeInFixedTime("Empty", 0.1f, FACIAL_LAYER_ID);
                StartCoroutine(_PlayStrangleSound());
                // ポストエフェクト
                m_throwHoldVolume.weight = 0.0f;
                // The weight is zeroed before the volume is activated, then tweened to 1 over 3
                // seconds with a bouncing ease; the throw states take it back to 0 and deactivate
                // it.
                m_throwHoldVolume.gameObject.SetActive(true);
                DOTween.To(() => m_throwHoldVolume.weight, x => m_throwHoldVolume.weight = x, 1.0f, 3.0f).SetEase(Ease.InOutBounce);
                // データ
                m_timer = 4.0f;
                break;

            // 終了処理
            case TinyFsmSignal.EXIT:
                // Only the look-at target is released here; the post-effect volume stays active
                // for the next state to fade out.
                m_npcUtil.DeleteLookAtTarget(0.5f);
                break;

            // 更新処理
            case TinyFsmSignal.UPDATE:
                float deltaTime = fsmEvent.GetDeltaTime;
                _UpdateBreath(deltaTime, false, 1.0f);
                // The radial blur radius swings between 0.7 and 1.0 (0.85 ± 0.15) at 8 rad/s, a
                // period of about 0.79 s, driven by level time rather than the FSM delta.
                m_throwHoldRadialBlur.radius.value = 0.85f + Mathf.Sin(Time.timeSinceLevelLoad * 8.0f) * 0.15f;
                m_timer -= fsmEvent.GetDeltaTime;
                if (m_timer < 0.0f)
                {
                    // Health at or below the difficulty's instant-death ratio leads to
                    // THROW_FINISH, anything above to THROW. With a ratio of 0.3, a player at 0.25
                    // gets the finish and a player at 0.5 gets the throw.
                    if (PlayerData.Instance.GetHealthRatio() <= GameData.Instance.m_difficultyData[(int)PlayerData.Instance.m_difficulty].m_enemyInstantDeathAttackRatio)
                    {
                        ChangeState(m_states[(int)EState.THROW_FINISH]);
                    }
                    else
                    {
                        // とどめ(短い)へ
                        ChangeState(m_states[(int)EState.THROW]);
                    }
                }
                break;

            default:
                break;
        }
        return TinyFsmState.End();
    }

    /// <summary>
    /// 投げステート
    /// </summary>
    /// <param name="fsmEvent">FSMイベント</param>
    /// <returns>遷移先のステート</returns>
    public TinyFsmState StateThrow(TinyFsmEvent fsmEvent)
    {
        switch (fsmEvent.Signal)
        {
            // 開始処理
            case TinyFsmSignal.ENTER:
                // The chase-hide switch is cleared only when the hide switch was set; both are
                // turned off together.
                if (PlayerData.Instance.m_switches[PLAYER_HIDE_SWITCH_ID] == true)
                {
                    PlayerData.Instance.m_switches[PLAYER_HIDE_SWITCH_ID] = false;
                    PlayerData.Instance.m_switches[PLAYER_CHASE_HIDE_SWITCH_ID] = false;
                }
                // 処理
                m_animator.applyRootMotion = true;
                // Root motion is on so the throw clip moves the enemy; EXIT turns it back off on
                // every way out of this state.
                m_animator.CrossFadeInFixedTime("Throw", 0.5f);
                // m_hideThrowObj is set only on the hidden path of StateThrowHold; using it once
                // and nulling it keeps it from steering a later throw.
                if (m_hideThrowObj)
                {
                    m_npcUtil.TurnToPointByTime(m_hideThrowObj.transform.position, 0.5f, Ease.InOutSine, false);
                    m_hideThrowObj = null;
                }
                // The weight is forced to 1 so the 0.5 s fade-out starts from full; the completion
                // callback deactivates the volume that StateThrowHold activated.
                m_throwHoldVolume.weight = 1.0f;
                DOTween.To(() => m_throwHoldVolume.weight, x => m_throwHoldVolume.weight = x, 0.0f, 0.5f).SetEase(Ease.OutQuad).OnComplete(
                    () =>
                    {
                        m_throwHoldVolume.gameObject.SetActive(false);
                    }
                );
                break;

            // 終了処理
            case TinyFsmSignal.EXIT:
                m_animator.applyRootMotion = false;
                break;

            // 更新処理
            case TinyFsmSignal.UPDATE:
                // The state ends once layer 0 is in the transition named ThrowToIdleBattle; if
                // that transition is renamed in the controller, the enemy stays here.
                if(m_animator.GetAnimatorTransitionInfo(0).IsUserName("ThrowToIdleBattle"))
                {
                    ChangeState(m_states[(int)EState.THROW_ROAR]);
                }
                break;

            default:
                break;
        }
        return TinyFsmState.End();
    }

    /// <summary>
    /// 投げ隙ステート
    /// </summary>
    /// <param name="fsmEvent">FSMイベント</param>
    /// <returns>遷移先のステート</returns>
    public TinyFsmState StateThrowRoar(TinyFsmEvent fsmEvent)
    {
        switch (fsmEvent.Signal)
        {
            // 開始処理
            case TinyFsmSignal.ENTER:
                // Same roar setup as StateRoar: stop navigation, turn to the player over 1.2 s,
                // play the body and face roar clips and empty the facial breath layer.
                m_npcUtil.StopNpc();
                m_npcUtil.TurnToPointByTime(m_playerTransform.position, 1.2f, Ease.OutCubic, false);
                m_animator.CrossFadeInFixedTime("Roar", 0.25f);
                m_animator.CrossFadeInFixedTime("F_Roar", 0.1f, FACIAL_LAYER_ID);
                m_animator.Play("Empty", FACIAL_BREATH_LAYER_ID);
                break;

            // 終了処理
            case TinyFsmSignal.EXIT:
                m_npcUtil.DeleteLookAtTarget(0.5f);
                break;

            // 更新処理
            case TinyFsmSignal.UPDATE:
                // After a throw the roar leads to WALK_FRONT, while StateRoar goes to CHASE_JUMP;
                // StateWalkFront also checks m_prevState so it does not roll ROAR right after this
                // state.
                if(m_animator.GetAnimatorTransitionInfo(0).IsUserName("RoarToIdleBattle"))
                {
                    ChangeState(m_states[(int)EState.WALK_FRONT]);
                }
                break;

            // VOMIT_START cuts the roar short; the collide events are listed only to show that
            // they are dropped.
            case (int)EventId.VOMIT_START:
                ChangeState(m_states[(int)EState.VOMIT]);  // プレイヤー発見
                break;

            // シグナルを無視
            case (int)EventId.COLLIDE_JOINT:
            case (int)EventId.COLLIDE_JOINT_MOVE:
            default:
                break;
        }
        return TinyFsmState.End();
    }

    /// <summary>
    /// 投げとどめステート
    /// </summary>
    /// <param name="fsmEvent">FSMイベント</param>
    /// <returns>遷移先のステート</returns>
    public TinyFsmState StateThrowFinish(TinyFsmEvent fsmEvent)
    {
        switch (fsmEvent.Signal)
        {
            // 開始処理
            case TinyFsmSignal.ENTER:
                // 処理
                m_animator.applyRootMotion = true;
                m_animator.CrossFadeInFixedTime("ThrowFinish", 0.5f);
                // Same one-time use of the hidden throw target as in StateThrow.
                if (m_hideThrowObj)
                {
                    m_npcUtil.TurnToPointByTime(m_hideThrowObj.transform.position, 0.5f, Ease.InOutSine, false);
                    m_hideThrowObj = null;
                }
                // Same fade-out of the hold volume as in StateThrow, starting from full weight.
                m_throwHoldVolume.weight = 1.0f;
                DOTween.To(() => m_throwHoldVolume.weight, x => m_throwHoldVolume.weight = x, 0.0f, 0.5f).SetEase(Ease.OutQuad).OnComplete(
                    () =>
                    {
                        m_throwHoldVolume.gameObject.SetActive(false);
                    }
                );
                break;

            // 終了処理
            case TinyFsmSignal.EXIT:
                m_animator.applyRootMotion = false;
                // EXIT enables m_controller whatever its state was, and turns root motion back
                // off.
                m_controller.enabled = true;
                break;

            // 更新処理
            case TinyFsmSignal.UPDATE:
                float deltaTime = fsmEvent.GetDeltaTime;
                // Each frame the enemy is pulled toward a point m_throwFinishDistance short of the
                // player along the horizontal line between them, and turned to face the player.
                Vector3 toPlayerDir = m_playerTransform.position - m_transform.position;
                toPlayerDir.y = 0.0f;
                toPlayerDir.Normalize();
                // SpeedRatio comes from the animator, so the clip controls the pull: while it is
                // 0, neither position nor rotation changes.
                float speedRatio = m_animator.GetFloat("SpeedRatio");
                Vector3 targetPos = m_playerTransform.position - toPlayerDir * m_throwFinishDistance;
                // Lerp clamps its factor to [0,1], so the approach eases in rather than moving at
                // constant speed. With speed 5, ratio 1 and a delta of 0.02 the factor is 0.1,
                // closing a tenth of the remaining gap each frame. Only the direction is
                // flattened, so the enemy's height also moves toward the player's height.
                m_transform.position = Vector3.Lerp(m_transform.position, targetPos, m_throwFinishSpeed * speedRatio * deltaTime);
                Quaternion targetRot = Quaternion.LookRotation(toPlayerDir);
                m_transform.rotation = Quaternion.Lerp(m_transform.rotation, targetRot, m_throwFinishRotateSpeed * speedRatio * deltaTime);
                if (m_animator.GetAnimatorTransitionInfo(0).IsUserName("ThrowFinishToIdleBattle"))
                {
                    ChangeState(m_states[(int)EState.THROW_ROAR]);
                }
                break;

            default:
                break;
        }
        return TinyFsmState.End();
    }

    /// <summary>
    /// 左を向くステート
    /// </summary>
    /// <param name="fsmEvent">FSMイベント</param>
    /// <returns>遷移先のステート</returns>
    public TinyFsmState StateTurnLeft(TinyFsmEvent fsmEvent)
    {
        switch (fsmEvent.Signal)
        {
            // 開始処理
            case TinyFsmSignal.ENTER:
                m_npcUtil.StopNpc();
                m_npcUtil.SetLookAtTarget(Camera.main.transform, 1.0f);
                // Root motion lets the turn clip move the enemy while the 2 s tween turns it
                // toward the player; EXIT turns root motion off.
                m_animator.applyRootMotion = true;
                m_npcUtil.TurnToPointByTime(m_playerTransform.position, 2.0f, Ease.OutSine, false);
                // Coming from PEEK_DOWN, the blend into the turn takes 0.7 s instead of 0.25 s.
                if(m_prevState == m_states[(int)EState.PEEK_DOWN])
                {
                    m_animator.CrossFadeInFixedTime("TurnL", 0.7f);
                }
                else
                {
                    m_animator.CrossFadeInFixedTime("TurnL", 0.25f);
                }
                break;

            // 終了処理
            case TinyFsmSignal.EXIT:
                m_npcUtil.DeleteLookAtTarget(0.5f);
                m_animator.applyRootMotion = false;
                break;

            // 更新処理
            case TinyFsmSignal.UPDATE:
                float deltaTime = fsmEvent.GetDeltaTime;
                _UpdateBreath(deltaTime, false, 1.0f);
                // Both turn states wait for the same TurnToIdleBattle transition before choosing a
                // follow-up.
                if (m_animator.GetAnimatorTransitionInfo(0).IsUserName("TurnToIdleBattle"))
                {
                    // Each test draws a fresh Random.value, so the odds multiply. With an add of
                    // 0: chase 25% (split evenly between jump and run), roar 0.75 × 0.25 = 18.75%,
                    // walk 0.5625 × 0.75 ≈ 42.2%, back step ≈ 14.1%. A positive add raises the
                    // first three and shrinks the back step; at an add of 0.25 the last test
                    // almost always passes.
                    if (Random.value < 0.25f + GameData.Instance.m_difficultyData[(int)PlayerData.Instance.m_difficulty].m_enemyActionProbabilityAdd)
                    {
                        if (Random.value < 0.5f)
                        {
                            ChangeState(m_states[(int)EState.CHASE_JUMP]);
                        }
                        else
                        {
                            ChangeState(m_states[(int)EState.CHASE_RUN]);
                        }
                    }
                    else if (Random.value < 0.25f + GameData.Instance.m_difficultyData[(int)PlayerData.Instance.m_difficulty].m_enemyActionProbabilityAdd)
                    {
                        ChangeState(m_states[(int)EState.ROAR]); // 対峙(歩きF)
                    }
                    else if (Random.value < 0.75f + GameData.Instance.m_difficultyData[(int)PlayerData.Instance.m_difficulty].m_enemyActionProbabilityAdd)
                    {
                        ChangeState(m_states[(int)EState.WALK_FRONT]);
                    }
                    else
                    {
                        ChangeState(m_states[(int)EState.BACK_STEP]);
                    }
                }
                break;

            // An avoid-light request interrupts the turn at any point.
            case (int)EventId.AVOID_LIGHT_REQUEST:
                ChangeState(m_states[(int)EState.AVOID_LIGHT_WAIT]);  // 見つかる
                break;

            // シグナルを無視
            case (int)EventId.COLLIDE_JOINT:
            case (int)EventId.COLLIDE_JOINT_MOVE:
            default:
                break;
        }
        return TinyFsmState.End();
    }

    /// <summary>
    /// 右を向くステート
    /// </summary>
    /// <param name="fsmEvent">FSMイベント</param>
    /// <returns>遷移先のステート</returns>
    public TinyFsmState StateTurnRight(TinyFsmEvent fsmEvent)
    {
        // Mirror of StateTurnLeft using the TurnR clip, with the same PEEK_DOWN blend rule, exit
        // transition, probability table and avoid-light interrupt.
        switch (fsmEvent.Signal)
        {
            // 開始処理
            case TinyFsmSignal.ENTER:
                m_npcUtil.StopNpc();
                m_npcUtil.SetLookAtTarget(Camera.main.transform, 1.0f);
                m_animator.applyRootMotion = true;
                m_npcUtil.TurnToPointByTime(m_playerTransform.position, 2.0f, Ease.OutSine, false);
                if (m_prevState == m_states[(int)EState.PEEK_DOWN])
                {
                    m_animator.CrossFadeInFixedTime("TurnR", 0.7f);
                }
                else
                {
                    m_animator.CrossFadeInFixedTime("TurnR", 0.25f);
                }
                break;

            // 終了処理
            case TinyFsmSignal.EXIT:
                m_npcUtil.DeleteLookAtTarget(0.5f);
                m_animator.applyRootMotion = false;
                break;

            // 更新処理
            case TinyFsmSignal.UPDATE:
                float deltaTime = fsmEvent.GetDeltaTime;
                _UpdateBreath(deltaTime, false, 1.0f);
                if (m_animator.GetAnimatorTransitionInfo(0).IsUserName("TurnToIdleBattle"))
                {
                    if (Random.value < 0.25f + GameData.Instance.m_difficultyData[(int)PlayerData.Instance.m_difficulty].m_enemyActionProbabilityAdd)
                    {
                        if (Random.value < 0.5f)
                        {
                            ChangeState(m_states[(int)EState.CHASE_JUMP]);
                        }
                        else
                        {
                            ChangeState(m_states[(int)EState.CHASE_RUN]);
                        }
                    }
                    else if (Random.value < 0.25f + GameData.Instance.m_difficultyData[(int)PlayerData.Instance.m_difficulty].m_enemyActionProbabilityAdd)
                    {
                        ChangeState(m_states[(int)EState.ROAR]); // 対峙(歩きF)
                    }
                    else if (Random.value < 0.75f + GameData.Instance.m_difficultyData[(int)PlayerData.Instance.m_difficulty].m_enemyActionProbabilityAdd)
                    {
                        ChangeState(m_states[(int)EState.WALK_FRONT]);
                    }
                    else
                    {
                        ChangeState(m_states[(int)EState.BACK_STEP]);
                    }
                }
                break;

            case (int)EventId.AVOID_LIGHT_REQUEST:
                ChangeState(m_states[(int)EState.AVOID_LIGHT_WAIT]);  // 見つかる
                break;

            // シグナルを無視
            case (int)EventId.COLLIDE_JOINT:
            case (int)EventId.COLLIDE_JOINT_MOVE:
            default:
                break;
        }
        return TinyFsmState.End();
    }

    /// <summary>
    /// 歩きステート
    /// </summary>
    /// <param name="fsmEvent">FSMイベント</param>
    /// <returns>遷移先のステート</returns>
    public TinyFsmState StateWalkFront(TinyFsmEvent fsmEvent)
    {
        // UPDATE checks in priority order: a failed move from ENTER, then _CheckStuck, then normal
        // chasing; while chasing, a close attack is tried first, then the chase timer, then path
        // upkeep while moving or on arrival.
        switch (fsmEvent.Signal)
        {
            // 開始処理
            case TinyFsmSignal.ENTER:
                m_npcUtil.StopNpc();
                m_npcUtil.SetLookAtTarget(Camera.main.transform, 0.5f);
                m_npcUtil.SetLookAtWeights(0.1f, 1.0f, 1.0f, 1.0f, 0.9f, 0.5f, 0.5f);
                // A CheckInsight() result of 1 or more counts as sensing the player; the flag also
                // changes the last two MoveNpc arguments, passed negated with 0.25.
                bool foundSignal = CheckInsight() >= 1;
                m_chasePos = _GetChasePosition();
                // If MoveNpc succeeds, the timers and walk animation are set up; if it fails, only
                // m_navMeshStuckFlag is raised, and the first UPDATE handles it before anything
                // else.
                if(m_npcUtil.MoveNpc(m_chasePos, m_walkFrontParam.m_speed, m_walkFrontParam.m_rotateSpeed, m_walkFrontParam.m_acceleration, true, 0.1f, true, false, !foundSignal, 0.25f))
                {
                    m_recoveryPos = m_transform.position;
                    m_timer = 0.0f;
                    m_updateChasePosPeriod = _GetUpdateChasePositionPeriod();
                    // m_chaseTimer is drawn between m_walkTime.x and m_walkTime.y seconds; when it
                    // runs out, UPDATE picks a new action.
                    m_chaseTimer = Random.Range(m_walkTime.x, m_walkTime.y);
                    // The crossfade depends on the clip now on layer 0: from TurnL the walk starts
                    // at 0 s, from TurnR at 1.714 s, and if already walking no crossfade is
                    // issued, so the gait is not restarted.
                    if (m_animator.GetCurrentAnimatorStateInfo(0).IsName("TurnL"))
                    {
                        m_animator.CrossFadeInFixedTime("WalkFront", 0.5f, 0, 0.0f);
                    }
                    else if (m_animator.GetCurrentAnimatorStateInfo(0).IsName("TurnR"))
                    {
                        m_animator.CrossFadeInFixedTime("WalkFront", 0.5f, 0, 1.714f);  // WalkFrontの歩き始め足位置調整
                    }
                    else if(!m_animator.GetCurrentAnimatorStateInfo(0).IsName("WalkFront"))
                    {
                        m_animator.CrossFadeInFixedTime("WalkFront", 0.5f);
                    }
                }
                else
                {
                    m_navMeshStuckFlag = true;
                }
                break;

            // 終了処理
            case TinyFsmSignal.EXIT:
                m_npcUtil.DeleteLookAtTarget(0.5f);
                // These are the look-at weights that other states also restore on exit.
                m_npcUtil.SetLookAtWeights(0.2f, 1.0f, 1.0f, 0.8f, 0.8f, 0.5f, 0.5f);
                break;

            // 更新処理
            case TinyFsmSignal.UPDATE:

                // NavMeshに移動先が登録されてるけど経路が障害物に阻まれてる時の対策
                if(m_navMeshStuckFlag)
                {
                    m_navMeshStuckFlag = false;
                    // The flag is cleared before _StuckCommonAction runs, so each failed move is
                    // handled once.
                    _StuckCommonAction();
                }

                // 内部で移動してるのに変わらない時は機能を停止してidlingに遷移
                else if (_CheckStuck(fsmEvent.GetDeltaTime))
                {
                    // When _CheckStuck reports true, the enemy gives up chasing and goes to
                    // LOOK_AROUND.
                    ChangeState(m_states[(int)EState.LOOK_AROUND]);
                }

                // 内部で移動してるとき
                else
                {
                    float deltaTime = fsmEvent.GetDeltaTime;
                    _UpdateBreath(deltaTime, false, 1.0f);

                    // プレイヤーを感知していてかつ攻撃高さにいるの時
                    foundSignal = CheckInsight() >= 1;
                    if (foundSignal && _CheckAttackHeight())
                    {
                        // 攻撃範囲に入った場合、攻撃
                        float dist;
                        // With the step-ladder switch on, the distance ignores height by placing
                        // the player at the enemy's y. A player 1.5 m up and 1 m away horizontally
                        // then measures 1 m instead of about 1.8 m.
                        if(PlayerData.Instance.m_switches[STEP_LADDER_SWITCH_ID])
                        {
                            dist = Vector3.Distance(new Vector3(m_playerTransform.position.x, m_transform.position.y, m_playerTransform.position.z), m_transform.position);
                        }
                        else
                        {
                            dist = Vector3.Distance(m_playerTransform.position, m_transform.position);
                        }
                        if (dist < m_attackDist)
                        {
                            // 10% plus the difficulty add picks THROW_ATTACK; otherwise ATTACK.
                            if (Random.value < 0.1f + GameData.Instance.m_difficultyData[(int)PlayerData.Instance.m_difficulty].m_enemyActionProbabilityAdd)
                            {
                                ChangeState(m_states[(int)EState.THROW_ATTACK]);  // ひっかき(その場)
                            }
                            else
                            {
                                ChangeState(m_states[(int)EState.ATTACK]);  // ひっかき(追跡)
                            }
                            // This break leaves the UPDATE case, so the chase timer and movement
                            // code below are skipped on the frame an attack starts.
                            break;
                        }
                    }

                    m_chaseTimer -= fsmEvent.GetDeltaTime;

                    // 追跡待機時間経過してたら
                    if (m_chaseTimer < 0.0f)
                    {
                        // 遠いひっかき攻撃
                        if (foundSignal && _CheckAttackHeight() && Vector3.Distance(m_playerTransform.position, m_transform.position) < m_jumpAttackDist && Random.value < 0.3f && !PlayerData.Instance.m_switches[DENY_JUMP_ATTACK_SWITCH_ID])
                        {
                            // This range test uses the full 3D distance even when the step-ladder
                            // switch is on, and also needs a 30% roll and the deny-jump-attack
                            // switch off.
                            ChangeState(m_states[(int)EState.JUMP_ATTACK]);
                        }
                        else
                        {
                            // 一定確率で対峙行動に遷移
                            float rnd = Random.value;
                            // One draw picks the fallback: below 0.2 ROAR, below 0.525 CHASE_JUMP,
                            // below 0.85 CHASE_RUN, else DASH_JUMP (20%, 32.5%, 32.5%, 15%). Right
                            // after THROW_ROAR the ROAR branch is skipped and draws below 0.2 land
                            // on CHASE_JUMP, raising it to 52.5%; a draw of 0.1 then gives
                            // CHASE_JUMP.
                            if(rnd < 0.2f && m_prevState != m_states[(int)EState.THROW_ROAR])
                            {
                                ChangeState(m_states[(int)EState.ROAR]);  // 対峙(歩き前進)ステート
                            }
                            else if (rnd < 0.525f)
                            {
                                ChangeState(m_states[(int)EState.CHASE_JUMP]);  // 対峙(立ち)ステート
                            }
                            else if(rnd < 0.85f)
                            {
                                ChangeState(m_states[(int)EState.CHASE_RUN]);  // 対峙(屈み)ステート
                            }
                            else
                            {
                                ChangeState(m_states[(int)EState.DASH_JUMP]);  // 対峙(隠れ)ステート
                            }
                        }
                    }
                    // 追跡距離に到着していなかったら
                    else if (m_npcUtil.IsMoving())
                    {
                        // m_timer measures time since the last path update and is reset each time
                        // a new target is sent.
                        m_timer += fsmEvent.GetDeltaTime;

                        // シグナルを感知してる場合
                        if (foundSignal)
                        {
                            // 追跡先の位置更新を少しずつ新しくする
                            if (m_timer >= m_updateChasePositionInterval.x)
                            {
                                // While the player is sensed, the target is moved onto the player
                                // every m_updateChasePositionInterval.x seconds, with the last two
                                // MoveNpc arguments fixed at false and 0.
                                m_chasePos = m_playerTransform.position;
                                m_npcUtil.MoveNpc(m_chasePos, m_walkFrontParam.m_speed, m_walkFrontParam.m_rotateSpeed, m_walkFrontParam.m_acceleration, true, 0.1f, true, false, false, 0.0f);
                                m_timer = 0.0f;
                            }
                        }

                        // シグナルが外れた(Idlingの意味が少なくなった)場合
                        else
                        {
                            // 追跡位置更新までの待機時間経過してたら
                            if (m_timer >= m_updateChasePosPeriod)
                            {
                                // Without a signal, the target comes from _GetChasePosition and
                                // the next wait is redrawn from _GetUpdateChasePositionPeriod, so
                                // the re-planning interval varies.
                                m_chasePos = _GetChasePosition();
                                m_npcUtil.MoveNpc(m_chasePos, m_walkFrontParam.m_speed, m_walkFrontParam.m_rotateSpeed, m_walkFrontParam.m_acceleration, true, 0.1f, true, false, true, 0.25f);
                                m_timer = 0.0f;
                                m_updateChasePosPeriod = _GetUpdateChasePositionPeriod();
                            }
                        }
                    }
                    // 追跡距離まで到着していたら
                    else
                    {
                        // シグナルを感知してる場合は更新しながら移動に戻る(Idlingするの意味ないはずだから)
                        if(foundSignal)
                        {
                            // If the enemy arrives while still sensing the player, it walks on
                            // straight toward the player instead of stopping.
                            m_chasePos = m_playerTransform.position;
                            m_npcUtil.MoveNpc(m_chasePos, m_walkFrontParam.m_speed, m_walkFrontParam.m_rotateSpeed, m_walkFrontParam.m_acceleration, true, 0.1f, true, false, false, 0.0f);
                            m_timer = 0.0f;
                        }

                        // 意味のないIdlingは停止
                        else
                        {
                            // Arriving with no signal ends the walk.
                            ChangeState(m_states[(int)EState.LOOK_AROUND]);
                        }
                    }
                }
                break;

            // シグナルに部屋を感知した場合
            case (int)EventId.CLOSET_KNOW_REQUEST:
                // The event cases below change state at once, whatever the UPDATE branch was
                // doing.
                ChangeState(m_states[(int)EState.HIDE_RESEARCH]);  // ドアを開けて追跡
                break;

            // シグナルにプレイヤー隠れ作業中を感知した場合
            case (int)EventId.BED_KNOW_REQUEST:
                // _CheckHideFoundSurprise chooses between the surprise variants, split by
                // m_hideObjType (CLOSET or anything else), and the plain HIDE_FOUND.
                if(_CheckHideFoundSurprise())
                {
                    if(m_hideObjType == (int)HideType.CLOSET)
                    {
                        ChangeState(m_states[(int)EState.HIDE_FOUND_SURPRISE_CLOSET]);  // 隠れ場所コロー見つける
                    }
                    else
                    {
                        ChangeState(m_states[(int)EState.HIDE_FOUND_SURPRISE_CABINET]);  // 隠れ場所カーテン見つける
                    }
                }
                else
                {
                    ChangeState(m_states[(int)EState.HIDE_FOUND]);  // 隠れ場所ドア開いて隠れ確認
                }
                break;

            // シグナルにプレイヤー発見を感知した場合
            case (int)EventId.VOMIT_START:
                ChangeState(m_states[(int)EState.VOMIT]);  // シグナルにプレイヤー発見を感知した場合
                break;

            // シグナルにプレイヤー見つかっちゃう感知した場合
            case (int)EventId.AVOID_LIGHT_REQUEST:
                ChangeState(m_states[(int)EState.AVOID_LIGHT_WAIT]);  // 見つかっちゃう
                break;

            // 追跡(Idling)
            case (int)EventId.PLAYER_DEAD_EVENT:
                // The player's death event sends the enemy to LOOK_AROUND.
                ChangeState(m_states[(int)EState.LOOK_AROUND]);
                break;

            // シグナルを無視
            case (int)EventId.COLLIDE_JOINT:
            case (int)EventId.COLLIDE_JOINT_MOVE:
            default:
                break;
        }
        return TinyFsmState.End();
    }

    /// <summary>
    /// バックステップステート
    /// </summary>
    /// <param name="fsmEvent">FSMイベント</param>
    /// <returns>遷移先のステート</returns>
    public TinyFsmState StateBackStep(TinyFsmEvent fsmEvent)
    {
        switch (fsmEvent.Signal)
        {
            // 開始処理
            case TinyFsmSignal.ENTER:
                PlayVoice((int)AfterSnapVoiceId.BACK_STEP);
                m_npcUtil.StopNpc();
                m_npcUtil.SetLookAtTarget(m_backStepLookAtTarget, 0.5f);
                m_npcUtil.SetLookAtWeights(0.0f, 1.0f, 1.0f, 1.0f, 0.1f, 0.1f, 0.5f);
                m_animator.applyRootMotion = true;
                m_animator.CrossFadeInFixedTime("BackStep", 0.25f);
                // m_stateId selects the UPDATE phase: 0 while stepping back, 1 while standing back
                // up.
                m_stateId = 0;
                break;

            // 終了処理
            case TinyFsmSignal.EXIT:
                m_npcUtil.DeleteLookAtTarget(0.5f);
                m_npcUtil.SetLookAtWeights(0.2f, 1.0f, 1.0f, 0.8f, 0.8f, 0.5f, 0.5f);
                m_animator.applyRootMotion = false;
                break;

            // 更新処理
            case TinyFsmSignal.UPDATE:
                {
                    float deltaTime = fsmEvent.GetDeltaTime;

                    // 向き(アニメーションベース)
                    Vector3 toPlayerDir = m_playerTransform.position - m_transform.position;
                    toPlayerDir.y = 0.0f;
                    Quaternion targetRot = Quaternion.LookRotation(toPlayerDir);
                    // Turning toward the player is scaled by the animator's RotateRatio parameter,
                    // so the clip decides when the enemy may rotate.
                    m_transform.rotation = Quaternion.Lerp(m_transform.rotation, targetRot, m_backStepRotateSpeed * m_animator.GetFloat("RotateRatio") * deltaTime);

                    // 通常処理
                    switch (m_stateId)
                    {
                        case 0: // バックステップ
                            // The roll happens on the first frame the BackStepToStandup transition
                            // is seen, with 10% going to DASH_JUMP; advancing m_stateId keeps it
                            // from being rolled again during the same transition.
                            if(m_animator.GetAnimatorTransitionInfo(0).IsUserName("BackStepToStandup"))
                            {
                                if (Random.value < 0.1f)
                                {
                                    ChangeState(m_states[(int)EState.DASH_JUMP]);  // 対峙_隠れステート
                                }
                                else
                                {
                                    m_stateId++;
                                }
                            }
                            break;
                        case 1: // 戻り
                            if(m_animator.GetAnimatorTransitionInfo(0).IsUserName("StandupToIdleBattle"))
                            {
                                // Here the difficulty add lowers the walk chance: with an add of
                                // 0.1, 60% WALK_FRONT and 40% CHASE_RUN.
                                if (Random.value < 0.7f - GameData.Instance.m_difficultyData[(int)PlayerData.Instance.m_difficulty].m_enemyActionProbabilityAdd)
                                {
                                    ChangeState(m_states[(int)EState.WALK_FRONT]);
                                }
                                else
                                {
                                    ChangeState(m_states[(int)EState.CHASE_RUN]);
                                }
                            }
                            break;
                    }
                } // end: 更新処理
                break;

            // シグナルを無視
            case (int)EventId.VOMIT_START:
            // VOMIT_START is ignored during a back step, so it cannot cut the move short.
            case (int)EventId.COLLIDE_JOINT:
            case (int)EventId.COLLIDE_JOINT_MOVE:
            default:
                break;
        }
        return TinyFsmState.End();
    }

    /// <summary>
    /// 怒りステート
    /// </summary>
    /// <param name="fsmEvent">FSMイベント</param>
    /// <returns>遷移先のステート</returns>
    public TinyFsmState StateRoar(TinyFsmEvent fsmEvent)
    {
        switch (fsmEvent.Signal)
        {
            // 開始処理
            case TinyFsmSignal.ENTER:
                m_npcUtil.StopNpc();
                m_npcUtil.TurnToPointByTime(m_playerTransform.position, 1.2f, Ease.OutCubic, false);
                // Unlike the post-throw roar, this one releases the look-at target on entry.
                m_npcUtil.DeleteLookAtTarget(0.25f);
                m_animator.CrossFadeInFixedTime("Roar", 0.25f);
                m_animator.CrossFadeInFixedTime("F_Roar", 0.1f, FACIAL_LAYER_ID);
                m_animator.Play("Empty", FACIAL_BREATH_LAYER_ID);
                break;

            // 終了処理
            case TinyFsmSignal.EXIT:
                m_npcUtil.DeleteLookAtTarget(0.5f);
                break;

            // 更新処理
            case TinyFsmSignal.UPDATE:
                // The general roar leads to CHASE_JUMP.
                if(m_animator.GetAnimatorTransitionInfo(0).IsUserName("RoarToIdleBattle"))
                {
                    ChangeState(m_states[(int)EState.CHASE_JUMP]);
                }
                break;

            case (int)EventId.VOMIT_START:
                ChangeState(m_states[(int)EState.VOMIT]);  // プレイヤー発見
                break;

            case (int)EventId.AVOID_LIGHT_REQUEST:
                ChangeState(m_states[(int)EState.AVOID_LIGHT_WAIT]);  // プレイヤー見つかっちゃう
                break;

            // シグナルを無視
            case (int)EventId.COLLIDE_JOINT:
            case (int)EventId.COLLIDE_JOINT_MOVE:
            default:
                break;
        }
        return TinyFsmState.End();
    }
    
    /// <summary>
    /// 嘔吐ステート
    /// </summary>
    /// <param name="fsmEvent">FSMイベント</param>
    /// <returns>遷移先のステート</returns>
    public TinyFsmState StateVomit(TinyFsmEvent fsmEvent)
    {
        switch (fsmEvent.Signal)
        {
            // 開始処理
            case TinyFsmSignal.ENTER:
                m_npcUtil.StopNpc();
                m_animator.applyRootMotion = true;
                m_animator.CrossFadeInFixedTime("Vomit", 0.5f);
                m_animator.Play("F_Vomit", FACIAL_LAYER_ID);
                m_animator.Play("Empty", FACIAL_BREATH_LAYER_ID);
                break;

            // 終了処理
            case TinyFsmSignal.EXIT:
                m_animator.applyRootMotion = false;
                // Leaving the vomit redraws m_vomitTimer between m_vomitInterval.x and
                // m_vomitInterval.y, which spaces out the next vomit.
                m_vomitTimer = Random.Range(m_vomitInterval.x, m_vomitInterval.y);
                break;

            // 更新処理
            case TinyFsmSignal.UPDATE:
                if(m_animator.GetAnimatorTransitionInfo(0).IsUserName("VomitToIdle"))
                {
                    // When the animation returns to idle, the chase switch picks CHASE_RUN;
                    // otherwise the enemy goes to IDLE.
                    if(PlayerData.Instance.m_switches[CHASE_SWITCH_ID])
                    {
                        ChangeState(m_states[(int)EState.CHASE_RUN]);  // 対峙(屈み)ステート
                    }
                    else
                    {
                        ChangeState(m_states[(int)EState.IDLE]);   // 歩きステート
                    }
                }
                break;

            // シグナルを無視
            case (int)EventId.VOMIT_START:
            // Further vomit and avoid-light requests are dropped while this animation plays.
            case (int)EventId.AVOID_LIGHT_REQUEST:
            case (int)EventId.COLLIDE_JOINT:
            case (int)EventId.COLLIDE_JOINT_MOVE:
            default:
                break;
        }
        return TinyFsmState.End();
    }

    /// <summary>
    /// 遅延お札嫌がりのためのステート
    /// </summary>
    /// <param name="fsmEvent">FSMイベント</param>
    /// <returns>遷移先のステート</returns>
    public TinyFsmState StateAvoidLightWait(TinyFsmEvent fsmEvent)
    {
        // This switch has no event cases, so every event id is ignored while waiting.
        switch (fsmEvent.Signal)
        {
            // 開始処理
            case TinyFsmSignal.ENTER:
                m_npcUtil.StopNpc();
                // The roar is played facing m_avoidLightEventObj rather than the player.
                m_npcUtil.TurnToPointByTime(m_avoidLightEventObj.transform.position, 1.2f, Ease.OutCubic, false);
                m_npcUtil.DeleteLookAtTarget(0.25f);
                m_animator.CrossFadeInFixedTime("Roar", 0.25f);
                m_animator.CrossFadeInFixedTime("F_Roar", 0.1f, FACIAL_LAYER_ID);
                m_animator.Play("Empty", FACIAL_BREATH_LAYER_ID);
                break;

            // 終了処理
            case TinyFsmSignal.EXIT:
                m_npcUtil.DeleteLookAtTarget(0.5f);
                break;

            // 更新処理
            case TinyFsmSignal.UPDATE:
                float deltaTime = fsmEvent.GetDeltaTime;
                _UpdateBreath(deltaTime, false, 1.0f);
                // The state holds while m_avoidLightReserveFlag stays set and moves to EXIT_RUN on
                // the first update where it is false; only the flag ends the wait.
                if(!m_avoidLightReserveFlag)
                {
                    ChangeState(m_states[(int)EState.EXIT_RUN]);  // お札嫌がり
                }
                break;
        }
        return TinyFsmState.End();
    }

    /// <summary>
    /// お札嫌がりステート
    /// </summary>
    /// <param name="fsmEvent">FSMイベント</param>
    /// <returns>遷移先のステート</returns>
    public TinyFsmState StateAvoidLight(TinyFsmEvent fsmEvent)
    {
        switch (fsmEvent.Signal)
        {
            // 開始処理
            case TinyFsmSignal.ENTER:
                PlayVoice((int)AfterSnapVoiceId.AVOID_LIGHT);
                m_npcUtil.StopNpc();
                m_animator.CrossFadeInFixedTime("AvoidLightBegin", 0.1f);
                m_stateId = 0;
                // m_timer limits the retreat to m_avoidLightDuration seconds.
                m_timer = m_avoidLightDuration;
                break;

            // 終了処理
            case TinyFsmSignal.EXIT:
                m_npcUtil.DeleteLookAtTarget(0.5f);
                m_npcUtil.SetLookAtWeights(0.2f, 1.0f, 1.0f, 0.8f, 0.8f, 0.5f, 0.5f);
                m_animator.applyRootMotion = false;
                break;

            // 更新処理
            case TinyFsmSignal.UPDATE:
                switch(m_stateId)
                {
                    case 0: // AvoidLight移動
                        // The direction to the light object is flattened and normalized; the move
                        // uses its negation, so the enemy backs away.
                        Vector3 avoidLightDir = m_avoidLightEventObj.transform.position - m_transform.position;
                        avoidLightDir.y = 0;
                        avoidLightDir.Normalize();
                        float deltaTime = fsmEvent.GetDeltaTime;
                        // The second term pushes the controller down by |gravity.y| × delta each
                        // frame; with gravity at −9.81 and a delta of 0.02 that is about 0.196 m
                        // per frame, a constant speed rather than an accelerating fall.
                        m_controller.Move(avoidLightDir * -m_avoidLightSpeed * deltaTime + Vector3.down * -Physics.gravity.y * deltaTime);
                        // The rotation aims along the direction to the object itself, so the enemy
                        // keeps facing it while moving away.
                        Quaternion rotate = Quaternion.LookRotation(avoidLightDir);
                        m_transform.rotation = Quaternion.Lerp(m_transform.rotation, rotate, m_avoidLightRotateSpeed * deltaTime);
                        m_timer -= deltaTime;
                        // The retreat ends when the duration runs out or the reserve flag drops,
                        // whichever comes first.
                        if(m_timer < 0.0f || !m_avoidLightReserveFlag)
                        {
                            m_stateId++;
                        }
                        break;

                    // Phase 1 lasts one update: it sets up the back-step clip with root motion and
                    // a fixed look-at target, then advances.
                    case 1:
                        m_npcUtil.SetLookAtTarget(m_backStepLookAtTarget, 0.5f);
                        m_npcUtil.SetLookAtWeights(0.0f, 1.0f, 1.0f, 1.0f, 0.1f, 0.1f, 0.5f);
                        m_animator.applyRootMotion = true;
                        m_animator.CrossFadeInFixedTime("BackStep", 0.25f);
                        m_stateId++;
                        break;

                    case 2:
                        // Phase 2 waits for the same StandupToIdleBattle transition as
                        // StateBackStep, sets the escape-success switch and leaves through
                        // EXIT_RUN; EXIT restores the common look-at weights and turns root motion
                        // off.
                        if(m_animator.GetAnimatorTransitionInfo(0).IsUserName("StandupToIdleBattle"))
                        {
                            if (!PlayerData.Instance.m_switches[ESCAPE_SUCCESS_ONCE_SWITCH_ID])
                            {
                                PlayerData.Instance.m_switches[ESCAPE_SUCCESS_ONCE_SWITCH_ID] = true;
                            }
                            ChangeState(m_states[(int)EState.EXIT_RUN]);
                        }
                        break;
                }
                break;
        }
        return TinyFsmState.End();
    }
}
