/*
 * Hiding-place and entry states of the enemy AI. Each is a TinyFsm handler that reacts to ENTER,
 * UPDATE, EXIT and custom EventId signals, and changes state only through ChangeState into
 * m_states. When a hiding player is noticed, the enemy goes from a reaction or found state to the
 * hiding spot and researches it. On a surprise find it plays a closet or cabinet sequence that
 * notifies the hiding place's Event child through SendMessage, and the hold state turns the chase
 * on if it is off. Movement goes through m_npcUtil.MoveNpc, whose failure sets m_navMeshStuckFlag
 * for the next UPDATE. The states share m_recoveryPos, m_stateId as a mode or stage counter, and
 * m_chaseTimer or m_timer, while the entry state places the enemy at an entrance, jumps it in with
 * DOTween and hands over to IDLE.
 */
using UnityEngine;
using DG.Tweening;
using SensorToolkit;

/// <summary>
/// 敵キャラクターのAIコンポーネントクラス
/// </summary>
public partial class AIEnemy : MonoBehaviour
{
  /// <summary>
  /// ステート「発見時（隠れ・調査）」
  /// </summary>
  /// <param name="fsmEvent"></param>
  /// <returns></returns>
  public TinyFsmState StateHideResearch(TinyFsmEvent fsmEvent)
  {
    // Sends the enemy to a research point near the hiding place, then leaves for another state on
    // arrival, on a stall, or on sight, sound or cough events; the handler always returns
    // TinyFsmState.End().
    switch (fsmEvent.Signal)
    {
      case TinyFsmSignal.ENTER:
        //調査場所の抽出
        Vector3 researchPos = Vector3.zero;
        // Random.Range with ints excludes the upper bound, so with 3 children under
        // hide_research_pos the index is 0, 1 or 2; with no children the root's own position is
        // used as the research point.
        Transform researchPosRoot = m_hideEventObj.transform.Find("hide_research_pos");
        if (researchPosRoot.childCount > 0)
        {
          int researchId = UnityEngine.Random.Range(0, researchPosRoot.childCount);
          researchPos = researchPosRoot.GetChild(researchId).position;
        }
        else
        {
          researchPos = m_hideEventObj.transform.Find("hide_research_pos").position;
        }
        //調査場所を復帰座標に設定
        m_recoveryPos = researchPos;

        //ステートID
        m_stateId = 0;

        //調査場所までの距離を算出
        var sqrDist = Vector3Extension.SqrDistance(m_transform.position, researchPos);
        // Squared distances avoid a square root: 25 is 5 units and 100 is 10 units. At HARD, a
        // point 3 units away (9) takes this walk branch; above HARD the first test fails and the
        // second passes, so every distance runs; below HARD, 12 units (144) runs and 7 units (49)
        // falls to the last branch, which walks and arms the walk timer.
        if (sqrDist <= 25f && PlayerData.Instance.m_difficulty <= PlayerData.Difficulty.HARD)
        {
          //警戒移動
          if (m_npcUtil.MoveNpc(researchPos, m_walkFrontParam.m_speed,
            m_walkFrontParam.m_rotateSpeed, m_walkFrontParam.m_acceleration,
            true, 0.1f, true, false, false, 0f))
          {
            // The cross-fade only starts when WalkFront is not already the current clip, so an
            // enemy already walking is not re-blended into it.
            if (!m_animator.GetCurrentAnimatorStateInfo(0).IsName("WalkFront"))
              m_animator.CrossFadeInFixedTime("WalkFront", 0.5f);
          }
          else
          {
            // A failed MoveNpc only sets m_navMeshStuckFlag here; the first UPDATE reads it and
            // falls back to PATROL.
            m_navMeshStuckFlag = true;
          }
        }
        //高難度なら距離に関わらず追跡移動
        else if (sqrDist >= 100f || PlayerData.Instance.m_difficulty >= PlayerData.Difficulty.HARD)
        {
          //追跡移動
          var fix = GameData.Instance.m_difficultyData[(int)PlayerData.Instance.m_difficulty].m_enemyRunSpeedFix;
          // The animation multiplier takes the same difficulty factor that scales the run speed,
          // so the run cycle follows the faster movement.
          m_animator.SetFloat("RunMotionSpeedFix", fix);
          if (m_npcUtil.MoveNpc(researchPos, m_runParam.m_speed * fix,
            m_runParam.m_rotateSpeed, m_runParam.m_acceleration,
            true, 0.25f, true, false, false, 0f))
          {
            if (!m_animator.GetCurrentAnimatorStateInfo(0).IsName("Run"))
              m_animator.CrossFadeInFixedTime("Run", 0.5f);
          }
          else
          {
            m_navMeshStuckFlag = true;
          }
        }
        //通常なら警戒移動
        else
        {
          //警戒移動
          if (m_npcUtil.MoveNpc(researchPos, m_walkFrontParam.m_speed,
            m_walkFrontParam.m_rotateSpeed, m_walkFrontParam.m_acceleration,
            true, 0.1f, true, false, false, 0f))
          {
            if (!m_animator.GetCurrentAnimatorStateInfo(0).IsName("WalkFront"))
              m_animator.CrossFadeInFixedTime("WalkFront", 0.5f);
          }
          else
          {
            m_navMeshStuckFlag = true;
          }
          // Only this middle band sets m_stateId to 1, so only it later switches to running; the
          // close walk keeps m_stateId 0 and walks all the way. m_chaseTimer gets a random length
          // between m_walkTime.x and m_walkTime.y.
          m_stateId = 1;
          m_chaseTimer = UnityEngine.Random.Range(m_walkTime.x, m_walkTime.y);
          break;
        }
        break;
      case TinyFsmSignal.EXIT:
        // m_hideStateId is cleared on every exit from this state, whichever state comes next.
        m_hideStateId = -1;
        break;
      case TinyFsmSignal.UPDATE:
        //足止め検出
        if (m_navMeshStuckFlag)
        {
          // The flag is cleared before leaving because the other movement states here read it in
          // their own UPDATE and would otherwise drop straight to PATROL.
          m_navMeshStuckFlag = false;
          ChangeState(m_states[(int)EState.PATROL]);
          break;
        }

        // _CheckStuck gets the frame time each update; a true result also returns the enemy to
        // PATROL.
        if (_CheckStuck(fsmEvent.GetDeltaTime))
        {
          ChangeState(m_states[(int)EState.PATROL]);
          break;
        }

        _UpdateBreath(fsmEvent.GetDeltaTime, false, 1f);

        var rateFix = GameData.Instance.m_difficultyData[(int)PlayerData.Instance.m_difficulty].m_enemyRunSpeedFix;
        var speedModify = 1f;
        if ((m_controller.collisionFlags & CollisionFlags.Sides)==0)
        {
          // Unless the controller touches something at its sides, speedModify comes from the
          // current speed through Percentile against 0 and the scaled run speed, and 0.99 or more
          // snaps to 1; when blocked at the sides it stays 1.
          speedModify = m_controller.velocity.magnitude.Percentile(0, m_runParam.m_speed * rateFix);
          speedModify = speedModify >= 0.99f ? 1 : speedModify;
        }
        // The multiplier eases toward rateFix times at least 0.3; with a 1/60 s frame the Lerp
        // closes 8/60, about 0.13, of the gap per update, so it changes over several frames rather
        // than at once.
        m_animator.SetFloat("RunMotionSpeedFix", Mathf.Lerp(m_animator.GetFloat("RunMotionSpeedFix"),
          rateFix * Mathf.Max(0.3f, speedModify),
          8f * fsmEvent.GetDeltaTime));

        //移動が終わったとき
        if (!m_npcUtil.IsMoving())
        {
          // Once the move is no longer running, the research ends and the enemy returns to PATROL.
          ChangeState(m_states[(int)EState.PATROL]);
          break;
        }

        // The walk timer below runs only in mode 1, which only the middle-distance ENTER branch
        // sets.
        if (m_stateId != 1)
        {
          break;
        }

        //警戒移動の時間を減らす
        m_chaseTimer -= fsmEvent.GetDeltaTime;
        // When the walk time runs out, m_stateId returns to 0 so this runs once; the enemy
        // switches to running only if still 5 units or more from m_recoveryPos, otherwise it keeps
        // walking.
        if (m_chaseTimer < 0f)
        {
          //時間を超えたら、調査場所まで走る
          m_stateId = 0;

          //調査場所までの距離を算出
          if (Vector3Extension.SqrDistance(m_transform.position, m_recoveryPos) >= 25f)
          {
            //追跡移動
            var fix = GameData.Instance.m_difficultyData[(int)PlayerData.Instance.m_difficulty].m_enemyRunSpeedFix;
            m_animator.SetFloat("RunMotionSpeedFix", fix);
            if (m_npcUtil.MoveNpc(m_recoveryPos, m_runParam.m_speed * fix,
              m_runParam.m_rotateSpeed, m_runParam.m_acceleration,
              true, 0.25f, true, false, false, 0f))
            {
              if (!m_animator.GetCurrentAnimatorStateInfo(0).IsName("Run"))
                m_animator.CrossFadeInFixedTime("Run", 0.5f);
            }
            else
            {
              m_navMeshStuckFlag = true;
            }
          }
        }
        break;
      case (int)EventId.INSIGHT_START:
        // With the player-hidden switch on, a surprise find picks the closet or cabinet variant by
        // m_hideObjType; otherwise CheckInsight() of 2 or more goes to HIDE_FOUND and lower values
        // to LOOK_AROUND. With the switch off, sight goes straight to CHASE_RUN.
        if (PlayerData.Instance.m_switches[PLAYER_HIDE_SWITCH_ID])
        {
          //プレイヤーを探す
          if (_CheckHideFoundSurprise())
          {
            if (m_hideObjType == (int)HideType.CLOSET)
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
            //調査が終わる
            if (CheckInsight() >= 2)
            {
              ChangeState(m_states[(int)EState.HIDE_FOUND]);
            }
            else
            {
              ChangeState(m_states[(int)EState.LOOK_AROUND]);
            }
          }
        }
        else
        {
          ChangeState(m_states[(int)EState.CHASE_RUN]);
        }
        break;
      // Sound and cough events override the research whatever its mode.
      case (int)EventId.SOUND:
        ChangeState(m_states[(int)EState.SOUND_DETECT]);
        break;
      case (int)EventId.COUGH:
        ChangeState(m_states[(int)EState.PATROL]);
        break;
    }

    return TinyFsmState.End();
  }

