/*
 * Runs the enemy's per-frame bookkeeping and the first group of its state-machine handlers. Update
 * writes distance and height to PlayerData and scales audio by height. It also aims the sight
 * sensor and turns player death, visibility and hiding, plus its own timers, into user events
 * dispatched to m_fsmBehavior. The state handlers react to those events and to the ENTER, UPDATE,
 * EXIT and STOP signals. They switch states only through ChangeState, which records m_prevState so
 * later handlers can branch on where the enemy came from. Timers such as m_detectSightTimer,
 * m_outSightTimer and m_hideEndTimer are counted down in Update but set in the handlers, while
 * LateUpdate and FixedUpdate add pause pose-locking and state-dependent door checks.
 */
using System;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Events;
using UnityEngine.Rendering;
using UnityEngine.Rendering.HighDefinition;
using UnityEngine.SceneManagement;
using DG.Tweening;


public partial class AIEnemy : MonoBehaviour
{
    /// <summary>
    /// The distance and height values are written to PlayerData before any event is dispatched
    /// further down, so the order of these blocks matters to handlers that read
    /// SQR_DISTANCE_VARIABLE_ID.
    /// </summary>
    private void Update()
    {
        var state = m_fsmBehavior.GetCurrentState();
        // No sensing, timers or effects run while the enemy is inactive, initialising or hidden;
        // FixedUpdate uses the same three-state guard.
        if (state == m_states[(int)EState.INACTIVE] ||
            state == m_states[(int)EState.INIT] ||
            state == m_states[(int)EState.HIDE])
        {
            return;
        }

        // 視線以外の更新
        var delta = Time.deltaTime;

        // 9999 is the far-away value kept whenever the current state is not in the list below (for
        // example CONTACT or ATTACK), so near-distance checks against m_enemyNearSightSqrDistance
        // stay false unless that threshold is at least as large.
        float sqrDistance = 9999.0f;
        if (state == m_states[(int)EState.IDLE] ||
            state == m_states[(int)EState.LOOK_AROUND] ||
            state == m_states[(int)EState.PATROL] ||
            state == m_states[(int)EState.PATROL_TURN_LEFT] ||
            state == m_states[(int)EState.PATROL_TURN_RIGHT] ||
            state == m_states[(int)EState.PATROL_LOOK_BACK] ||
            state == m_states[(int)EState.SIGHT_DETECT] ||
            state == m_states[(int)EState.SOUND_DETECT] ||
            state == m_states[(int)EState.CHASE_RUN] ||
            state == m_states[(int)EState.THROW_ATTACK] ||
            state == m_states[(int)EState.VOMIT] ||
            state == m_states[(int)EState.HIDE_RESEARCH] ||
            state == m_states[(int)EState.HIDE_FOUND] ||
            state == m_states[(int)EState.ENTER] ||
            state == m_states[(int)EState.EXIT])
        {
            sqrDistance = m_transform.position.SqrDistance(m_playerTransform.position);
        }
        // Written on every active frame, including the 9999 value, so PlayerData never keeps an
        // old real distance once the enemy moves to an unlisted state; StateHide writes 9999
        // itself because this method returns early in HIDE.
        SingletonMonoBehaviour<PlayerData>.Instance.m_variables_float[SQR_DISTANCE_VARIABLE_ID] = sqrDistance;

        // Only the vertical gap is used, as an absolute value, so the enemy being above or below
        // the player counts the same; it is published to PlayerData and also drives the volume
        // scaling.
        float heightDif = Mathf.Abs(m_transform.position.y - m_playerTransform.position.y);

        float heightPercent = MathExtension.Percentile(heightDif, m_volumeFixHeight.x, m_volumeFixHeight.y);
        // Mathf.Lerp clamps its t to 0–1, so whatever heightPercent comes out as, m_volumeRate
        // stays between m_volumeFixRate.x and m_volumeFixRate.y; for example, rates (1, 0.3) with
        // heightPercent 0.5 give 0.65.
        var rate = Mathf.Lerp(m_volumeFixRate.x, m_volumeFixRate.y, heightPercent);
        m_volumeRate = rate;

        SingletonMonoBehaviour<PlayerData>.Instance.m_variables_float[HEIGHT_DIFFERENCE_VARIABLE_ID] = heightDif;

        m_audioPlayer.SetVolumeRate(m_volumeRate);
        // The same rate goes to the voice player and to every footstep player, so all enemy sounds
        // scale together with the height gap.
        foreach (var x in m_footstepPlayers) { x.SetVolumeRate(m_volumeRate); }

        // The sight sensor aims at one target while looking around, looking back or shouting in
        // CONTACT, and at a second target in SIGHT_DETECT; every other state snaps it back to the
        // body's forward direction.
        if (state == m_states[(int)EState.LOOK_AROUND] ||
            state == m_states[(int)EState.PATROL_LOOK_BACK] ||
            (m_isShouting && state == m_states[(int)EState.CONTACT]))
        {
            var lookPosition = m_sightSensorTarget.position;
            // Copying the sensor's own height into the target flattens the look direction, so
            // LookAt only yaws the sensor and never tilts it up or down.
            lookPosition.y = m_sightSensor.transform.position.y;
            m_sightSensor.transform.LookAt(lookPosition);
        }
        else if (state == m_states[(int)EState.SIGHT_DETECT])
        {
            var lookPosition = m_sightSensorTarget2.position;
            lookPosition.y = m_sightSensor.transform.position.y;
            m_sightSensor.transform.LookAt(lookPosition);
        }
        else
        {
            // Resetting to identity every frame keeps a rotation set during a look state from
            // carrying into patrol or chase.
            m_sightSensor.transform.localRotation = Quaternion.identity;
        }

        // タイマー更新
        {
            // The three branches are exclusive and checked in priority order: player death first,
            // then a pending light-avoid request, then the sight and hiding checks.
            if (SingletonMonoBehaviour<TemporaryData>.Instance.m_playerControl.IsDead())
            {
                var ev = TinyFsmEvent.CreateUserEvent((int)EventId.PLAYER_DEAD_EVENT);
                m_fsmBehavior.Dispatch(ev);
            }
            else if (m_avoidLightReserveFlag)
            {
                // m_avoidLightReserveFlag is not cleared here, so the request is dispatched again
                // each frame while the flag stays set and the player is alive.
                var ev = TinyFsmEvent.CreateUserEvent((int)EventId.AVOID_LIGHT_REQUEST);
                m_fsmBehavior.Dispatch(ev);
            }
            else
            {
                // While the player hides, sight is reported without the blackout check used in the
                // normal branch. None of the sight timers, the chase position or the vomit timer
                // change.
                if (SingletonMonoBehaviour<PlayerData>.Instance.m_switches[PLAYER_HIDE_SWITCH_ID])
                {
                    if (CheckInsight() >= 1)
                    {
                        var ev = TinyFsmEvent.CreateUserEvent((int)EventId.INSIGHT_START);
                        m_fsmBehavior.Dispatch(ev);
                    }

                    // 0 sends CLOSET_KNOW_REQUEST, 1 sends BED_KNOW_REQUEST, and any other id,
                    // including the -1 reset value, sends nothing. The request repeats every frame
                    // the id is held and can follow an INSIGHT_START in the same frame. Of the
                    // handlers here, only StateLookAround acts on either, and only on
                    // BED_KNOW_REQUEST.
                    switch (m_hideStateId)
                    {
                        case 0:
                            {
                                var ev = TinyFsmEvent.CreateUserEvent((int)EventId.CLOSET_KNOW_REQUEST);
                                m_fsmBehavior.Dispatch(ev);
                                break;
                            }

                        case 1:
                            {
                                var ev = TinyFsmEvent.CreateUserEvent((int)EventId.BED_KNOW_REQUEST);
                                m_fsmBehavior.Dispatch(ev);
                                break;
                            }

                        default:
                            break;
                    }
                }
                else
                {
                    // 過去のイベント結果が残り続けないよう通常に戻した時に必ずリセット
                    m_hideStateId = -1;

                    if (CheckInsight() >= 1)
                    {
                        // Each frame of sight refills the out-of-sight grace timer from the
                        // difficulty table, so it only starts running down once sight is lost.
                        m_outSightTimer = SingletonMonoBehaviour<GameData>.Instance.m_difficultyData[(int)SingletonMonoBehaviour<PlayerData>.Instance.m_difficulty].m_enemyOutSightTime;
                        // m_detectSightTimer counts down only while the player is seen.
                        // StateLookAround sets it to 0.3 on entry and ignores non-hiding
                        // INSIGHT_START until it drops below zero, so about 0.3 s of sight must
                        // build up before it reacts.
                        m_detectSightTimer -= delta;

                        // The player's feet and the camera position are stored as the point to
                        // investigate, the same pair the INSIGHT_START handlers record before
                        // going to SIGHT_DETECT.
                        m_soundDetectPos = m_playerTransform.position;
                        m_soundDetectTransform.position = Camera.main.transform.position;

                        // 再びロストした時用に最後見た場所を更新し続ける
                        m_chasePos = m_playerTransform.position;

                        // During a scene-change blackout the timers and positions above still
                        // update, but no INSIGHT_START is sent, so no state reacts to the
                        // sighting.
                        if (!SingletonMonoBehaviour<TemporaryData>.Instance.m_isChangeSceneBlackOut)
                        {
                            var ev = TinyFsmEvent.CreateUserEvent((int)EventId.INSIGHT_START);
                            m_fsmBehavior.Dispatch(ev);
                        }
                    }
                    else
                    {
                        // After sight is lost, m_chasePos keeps following the player until
                        // m_outSightTimer runs out. With an out-sight time of 1.5 s, for example,
                        // the last known position stays exact for 1.5 s of unseen movement and
                        // then freezes.
                        if (m_outSightTimer > 0.0f)
                        {
                            m_outSightTimer -= delta;
                            m_chasePos = m_playerTransform.position;
                        }
                    }

                    // The vomit countdown runs only while the player is not hiding. Once it is
                    // negative, VOMIT_START is dispatched every frame until m_vomitTimer is set
                    // again; StateInit sets it from m_vomitInterval, and StateIdle is the handler
                    // here that acts on it.
                    m_vomitTimer -= delta;
                    if (m_vomitTimer < 0.0f)
                    {
                        var ev = TinyFsmEvent.CreateUserEvent((int)EventId.VOMIT_START);
                        m_fsmBehavior.Dispatch(ev);
                    }
                }
            }

            // While the chase switch is on, an optional debug object marks m_chasePos and
            // m_chaseDuration accumulates chase time.
            if (SingletonMonoBehaviour<PlayerData>.Instance.m_switches[CHASE_SWITCH_ID])
            {
                if (m_dbgChasePosObj) { m_dbgChasePosObj.transform.position = m_chasePos; }

                m_chaseDuration += delta;
            }

            // The recovery check runs in every active state, whatever the current behaviour.
            if (m_transform.position.y < RECOVERY_HEIGHT)
            {
                _RecoveryPosition();
            }

            // 叫び
            if (m_isShouting && CheckInsight() >= 1)
            {
                // The shout effect builds only while shouting with the player in sight;
                // m_shoutTimer feeds both this ramp and the fade-out branch below.
                m_shoutTimer += delta;
                var percent = MathExtension.Percentile(m_shoutTimer, 0.0f, 0.1f);

                // With percent at 1, the blur intensity is 0.4 plus a 0.1 sine wobble (0.3 to 0.5)
                // and the radius 0.9 plus 0.1 (0.8 to 1.0); the wobble is also scaled by percent,
                // so it grows in with the effect.
                var intensity = Mathf.Lerp(0.0f, 0.4f, percent) + Mathf.Sin(m_shoutTimer * 75.0f) * 0.1f * percent;
                var radius = Mathf.Lerp(0.0f, 0.9f, percent) + Mathf.Sin(m_shoutTimer * 100.0f) * 0.1f * percent;
                m_radialBlur.intensity.value = intensity;
                m_radialBlur.radius.value = radius;
                m_motionBlur.intensity.value = Mathf.Lerp(1.0f, 20.0f, percent);

                // Grass scale reaches 30 at full strength, and Mathf.Max keeps it at 0.1 or more
                // so the object never collapses to zero scale.
                m_shoutGrassInteraction.transform.localScale = Vector3.one * Mathf.Max(30.0f * percent, 0.1f);
            }
            else if (m_shoutVolume.gameObject.activeSelf)
            {
                // Once shouting stops or sight is lost, the effect fades while m_shoutVolume is
                // still active. Each frame Lerp moves the current values toward rest by percent,
                // so the fade speeds up as percent grows.
                m_shoutTimer += delta;
                var percent = MathExtension.Percentile(m_shoutTimer, 0.0f, 2.0f);
                m_radialBlur.intensity.value = Mathf.Lerp(m_radialBlur.intensity.value, 0.0f, percent);
                m_radialBlur.radius.value = Mathf.Lerp(m_radialBlur.radius.value, 0.0f, percent);
                m_motionBlur.intensity.value = Mathf.Lerp(m_motionBlur.intensity.value, 1.0f, percent);

                // Grass scale runs the other way here, from 30 at percent 0 down to the 0.1 floor
                // at percent 1.
                m_shoutGrassInteraction.transform.localScale = Vector3.one * Mathf.Max(30.0f * (1.0f - percent), 0.1f);

                // At percent 1 the values snap to exact rest (blur 0, motion blur 1) and the
                // volume and grass objects are disabled, which also stops this branch from running
                // on later frames.
                if (percent >= 1.0f)
                {
                    m_radialBlur.intensity.value = 0.0f;
                    m_radialBlur.radius.value = 0.0f;
                    m_motionBlur.intensity.value = 1.0f;
                    m_shoutVolume.gameObject.SetActive(false);

                    m_shoutGrassInteraction.SetActive(false);
                }
            }

            // 瞬き
            m_blinkTimer -= delta;
            if (m_blinkTimer < 0.0f)
            {
                // The next interval is drawn before the checks, so a blink skipped because the
                // facial layer is busy waits a whole new interval instead of retrying next frame.
                m_blinkTimer = UnityEngine.Random.Range(m_blinkInterval.x, m_blinkInterval.y);
                if (!m_animator.IsInTransition(FACIAL_BLINK_LAYER_ID))
                {
                    // A blink starts only from the facial layer's "Empty" state, so a blink
                    // already playing is never restarted.
                    if (m_animator.GetCurrentAnimatorStateInfo(FACIAL_BLINK_LAYER_ID).IsName("Empty"))
                    {
                        m_animator.CrossFadeInFixedTime("F_Blink", 0.05f, FACIAL_BLINK_LAYER_ID);
                    }
                }
            }

            // ハイド状態から明けて、距離的に問題ないにも関わらずすぐクローゼットに入らないように
            if (m_hideEndTimer >= 0.0f)
            {
                // The timer counts down only while it is non-negative, so it settles just below
                // zero; StateLookAround sets it to HIDE_AFTER_ACTION_LIMIT_TIME when a chase after
                // a hiding player is given up.
                m_hideEndTimer -= delta;
            }
        }
    }

