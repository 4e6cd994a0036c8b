/*
 * Gathers the AIEnemy behaviour that reacts to the outside world: message handlers that other
 * objects call, animation event handlers, chase-target estimation, breath and voice playback,
 * freeze and pause switching, and the serialized data and enum types the class uses. Nearly every
 * handler first reads the current state of m_fsmBehavior and compares it with entries of m_states,
 * so the reaction depends on which state is active. Handlers then either move the machine on with
 * ChangeState or Dispatch, or change shared game state: PlayerData switches, the player controller
 * held by TemporaryData, and audio, vibration and animator settings. Chase accuracy in this file
 * depends on m_chaseDuration, m_outSightTimer and the result of CheckInsight.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
using DG.Tweening;
using DataTable;

public partial class AIEnemy : MonoBehaviour
{
    //----------------------------------------------
    // 汎用
    //----------------------------------------------

    // 復帰ポイントの位置
    void _RecoveryPosition()
    {
        // Starts from the stored recovery point and moves it onto the NavMesh only when a sampled
        // point lies within 5 units; if sampling fails, the raw point is used as it is.
        Vector3 finalPos = m_recoveryPos;
        if (NavMesh.SamplePosition(m_recoveryPos, out m_hit, 5.0f, NavMesh.AllAreas))
        {
            finalPos = m_hit.position;
        }
        // The CharacterController is switched off around the transform move and then restored only
        // if it was on before, so a controller that was already disabled stays disabled.
        bool bCharControllerEnable = m_controller.enabled;
        m_controller.enabled = false;
        m_transform.position = finalPos;
        if (bCharControllerEnable)
        {
            m_controller.enabled = true;
        }
        // The NavMeshAgent is warped to the same point, so the agent and the transform agree;
        // objects without an agent skip this step.
        var navMeshAgent = GetComponent<NavMeshAgent>();
        if (navMeshAgent)
        {
            navMeshAgent.Warp(finalPos);
        }
    }

    // 攻撃判定が有効になる状態かどうか
    bool _IsPermissionAttackTrigger()
    {
        // Attack hit volumes may only be enabled in attack states and in the movement states that
        // pass through the player's space (entering, jumping to an object, through a hole or
        // glass, the kura entry jump); AniEnableAttackTrigger relies on this check.
        var stateCurrent = m_fsmBehavior.GetCurrentState();
        if (
            stateCurrent == m_states[(int)EState.ATTACK] ||
            stateCurrent == m_states[(int)EState.JUMP_ATTACK] ||
            stateCurrent == m_states[(int)EState.THROW_ATTACK] ||
            stateCurrent == m_states[(int)EState.DASH_JUMP] ||
            stateCurrent == m_states[(int)EState.ENTER] ||
            stateCurrent == m_states[(int)EState.JUMP_TO_GAMEOBJECT] ||
            stateCurrent == m_states[(int)EState.THROUGH_HOLE] ||
            stateCurrent == m_states[(int)EState.THROUGH_GLASS] ||
            stateCurrent == m_states[(int)EState.KURA_ENTER_JUMP]
        )
        {
            return true;
        }
        return false;
    }

    //----------------------------------------------
    // 追跡
    //----------------------------------------------

    // 追跡位置の取得
    public Vector3 _GetChasePosition()
    {
        // 視認していたり見失っていないうちは100%の精度で追跡
        if (CheckInsight() >= 1 || m_outSightTimer > 0.0f)
        {
            // 段差下にいる場合は補正
            if (SingletonMonoBehaviour<PlayerData>.Instance.m_switches[STEP_LADDER_SWITCH_ID])
            {
                // While the step-ladder switch is on, the target keeps the enemy's own height and
                // only takes the player's x and z, so the chase target stays on the enemy's level.
                return new Vector3(m_playerTransform.position.x, m_transform.position.y, m_playerTransform.position.z);
            }
            return m_playerTransform.position;
        }

        // タイマーを正規化
        float timeRatio;
        float minTime;
        float maxTime;
        // Out of sight, accuracy falls off with m_chaseDuration: timeRatio places the duration
        // within the loss time range and serves as the Lerp weight below, where Mathf.Lerp clamps
        // the weight to 0..1.
        minTime = m_chaseAccuracyLossTimeRange.x;
        maxTime = m_chaseAccuracyLossTimeRange.y;
        timeRatio = MathExtension.Percentile(m_chaseDuration, minTime, maxTime);

        // 誤差距離の算出
        float distAccuracyLoss = Mathf.Lerp(m_chasePositionErrorDistance.x, m_chasePositionErrorDistance.y, timeRatio);

        // 前片方の距離
        float dl = Random.Range(0.0f, distAccuracyLoss);
        // The random offset length is pulled toward the maximum as time passes. Example: error
        // range (1, 5) and timeRatio 0.5 give distAccuracyLoss 3; a random dl in 0..3 is lerped
        // halfway to 3, so it ends between 1.5 and 3. At ratio 1 it is always the full distance.
        dl = Mathf.Lerp(dl, distAccuracyLoss, timeRatio);

        // 角度をランダムに
        float deltaAngle = Random.Range(0.0f, Mathf.Lerp(30.0f, 180.0f, timeRatio));
        // The spread widens from 30 degrees at ratio 0 to 180 at ratio 1; with ratio 0.5
        // deltaAngle is drawn from 0..105 and the final angle from plus or minus that value.
        float accuracyAngle = Random.Range(-deltaAngle, deltaAngle);

        // 正規化
        Vector3 dir = m_playerTransform.position - m_transform.position;
        // The direction is flattened before normalising, so the offset turns around the vertical
        // axis only and height differences do not shorten it.
        dir.y = 0.0f;
        dir.Normalize();

        // The agent is first warped onto the NavMesh within its own radius so the path
        // calculations below start from a valid point; if the enemy is not on the mesh, no
        // candidate is tried and the previous target is kept.
        if (NavMesh.SamplePosition(m_transform.position, out m_hit, m_npcUtil.GetNavMeshAgent().radius, NavMesh.AllAreas))
        {
            m_npcUtil.GetNavMeshAgent().Warp(m_hit.position);

            // 再抽選
            Vector3 lostOffset;

            // 精度ロストを乗算した値
            lostOffset = Quaternion.AngleAxis(accuracyAngle, Vector3.up) * dir * dl;

            // The first candidate is the player's position plus the rotated offset, snapped to the
            // mesh within 2.5 units. It counts only if it is nearer to the player than to the
            // enemy and a complete path to it exists; m_hit and m_path are shared fields that each
            // call overwrites.
            if (NavMesh.SamplePosition(m_playerTransform.position + lostOffset, out m_hit, (0.5f * 5.0f), NavMesh.AllAreas)
                && m_hit.position.SqrDistance(m_playerTransform.position) < m_hit.position.SqrDistance(m_transform.position)
                && m_npcUtil.GetNavMeshAgent().CalculatePath(m_hit.position, m_path)
                && m_path.status == NavMeshPathStatus.PathComplete)
            {
                return m_hit.position;
            }

            // 逆側に
            lostOffset = Quaternion.AngleAxis(accuracyAngle + 180.0f, Vector3.up) * dir * dl;

            // The fallback candidate mirrors the offset by 180 degrees. Only the snap and the
            // complete-path checks are applied to it, not the distance comparison.
            if (NavMesh.SamplePosition(m_playerTransform.position + lostOffset, out m_hit, (0.5f * 5.0f), NavMesh.AllAreas)
                && m_npcUtil.GetNavMeshAgent().CalculatePath(m_hit.position, m_path)
                && m_path.status == NavMeshPathStatus.PathComplete)
            {
                return m_hit.position;
            }
        }
        // When neither candidate works, the current chase target m_chasePos is returned unchanged,
        // so the enemy keeps heading where it was going.
        return m_chasePos;
    }

    // 追跡位置の更新周期の取得
    public float _GetUpdateChasePositionPeriod()
    {
        // 視認していたり見失っていないうちは100%の精度で追跡
        if (CheckInsight() >= 1 || m_outSightTimer > 0.0f)
        {
            // A visible or recently seen player gets the shortest interval, x, so the target
            // refreshes as often as possible.
            return m_updateChasePositionInterval.x;
        }

        // タイマーを正規化
        float timeRatio;
        float minTime;
        float maxTime;
        minTime = m_chaseAccuracyLossTimeRange.x;
        maxTime = m_chaseAccuracyLossTimeRange.y;
        timeRatio = MathExtension.Percentile(m_chaseDuration, minTime, maxTime);

        // Out of sight, the interval grows from x toward y with the same timeRatio as
        // _GetChasePosition, so the loose target also updates less often the longer the chase
        // lasts.
        return Mathf.Lerp(m_updateChasePositionInterval.x, m_updateChasePositionInterval.y, timeRatio);
    }

    // 追跡時間の取得
    public float GetChaseDuration()
    {
        return m_chaseDuration;
    }

    // 追跡精度低下計算(0.0f～1.0f)
    public float GetChaseAccuracyLoss()
    {
        // 難易度ごとのパック時間補正値
        float difficultyFix = SingletonMonoBehaviour<GameData>.Instance.m_difficultyData[
            (int)SingletonMonoBehaviour<PlayerData>.Instance.m_difficulty].m_enemyChaseAccuracyLossFix;

        // タイマーを正規化
        float minTime;
        float maxTime;
        // Both ends of the loss time range are scaled by the difficulty factor before normalising.
        // Example: range (10, 30) and factor 2 give (20, 60), so the same duration yields a lower
        // loss value. _GetChasePosition and _GetUpdateChasePositionPeriod use the unscaled range.
        minTime = m_chaseAccuracyLossTimeRange.x * difficultyFix;
        maxTime = m_chaseAccuracyLossTimeRange.y * difficultyFix;
        return MathExtension.Percentile(m_chaseDuration, minTime, maxTime);
    }

    // 視界外タイマーの取得
    public float GetOutSightTimer()
    {
        return m_outSightTimer;
    }

    //----------------------------------------------
    // 首絞め音
    //----------------------------------------------

    // 首絞め音
    IEnumerator _PlayStrangleSound()
    {
        // Runs as a coroutine: each entry is played and followed by a wait of
        // m_strangleAudioInterval, including after the last clip, so the routine ends one interval
        // after the final sound starts.
        foreach (var data in m_strangleAudioPlayDatas)
        {
            SingletonMonoBehaviour<AudioManager>.Instance.PlaySe(
                data.clip, data.volume, data.pitch, null,
                4.0f, 4.0f + 4.0f * 7, false, "",
                AudioManager.AudioSourcePriorityType.Medium, false, false, 0.0f, false);
            yield return new WaitForSeconds(m_strangleAudioInterval);
        }
    }

    //----------------------------------------------
    // プレイヤー情報
    //----------------------------------------------

    // 攻撃が有効な高さにいるかどうか
    bool _CheckAttackHeight()
    {
        // With the step-ladder switch on, height is ignored and every attack counts as in range,
        // matching the flattened target in _GetChasePosition.
        if (SingletonMonoBehaviour<PlayerData>.Instance.m_switches[STEP_LADDER_SWITCH_ID])
        {
            return true;
        }
        // Otherwise the player must be within 1 unit above or below the enemy's origin.
        return Mathf.Abs(m_playerTransform.position.y - m_transform.position.y) <= 1.0f;
    }

    // 隠れた瞬間の発見判定
    bool _CheckHideFoundSurprise()
    {
        // ロッカーの場合、中央付近を通過時に発見する
        if (m_hideObjType == (int)HideType.CLOSET)
        {
            // まだ反応していない場合は分岐イベント参照のみ
            if (SingletonMonoBehaviour<PlayerData>.Instance.m_switches[HIDE_FOUND_SURPRISE_SWITCH_ID_CLOSET] == false)
            {
                // 該当のSwitch未取得なら一度だけ通過する
                if (SingletonMonoBehaviour<PlayerData>.Instance.m_switches[HIDE_FOUND_ONCE_SWITCH_ID_CLOSET] == false)
                {
                    // The first time each hide type is checked, only the once-switch is set and no
                    // surprise happens; from then on the surprise roll applies until the surprise
                    // switch is set.
                    SingletonMonoBehaviour<PlayerData>.Instance.m_switches[HIDE_FOUND_ONCE_SWITCH_ID_CLOSET] = true;
                    return false;
                }
                // ロッカー前通過ベクトルチェック
                Vector3 dirRocker = Camera.main.transform.forward;
                dirRocker.y = 0.0f;
                // Compares the flattened camera forward with the flattened vector from the player
                // to the enemy, so only the horizontal bearing counts.
                Vector3 dirRockerToEnemy = m_transform.position - m_playerTransform.position;
                dirRockerToEnemy.y = 0.0f;
                // ロッカーとの距離を計算
                var distanceSqr = dirRockerToEnemy.sqrMagnitude;
                // The closet surprise needs the enemy to sit at least 45 degrees off the camera's
                // view and between 0.5 and 20 units away; distances are compared squared, against
                // 0.25 and 400.
                if (Vector3.Angle(dirRocker, dirRockerToEnemy) >= 45.0f && distanceSqr > 0.5f * 0.5f && distanceSqr < 20.0f * 20.0f)
                {
                    // The chance rises with each failed hide: 0.2 plus 0.1 per failure, so 3
                    // failures give 0.5 and 8 or more raise the threshold to 1.0.
                    if (Random.value < 0.2f + SingletonMonoBehaviour<TemporaryData>.Instance.m_hideFailCount * 0.1f)
                    {
                        return true;
                    }
                }
            }
        }
        // 物置の場合、前に立った瞬間に発見する
        else
        {
            // まだ反応していない場合は分岐イベント参照のみ
            if (SingletonMonoBehaviour<PlayerData>.Instance.m_switches[HIDE_FOUND_SURPRISE_SWITCH_ID_CABINET] == false)
            {
                // 該当のSwitch未取得なら一度だけ通過する
                if (SingletonMonoBehaviour<PlayerData>.Instance.m_switches[HIDE_FOUND_ONCE_SWITCH_ID_CABINET] == false)
                {
                    SingletonMonoBehaviour<PlayerData>.Instance.m_switches[HIDE_FOUND_ONCE_SWITCH_ID_CABINET] = true;
                    return false;
                }
                // Any hide type other than CLOSET skips the angle and distance test and uses the
                // same failure-scaled chance.
                if (Random.value < 0.2f + SingletonMonoBehaviour<TemporaryData>.Instance.m_hideFailCount * 0.1f)
                {
                    return true;
                }
            }
        }
        return false;
    }

    // メッセージ：音探知
    public void MesSoundDetection(Vector3 point)
    {
        // 追跡中・潜伏中は反応しない
        if (SingletonMonoBehaviour<PlayerData>.Instance.m_switches[CHASE_SWITCH_ID] == true
         || SingletonMonoBehaviour<PlayerData>.Instance.m_switches[PLAYER_HIDE_SWITCH_ID] == true)
        {
            return;
        }

        // From calm states (idle, looking around, patrolling or its turns, event idle that may
        // notice) a sound moves the enemy into SOUND_DETECT toward the reported point; any state
        // not named in this method ignores the sound.
        var stateCurrent = m_fsmBehavior.GetCurrentState();
        if (stateCurrent == m_states[(int)EState.IDLE]
         || stateCurrent == m_states[(int)EState.LOOK_AROUND]
         || stateCurrent == m_states[(int)EState.PATROL]
         || stateCurrent == m_states[(int)EState.PATROL_TURN_LEFT]
         || stateCurrent == m_states[(int)EState.PATROL_TURN_RIGHT]
         || stateCurrent == m_states[(int)EState.PATROL_LOOK_BACK]
         || stateCurrent == m_states[(int)EState.EVENT_IDLE_CAN_NOTICE])
        {
            m_soundDetectPos = point;
            m_soundDetectTransform.position = m_soundDetectPos;
            ChangeState(m_states[(int)EState.SOUND_DETECT]);
        }
        else if (stateCurrent == m_states[(int)EState.SOUND_DETECT]
              || stateCurrent == m_states[(int)EState.SOUND_RESEARCH_RUN])
        {
            // Already reacting to a sound, only the target point and its marker transform are
            // updated, so a new noise redirects without restarting the state.
            m_soundDetectPos = point;
            m_soundDetectTransform.position = m_soundDetectPos;
        }
        else if (stateCurrent == m_states[(int)EState.SOUND_RESEARCH_WALK])
        {
            // A walking investigation is upgraded to running when another sound arrives.
            m_soundDetectPos = point;
            m_soundDetectTransform.position = m_soundDetectPos;
            ChangeState(m_states[(int)EState.SOUND_RESEARCH_RUN]);
        }
    }

    // メッセージ：攻撃ヒット返信
    public void MesReplyAttackTriggerHit(AttackTrigger attackTrigger)
    {
        // Hits reported after the player has died are ignored.
        if (SingletonMonoBehaviour<TemporaryData>.Instance.m_playerControl.IsDead())
        {
            return;
        }

        var stateCurrent = m_fsmBehavior.GetCurrentState();
        // A hit during THROW_ATTACK counts as a grab: rumble on both motors, the grab sound, then
        // THROW_HOLD.
        if (stateCurrent == m_states[(int)EState.THROW_ATTACK])
        {
            // 掴んだ時のSEを再生して、次の状態へ
            SingletonMonoBehaviour<NsInputManager>.Instance.PlayVibration(
                0.4f, 0.4f, NsInputManager.VibrationMotorType.BOTH);
            SingletonMonoBehaviour<AudioManager>.Instance.PlaySe(
                m_grabAudioPlayData.clip, m_grabAudioPlayData.volume, m_grabAudioPlayData.pitch, null,
                4.0f, 4.0f + 4.0f * 7, false, "",
                AudioManager.AudioSourcePriorityType.Medium, false, false, 0.0f, false);
            ChangeState(m_states[(int)EState.THROW_HOLD]);
        }
        else if (stateCurrent == m_states[(int)EState.ENTER]
              || stateCurrent == m_states[(int)EState.EXIT]
              || stateCurrent == m_states[(int)EState.EXIT_RUN]
              || stateCurrent == m_states[(int)EState.JUMP_TO_GAMEOBJECT]
              || stateCurrent == m_states[(int)EState.THROUGH_HOLE]
              || stateCurrent == m_states[(int)EState.THROUGH_GLASS]
              || stateCurrent == m_states[(int)EState.KURA_ENTER_JUMP])
        {
            // A hit during the entering or traversal states knocks the player away instead of
            // grabbing; hits in any other state do nothing here.
            SingletonMonoBehaviour<TemporaryData>.Instance.m_playerControl.BeginBlowOff();
        }
    }

    // メッセージ：回避開始予約（見つかったら死亡演出が崩れないように）
    public void MesReserveAvoidLight(GameObject eventObj)
    {
        // Only records the reservation and the event object; AniSetLookAtTarget uses that object
        // as the look target while in AVOID_LIGHT_WAIT.
        m_avoidLightReserveFlag = true;
        m_avoidLightEventObj = eventObj;
    }

    // メッセージ：回避開始
    public void MesBeginAvoidLight()
    {
        var stateCurrent = m_fsmBehavior.GetCurrentState();
        // Light avoidance is refused in setup and inactive states, during every throw, hide-search
        // and hide-hold state, and while entering or exiting, so those sequences are not
        // interrupted.
        if (stateCurrent == m_states[(int)EState.INIT]
         || stateCurrent == m_states[(int)EState.INACTIVE]
         || stateCurrent == m_states[(int)EState.HIDE]
         || stateCurrent == m_states[(int)EState.THROW_HOLD]
         || stateCurrent == m_states[(int)EState.THROW]
         || stateCurrent == m_states[(int)EState.THROW_FINISH]
         || stateCurrent == m_states[(int)EState.HIDE_RESEARCH]
         || stateCurrent == m_states[(int)EState.HIDE_FOUND]
         || stateCurrent == m_states[(int)EState.HIDE_FOUND_SURPRISE_CLOSET]
         || stateCurrent == m_states[(int)EState.HIDE_FOUND_SURPRISE_CABINET]
         || stateCurrent == m_states[(int)EState.HIDE_HOLD]
         || stateCurrent == m_states[(int)EState.ENTER]
         || stateCurrent == m_states[(int)EState.EXIT]
         || stateCurrent == m_states[(int)EState.EXIT_RUN]
         || stateCurrent == m_states[(int)EState.EXIT_TURN]
         || stateCurrent == m_states[(int)EState.EXIT_JUMP])
        {
            return;
        }
        ChangeState(m_states[(int)EState.AVOID_LIGHT]);
    }

    // メッセージ：回避終了
    public void MesEndAvoidLight()
    {
        // Clears only the reservation flag; the current state is left as it is.
        m_avoidLightReserveFlag = false;
    }

    // メッセージ：プレイヤーの潜伏開始
    public void MesBeginPlayerHide(GameObject hideEventObj)
    {
        // ロッカー判定
        m_hideEventObj = hideEventObj;
        // The hide type comes from the hiding object's name: a name containing "Closet" gives
        // CLOSET (0), anything else gives 1, which _CheckHideFoundSurprise treats as the
        // non-closet branch.
        if (m_hideEventObj.name.Contains("Closet"))
        {
            // ロッカー
            m_hideObjType = (int)HideType.CLOSET;
        }
        else
        {
            // 物置
            m_hideObjType = 1;
        }

        // 追跡中ならプレイヤが潜んだことで一時的に追跡演出モードに移行する
        if (SingletonMonoBehaviour<PlayerData>.Instance.m_switches[CHASE_SWITCH_ID] == true)
        {
            // During a chase, hiding sets the chase-hide switch; m_hideStateId is 1 if the enemy
            // can see the player or the out-of-sight timer is still running, else 0.
            SingletonMonoBehaviour<PlayerData>.Instance.m_switches[PLAYER_CHASE_HIDE_SWITCH_ID] = true;
            if (CheckInsight() >= 1 || m_outSightTimer > 0.0f)
            {
                m_hideStateId = 1;
            }
            else
            {
                m_hideStateId = 0;
            }
        }
        else
        {
            // 蔵への侵入中なら潜む演出に移行する
            var stateCurrent = m_fsmBehavior.GetCurrentState();
            // Outside a chase, only the kura entry states set the switch and force m_hideStateId
            // to 1; in other states m_hideStateId keeps its previous value.
            if (stateCurrent == m_states[(int)EState.KURA_ENTER_READY]
             || stateCurrent == m_states[(int)EState.KURA_ENTER_JUMP])
            {
                SingletonMonoBehaviour<PlayerData>.Instance.m_switches[PLAYER_CHASE_HIDE_SWITCH_ID] = true;
                m_hideStateId = 1;
            }
        }
    }

    // メッセージ：GameObjectに跳躍
    public void MesJumpToGameObject(GameObject goal)
    {
        // Stores only the goal's position at call time; the state that follows reads m_jumpPos, so
        // later movement of the goal is not followed.
        m_jumpPos = goal.transform.position;
        ChangeState(m_states[(int)EState.JUMP_TO_GAMEOBJECT]);
    }

    // メッセージ：破損した穴を通る
    public void MesThroughHole(GameObject start)
    {
        // Keeps the start Transform itself rather than a copied position.
        m_throughHoleTrans = start.transform;
        ChangeState(m_states[(int)EState.THROUGH_HOLE]);
    }

    // メッセージ：ガラスを通る
    public void MesThroughGlass(GameObject goal)
    {
        // Shares m_jumpPos with MesJumpToGameObject, so whichever message arrives last sets the
        // target.
        m_jumpPos = goal.transform.position;
        ChangeState(m_states[(int)EState.THROUGH_GLASS]);
    }

    //----------------------------------------------
    // アニメーションイベント
    //----------------------------------------------

    // アニメ関連：攻撃判定有効化
    public void AniEnableAttackTrigger(int id)
    {
        // 攻撃判定が有効になる状態のみ有効化
        if (_IsPermissionAttackTrigger())
        {
            // Enabling is filtered by state so an animation event firing in a non-attack state
            // cannot arm a hit volume; id indexes m_attackTriggers directly.
            m_attackTriggers[id].SetEnable(true);
        }
    }

    // アニメ関連：攻撃判定無効化
    public void AniDisableAttackTrigger(int id)
    {
        // Disabling is not filtered, so a trigger enabled earlier can always be closed even after
        // the state has changed.
        m_attackTriggers[id].SetEnable(false);
    }

    // アニメ関連：アニメのルートモーション有効化
    public void AniEnableRootMotion()
    {
        m_animator.applyRootMotion = true;
    }

    // アニメ関連：アニメのルートモーション無効化
    public void AniDisableRootMotion()
    {
        m_animator.applyRootMotion = false;
    }

    // アニメ関連：ジャンプ開始アニメの終了を受信
    public void AniJumpStart()
    {
        // Forwards the animation event into the state machine as user event ANI_JUMP_START, so the
        // active state decides how to react.
        TinyFsmEvent e = TinyFsmEvent.CreateUserEvent((int)EventId.ANI_JUMP_START);
        m_fsmBehavior.Dispatch(e);
    }

    // アニメ関連：気になって左に振り向き開始
    public void AniNoticeTurnL()
    {
        // Kills running tweens on the transform before starting a 2-second eased turn toward the
        // sound point, so overlapping turns do not fight.
        m_transform.DOKill();
        m_npcUtil.TurnToPointByTime(m_soundDetectPos, 2.0f, Ease.OutSine, false);
    }

    // アニメ関連：気になって右に振り向き開始
    public void AniNoticeTurnR()
    {
        // Identical to the left-turn handler; both turn toward m_soundDetectPos and the animation
        // chooses the direction.
        m_transform.DOKill();
        m_npcUtil.TurnToPointByTime(m_soundDetectPos, 2.0f, Ease.OutSine, false);
    }

    // アニメ関連：LookAtの対象の設定
    public void AniSetLookAtTarget(int id)
    {
        switch (id)
        {
        // Id 0 looks at the light event object while waiting to avoid light and at the main camera
        // otherwise, blending in 0.1; id 1 clears the target over 0.5; other ids do nothing.
        case 0:
            if (m_fsmBehavior.GetCurrentState() == m_states[(int)EState.AVOID_LIGHT_WAIT])
            {
                m_npcUtil.SetLookAtTarget(m_avoidLightEventObj.transform, 0.1f);
            }
            else
            {
                m_npcUtil.SetLookAtTarget(Camera.main.transform, 0.1f);
            }
            break;
        case 1:
            m_npcUtil.DeleteLookAtTarget(0.5f);
            break;
        }
    }

    // アニメ関連：驚きたつ音
    public void AniPlaySurpriseSound()
    {
        // ロッカー判定
        if (m_hideEventObj)
        {
            // Sends value 6 to the child named "Event" of the hiding object; DontRequireReceiver
            // lets the send pass even if nothing handles it. Nothing is sent when no hiding object
            // is stored.
            m_hideEventObj.transform.Find("Event").gameObject.SendMessage("MsgTempSwitchOnMoment", 6, SendMessageOptions.DontRequireReceiver);
        }
    }

    // アニメ関連：投置き抑え込み開始
    public void AniBeginHideHold(int id)
    {
        switch (id)
        {
        // Id 0 starts the hold on the hiding player: rumble, grab and strangle sounds, the player
        // limited to light item control, and an external hold that ties the player's head
        // transform to the enemy's.
        case 0:
            // 掴んできた時のSE
            SingletonMonoBehaviour<NsInputManager>.Instance.PlayVibration(
                0.4f, 0.4f, NsInputManager.VibrationMotorType.BOTH);
            SingletonMonoBehaviour<AudioManager>.Instance.PlaySe(
                m_grabAudioPlayData.clip, m_grabAudioPlayData.volume, m_grabAudioPlayData.pitch, null,
                4.0f, 4.0f + 4.0f * 7, false, "",
                AudioManager.AudioSourcePriorityType.Medium, false, false, 0.0f, false);

            // 首絞めSE
            SingletonMonoBehaviour<AudioManager>.Instance.PlaySe(
                m_strangleAudioPlayDataHide.clip, m_strangleAudioPlayDataHide.volume, m_strangleAudioPlayDataHide.pitch, null,
                4.0f, 4.0f + 4.0f * 7, false, "",
                AudioManager.AudioSourcePriorityType.Medium, false, false, 0.0f, false);

            // プレイヤの投擲抑え込み開始
            SingletonMonoBehaviour<TemporaryData>.Instance.m_playerControl.ChangePlayerStatus(EventCommand_ChangePlayerStatus.StatusType.LightItemControlOnly, false);
            SingletonMonoBehaviour<TemporaryData>.Instance.m_playerControl.BeginExternalThrowHold(m_throwPlayerHeadTransform, m_throwEnemyHeadTransform, true);
            break;
        // Id 1 comes later in the animation and moves on to THROW_HOLD.
        case 1:
            // 抑え込み後の状態に移行
            ChangeState(m_states[(int)EState.THROW_HOLD]);
            break;
        }
    }

    // アニメ関連：投げるタイミングでプレイヤの投擲開始
    public void AniThrowRelease()
    {
        var stateCurrent = m_fsmBehavior.GetCurrentState();
        // The throw flag is true only in THROW_FINISH; every other state throws with false, and
        // both pass m_throwAttackDamage.
        if (stateCurrent == m_states[(int)EState.THROW_FINISH])
        {
            SingletonMonoBehaviour<TemporaryData>.Instance.m_playerControl.BeginExternalThrow(true, m_throwAttackDamage);
        }
        else
        {
            SingletonMonoBehaviour<TemporaryData>.Instance.m_playerControl.BeginExternalThrow(false, m_throwAttackDamage);
        }
    }

    // アニメ関連：キャラクタコントローラを有効化・無効化
    public void AniSetEnableCharacterController(int enable)
    {
        // Only the value 1 enables the controller; 0 or any other value disables it.
        if (enable == 1)
        {
            m_controller.enabled = true;
        }
        else
        {
            m_controller.enabled = false;
        }
    }

    // アニメ関連：プレイヤを強制死亡させるダメージ
    public void AniInstantDeathDamage(int id)
    {
        // Every non-null claw hit sound is played at the main camera, so it is heard at the
        // listener rather than at the enemy.
        foreach (var data in m_attackDataClaw.hitSound.GetPlayDatas())
        {
            if (data != null)
            {
                SingletonMonoBehaviour<AudioManager>.Instance.PlaySe(
                    data.clip, data.volume, data.pitch, Camera.main.transform,
                    4.0f, 4.0f + 4.0f * 7, false, "",
                    AudioManager.AudioSourcePriorityType.Medium, false, false, 0.0f, false);
            }
        }
        // Id 1 deals the full maximum health with the flag set to true; any other id deals
        // m_throwFinishDamage with the flag false.
        if (id == 1)
        {
            SingletonMonoBehaviour<TemporaryData>.Instance.m_playerControl.ApplyDamage(
                SingletonMonoBehaviour<GameData>.Instance.m_maxHealth, Vector3.zero, true, 0, false);
        }
        else
        {
            SingletonMonoBehaviour<TemporaryData>.Instance.m_playerControl.ApplyDamage(
                m_throwFinishDamage, Vector3.zero, false, 0, false);
        }
    }

    // アニメ関連：咆哮判定
    public void AniSetShout(int enabled)
    {
        if (enabled == 1)
        {
            // 表示も合わせる
            m_shoutVolume.gameObject.SetActive(true);
            m_shoutGrassInteraction.SetActive(true);
            // The grass interaction object starts at one tenth of its scale each time a shout
            // begins, and m_shoutTimer restarts from 0.
            m_shoutGrassInteraction.transform.localScale = Vector3.one * 0.1f;
            m_isShouting = true;
            m_shoutTimer = 0.0f;

            // プレイヤから近かったら振動開始
            var v = m_playerTransform.position - m_transform.position;
            // Vibration plays only within 15 units, checked by squared length against 225 to avoid
            // a square root.
            if (v.sqrMagnitude <= 15.0f * 15.0f)
            {
                SingletonMonoBehaviour<NsInputManager>.Instance.PlayVibration(
                    0.6f, 1.2f, NsInputManager.VibrationMotorType.BOTH);
            }
        }
        else
        {
            // Ending the shout only clears the flag and timer; the volume and grass objects are
            // not deactivated here.
            m_isShouting = false;
            m_shoutTimer = 0.0f;
        }
    }

    //----------------------------------------------
    // 管理
    //----------------------------------------------

    // 停止設定
    public void SetFreeze(bool enabled)
    {
        m_isFreeze = enabled;
        // The parameter is reused: after storing the freeze request it is inverted to mean "keep
        // running". Example: SetFreeze(true) stores true, then disables this component, the state
        // machine and the NPC utility, pauses tweens and sets animator speed to 0.
        enabled = !enabled;
        this.enabled = enabled;
        m_fsmBehavior.enabled = enabled;
        m_npcUtil.enabled = enabled;
        if (!enabled)
        {
            m_transform.DOPause();
            m_animator.speed = 0.0f;
        }
        else
        {
            m_transform.DOPlay();
            m_animator.speed = 1.0f;
        }
    }

    // 停止判定
    public bool IsFreeze()
    {
        return m_isFreeze;
    }

    // 一時停止設定
    public void SetPause(bool enabled)
    {
        // Same inversion as SetFreeze, kept in its own m_isPause flag; the two flags are stored
        // apart, though both methods write the same enabled properties, so the last call decides
        // what is running.
        m_isPause = enabled;
        enabled = !enabled;
        this.enabled = enabled;
        m_fsmBehavior.enabled = enabled;
        m_npcUtil.enabled = enabled;
        if (!enabled)
        {
            m_transform.DOPause();
            m_animator.speed = 0.0f;
            // Pausing also switches on AIEnemyPauseExtension, and resuming switches it off; the
            // component must be present on the same object.
            GetComponent<AIEnemyPauseExtension>().SetEnabled(true);
        }
        else
        {
            m_transform.DOPlay();
            m_animator.speed = 1.0f;
            GetComponent<AIEnemyPauseExtension>().SetEnabled(false);
        }
    }

    // 一時停止判定
    public bool IsPause()
    {
        return m_isPause;
    }

    // 呼吸音の更新
    void _UpdateBreath(float deltaTime, bool enableCall = true, float volumeFix = 1.0f)
    {
        // Both timers count down before the playing check, so time spent while another enemy voice
        // plays still counts; the call timer runs only when enableCall is true.
        m_breathTimer -= deltaTime;
        if (enableCall)
        {
            m_callTimer -= deltaTime;
        }
        // Nothing new starts while any voice on the "Enemy" channel is playing.
        if (SingletonMonoBehaviour<AudioManager>.Instance.IsPlayVoice(null, null, "Enemy"))
        {
            return;
        }
        // A due call wins over a due breath in the same frame; the call resets its timer from
        // m_voiceCallInterval and plays with priority 1, and the voice set comes from a system
        // variable that indexes the data lists.
        if (enableCall && m_callTimer < 0.0f)
        {
            m_callTimer = Random.Range(m_voiceCallInterval.x, m_voiceCallInterval.y);
            int voiceSet = SingletonMonoBehaviour<SystemData>.Instance.m_variables[VOICE_SYSTEM_VARIABLE_ID];
            var voiceData = m_voiceCallPlayDataList[voiceSet].GetPlayData();
            SingletonMonoBehaviour<AudioManager>.Instance.PlayVoice(
                voiceData.clip,
                voiceData.volume * m_volumeRate * volumeFix,
                voiceData.pitch, m_voiceTransform,
                1.0f, 4.0f + 4.0f * 2,
                false, "Enemy",
                AudioManager.AudioSourcePriorityType.Medium,
                false, true, 1, 0.0f);
            return;
        }
        else if (m_breathTimer < 0.0f)
        {
            // A breath plays only when both the breath and the facial layers are idle in "Empty"
            // and not in transition; otherwise the breath timer stays negative and is checked
            // again next update.
            if (!m_animator.IsInTransition(FACIAL_BREATH_LAYER_ID))
            {
                if (m_animator.GetCurrentAnimatorStateInfo(FACIAL_BREATH_LAYER_ID).IsName("Empty"))
                {
                    if (!m_animator.IsInTransition(FACIAL_LAYER_ID))
                    {
                        if (m_animator.GetCurrentAnimatorStateInfo(FACIAL_LAYER_ID).IsName("Empty"))
                        {
                            // The breath plays at priority BREATH and triggers the "F_Breath"
                            // facial cross-fade, which puts the breath layer out of "Empty" for as
                            // long as it plays.
                            m_breathTimer = Random.Range(m_voiceBreathIdleInterval.x, m_voiceBreathIdleInterval.y);
                            int voiceSet = SingletonMonoBehaviour<SystemData>.Instance.m_variables[VOICE_SYSTEM_VARIABLE_ID];
                            var voiceData = m_voiceBreathIdlePlayDataList[voiceSet].GetPlayData();
                            SingletonMonoBehaviour<AudioManager>.Instance.PlayVoice(
                                voiceData.clip,
                                voiceData.volume * m_volumeRate * volumeFix,
                                voiceData.pitch,
                                m_voiceTransform,
                                1.0f, 4.0f + 4.0f * 2,
                                false, "Enemy",
                                AudioManager.AudioSourcePriorityType.Medium,
                                false, true, (int)VoicePriority.BREATH, 0.0f);
                            m_animator.CrossFadeInFixedTime("F_Breath", 0.5f, FACIAL_BREATH_LAYER_ID);
                        }
                    }
                }
            }
        }
    }

    // ボイスを再生
    public void PlayVoice(int id)
    {
        // The voice set picks one entry of each list; ids 5, 7 and anything above 11 match no case
        // and play nothing.
        int voiceSet = SingletonMonoBehaviour<SystemData>.Instance.m_variables[VOICE_SYSTEM_VARIABLE_ID];
        switch (id)
        {
        case 0:
            // Contact voice reads the list entry's fields directly and is not scaled by
            // m_volumeRate.
            SingletonMonoBehaviour<AudioManager>.Instance.PlayVoice(
                m_contactVoiceDataList[voiceSet].clip,
                m_contactVoiceDataList[voiceSet].volume,
                m_contactVoiceDataList[voiceSet].pitch,
                m_voiceTransform,
                2.0f, 4.0f + 4.0f * 5,
                false, "Enemy",
                AudioManager.AudioSourcePriorityType.Medium,
                false, true, 5, 0.0f);
            break;
        case 1:
            {
                var data = m_roarVoiceDataList[voiceSet].GetPlayData();
                SingletonMonoBehaviour<AudioManager>.Instance.PlayVoice(
                    data.clip, data.volume * m_volumeRate, data.pitch,
                    m_voiceTransform,
                    1.0f, 4.0f + 4.0f * 3,
                    false, "Enemy",
                    AudioManager.AudioSourcePriorityType.Medium,
                    false, true, 5, 0.0f);
            }
            break;
        case 2:
            {
                // Plays only when Random.value is at least 0.7, about 30 percent of calls.
                if (Random.value < 0.7f)
                {
                    break;
                }
                // Skips entirely if any clip of this set is already playing, so low attack voices
                // do not overlap each other.
                foreach (var playData in m_lowAttackVoicePlayDataList[voiceSet].playDatas)
                {
                    if (SingletonMonoBehaviour<AudioManager>.Instance.IsPlayVoice(playData.clip, null, ""))
                    {
                        return;
                    }
                }
                var data = m_lowAttackVoicePlayDataList[voiceSet].GetPlayData();
                SingletonMonoBehaviour<AudioManager>.Instance.PlayVoice(
                    data.clip, data.volume * m_volumeRate, data.pitch,
                    m_voiceTransform,
                    1.0f, 4.0f + 4.0f * 3,
                    false, "Enemy",
                    AudioManager.AudioSourcePriorityType.Medium,
                    false, true, 5, 0.0f);
            }
            break;
        case 3:
            {
                // Plays about half the time, when Random.value is 0.5 or more; the step voice
                // below uses the same roll.
                if (Random.value < 0.5f)
                {
                    break;
                }
                var data = m_highAttackVoicePlayDataList[voiceSet].GetPlayData();
                SingletonMonoBehaviour<AudioManager>.Instance.PlayVoice(
                    data.clip, data.volume * m_volumeRate, data.pitch,
                    m_voiceTransform,
                    1.0f, 4.0f + 4.0f * 3,
                    false, "Enemy",
                    AudioManager.AudioSourcePriorityType.Medium,
                    false, true, 5, 0.0f);
            }
            break;
        case 4:
            {
                if (Random.value < 0.5f)
                {
                    break;
                }
                var data = m_stepVoicePlayDataList[voiceSet].GetPlayData();
                SingletonMonoBehaviour<AudioManager>.Instance.PlayVoice(
                    data.clip, data.volume * m_volumeRate, data.pitch,
                    m_voiceTransform,
                    1.0f, 4.0f + 4.0f * 3,
                    false, "Enemy",
                    AudioManager.AudioSourcePriorityType.Medium,
                    false, true, 5, 0.0f);
            }
            break;
        case 6:
            {
                var data = m_voiceLookAroundPlayDataList[voiceSet].GetPlayData();
                SingletonMonoBehaviour<AudioManager>.Instance.PlayVoice(
                    data.clip, data.volume * m_volumeRate, data.pitch,
                    m_voiceTransform,
                    1.0f, 4.0f + 4.0f * 2,
                    false, "Enemy",
                    AudioManager.AudioSourcePriorityType.Medium,
                    false, true, 5, 0.0f);
            }
            break;
        case 8:
            {
                var data = m_voiceDetectPlayDataList[voiceSet].GetPlayData();
                // Detection voice ignores m_volumeRate and uses the wider 4.0f + 4.0f * 7 setting
                // instead of the smaller ones used by the other cases.
                SingletonMonoBehaviour<AudioManager>.Instance.PlayVoice(
                    data.clip, data.volume, data.pitch,
                    m_voiceTransform,
                    1.0f, 4.0f + 4.0f * 7,
                    false, "Enemy",
                    AudioManager.AudioSourcePriorityType.Medium,
                    false, true, 5, 0.0f);
            }
            break;
        case 9:
            {
                var data = m_voiceDamagePlayDataList[voiceSet].GetPlayData();
                SingletonMonoBehaviour<AudioManager>.Instance.PlayVoice(
                    data.clip, data.volume * m_volumeRate, data.pitch,
                    m_voiceTransform,
                    1.0f, 4.0f + 4.0f * 3,
                    false, "Enemy",
                    AudioManager.AudioSourcePriorityType.Medium,
                    false, true, 5, 0.0f);
            }
            break;
        case 10:
            {
                var data = m_voiceVomitReadyPlayDataList[voiceSet].GetPlayData();
                SingletonMonoBehaviour<AudioManager>.Instance.PlayVoice(
                    data.clip, data.volume * m_volumeRate, data.pitch,
                    m_voiceTransform,
                    1.0f, 4.0f + 4.0f * 2,
                    false, "Enemy",
                    AudioManager.AudioSourcePriorityType.Medium,
                    false, true, 5, 0.0f);
            }
            break;
        case 11:
            {
                var data = m_voiceVomitPlayDataList[voiceSet].GetPlayData();
                SingletonMonoBehaviour<AudioManager>.Instance.PlayVoice(
                    data.clip, data.volume * m_volumeRate, data.pitch,
                    m_voiceTransform,
                    1.0f, 4.0f + 4.0f * 2,
                    false, "Enemy",
                    AudioManager.AudioSourcePriorityType.Medium,
                    false, true, 5, 0.0f);
            }
            break;
        }
    }

    // 呼吸音のフェードアウト
    public void FadeOutBreath(float time)
    {
        // Stops the channel only if the current voice has breath priority, so calls (priority 1)
        // and other voices (priority 5) are not cut off.
        if (SingletonMonoBehaviour<AudioManager>.Instance.GetVoicePriority("Enemy") == (int)AIEnemy.VoicePriority.BREATH)
        {
            SingletonMonoBehaviour<AudioManager>.Instance.StopVoice(null, null, "Enemy", time);
        }
    }

    // パトロールの逆順フラグの取得
    public bool GetPatrolReverseFlag()
    {
        return m_patrolReverseFlag;
    }

    // 強制セリフ再生のため呼吸音のタイマーを伸ばす
    public void ExtendBreathTimer(float time)
    {
        // Adds time only when the timer is at or below it. Example: timer 2 and time 5 give 7;
        // timer 6 and time 5 are left unchanged.
        if (m_breathTimer <= time)
        {
            m_breathTimer += time;
        }
    }

    // 強制パトロール
    private int m_patrolGroupId = -1;
    /// <summary>
    /// m_patrolGroupId and m_patrolPointId receive the forced start; -1 is the unset value.
    /// </summary>
    private int m_patrolGroupIdPrev = -1;
    private int m_patrolPointId = -1;
    private int m_patrolPointIdPrev = -1;
    /// <summary>
    /// Random.value lies in 0..1, so probability 1 always applies and higher values behave the
    /// same.
    /// </summary>
    public void ForcePatrol(int groupId, int pointId, bool reverseFlag, float probability)
    {
        if (Random.value <= probability)
        {
            _ResetSwitches();
            m_patrolGroupId = groupId;
            m_patrolPointId = pointId;
            m_patrolReverseFlag = reverseFlag;
            var stateCurrent = m_fsmBehavior.GetCurrentState();
            // In PATROL the NPC is stopped; in other states only the stored values change.
            if (stateCurrent == m_states[(int)EState.PATROL])
            {
                m_npcUtil.StopNpc();
            }
        }
    }

    // 壊してイベント用のSwitchのリセット
    void _ResetSwitches()
    {
        // Every switch listed in m_enterResetSwitches is set to false; duplicate ids are harmless.
        foreach (int switchId in m_enterResetSwitches)
        {
            SingletonMonoBehaviour<PlayerData>.Instance.m_switches[switchId] = false;
        }
    }

    /// <summary>
    /// -1 until MesBeginPlayerHide assigns 0 or 1.
    /// </summary>
    private int m_hideStateId = -1;
    /// <summary>
    /// Multiplies the volume of most voices in _UpdateBreath and PlayVoice; contact and detection
    /// voices ignore it.
    /// </summary>
    private float m_volumeRate = 1.0f;

    //----------------------------------------------
    // データ定義
    //----------------------------------------------

    // パトロールグループ
    [System.Serializable]
    public class PatrolGroup
    {
        /// <summary>
        /// Serialized settings of one patrol route; -1 is the default for every switch and group id
        /// field.
        /// </summary>
        public bool m_useFarSkip = false;
        public float m_skipRatio = 0.0f;
        public int m_activeSwitchId = -1;
        public int m_skipSwitchId = -1;
        public int m_onSwitchId = -1;
        public int m_offSwitchId = -1;
        public int m_nextGroupId = -1;
        /// <summary>
        /// Defaults to an empty array rather than null.
        /// </summary>
        public AIEnemy.PatrolPoint[] m_points = new AIEnemy.PatrolPoint[0];
    }

    // パトロールポイント
    [System.Serializable]
    public class PatrolPoint
    {
        /// <summary>
        /// One stop on a patrol route.
        /// </summary>
        public Transform m_point;
        public bool m_nonStop;
        public float m_stopProbability;
        public bool m_farNonStop;
        public float m_radius;
    }

    // 登場パラメータ
    [System.Serializable]
    public class EntranceParam
    {
        /// <summary>
        /// Starting place and patrol entry used when the enemy appears.
        /// </summary>
        public Transform m_point;
        public int m_startPatrolGroupId;
        public int m_startPatrolPointId;
        public int m_footstepId;
        public bool m_useActiveSwitch;
        public int m_activeSwitchId;
    }

    // 移動パラメータ
    [System.Serializable]
    public class MoveParam
    {
        /// <summary>
        /// Movement tuning values grouped for serialization.
        /// </summary>
        public float m_speed;
        public float m_rotateSpeed;
        public float m_acceleration;
    }

    // 状態
    public enum EState
    {
        /// <summary>
        /// Values are used as indices into m_states, so their order and numbers must match that
        /// array.
        /// </summary>
        INIT = 0,
        INACTIVE = 1,
        HIDE = 2,
        IDLE = 3,
        LOOK_AROUND = 4,
        PATROL = 5,
        PATROL_TURN_LEFT = 6,
        PATROL_TURN_RIGHT = 7,
        PATROL_LOOK_BACK = 8,
        SIGHT_DETECT = 9,
        SOUND_DETECT = 10,
        SOUND_RESEARCH_WALK = 11,
        SOUND_RESEARCH_RUN = 12,
        CONTACT = 13,
        CONTACT_SHORT = 14,
        CHASE_RUN = 15,
        CHASE_JUMP = 16,
        DASH_JUMP = 17,
        ATTACK = 18,
        JUMP_ATTACK = 19,
        THROW_ATTACK = 20,
        THROW_HOLD = 21,
        THROW = 22,
        THROW_ROAR = 23,
        THROW_FINISH = 24,
        TURN_LEFT = 25,
        TURN_RIGHT = 26,
        WALK_FRONT = 27,
        BACK_STEP = 28,
        ROAR = 29,
        VOMIT = 30,
        AVOID_LIGHT_WAIT = 31,
        AVOID_LIGHT = 32,
        HIDE_RESEARCH = 33,
        HIDE_DETECT = 34,
        HIDE_FOUND = 35,
        HIDE_FOUND_SURPRISE_CLOSET = 36,
        HIDE_FOUND_SURPRISE_CABINET = 37,
        HIDE_HOLD = 38,
        ENTER = 39,
        EXIT = 40,
        EXIT_RUN = 41,
        EXIT_TURN = 42,
        EXIT_JUMP = 43,
        JUMP_TO_GAMEOBJECT = 44,
        THROUGH_HOLE = 45,
        THROUGH_GLASS = 46,
        PEEK_READY = 47,
        PEEK = 48,
        PEEK_DOWN = 49,
        KURA_ENTER_READY = 50,
        KURA_ENTER_JUMP = 51,
        EVENT_IDLE = 52,
        EVENT_IDLE_CAN_NOTICE = 53,
        EVENT_IDLE_NO_SAVE = 54,
        EVENT_IDLE_BATTLE_NO_SAVE = 55,
    }

    // ユーザーイベント(ステートマシンのシグナルと重ならないよう100から)
    public enum EventId
    {
        /// <summary>
        /// Values start at 100 so they do not overlap signals of the state machine; ANI_JUMP_START
        /// is dispatched by AniJumpStart.
        /// </summary>
        PLAYER_DEAD_EVENT = 100,
        AVOID_LIGHT_REQUEST = 101,
        INSIGHT_START = 102,
        CLOSET_KNOW_REQUEST = 103,
        BED_KNOW_REQUEST = 104,
        VOMIT_START = 105,
        ANI_JUMP_START = 106,
        // 以下は送られない
        SOUND = 107,
        COUGH = 108,
        CRY = 109,
        THROUGH_HOLE = 110,
        THROUGH_GLASS = 111,
        COLLIDE_JOINT = 112,
        COLLIDE_JOINT_MOVE = 113,
    }

    // イベントモード(EVENT_MODE_VARIABLE_IDの値)
    public enum e_EventMode
    {
        /// <summary>
        /// Possible values of the event mode variable.
        /// </summary>
        None = 0,
        StepInRoom = 1,
        StepInRoom_CanNotice = 2,
    }

    // ボイスID(PlayVoiceの引数)
    public enum AfterSnapVoiceId
    {
        /// <summary>
        /// Values match the case numbers in PlayVoice: 3 high attack, 4 step, 8 detection, 9
        /// damage.
        /// </summary>
        ATTACK = 3,
        BACK_STEP = 4,
        CONFUSION = 8,
        AVOID_LIGHT = 9,
    }

    // ボイスの優先度
    public enum VoicePriority
    {
        /// <summary>
        /// Priority given to breaths in _UpdateBreath and checked by FadeOutBreath.
        /// </summary>
        BREATH = 0,
    }

    // 隠れ場所の種類(m_hideObjType)
    public enum HideType
    {
        /// <summary>
        /// Only CLOSET is named; the other hiding type is stored as the literal 1.
        /// </summary>
        CLOSET = 0,
    }
}