  /// <summary>
  /// ステート「発見時（驚き）」
  /// </summary>
  /// <param name="fsmEvent"></param>
  /// <returns></returns>
  public TinyFsmState StateHideDetect(TinyFsmEvent fsmEvent)
  {
    // Reaction to spotting something: a voice line, the sound-detect switch, a stop, a look at the
    // main camera and SightDetect played with root motion; it leaves only when the Animator starts
    // the transition named NoticeToWalkFront, going to HIDE_FOUND.
    switch (fsmEvent.Signal)
    {
      case TinyFsmSignal.ENTER:
        PlayVoice((int)AfterSnapVoiceId.CONFUSION);

        //音プレイヤーに教える
        PlayerData.Instance.m_switches[SOUND_DETECT_SWITCH_ID] = true;

        //移動停止
        m_npcUtil.StopNpc();

        //視線の設定
        m_npcUtil.SetLookAtTarget(Camera.main.transform, 0.5f);
        m_npcUtil.SetLookAtWeights(1.0f, 1.0f, 1.0f, 0.8f, 0.5f, 0.5f, 0.25f);

        //ルートモーション
        m_animator.applyRootMotion = true;

        //発見アニメーション
        m_animator.CrossFadeInFixedTime("SightDetect", 0.25f);
        break;
      // The sound switch is cleared only if the PlayerData instance still exists; look-at, weights
      // and root motion are put back so that nav movement drives the transform again.
      case TinyFsmSignal.EXIT:
        //音プレイヤーに教える
        if (PlayerData.Instance)
          PlayerData.Instance.m_switches[SOUND_DETECT_SWITCH_ID] = false;

        m_npcUtil.DeleteLookAtTarget(0.5f);
        m_npcUtil.SetLookAtWeights(0.2f, 1f, 1f, 0.8f, 0.8f, 0.5f, 1f);
        m_animator.applyRootMotion = false;
        break;
      case TinyFsmSignal.UPDATE:
        // Polling the transition name each update catches the frame the reaction clip starts
        // blending into walking.
        if (m_animator.GetAnimatorTransitionInfo(0).IsUserName("NoticeToWalkFront"))
        {
          ChangeState(m_states[(int)EState.HIDE_FOUND]);
          break;
        }
        break;
    }

    return TinyFsmState.End();
  }