    /// <summary>
    /// LateUpdate runs after Update and animation, so the stored pose is each frame's final one;
    /// while the time scale is zero the transform is forced back to it, undoing any movement
    /// applied during the pause.
    /// </summary>
    private void LateUpdate()
    {
        if (Mathf.Approximately(Time.timeScale, 0.0f))
        {
            // ポーズ中はポジション操作をなしに
            m_transform.SetPositionAndRotation(m_prevPosition, m_prevRotation);
            return;
        }
        // The pose is recorded only while time runs, so the pose restored during a pause is the
        // last one from before the pause.
        m_prevPosition = m_transform.position;
        m_prevRotation = m_transform.rotation;
    }

    /// <summary>
    /// Door checks run at the physics rate. Patrol, chase run, chase jump and EXIT sub-state 3 pass
    /// 0.5, while the attack and hide-search states and EXIT sub-state 5 pass 1.0. Every other
    /// state, including the other EXIT sub-states, skips the check.
    /// </summary>
    private void FixedUpdate()
    {
        var state = m_fsmBehavior.GetCurrentState();
        if (state == m_states[(int)EState.INACTIVE] ||
            state == m_states[(int)EState.INIT] ||
            state == m_states[(int)EState.HIDE])
        {
            return;
        }

        // ドアチェック
        if (state == m_states[(int)EState.PATROL] ||
            state == m_states[(int)EState.CHASE_RUN])
        {
            _CheckOpenDoor(0.5f);
        }
        else if (state == m_states[(int)EState.CHASE_JUMP] ||
                 (state == m_states[(int)EState.EXIT] && m_stateId == 3))
        {
            _CheckOpenDoor(0.5f);
        }
        else if (
                 state == m_states[(int)EState.DASH_JUMP] ||
                 state == m_states[(int)EState.ATTACK] ||
                 state == m_states[(int)EState.THROW_ATTACK] ||
                 state == m_states[(int)EState.HIDE_RESEARCH] ||
                 state == m_states[(int)EState.HIDE_FOUND] ||
                 (state == m_states[(int)EState.EXIT] && m_stateId == 5) ||
                 state == m_states[(int)EState.JUMP_ATTACK])
        {
            _CheckOpenDoor(1.0f);
        }
    }

    /// <summary>
    /// The previous state is recorded before the switch, so m_prevState holds the state that was
    /// current just before it; StateLookAround branches on it. When a handler calls this, the
    /// recorded state is that handler's own state, and without an FSM behaviour not even the record
    /// happens.
    /// </summary>
    public void ChangeState(TinyFsmState nextState)
    {
        if (m_fsmBehavior != null)
        {
            m_prevState = m_fsmBehavior.GetCurrentState();

            m_fsmBehavior.ChangeState(nextState);
        }
    }

    /// <summary>
    /// ENTER only clears the chase switch and the tension counters. UPDATE waits out any
    /// scene-change blackout, then places the enemy from saved PlayerData values and picks its
    /// first real state.
    /// </summary>
    public TinyFsmState StateInit(TinyFsmEvent fsmEvent)
    {
        switch (fsmEvent.Signal)
        {
            case TinyFsmSignal.ENTER:
                {
                    SingletonMonoBehaviour<PlayerData>.Instance.m_switches[CHASE_SWITCH_ID] = false;
                    // 警戒度はリフレッシュ
                    SingletonMonoBehaviour<PlayerData>.Instance.m_variables_int[TENSION_BGM_COUNT_VARIABLE_ID] = 0;
                    SingletonMonoBehaviour<PlayerData>.Instance.m_variables_int[TENSION_BGM_DENY_COUNT_VARIABLE_ID] = 0;
                }
                break;

            case TinyFsmSignal.UPDATE:
                {
                    if (!SingletonMonoBehaviour<TemporaryData>.Instance.m_isChangeSceneBlackOut)
                    {
                        // 色々セットアップしてIdleかInactiveへ移行
                        m_lookBackTimer = UnityEngine.Random.Range(m_lookBackInterval.x, m_lookBackInterval.y);
                        // These three timers are randomised on every init, whether or not the
                        // enemy exists in the level.
                        m_vomitTimer = UnityEngine.Random.Range(m_vomitInterval.x, m_vomitInterval.y);
                        m_callTimer = UnityEngine.Random.Range(m_voiceCallInterval.x, m_voiceCallInterval.y);

                        // EXIST_SWITCH_ID decides whether the enemy is present at all. When it is
                        // off the enemy goes to INACTIVE; when it is on, the saved pose, patrol
                        // position and footstep type are restored.
                        if (SingletonMonoBehaviour<PlayerData>.Instance.m_switches[EXIST_SWITCH_ID])
                        {
                            _SetVisible(true);
                            if (SingletonMonoBehaviour<PlayerData>.Instance.m_variables_int[CHICK_STATE_VARIABLE_ID] == (int)CMN.CHICK_VAR.CHILD_ON_ENEMY)
                            {
                                m_chickObj.SetActive(true);
                            }

                            m_bonusContentsManager.UpdateBonusContents();

                            m_transform.position = SingletonMonoBehaviour<PlayerData>.Instance.m_enemyPos;
                            m_transform.rotation = Quaternion.Euler(0.0f, SingletonMonoBehaviour<PlayerData>.Instance.m_enemyRot, 0.0f);
                            m_patrolGroupId = SingletonMonoBehaviour<PlayerData>.Instance.m_enemyPatrolGroupId;
                            m_patrolPointId = SingletonMonoBehaviour<PlayerData>.Instance.m_enemyPatrolPointId;
                            // The previous patrol ids restart at 0 instead of being restored.
                            m_patrolGroupIdPrev = 0;
                            m_patrolPointIdPrev = 0;

                            foreach (var x in m_footstepPlayers) { x.SetFootstepId(SingletonMonoBehaviour<PlayerData>.Instance.m_enemyFootstepId); }

                            // If the saved position is not on the NavMesh within one agent radius,
                            // the enemy falls back to the first point of patrol group 0, so that
                            // group needs at least one point.
                            if (!NavMesh.SamplePosition(m_transform.position, out m_hit, m_npcUtil.GetNavMeshAgent().radius, NavMesh.AllAreas))
                            {
                                m_patrolGroupId = 0;
                                m_patrolPointId = 0;
                                m_transform.position = m_patrolGroups[0].m_points[0].m_point.position;
                            }

                            // The patrol direction is a fresh coin flip on each init.
                            m_patrolReverseFlag = (UnityEngine.Random.value < 0.5f ? true : false);

                            // イベントモードによって敵の初期行動を変える
                            var mode = SingletonMonoBehaviour<PlayerData>.Instance.m_variables_int[EVENT_MODE_VARIABLE_ID];
                            // Any event mode other than the two step-in modes starts the normal
                            // IDLE behaviour.
                            if (mode == (int)e_EventMode.StepInRoom)
                            {
                                // イベント1の時はシャワー待機行動
                                ChangeState(m_states[(int)EState.EVENT_IDLE]);
                            }
                            else if (mode == (int)e_EventMode.StepInRoom_CanNotice)
                            {
                                // イベント2の時は庭待機行動
                                ChangeState(m_states[(int)EState.EVENT_IDLE_CAN_NOTICE]);
                            }
                            else
                            {
                                ChangeState(m_states[(int)EState.IDLE]);
                            }
                        }
                        else
                        {
                            ChangeState(m_states[(int)EState.INACTIVE]);
                        }
                    }
                }
                break;

            case TinyFsmSignal.EXIT:
                break;
        }

        return TinyFsmState.End();
    }