  /// <summary>
  /// ステート「発見時」
  /// </summary>
  /// <param name="fsmEvent"></param>
  /// <returns></returns>
  public TinyFsmState StateHideFound(TinyFsmEvent fsmEvent)
  {
    // Moves the enemy to hide_found_pos using the same 5 and 10 unit bands as the research state
    // but with no difficulty rule, and on arrival chooses between researching the hiding place,
    // chasing and contact.
    switch (fsmEvent.Signal)
    {
      // At the end of ENTER the hide-fail count in TemporaryData goes up only if the chase switch
      // is already on, so being found while not chased is not counted.
      case TinyFsmSignal.ENTER:
        //隠れ場所の復帰位置を設定
        Vector3 recoveryPos = m_hideEventObj.transform.Find("hide_found_pos").position;
        m_recoveryPos = recoveryPos;

        //調査場所までの距離を算出
        var sqrDist = Vector3Extension.SqrDistance(m_transform.position, recoveryPos);
        // Example: 4 units away (16) walks with no timer, 12 units (144) runs at once, and 7 units
        // (49) walks and arms the walk timer so it can run later.
        if (sqrDist <= 25f)
        {
          //警戒移動
          if (m_npcUtil.MoveNpc(recoveryPos, m_walkFrontParam.m_speed,
            m_walkFrontParam.m_rotateSpeed, m_walkFrontParam.m_acceleration,
            true, 0.1f, true, false, false, 0f))
          {
            if (!m_animator.GetCurrentAnimatorStateInfo(0).IsName("WalkFront"))
              m_animator.CrossFadeInFixedTime("WalkFront", 0.5f);
          }
          else
          {
            m_navMeshStuckFlag = true;
          }
        }
        else if (sqrDist >= 100f)
        {
          //追跡移動
          var fix = GameData.Instance.m_difficultyData[(int)PlayerData.Instance.m_difficulty].m_enemyRunSpeedFix;
          m_animator.SetFloat("RunMotionSpeedFix", fix);
          if (m_npcUtil.MoveNpc(recoveryPos, m_runParam.m_speed * fix,
            m_runParam.m_rotateSpeed, m_runParam.m_acceleration,
            true, 0.25f, true, false, false, 0f))
          {
            if (!m_animator.GetCurrentAnimatorStateInfo(0).IsName("Run"))
              m_animator.CrossFadeInFixedTime("Run", 0.5f);
          }
          else
          {
            m_navMeshStuckFlag = true;
          }
        }
        //通常なら警戒移動
        else
        {
          //警戒移動
          if (m_npcUtil.MoveNpc(recoveryPos, m_walkFrontParam.m_speed,
              m_walkFrontParam.m_rotateSpeed, m_walkFrontParam.m_acceleration,
              true, 0.1f, true, false, false, 0f))
          {
            if (!m_animator.GetCurrentAnimatorStateInfo(0).IsName("WalkFront"))
              m_animator.CrossFadeInFixedTime("WalkFront", 0.5f);
          }
          else
          {
            m_navMeshStuckFlag = true;
          }
          // As in the research state, only this middle band sets mode 1 and a random walk
          // duration.
          m_stateId = 1;
          m_chaseTimer = UnityEngine.Random.Range(m_walkTime.x, m_walkTime.y);
        }

        //隠れ失敗カウントを進める
        if (PlayerData.Instance.m_switches[CHASE_SWITCH_ID])
          ++TemporaryData.Instance.m_hideFailCount;
        break;
      case TinyFsmSignal.EXIT:
        m_hideStateId = -1;
        break;
      case TinyFsmSignal.UPDATE:
        //足止め検出
        if (m_navMeshStuckFlag)
        {
          m_navMeshStuckFlag = false;
          ChangeState(m_states[(int)EState.PATROL]);
          break;
        }

        if (_CheckStuck(fsmEvent.GetDeltaTime))
        {
          ChangeState(m_states[(int)EState.PATROL]);
          break;
        }

        _UpdateBreath(fsmEvent.GetDeltaTime, false, 1f);

        var rateFix = GameData.Instance.m_difficultyData[(int)PlayerData.Instance.m_difficulty].m_enemyRunSpeedFix;
        var speedModify = 1f;
        if ((m_controller.collisionFlags & CollisionFlags.Sides) == 0)
        {
          speedModify = m_controller.velocity.magnitude.Percentile(0, m_runParam.m_speed * rateFix);
          speedModify = speedModify >= 0.99f ? 1 : speedModify;
        }
        m_animator.SetFloat("RunMotionSpeedFix", Mathf.Lerp(m_animator.GetFloat("RunMotionSpeedFix"),
          rateFix * Mathf.Max(0.3f, speedModify),
          8f * fsmEvent.GetDeltaTime));

        //隠れ場所への移動が終わる
        if (!m_npcUtil.IsMoving())
        {
          // On arrival the enemy idles first; during an event it stays here idling, because the
          // event ends the state.
          if (!m_animator.GetCurrentAnimatorStateInfo(0).IsTag("Idle"))
            m_animator.CrossFadeInFixedTime("Idle", 0.5f);

          //イベントなら終わらない（イベント側で終了する）
          if (TemporaryData.Instance.m_isEvent)
            break;

          //プレイヤーが隠れたままなら調査
          if (PlayerData.Instance.m_switches[PLAYER_HIDE_SWITCH_ID])
          {
            // A still-hidden player leads to HIDE_RESEARCH; otherwise the chase switch chooses
            // CHASE_RUN over CONTACT.
            ChangeState(m_states[(int)EState.HIDE_RESEARCH]);
          }
          else
          {
            //追跡中かどうかで分岐
            if (PlayerData.Instance.m_switches[CHASE_SWITCH_ID])
              ChangeState(m_states[(int)EState.CHASE_RUN]);
            else
              ChangeState(m_states[(int)EState.CONTACT]);
          }
          break;
        }

        //隠れ場所に着いたら移動を止める
        if (Vector3.Distance(m_transform.position, m_recoveryPos) < 0.1f)
        {
          // Within 0.1 units of m_recoveryPos the move is stopped and the walk timer is skipped
          // for this update.
          m_npcUtil.StopNpc();
          break;
        }

        if (m_stateId != 1)
        {
          break;
        }

        //警戒移動の時間を減らす
        m_chaseTimer -= fsmEvent.GetDeltaTime;
        // Timer expiry mirrors the research state: checked once, and running only from 5 units or
        // more.
        if (m_chaseTimer < 0f)
        {
          //時間を超えたら、隠れ場所まで走る
          m_stateId = 0;

          //隠れ場所までの距離を算出
          if (Vector3Extension.SqrDistance(m_transform.position, m_recoveryPos) >= 25f)
          {
            //追跡移動
            var fix = GameData.Instance.m_difficultyData[(int)PlayerData.Instance.m_difficulty].m_enemyRunSpeedFix;
            m_animator.SetFloat("RunMotionSpeedFix", fix);
            if (m_npcUtil.MoveNpc(m_recoveryPos, m_runParam.m_speed * fix,
              m_runParam.m_rotateSpeed, m_runParam.m_acceleration,
              true, 0.25f, true, false, false, 0f))
            {
              if (!m_animator.GetCurrentAnimatorStateInfo(0).IsName("Run"))
                m_animator.CrossFadeInFixedTime("Run", 0.5f);
            }
            else
            {
              m_navMeshStuckFlag = true;
            }
          }
        }
        break;
      case (int)EventId.INSIGHT_START:
        // While the player stays hidden, sight is ignored here and the arrival handling decides.
        // Otherwise CheckInsight() of 2 or more chases or makes contact, chosen by the chase
        // switch, and lower values keep this state.
        if (PlayerData.Instance.m_switches[PLAYER_HIDE_SWITCH_ID])
          break;


        if (CheckInsight() >= 2)
        {
          //プレイヤーを発見する
          if (PlayerData.Instance.m_switches[CHASE_SWITCH_ID])
          {
            ChangeState(m_states[(int)EState.CHASE_RUN]);
          }
          else
          {
            ChangeState(m_states[(int)EState.CONTACT]);
          }
          break;
        }
        break;
      case (int)EventId.SOUND:
        ChangeState(m_states[(int)EState.SOUND_DETECT]);
        break;
      case (int)EventId.COUGH:
        ChangeState(m_states[(int)EState.PATROL]);
        break;
    }

    return TinyFsmState.End();
  }