    /// <summary>
    /// ENTER disables the agent, character controller and animator, and EXIT turns them back on, so
    /// INACTIVE does no per-frame work; Update and FixedUpdate also return early in this state.
    /// </summary>
    public TinyFsmState StateInactive(TinyFsmEvent fsmEvent)
    {
        switch (fsmEvent.Signal)
        {
            case TinyFsmSignal.ENTER:
                {
                    // 諸々の処理を停止
                    m_npcUtil.StopNpc();
                    m_npcUtil.GetNavMeshAgent().enabled = false;
                    m_controller.enabled = false;
                    m_animator.enabled = false;
                    _SetVisible(false);
                    // The chick is hidden on ENTER in every case, but EXIT shows it again only
                    // when the chick variable is CHILD_ON_ENEMY.
                    m_chickObj.SetActive(false);
                }
                break;

            case TinyFsmSignal.EXIT:
                {
                    // 諸々の処理を再開
                    m_npcUtil.GetNavMeshAgent().enabled = true;
                    m_controller.enabled = true;
                    m_animator.enabled = true;
                    _SetVisible(true);
                    // The PlayerData singleton is checked before use here, unlike in ENTER.
                    if (SingletonMonoBehaviour<PlayerData>.Instance)
                    {
                        if (SingletonMonoBehaviour<PlayerData>.Instance.m_variables_int[CHICK_STATE_VARIABLE_ID] == (int)CMN.CHICK_VAR.CHILD_ON_ENEMY)
                        {
                            m_chickObj.SetActive(true);
                        }
                    }
                }
                break;

            case TinyFsmSignal.STOP:
                break;
        }

        return TinyFsmState.End();
    }