  /// <summary>
  /// ステート「発見時（驚き、ロッカー）」
  /// </summary>
  /// <param name="fsmEvent"></param>
  /// <returns></returns>
  public TinyFsmState StateHideFoundSurpriseCloset(TinyFsmEvent fsmEvent)
  {
    // Closet find: the enemy is teleported to hide_found_surprise_pos and hidden, then after a
    // random 3 to 6 s wait reappears and plays FoundCloset. m_stateId steps through stages 0, 1
    // and 2 and rests at 3, which no case handles. This handler has no stall checks and no custom
    // event cases, and entering it resets the hide-fail count to 0.
    switch (fsmEvent.Signal)
    {
      case TinyFsmSignal.ENTER:
        PlayerData.Instance.m_switches[HIDE_FOUND_SURPRISE_SWITCH_ID_CLOSET] = true;

        //復帰地点の設定
        var findPoint = m_hideEventObj.transform.Find("hide_found_surprise_pos");
        m_recoveryPos = findPoint.position;

        //移動停止
        m_npcUtil.StopNpc();

        //一時的にコライダーやアニメーターを切る
        m_npcUtil.GetNavMeshAgent().enabled = false;
        m_controller.enabled = false;
        m_animator.enabled = false;

        //モデルのトランスフォームを強制的に変える
        m_transform.DOKill();
        // With the agent, CharacterController and Animator switched off, the direct position and
        // rotation writes are not moved by them; DOKill first stops DOTween tweens on the
        // transform, and Warp gives the agent the same position.
        m_transform.position = findPoint.position;
        m_transform.rotation = findPoint.rotation;
        m_npcUtil.GetNavMeshAgent().Warp(m_transform.position);

        //モデルの表示を消す
        _SetVisible(false);

        //ボーナスコンテンツのレコードを更新を無効にする
        m_bonusContentsManager.ResetBonusContents();

        m_stateId = 0;
        // Example: a draw of 4.2 s lasts about 252 updates of stage 1 at 60 fps.
        m_timer = UnityEngine.Random.Range(3f, 6f);



        //隠れ失敗カウントを0に戻す
        TemporaryData.Instance.m_hideFailCount = 0;
        break;
      case TinyFsmSignal.EXIT:
        // EXIT also releases the camera look-at that stage 0 sets.
        m_hideStateId = -1;

        m_npcUtil.DeleteLookAtTarget(0.5f);
        m_npcUtil.SetLookAtWeights(0.2f, 1f, 1f, 0.8f, 0.8f, 0.5f, 0.5f);
        break;
      case TinyFsmSignal.UPDATE:
        switch (m_stateId)
        {
          // Stage 0 waits out any event, then turns the agent, controller and Animator back on
          // while model and shadow stay hidden, so the ready pose starts unseen; Play with
          // normalized time 0 starts the clip from its beginning.
          case 0:
            //イベント中は待つ
            if (TemporaryData.Instance.m_isEvent)
              break;

            //モデルの表示は消したままにする
            _SetVisible(false);

            //影の表示を消す
            _SetShadowVisible(false);

            //コライダーやアニメーターを復帰させる
            m_npcUtil.GetNavMeshAgent().enabled = true;
            m_controller.enabled = true;
            m_animator.enabled = true;

            //視線の設定
            m_npcUtil.SetLookAtTarget(Camera.main.transform, 0f);
            m_npcUtil.SetLookAtWeights(0f, 1.0f, 1.0f, 1.0f, 0.1f, 0.1f, 0);

            //発見準備アニメーション
            m_animator.Play("FoundClosetReady", 0, 0.0f);
            ++m_stateId;
            break;
          case 1:
            //イベント中は待つ
            if (TemporaryData.Instance.m_isEvent)
              break;

            //タイマー処理
            m_timer -= fsmEvent.GetDeltaTime;
            // Stage 1 waits until m_timer goes negative, then notifies the Event object, shows
            // model and shadow and re-enables bonus record updates before FoundCloset plays.
            if (m_timer >= 0f)
              break;

            //隠れ場所イベントに一時スイッチを通知
            m_hideEventObj.transform.Find("Event").gameObject.SendMessage("MsgTempSwitchOnMoment", 6, SendMessageOptions.DontRequireReceiver);

            //モデルと影を表示する
            _SetVisible(true);
            _SetShadowVisible(true);

            //ボーナスコンテンツのレコードを更新を有効にする
            m_bonusContentsManager.UpdateBonusContents();

            m_animator.Play("FoundCloset", 0, 0.0f);
            ++m_stateId;
            break;
          case 2:
            // Stage 2 waits for the FoundClosetToHoldCloset transition, then sends
            // MsgTempSwitchOnMoment with 5 and then 7; DontRequireReceiver means no error if
            // nothing on Event handles it.
            if (m_animator.GetAnimatorTransitionInfo(0).IsUserName("FoundClosetToHoldCloset"))
            {
              //隠れ場所イベントに一時スイッチを通知
              m_hideEventObj.transform.Find("Event").gameObject.SendMessage("MsgTempSwitchOnMoment", 5, SendMessageOptions.DontRequireReceiver);

              m_hideEventObj.transform.Find("Event").gameObject.SendMessage("MsgTempSwitchOnMoment", 7, SendMessageOptions.DontRequireReceiver);

              // Stage 3 has no case, so later updates do nothing further here.
              ++m_stateId;
            }
            break;
        }
        break;
    }
    return TinyFsmState.End();
  }

  /// <summary>
  /// ステート「発見時（驚き、キャビネット）」
  /// </summary>
  /// <param name="fsmEvent"></param>
  /// <returns></returns>
  public TinyFsmState StateHideFoundSurpriseCabinet(TinyFsmEvent fsmEvent)
  {
    // Cabinet find: the enemy walks to hide_found_pos whatever the distance, turns along that
    // point's forward, idles for a random 0.5 to 1 s, then plays FoundCabinet. m_stateId runs 0 to
    // 4, and stage 4 has no case. Entering resets the hide-fail count to 0.
    switch (fsmEvent.Signal)
    {
      case TinyFsmSignal.ENTER:
        PlayerData.Instance.m_switches[HIDE_FOUND_SURPRISE_SWITCH_ID_CABINET] = true;

        //隠れ場所の復帰位置を設定
        Vector3 recoveryPos = m_hideEventObj.transform.Find("hide_found_pos").position;
        m_recoveryPos = recoveryPos;

        {
          //警戒移動
          if (m_npcUtil.MoveNpc(recoveryPos, m_walkFrontParam.m_speed,
            m_walkFrontParam.m_rotateSpeed, m_walkFrontParam.m_acceleration,
            true, 0.1f, true, false, false, 0f))
          {
            if (!m_animator.GetCurrentAnimatorStateInfo(0).IsName("WalkFront"))
              m_animator.CrossFadeInFixedTime("WalkFront", 0.5f);
          }
          else
          {
            m_navMeshStuckFlag = true;
          }
        }

        m_stateId = 0;
        m_timer = UnityEngine.Random.Range(0.5f, 1f);

        //隠れ失敗カウントを0に戻す
        TemporaryData.Instance.m_hideFailCount = 0;
        break;
      case TinyFsmSignal.EXIT:
        m_hideStateId = -1;

        // On exit, message 4 goes to the Event child only if m_hideEventObj still exists.
        if (m_hideEventObj)
          m_hideEventObj.transform.Find("Event").gameObject.SendMessage("MsgTempSwitchOnMoment", 4, SendMessageOptions.DontRequireReceiver);

        m_npcUtil.DeleteLookAtTarget(0.5f);
        m_npcUtil.SetLookAtWeights(0.2f, 1f, 1f, 0.8f, 0.8f, 0.5f, 0.5f);
        break;
      case TinyFsmSignal.UPDATE:
        //アニメーション前に動作させる処理
        var deltaTime = fsmEvent.GetDeltaTime;
        // Breathing is updated every frame before the stage switch, so it runs in every stage.
        _UpdateBreath(deltaTime, false, 1f);

        switch (m_stateId)
        {
          case 0:
            //足止め検出
            if (m_navMeshStuckFlag)
            {
              m_navMeshStuckFlag = false;
              ChangeState(m_states[(int)EState.PATROL]);
              break;
            }

            // Stall checks run only in stage 0, while the walk to hide_found_pos is under way.
            if (_CheckStuck(fsmEvent.GetDeltaTime))
            {
              ChangeState(m_states[(int)EState.PATROL]);
              break;
            }

            // Stage 0 waits while the move runs; once stopped it turns over 1 s with InOutSine
            // toward a point one unit ahead along hide_found_pos's forward, e.g. at (2,0,5) with
            // forward (0,0,1) the target is (2,0,6).
            if (m_npcUtil.IsMoving())
              break;
            {
              var rootTr = m_hideEventObj.transform.Find("hide_found_pos");
              m_npcUtil.TurnToPointByTime(m_transform.position + rootTr.forward, 1f, Ease.InOutSine, false);
            }
            {
              if (!m_animator.GetCurrentAnimatorStateInfo(0).IsTag("Idle"))
                m_animator.CrossFadeInFixedTime("Idle", 0.5f);
            }
            ++m_stateId;

            break;
          case 1:
            //タイマー処理
            m_timer -= deltaTime;
            // Stage 1 counts m_timer down; stage 2 then waits for any event to end before the
            // reveal.
            if (m_timer < 0f)
              ++m_stateId;
            break;
          case 2:
            //イベント中は待つ
            if (TemporaryData.Instance.m_isEvent)
              break;
            // Message 3 is sent before the look-at is set and FoundCabinet starts.
            m_hideEventObj.transform.Find("Event").gameObject.SendMessage("MsgTempSwitchOnMoment", 3, SendMessageOptions.DontRequireReceiver);

            //視線の設定
            m_npcUtil.SetLookAtTarget(Camera.main.transform, 0.1f);
            m_npcUtil.SetLookAtWeights(0f, 0f, 1f, 1f, 1f, 0f, 0.1f);

            //発見アニメーション
            m_animator.CrossFadeInFixedTime("FoundCabinet", 0.5f);
            ++m_stateId;
            break;
          case 3:
            // As in the closet sequence, the hold transition triggers messages 5 and 7, and the
            // step to stage 4 ends the sequence.
            if (m_animator.GetAnimatorTransitionInfo(0).IsUserName("FoundCabinetToHoldCabinet"))
            {
              //隠れ場所イベントに一時スイッチを通知
              m_hideEventObj.transform.Find("Event").gameObject.SendMessage("MsgTempSwitchOnMoment", 5, SendMessageOptions.DontRequireReceiver);

              m_hideEventObj.transform.Find("Event").gameObject.SendMessage("MsgTempSwitchOnMoment", 7, SendMessageOptions.DontRequireReceiver);
              ++m_stateId;
            }
            break;
        }
        break;
    }
    return TinyFsmState.End();
  }