    /// <summary>
    /// HIDE keeps the enemy out of the level until it appears. ENTER removes it and writes far-away
    /// values, UPDATE counts the shared appear timer down while appearing is permitted, and a value
    /// below zero moves it to ENTER.
    /// </summary>
    public TinyFsmState StateHide(TinyFsmEvent fsmEvent)
    {
        switch (fsmEvent.Signal)
        {
            case TinyFsmSignal.ENTER:
                {
                    SingletonMonoBehaviour<PlayerData>.Instance.m_switches[CHASE_SWITCH_ID] = false;
                    SingletonMonoBehaviour<PlayerData>.Instance.m_switches[EXIST_SWITCH_ID] = false;
                    // Update returns early in HIDE, so these are the values PlayerData keeps for
                    // as long as the enemy stays hidden.
                    SingletonMonoBehaviour<PlayerData>.Instance.m_variables_float[SQR_DISTANCE_VARIABLE_ID] = 9999.0f;
                    SingletonMonoBehaviour<PlayerData>.Instance.m_variables_float[HEIGHT_DIFFERENCE_VARIABLE_ID] = 0.0f;

                    m_npcUtil.StopNpc();
                    m_npcUtil.GetNavMeshAgent().enabled = false;
                    m_controller.enabled = false;
                    m_animator.enabled = false;
                    // Rebind returns the animator to its default state and Update(0) applies that
                    // at once, so the disabled, hidden model keeps no pose from earlier behaviour.
                    m_animator.Rebind();
                    m_animator.Update(0.0f);
                    m_animator.SetBool("OnBattle", false);
                    _SetVisible(false);
                    m_chickObj.SetActive(false);

                    m_bonusContentsManager.ResetBonusContents();

                    // A timer still above zero is kept, so a countdown already in progress carries
                    // over, and only a used-up timer is redrawn. With m_enterInterval (20, 40) and
                    // a rate of 0.5, for example, the new delay falls between 10 and 20 seconds.
                    if (SingletonMonoBehaviour<PlayerData>.Instance.m_variables_float[APPEAR_TIMER_VARIABLE_ID] <= 0.0f)
                    {
                        SingletonMonoBehaviour<PlayerData>.Instance.m_variables_float[APPEAR_TIMER_VARIABLE_ID]
                            = UnityEngine.Random.Range(m_enterInterval.x, m_enterInterval.y) * SingletonMonoBehaviour<GameData>.Instance.m_difficultyData[(int)SingletonMonoBehaviour<PlayerData>.Instance.m_difficulty].m_enemyEnterIntervalRate;
                    }
                }
                break;

            case TinyFsmSignal.EXIT:
                {
                    // The look-back timer is redrawn on leaving HIDE, so each appearance starts
                    // with a fresh interval.
                    m_lookBackTimer = UnityEngine.Random.Range(m_lookBackInterval.x, m_lookBackInterval.y);

                    m_npcUtil.GetNavMeshAgent().enabled = true;
                    m_controller.enabled = true;
                    m_animator.enabled = true;
                    _SetVisible(true);
                    if (SingletonMonoBehaviour<PlayerData>.Instance)
                    {
                        if (SingletonMonoBehaviour<PlayerData>.Instance.m_variables_int[CHICK_STATE_VARIABLE_ID] == (int)CMN.CHICK_VAR.CHILD_ON_ENEMY)
                        {
                            m_chickObj.SetActive(true);
                        }
                    }

                    m_bonusContentsManager.UpdateBonusContents();
                }
                break;

            case TinyFsmSignal.UPDATE:
                {
                    // 未発見状態。ギミックで出現フラグが立っているならタイマー更新
                    if (SingletonMonoBehaviour<PlayerData>.Instance.m_switches[APPEAR_PERMIT_SWITCH_ID])
                    {
                        // The countdown uses the event's delta time, and while the permit switch
                        // is off the timer holds its value.
                        SingletonMonoBehaviour<PlayerData>.Instance.m_variables_float[APPEAR_TIMER_VARIABLE_ID] -= fsmEvent.GetDeltaTime;
                        if (SingletonMonoBehaviour<PlayerData>.Instance.m_variables_float[APPEAR_TIMER_VARIABLE_ID] < 0.0f)
                        {
                            ChangeState(m_states[(int)EState.ENTER]);
                        }
                    }
                }
                break;
        }

        return TinyFsmState.End();
    }