  /// <summary>
  /// ステート「発見時（保持）」
  /// </summary>
  /// <param name="fsmEvent"></param>
  /// <returns></returns>
  public TinyFsmState StateHideHold(TinyFsmEvent fsmEvent)
  {
    switch (fsmEvent.Signal)
    {
      // The chase is started only when the chase switch is off: it resets the chase duration,
      // takes the out-of-sight time from the difficulty table, sets the chase and existence
      // switches, widens the view length to 100, swaps the range sensor for the chase sensor and
      // sets OnBattle.
      case TinyFsmSignal.ENTER:
        //追跡中でなければ追跡を開始する
        if (!PlayerData.Instance.m_switches[CHASE_SWITCH_ID])
        {
          //経過時間の初期化
          m_chaseDuration = 0f;
          //発見待機時間の初期化
          m_outSightTimer = GameData.Instance.m_difficultyData[(int)PlayerData.Instance.m_difficulty].m_enemyOutSightTime;
          //追跡フラグのオン
          PlayerData.Instance.m_switches[CHASE_SWITCH_ID] = true;
          //存在スイッチのオン
          PlayerData.Instance.m_switches[EXIST_SWITCH_ID] = true;

          //視野を広げる
          m_fovCollider.Length = 100f;

          //追跡用の範囲センサーに変更
          m_rangeSensor.gameObject.SetActive(false);
          m_chaseRangeSensor.gameObject.SetActive(true);

          //戦闘中アニメーションにする
          m_animator.SetBool("OnBattle", true);
        }

        //隠れ場所イベントに一時スイッチを通知
        m_hideEventObj.transform.Find("Event").gameObject.SendMessage("MsgTempSwitchOnMoment", 7, SendMessageOptions.DontRequireReceiver);

        // Message 7 is sent on every entry; the hold clip is chosen by m_hideObjType, and UPDATE
        // only keeps the breathing going.
        m_npcUtil.SetLookAtTarget(Camera.main.transform, 0.5f);
        m_npcUtil.SetLookAtWeights(0f, 1.0f, 1.0f, 1.0f, 0.1f, 0.1f, 0.5f);

        //保持アニメーション
        if (m_hideObjType == (int)HideType.CLOSET)
        {
          m_animator.CrossFadeInFixedTime("HoldCloset", 0.5f);
        }
        else
        {
          m_animator.CrossFadeInFixedTime("HoldCabinet", 0.5f);
        }
        break;
      case TinyFsmSignal.EXIT:
        m_npcUtil.DeleteLookAtTarget(0.5f);
        m_npcUtil.SetLookAtWeights(0.2f, 1f, 1f, 0.8f, 0.8f, 0.5f, 0.5f);
        break;
      case TinyFsmSignal.UPDATE:
        {
          _UpdateBreath(fsmEvent.GetDeltaTime, false, 1f);
        }
        break;
    }
    return TinyFsmState.End();
  }