    /// <summary>
    /// The enemy stands idle on its route for a random time, then either looks around or turns
    /// toward or walks to the current patrol point. Sight events become contact, investigation or
    /// hiding-spot checks.
    /// </summary>
    public TinyFsmState StateIdle(TinyFsmEvent fsmEvent)
    {
        switch (fsmEvent.Signal)
        {
            case TinyFsmSignal.ENTER:
                {
                    // プレイヤー追跡判定
                    SingletonMonoBehaviour<PlayerData>.Instance.m_switches[CHASE_SWITCH_ID] = false;
                    SingletonMonoBehaviour<PlayerData>.Instance.m_switches[EXIST_SWITCH_ID] = true;
                    m_fovCollider.Length = SingletonMonoBehaviour<GameData>.Instance.m_difficultyData[(int)SingletonMonoBehaviour<PlayerData>.Instance.m_difficulty].m_enemySightLength;
                    m_rangeSensor.gameObject.SetActive(true);
                    m_chaseRangeSensor.gameObject.SetActive(false);

                    m_animator.SetBool("OnBattle", false);
                    m_timer = UnityEngine.Random.Range(m_idleTime.x, m_idleTime.y);
                    // Arriving from the Land animation sets m_enterFlag and zeroes the timer, so
                    // the first UPDATE decides at once. If LOOK_AROUND is picked, the flag makes
                    // it play only a short LookBack, and the patrol path clears it.
                    if (m_animator.GetCurrentAnimatorStateInfo(0).IsName("Land"))
                    {
                        m_enterFlag = true;
                        m_timer = 0.0f;
                    }
                    else
                    {
                        const float animTransTime = 0.5f;
                        m_npcUtil.StopNpc();
                        // A path to the current patrol point is prepared here, so the later turn
                        // choice can aim along it when the agent has a path.
                        m_npcUtil.GeneratePath(m_patrolGroups[m_patrolGroupId].m_points[m_patrolPointId].m_point.position);
                        // Crossfading only when the current state is not tagged Idle avoids
                        // restarting an idle loop that is already playing.
                        if (!m_animator.GetCurrentAnimatorStateInfo(0).IsTag("Idle"))
                        {
                            m_animator.CrossFadeInFixedTime("Idle", animTransTime);
                        }
                    }
                }
                break;

            case TinyFsmSignal.UPDATE:
                {
                    var delta = fsmEvent.GetDeltaTime;

                    _UpdateBreath(delta, true, 1.0f);

                    m_timer -= delta;
                    if (m_timer < 0.0f)
                    {
                        // Half the time the enemy looks around first; otherwise it turns toward or
                        // walks along its route.
                        if (UnityEngine.Random.value < 0.5f)
                        {
                            ChangeState(m_states[(int)EState.LOOK_AROUND]);
                        }
                        else
                        {
                            m_enterFlag = false;

                            // パトロール状態を調べて動きを変える
                            bool calcPath = m_npcUtil.GetNavMeshAgent().hasPath;
                            // A result of 0 from _IsNeedTurn(45.0f, ...) leads to a left turn, 1
                            // to a right turn, and anything else to PATROL. The target is the
                            // agent's next path position when it has a path, or the patrol point
                            // itself otherwise.
                            int turn = _IsNeedTurn(45.0f, calcPath ? m_npcUtil.GetMoveNextPosition() : m_patrolGroups[m_patrolGroupId].m_points[m_patrolPointId].m_point.position);
                            if (turn == 0)
                            {
                                ChangeState(m_states[(int)EState.PATROL_TURN_LEFT]);
                            }
                            else if (turn == 1)
                            {
                                ChangeState(m_states[(int)EState.PATROL_TURN_RIGHT]);
                            }
                            else
                            {
                                ChangeState(m_states[(int)EState.PATROL]);
                            }
                        }
                    }
                }
                break;

            case (int)EventId.INSIGHT_START:
                {
                    // The insight level is read again here. In these handlers, levels 2 and up
                    // lead to the stronger reactions (HIDE_FOUND, CONTACT) and lower levels lead
                    // to investigation.
                    var inSightLv = CheckInsight();
                    if (SingletonMonoBehaviour<PlayerData>.Instance.m_switches[PLAYER_HIDE_SWITCH_ID])
                    {
                        // A hiding player is only examined within the near-sight distance for the
                        // current difficulty; farther away the event is ignored and the enemy
                        // stays idle.
                        if (SingletonMonoBehaviour<PlayerData>.Instance.m_variables_float[SQR_DISTANCE_VARIABLE_ID] <= SingletonMonoBehaviour<GameData>.Instance.m_difficultyData[(int)SingletonMonoBehaviour<PlayerData>.Instance.m_difficulty].m_enemyNearSightSqrDistance)
                        {
                            if (inSightLv >= 2)
                            {
                                ChangeState(m_states[(int)EState.HIDE_FOUND]);
                            }
                            else
                            {
                                ChangeState(m_states[(int)EState.HIDE_RESEARCH]);
                            }
                        }
                    }
                    else
                    {
                        // Contact needs both level 2 or higher and near distance. A level-2
                        // sighting beyond the near distance and a level-1 sighting close by both
                        // go to SIGHT_DETECT instead.
                        if (inSightLv >= 2 && SingletonMonoBehaviour<PlayerData>.Instance.m_variables_float[SQR_DISTANCE_VARIABLE_ID] <= SingletonMonoBehaviour<GameData>.Instance.m_difficultyData[(int)SingletonMonoBehaviour<PlayerData>.Instance.m_difficulty].m_enemyNearSightSqrDistance)
                        {
                            ChangeState(m_states[(int)EState.CONTACT]);
                        }
                        else
                        {
                            // 認識はするが死角に入れば音による調査に移行する
                            m_detectSightTimer = SingletonMonoBehaviour<GameData>.Instance.m_difficultyData[(int)SingletonMonoBehaviour<PlayerData>.Instance.m_difficulty].m_enemyFarSightDetectTime;

                            // The far-sight time loaded into m_detectSightTimer just before this
                            // is then counted down by Update while the player stays visible.
                            m_soundDetectPos = m_playerTransform.position;
                            m_soundDetectTransform.position = Camera.main.transform.position;
                            ChangeState(m_states[(int)EState.SIGHT_DETECT]);
                        }
                    }
                }
                break;

            case (int)EventId.VOMIT_START:
                {
                    ChangeState(m_states[(int)EState.VOMIT]);
                }
                break;

            case (int)EventId.AVOID_LIGHT_REQUEST:
                {
                    ChangeState(m_states[(int)EState.AVOID_LIGHT_WAIT]);
                }
                break;

            case TinyFsmSignal.EXIT:
                break;

            case TinyFsmSignal.STOP:
                break;
        }

        return TinyFsmState.End();
    }