  /// <summary>
  /// ステート「登場」
  /// </summary>
  /// <param name="fsmEvent"></param>
  /// <returns></returns>
  public TinyFsmState StateEnter(TinyFsmEvent fsmEvent)
  {
    // Entry: the enemy is placed m_jumpDist in front of a chosen entrance point, facing it, and
    // plays Jump; the ANI_JUMP_START event runs a DOTween jump onto the point, landing plays Land
    // and builds a path to the first patrol point, and the LandToIdleBattle transition hands over
    // to IDLE.
    switch (fsmEvent.Signal)
    {
      case TinyFsmSignal.ENTER:
        //登場ポイントと逆順設定（ランダム）
        m_entranceId = _GetEntranceId();
        // Random.value lies in [0, 1], so the reverse-patrol flag is true about half the time.
        m_patrolReverseFlag = UnityEngine.Random.value < 0.5f;

        //徘徊エリア初期位置設定
        m_patrolGroupId = m_entrancePoints[m_entranceId].m_startPatrolGroupId;
        // The previous group and point ids start at 0 for every entry.
        m_patrolGroupIdPrev = 0;

        //徘徊地点初期位置設定
        m_patrolPointId = m_entrancePoints[m_entranceId].m_startPatrolPointId;
        m_patrolPointIdPrev = 0;

        foreach (var fp in m_footstepPlayers)
          fp.SetFootstepId(m_entrancePoints[m_entranceId].m_footstepId);

        Transform entranceTr = m_entrancePoints[m_entranceId].m_point;
        // Example: an entrance at (0,0,0) with forward (0,0,1) and m_jumpDist 3 puts the enemy at
        // (0,0,3), and LookAt turns it back toward the entrance along -z.
        m_transform.position = entranceTr.position + entranceTr.forward * m_jumpDist;
        m_transform.LookAt(entranceTr.position, Vector3.up);

        m_animator.Play("Jump", 0, 0.0f);
        //戦闘中フラグを下ろす
        m_animator.SetBool("OnBattle", false);

        _ResetSwitches();

        // Attack trigger 3 gets this object as owner and the exit-charge data; EXIT disables all
        // attack triggers again.
        m_attackTriggers[3].SetOwner(gameObject);
        m_attackTriggers[3].SetAttackData(m_attackDataExitCharge);
        break;
      case TinyFsmSignal.EXIT:
        // The existence switch is set on exit only if the PlayerData instance still exists.
        if (PlayerData.Instance)
          PlayerData.Instance.m_switches[EXIST_SWITCH_ID] = true;

        _DisableAllAttackTriggers();
        break;
      case TinyFsmSignal.UPDATE:
        {
          _UpdateBreath(fsmEvent.GetDeltaTime, false, 1f);
        }

        if (m_animator.GetAnimatorTransitionInfo(0).IsUserName("LandToIdleBattle"))
        {
          ChangeState(m_states[(int)EState.IDLE]);
        }
        break;
      case (int)EventId.INSIGHT_START:
        {
          // Sight counts only during Land after 40% of the clip, with CheckInsight() of at least 2
          // and the player's squared distance within the difficulty's near-sight value; e.g. with
          // a limit of 16 (4 units), a player at 3 units (9) triggers CONTACT and one at 5 units
          // (25) is ignored.
          if (!m_animator.GetCurrentAnimatorStateInfo(0).IsName("Land"))
            break;

          //着地した直後は除外
          if (m_animator.GetCurrentAnimatorStateInfo(0).normalizedTime <= 0.4f)
            break;

          //プレイヤーが視野にいたら発見
          if (CheckInsight() < 2)
            break;

          //近くにいたらすぐ見つかる
          var sqrDistance = PlayerData.Instance.m_variables_float[SQR_DISTANCE_VARIABLE_ID];
          if (sqrDistance > GameData.Instance.m_difficultyData[(int)PlayerData.Instance.m_difficulty].m_enemyNearSightSqrDistance)
            break;

          ChangeState(m_states[(int)EState.CONTACT]);
        }
        break;
      case (int)EventId.ANI_JUMP_START:
        {
          var endPos = m_entrancePoints[m_entranceId].m_point.position;
          // DOJump makes one jump of m_jumpHeight over m_jumpDuration; OnComplete runs when the
          // tween ends and reads m_patrolGroupId and m_patrolPointId as ENTER set them.
          m_transform.DOJump(endPos, m_jumpHeight, 1, m_jumpDuration)
            .OnComplete(() =>
            {
              m_animator.Play("Land");
              m_npcUtil.GeneratePath(m_patrolGroups[m_patrolGroupId].m_points[m_patrolPointId].m_point.position);
            });
        }
        break;
    }

    return TinyFsmState.End();
  }
}