    /// <summary>
    /// The enemy plays a LookBack or LookAround clip with root motion. Once the animator is back in
    /// Idle and a short random wait has passed, it either resolves a chase (escape or give up) or
    /// returns to patrolling. Sight events can interrupt this at any point.
    /// </summary>
    public TinyFsmState StateLookAround(TinyFsmEvent fsmEvent)
    {
        const float animTransTime = 0.3f;

        switch (fsmEvent.Signal)
        {
            case TinyFsmSignal.ENTER:
                {
                    // プレイヤー追跡判定
                    m_fovCollider.Length = SingletonMonoBehaviour<GameData>.Instance.m_difficultyData[(int)SingletonMonoBehaviour<PlayerData>.Instance.m_difficulty].m_enemySightLength;

                    m_npcUtil.StopNpc();
                    // During a chase of a hiding player at NORMAL difficulty or lower with a hide
                    // object recorded, the route resumes from the point stored on that object's
                    // HideObjectStatus, or from the nearest point if the object has none.
                    if (SingletonMonoBehaviour<PlayerData>.Instance.m_switches[PLAYER_CHASE_HIDE_SWITCH_ID] && SingletonMonoBehaviour<PlayerData>.Instance.m_difficulty <= PlayerData.Difficulty.NORMAL && m_hideEventObj)
                    {
                        var status = m_hideEventObj.GetComponent<HideObjectStatus>();
                        if (status)
                        {
                            m_patrolGroupId = status.m_patrolGroupId;
                            m_patrolPointId = status.m_patrolPointId;
                            m_patrolReverseFlag = status.m_patrolReverseFlag;
                        }
                        else
                        {
                            _UpdatePatrolPointNearest();
                        }
                    }
                    else if (SingletonMonoBehaviour<PlayerData>.Instance.m_switches[CHASE_SWITCH_ID] || m_prevState == m_states[(int)EState.CHASE_RUN] || m_prevState == m_states[(int)EState.THROW_ATTACK])
                    {
                        // プレイヤー追跡中、追跡直後、掴み損ね直後ならルート再計算
                        _UpdatePatrolPointNearest();
                    }
                    // A path to the chosen route point is generated now, so the turn check after
                    // the clip can use it.
                    m_npcUtil.GeneratePath(m_patrolGroups[m_patrolGroupId].m_points[m_patrolPointId].m_point.position);
                    // Root motion lets the look clips move the body; EXIT turns it off again.
                    m_animator.applyRootMotion = true;
                    if (m_enterFlag)
                    {
                        // 着地直後はLook around無しでLook backだけで良い
                        m_enterFlag = false;
                        // The clip uses a 0.1 s crossfade with no start offset, so the whole
                        // LookBack plays.
                        m_animator.CrossFadeInFixedTime("LookBack", 0.1f);
                    }
                    else
                    {
                        // 隠れたプレイヤーを追跡中は隠れ成功回数が多いほど見回しが短くなる
                        if (SingletonMonoBehaviour<PlayerData>.Instance.m_switches[PLAYER_CHASE_HIDE_SWITCH_ID])
                        {
                            if (UnityEngine.Random.value < 0.5f)
                            {
                                // The random start offset skips into the clip, so a higher
                                // hide-success count plays less of it. With a count of 4, LookBack
                                // starts somewhere between 4 and 11 s; from a count of 11 it
                                // always starts at 11 s. Mathf.Max turns a negative count into 0.
                                float lookBackMaxDistance = Mathf.Clamp(Mathf.Max(0, (float)SingletonMonoBehaviour<TemporaryData>.Instance.m_hideSuccessCount), 0.0f, 11.0f);
                                m_animator.CrossFadeInFixedTime("LookBack", animTransTime, 0, UnityEngine.Random.Range(lookBackMaxDistance, 11.0f));
                            }
                            else
                            {
                                float lookAroundMaxDistance = Mathf.Clamp(Mathf.Max(0, (float)SingletonMonoBehaviour<TemporaryData>.Instance.m_hideSuccessCount), 0.0f, 9.0f);
                                m_animator.CrossFadeInFixedTime("LookAround", animTransTime, 0, UnityEngine.Random.Range(lookAroundMaxDistance, 9.0f));
                            }

                            // The count rises on every look during such a chase, so repeated
                            // hiding pushes later start offsets closer to the clip's cap.
                            SingletonMonoBehaviour<TemporaryData>.Instance.m_hideSuccessCount += 1;
                        }
                        else
                        {
                            // 普段は確率50%
                            if (UnityEngine.Random.value < 0.5f)
                            {
                                // Random start offsets of 0–11 s for LookBack and 0–9 s for
                                // LookAround vary how much of each clip plays.
                                m_animator.CrossFadeInFixedTime("LookBack", animTransTime, 0, UnityEngine.Random.Range(0.0f, 11.0f));
                            }
                            else
                            {
                                m_animator.CrossFadeInFixedTime("LookAround", animTransTime, 0, UnityEngine.Random.Range(0.0f, 9.0f));
                            }
                        }
                    }

                    // m_timer is the extra wait after the clip returns to Idle. Setting
                    // m_detectSightTimer to 0.3 holds off non-hiding sight reactions until Update
                    // has counted 0.3 s of the player being seen.
                    m_timer = UnityEngine.Random.Range(0.01f, 1.0f);
                    m_detectSightTimer = 0.3f;
                }
                break;

            case TinyFsmSignal.EXIT:
                {
                    // A camera look-at set by INSIGHT_START is released over 0.5 s and the look-at
                    // weights are restored, so the head turn does not carry into the next state.
                    if (m_npcUtil.GetLookAtTarget())
                    {
                        m_npcUtil.DeleteLookAtTarget(0.5f);
                        m_npcUtil.SetLookAtWeights(0.2f, 1.0f, 1.0f, 0.8f, 0.8f, 0.5f, 1.0f);
                    }
                    m_animator.applyRootMotion = false;
                }
                break;

            case TinyFsmSignal.UPDATE:
                {
                    var delta = fsmEvent.GetDeltaTime;

                    _UpdateBreath(delta, false, 1.0f);

                    // 遷移中は要素が取れない
                    if (!m_animator.IsInTransition(0))
                    {
                        // Idleが始まって終わった時
                        var info = m_animator.GetCurrentAnimatorStateInfo(0);
                        // The decision waits until the look clip has finished and the animator is
                        // back in Idle, then waits m_timer more seconds.
                        if (info.IsName("Idle"))
                        {
                            if (m_timer <= 0.0f)
                            {
                                if (SingletonMonoBehaviour<PlayerData>.Instance.m_switches[CHASE_SWITCH_ID])
                                {
                                    // Escape is certain when appearing is no longer permitted.
                                    // Otherwise it is drawn per difficulty, from
                                    // m_hideExitProbability after HIDE_RESEARCH or from
                                    // m_lostExitProbability after any other state.
                                    bool escape = false;
                                    if (!SingletonMonoBehaviour<PlayerData>.Instance.m_switches[APPEAR_PERMIT_SWITCH_ID])
                                    {
                                        escape = true;
                                    }
                                    else if (m_prevState == m_states[(int)EState.HIDE_RESEARCH])
                                    {
                                        if (UnityEngine.Random.value < m_hideExitProbability[(int)SingletonMonoBehaviour<PlayerData>.Instance.m_difficulty])
                                        {
                                            escape = true;
                                        }
                                    }
                                    else
                                    {
                                        if (UnityEngine.Random.value < m_lostExitProbability[(int)SingletonMonoBehaviour<PlayerData>.Instance.m_difficulty])
                                        {
                                            escape = true;
                                        }
                                    }

                                    // 初回逃走は無くせないのでここで判定しておく
                                    if (!SingletonMonoBehaviour<PlayerData>.Instance.m_switches[ESCAPE_SUCCESS_ONCE_SWITCH_ID])
                                    {
                                        // This switch is set on the first chase resolved here at
                                        // any difficulty, so the forced escape at NORMAL or lower
                                        // happens only once; at higher difficulties that first
                                        // chance is used up without forcing an escape.
                                        SingletonMonoBehaviour<PlayerData>.Instance.m_switches[ESCAPE_SUCCESS_ONCE_SWITCH_ID] = true;
                                        if (SingletonMonoBehaviour<PlayerData>.Instance.m_difficulty <= PlayerData.Difficulty.NORMAL)
                                        {
                                            escape = true;
                                        }
                                    }

                                    // 逃走
                                    if (escape)
                                    {
                                        ChangeState(m_states[(int)EState.EXIT]);
                                    }
                                    else
                                    {
                                        if (SingletonMonoBehaviour<PlayerData>.Instance.m_switches[PLAYER_CHASE_HIDE_SWITCH_ID])
                                        {
                                            // This starts the delay that Update counts down after
                                            // a chase of a hiding player is given up.
                                            m_hideEndTimer = HIDE_AFTER_ACTION_LIMIT_TIME;
                                        }
                                        // 追跡の失敗
                                        SingletonMonoBehaviour<PlayerData>.Instance.m_switches[CHASE_SWITCH_ID] = false;
                                        SingletonMonoBehaviour<PlayerData>.Instance.m_switches[PLAYER_CHASE_HIDE_SWITCH_ID] = false;
                                        // Giving up the chase puts the sight length, both sensors
                                        // and OnBattle back to the values StateIdle sets on ENTER,
                                        // then makes the same turn-or-patrol choice as idle.
                                        m_fovCollider.Length = SingletonMonoBehaviour<GameData>.Instance.m_difficultyData[(int)SingletonMonoBehaviour<PlayerData>.Instance.m_difficulty].m_enemySightLength;
                                        m_rangeSensor.gameObject.SetActive(true);
                                        m_chaseRangeSensor.gameObject.SetActive(false);
                                        m_animator.SetBool("OnBattle", false);
                                        bool calcPath = m_npcUtil.GetNavMeshAgent().hasPath;
                                        int turn = _IsNeedTurn(45.0f, calcPath ? m_npcUtil.GetMoveNextPosition() : m_patrolGroups[m_patrolGroupId].m_points[m_patrolPointId].m_point.position);
                                        if (turn == 0)
                                        {
                                            ChangeState(m_states[(int)EState.PATROL_TURN_LEFT]);
                                        }
                                        else if (turn == 1)
                                        {
                                            ChangeState(m_states[(int)EState.PATROL_TURN_RIGHT]);
                                        }
                                        else
                                        {
                                            ChangeState(m_states[(int)EState.PATROL]);
                                        }
                                    }
                                }
                                else
                                {
                                    // Without a chase, the look ends in the normal turn-or-patrol
                                    // choice.
                                    bool calcPath = m_npcUtil.GetNavMeshAgent().hasPath;
                                    int turn = _IsNeedTurn(45.0f, calcPath ? m_npcUtil.GetMoveNextPosition() : m_patrolGroups[m_patrolGroupId].m_points[m_patrolPointId].m_point.position);
                                    if (turn == 0)
                                    {
                                        ChangeState(m_states[(int)EState.PATROL_TURN_LEFT]);
                                    }
                                    else if (turn == 1)
                                    {
                                        ChangeState(m_states[(int)EState.PATROL_TURN_RIGHT]);
                                    }
                                    else
                                    {
                                        ChangeState(m_states[(int)EState.PATROL]);
                                    }
                                }
                            }
                            else
                            {
                                // m_timer counts down only while the animator is in Idle and not
                                // transitioning, so time spent in the clip does not use it up.
                                m_timer -= delta;
                            }
                        }
                    }
                }
                break;

            case (int)EventId.INSIGHT_START:
                {
                    var inSightLv = CheckInsight();
                    // The head turns toward the camera only for level 2 or higher sightings and
                    // only if the camera is not already the target, so repeated events do not
                    // restart the look-at blend.
                    if (inSightLv >= 2 && m_npcUtil.GetLookAtTarget() != Camera.main.transform)
                    {
                        m_npcUtil.SetLookAtTarget(Camera.main.transform, 0.5f);
                        m_npcUtil.SetLookAtWeights(1.0f, 1.0f, 1.0f, 0.8f, 0.65f, 0.5f, 0.25f);
                    }

                    // A hiding player is handled as in StateIdle, without waiting for
                    // m_detectSightTimer.
                    if (SingletonMonoBehaviour<PlayerData>.Instance.m_switches[PLAYER_HIDE_SWITCH_ID])
                    {
                        if (SingletonMonoBehaviour<PlayerData>.Instance.m_variables_float[SQR_DISTANCE_VARIABLE_ID] <= SingletonMonoBehaviour<GameData>.Instance.m_difficultyData[(int)SingletonMonoBehaviour<PlayerData>.Instance.m_difficulty].m_enemyNearSightSqrDistance)
                        {
                            if (inSightLv >= 2)
                            {
                                ChangeState(m_states[(int)EState.HIDE_FOUND]);
                            }
                            else
                            {
                                ChangeState(m_states[(int)EState.HIDE_RESEARCH]);
                            }
                        }
                    }
                    else
                    {
                        // Every non-hiding reaction waits for m_detectSightTimer to go negative;
                        // before that, the event can only turn the head.
                        if (m_detectSightTimer < 0.0f)
                        {
                            // During a chase, any sighting leads straight to CONTACT, even at
                            // level 1 or beyond the near distance.
                            if (SingletonMonoBehaviour<PlayerData>.Instance.m_switches[CHASE_SWITCH_ID])
                            {
                                // 追跡中は見えたら発見
                                ChangeState(m_states[(int)EState.CONTACT]);
                            }
                            else if (inSightLv >= 2 && SingletonMonoBehaviour<PlayerData>.Instance.m_variables_float[SQR_DISTANCE_VARIABLE_ID] <= SingletonMonoBehaviour<GameData>.Instance.m_difficultyData[(int)SingletonMonoBehaviour<PlayerData>.Instance.m_difficulty].m_enemyNearSightSqrDistance)
                            {
                                ChangeState(m_states[(int)EState.CONTACT]);
                            }
                            else
                            {
                                // 認識はするが死角に入れば音による調査に移行する
                                m_detectSightTimer = SingletonMonoBehaviour<GameData>.Instance.m_difficultyData[(int)SingletonMonoBehaviour<PlayerData>.Instance.m_difficulty].m_enemyFarSightDetectTime;

                                m_soundDetectPos = m_playerTransform.position;
                                m_soundDetectTransform.position = Camera.main.transform.position;
                                ChangeState(m_states[(int)EState.SIGHT_DETECT]);
                            }
                        }
                    }
                }
                break;

            case (int)EventId.BED_KNOW_REQUEST:
                {
                    // A bed-spot request becomes a surprise discovery when _CheckHideFoundSurprise
                    // allows it. m_hideObjType picks the variant: CLOSET gives the closet version
                    // and any other value the cabinet version. Otherwise the request leads to a
                    // plain HIDE_FOUND.
                    if (_CheckHideFoundSurprise())
                    {
                        if (m_hideObjType == (int)AIEnemy.HideType.CLOSET)
                        {
                            ChangeState(m_states[(int)EState.HIDE_FOUND_SURPRISE_CLOSET]);
                        }
                        else
                        {
                            ChangeState(m_states[(int)EState.HIDE_FOUND_SURPRISE_CABINET]);
                        }
                    }
                    else
                    {
                        ChangeState(m_states[(int)EState.HIDE_FOUND]);
                    }
                }
                break;

            case TinyFsmSignal.STOP:
                break;
        }

        return TinyFsmState.End();
    }
}
