/*
 * Drives a chicken through a small state machine: it idles, wanders to random points around where
 * it started, is knocked back when kicked and dies once its health runs out. Awake builds the six
 * handlers in EState order and gives them to a TinyFsmBehavior added at runtime, and every state
 * lookup casts EState to an index into that array. Kicks enter from outside through MesKick, which
 * picks DAMAGE or DEAD from the remaining health. Death is kept in PlayerData as a switch flag
 * plus four consecutive floats holding position and yaw. StateInit reads these back so that a
 * chicken that has already died reappears lying where it fell.
 */
using DG.Tweening;
using Rewired;
using UnityEngine;

/// <summary>
/// チキンAI
/// </summary>
public class AIChicken : MonoBehaviour
{
    /// <summary>
    /// Each value is used as an index into m_states, so the order here must match the handler array
    /// built in Awake.
    /// </summary>
    public enum EState
    {
        INIT = 0,       // 初期化
        IDLE,           // 待機
        WALK,           // 歩き
        DAMAGE,         // ダメージ
        DEAD,           // 死亡
        DEAD_END,       // 死亡完全
    };

    /// <summary>
    /// The x and y values are the min and max passed to Random.Range and are counted down with
    /// deltaTime, so they are seconds; m_walkTime and m_callsInterval work the same way.
    /// </summary>
    [Header("待機時間範囲")][SerializeField] private Vector2 m_idleTime;            // 待機時間の範囲
    [Header("移動時間範囲")][SerializeField] private Vector2 m_walkTime;            // 移動時間の範囲
    /// <summary>
    /// The circle is centred on m_initPos, the position captured in Start, not on the current
    /// position, so wandering never drifts away from the spawn point.
    /// </summary>
    [Header("移動半径")][SerializeField] private float m_moveRadius;                // 移動半径
    [Header("歩き移動速度")][SerializeField] private float m_walkSpeed;             // 歩きの移動速度
    /// <summary>
    /// This is the maximum number of degrees per second handed to Quaternion.RotateTowards.
    /// </summary>
    [Header("歩き旋回速度")][SerializeField] private float m_walkRotateSpeed;       // 歩きの旋回速度
    /// <summary>
    /// One point is lost per accepted kick. With 3, the first two kicks lead to DAMAGE and the
    /// third leads to DEAD.
    /// </summary>
    [Header("体力")][SerializeField] private int m_health;                          // 体力
    /// <summary>
    /// This is the starting horizontal speed of the knockback, which falls linearly to zero over
    /// 0.5 s in StateDamage and StateDead.
    /// </summary>
    [Header("ダメージ吹っ飛び力")][SerializeField] private float m_damageBlowPower; // ダメージ吹っ飛び力
    [Header("鳴き声")][SerializeField] private DataTable.AudioPlayDataRange[] m_calls;    // 鳴き声のアタッチされたAudioSourceリスト
    [Header("鳴き声の間隔")][SerializeField] private Vector2 m_callsInterval;             // 鳴き声をならす間隔
    [Header("蹴られた時のSE")][SerializeField] private DataTable.AudioPlayData m_kickSound;             // 蹴られた時のSE
    [Header("蹴られた時の鳴き声")][SerializeField] private DataTable.AudioPlayDataRange[] m_kickCalls;  // 蹴られた時の鳴き声リスト
    [Header("蹴られた時の羽音")][SerializeField] private DataTable.AudioPlayData m_kickFlipSound;       // 蹴られた時の羽音

    /// <summary>
    /// This is an index into PlayerData.Instance.m_switches, where true means dead. OnEnable and
    /// StateInit read it, and StateDeadEnd sets it.
    /// </summary>
    [Header("死亡スイッチID")][SerializeField] private int m_deadSwitchId;      // 死亡スイッチのID
    /// <summary>
    /// This is the first of four consecutive m_variables_float slots, holding x, y, z and yaw in
    /// degrees. For example, 10 uses slots 10 to 13.
    /// </summary>
    [Header("死亡姿勢変数ID")][SerializeField] private int m_deadVariableId;    // 死亡姿勢変数のID

    public TinyFsmBehavior m_fsmBehavior { get; private set; }
    public TinyFsmState[] m_states { get; private set; }

    private Transform m_transform;          // Transformコンポーネント
    private CharacterController m_controller;   // CharacterControllerコンポーネント
    private Animator m_animator;            // Animatorコンポーネント

    private Vector3 m_initPos;   // 初期座標
    private Vector3 m_movePos;   // 移動座標
    private Vector3 m_damageDir; // ダメージ方向

    /// <summary>
    /// This skips the first UPDATE after entering DAMAGE or DEAD, so the animator check only starts
    /// on the second update.
    /// </summary>
    private int m_frameCount;       // 経過フレーム数
    private float m_stateTimer;     // ステートタイマー
    private float m_idleAnimTimer;  // Idleアニメタイマー
    /// <summary>
    /// The timer is reused: in WALK it ramps the walking speed up, and in DAMAGE and DEAD it ramps
    /// the knockback down.
    /// </summary>
    private float m_moveTimer;      // 移動量用タイマー
    private float m_callTimer;      // 鳴き声タイマー

    /// <summary>
    /// 起動時
    /// </summary>
    private void Awake()
    {
        // ステート作成
        m_states = new TinyFsmState[]
        {
            new TinyFsmState(StateInit),
            new TinyFsmState(StateIdle),
            new TinyFsmState(StateWalk),
            new TinyFsmState(StateDamage),
            new TinyFsmState(StateDead),
            new TinyFsmState(StateDeadEnd)
        };

        // The FSM starts in INIT, whose handler decides between IDLE and the restored dead pose.
        m_fsmBehavior = gameObject.AddComponent(typeof(TinyFsmBehavior)) as TinyFsmBehavior;
        if (m_fsmBehavior != null)
        {
            // 有効時に開始するステートを指定する
            var desc = new TinyFsmBehavior.Description(this);
            desc.m_initState = m_states[(int)EState.INIT];
            m_fsmBehavior.SetUp(desc);
        }
    }

    /// <summary>
    /// スタート
    /// </summary>
    private void Start()
    {
        // The components are cached here, not in Awake. On the first enable OnEnable runs before
        // Start, so m_animator is still null at that point.
        m_transform = transform;
        m_controller = GetComponent<CharacterController>();
        m_animator = GetComponent<Animator>();

        m_initPos = m_transform.position;

        m_callTimer = Random.Range(m_callsInterval.x, m_callsInterval.y);
    }

    /// <summary>
    /// 起動時
    /// </summary>
    private void OnEnable()
    {
        // On the first enable the null animator skips this block and StateInit restores the dead
        // pose. On later re-enables the DeadEnd pose is played directly.
        if(m_animator != null)
        {// 今まで死んでいたら
            if(PlayerData.Instance.m_switches[m_deadSwitchId])
                m_animator.Play("DeadEnd");
        }
    }

    /// <summary>
    /// 終了時
    /// </summary>
    private void OnDestroy()
    {
        // The FSM is shut down before the object goes away. The field is nulled so that
        // ChangeState does nothing afterwards.
        if (m_fsmBehavior != null)
        {
            m_fsmBehavior.ShutDown();
            m_fsmBehavior = null;
        }
    }

    /// <summary>
    /// 更新
    /// </summary>
    private void Update()
    {
        float deltaTime = Time.deltaTime;

        // Calls are muted while hurt or dead, and the timer stays paused in those states.
        if(m_fsmBehavior.GetCurrentState() != m_states[(int)EState.DAMAGE]
            && m_fsmBehavior.GetCurrentState() != m_states[(int)EState.DEAD]
            && m_fsmBehavior.GetCurrentState() != m_states[(int)EState.DEAD_END])
        {// ダメージ/死亡/死亡完全じゃないなら
            // 鳴き声
            m_callTimer -= deltaTime;
            // After each call the timer is reset to a fresh random interval. With an interval of
            // (3,6), the next call comes 3 to 6 seconds later.
            if (m_callTimer < 0)
            {
                m_callTimer = Random.Range(m_callsInterval.x, m_callsInterval.y);

                // The int overload of Random.Range excludes the max, so any element can be picked.
                // m_calls must not be empty.
                var playData = m_calls[UnityEngine.Random.Range(0, m_calls.Length)].GetPlayData();
                AudioManager.Instance.PlaySe(playData.clip, playData.volume, playData.pitch, m_transform, 2f, 8f);
            }
        }
    }

    /// <summary>
    /// ステート変更
    /// </summary>
    /// <param name="nextState"></param>
    public void ChangeState(TinyFsmState nextState)
    {
        if (m_fsmBehavior != null)
        {
            m_fsmBehavior.ChangeState(nextState);
        }
    }

    /// <summary>
    /// 初期化ステート
    /// </summary>
    /// <param name="fsmEvent"></param>
    /// <returns></returns>
    public TinyFsmState StateInit(TinyFsmEvent fsmEvent)
    {
        switch (fsmEvent.Signal)
        {
            case TinyFsmSignal.UPDATE:                //!< アップデート
                {
                    // The work happens on the first UPDATE rather than on ENTER.
                    if (PlayerData.Instance.m_switches[m_deadSwitchId])
                    {// 今まで死んでいたらすぐに死んでいる姿勢になる
                        // The controller is switched off before the transform is moved, and it
                        // stays off for the rest of DEAD_END.
                        m_controller.enabled = false;

                        // These are the four slots written by StateDeadEnd. Rotation is rebuilt
                        // from the stored yaw alone.
                        m_transform.position = new Vector3(PlayerData.Instance.m_variables_float[m_deadVariableId], PlayerData.Instance.m_variables_float[m_deadVariableId + 1], PlayerData.Instance.m_variables_float[m_deadVariableId + 2]);
                        m_transform.rotation = Quaternion.Euler(new Vector3(0f, PlayerData.Instance.m_variables_float[m_deadVariableId + 3], 0f));

                        // Entering DEAD_END writes the same values back to PlayerData and plays
                        // DeadEnd.
                        ChangeState(m_states[(int)EState.DEAD_END]);
                    }
                    else
                    {
                        ChangeState(m_states[(int)EState.IDLE]);
                    }

                    break;
                }
            case TinyFsmSignal.ENTER:                 //!< エンター
                {
                    break;
                }
            case TinyFsmSignal.INITIALIZE:
                {
                    break;
                }
            case TinyFsmSignal.FIXED_UPDATE:          //!< フィックスドアップデート
                {
                    break;
                }
            case TinyFsmSignal.EXIT:                  //!< イグジット
                {
                    break;
                }
        }

        // Every handler returns End(); transitions are made only through ChangeState.
        return TinyFsmState.End();
    }

    /// <summary>
    /// 待機ステート
    /// </summary>
    /// <param name="fsmEvent"></param>
    /// <returns></returns>
    public TinyFsmState StateIdle(TinyFsmEvent fsmEvent)
    {
        switch (fsmEvent.Signal)
        {
            case TinyFsmSignal.ENTER:                 //!< エンター
                {
                    // The idle lasts a random time. One of two idle clips is picked at 50/50 and
                    // started at a random normalized time.
                    m_stateTimer = Random.Range(m_idleTime.x, m_idleTime.y);

                    // アニメーション再生
                    if (Random.value < 0.5f)
                        m_animator.CrossFadeInFixedTime("Idle1", 0.25f, 0, Random.value);
                    else
                        m_animator.CrossFadeInFixedTime("Idle2", 0.25f, 0, Random.value);

                    break;
                }
            case TinyFsmSignal.UPDATE:                //!< アップデート
                {
                    // The downward push is gravity's magnitude times deltaTime. With gravity.y =
                    // -9.81 and dt = 0.02, that is 0.196 m per frame, which keeps the controller
                    // pressed to the ground.
                    float deltaTime = fsmEvent.GetDeltaTime;

                    // 下に押し付ける力
                    m_controller.Move(Vector3.down * -Physics.gravity.y * deltaTime);

                    // ランダムにIdleアニメーション変更
                    m_idleAnimTimer -= deltaTime;
                    // The clip changes only when not mid-blend, and only once the clip has played
                    // through (normalizedTime ≥ 1) or the 1 to 3 s timer has run out.
                    if (m_animator.IsInTransition(0) == false)
                    {
                        if (m_animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1f || m_idleAnimTimer < 0f)
                        {
                            m_idleAnimTimer = Random.Range(1f, 3f);

                            // アニメーション再生
                            if (Random.value < 0.5f)
                                m_animator.CrossFadeInFixedTime("Idle1", Random.Range(0.5f, 1f), 0, Random.value);
                            else
                                m_animator.CrossFadeInFixedTime("Idle2", Random.Range(0.5f, 1f), 0, Random.value);
                        }
                    }

                    // ステートタイマー
                    m_stateTimer -= deltaTime;
                    // When the idle time runs out the chicken goes to WALK, and WALK returns to
                    // IDLE, so the two alternate until a kick.
                    if (m_stateTimer < 0)
                    {
                        ChangeState(m_states[(int)EState.WALK]);
                    }

                    break;
                }
        }

        return TinyFsmState.End();
    }

    /// <summary>
    /// 歩きステートの実行
    /// </summary>
    /// <param name="fsmEvent"></param>
    /// <returns></returns>
    public TinyFsmState StateWalk(TinyFsmEvent fsmEvent)
    {
        switch (fsmEvent.Signal)
        {
            case TinyFsmSignal.ENTER:                 //!< エンター
                {
                    m_stateTimer = Random.Range(m_walkTime.x, m_walkTime.y);
                    // The target lies at a random angle and a random distance up to m_moveRadius
                    // from m_initPos. For example, with angle 90 and distance 2 it is m_initPos +
                    // (2,0,0).
                    m_moveTimer = 0f;

                    // 移動座標計算、ランダムに移動後を決定
                    m_movePos = m_initPos + Quaternion.Euler(0f, Random.Range(0f, 360f), 0f) * (Vector3.forward * Random.Range(0f, m_moveRadius));

                    // アニメーション再生
                    m_animator.CrossFadeInFixedTime("Walk", 0.5f, 0, 0.4f);

                    break;
                }
            case TinyFsmSignal.UPDATE:                //!< アップデート
                {
                    float deltaTime = fsmEvent.GetDeltaTime;

                    // The timer grows at 4 per second, so the Clamp01 factor gives full speed
                    // after 0.25 s. At 0.1 s it is 0.4 of m_walkSpeed.
                    m_moveTimer += 4f * deltaTime;

                    // 移動
                    m_controller.Move(m_transform.forward * m_walkSpeed * Mathf.Clamp01(m_moveTimer) * deltaTime + Vector3.down * -Physics.gravity.y * deltaTime);

                    // XZ平面の向かうべき座標の方向を計算し、現在向いている方向から移動方向に回転していく
                    Vector3 dir = m_movePos - m_transform.position;
                    // The chicken always moves along its own forward and only steers toward the
                    // target with y flattened, so only yaw changes. The walk ends on the timer,
                    // not on reaching the target.
                    dir.y = 0f;
                    // The turn is at most m_walkRotateSpeed times deltaTime degrees per frame. At
                    // 180 deg/s and dt 0.02, that is 3.6 degrees.
                    m_transform.rotation = Quaternion.RotateTowards(m_transform.rotation, Quaternion.LookRotation(dir), m_walkRotateSpeed * deltaTime);

                    // ステートタイマー
                    m_stateTimer -= deltaTime;
                    if (m_stateTimer < 0)
                    {
                        ChangeState(m_states[(int)EState.IDLE]);
                    }

                    break;
                }
        }

        return TinyFsmState.End();
    }

    /// <summary>
    /// ダメージステートの実行
    /// </summary>
    /// <param name="fsmEvent"></param>
    /// <returns></returns>
    public TinyFsmState StateDamage(TinyFsmEvent fsmEvent)
    {
        switch (fsmEvent.Signal)
        {
            case TinyFsmSignal.ENTER:                 //!< エンター
                {
                    // The timer is reset so the knockback starts at full power.
                    m_moveTimer = 0f;
                    m_animator.CrossFadeInFixedTime("Damage", 0.1f);

                    m_frameCount = 0;

                    // 揺れる
                    m_transform.DOShakeRotation(0.75f, 60f, 10, 90f, true);

                    // One random kick call is played, together with the wing-flap sound.
                    // m_kickCalls must not be empty.
                    var callPlayData = m_kickCalls[UnityEngine.Random.Range(0, m_kickCalls.Length)].GetPlayData();
                    AudioManager.Instance.PlaySe(callPlayData.clip, callPlayData.volume, callPlayData.pitch, m_transform, 2f, 8f);

                    AudioManager.Instance.PlaySe(m_kickFlipSound.clip, m_kickFlipSound.volume, m_kickFlipSound.pitch, m_transform, 2f, 8f);
                    break;
                }
            case TinyFsmSignal.UPDATE:                //!< アップデート
                {
                    float deltaTime = fsmEvent.GetDeltaTime;
                    // The timer grows at 2 per second, so the factor 1 - m_moveTimer falls from 1
                    // to 0 over 0.5 s. At 0.25 s the knockback runs at half power.
                    m_moveTimer += 2f * deltaTime;

                    // 移動
                    m_controller.Move(m_damageDir * m_damageBlowPower * Mathf.Clamp01(1f - m_moveTimer) * deltaTime + Vector3.down * -Physics.gravity.y * deltaTime);

                    // ダメージから戻る
                    if (m_frameCount > 0)
                    {
                        // The state is left only once the animator is on Idle1 with no blend in
                        // progress.
                        if (m_animator.IsInTransition(0) == false)
                        {
                            if (m_animator.GetCurrentAnimatorStateInfo(0).IsName("Idle1"))
                                ChangeState(m_states[(int)EState.IDLE]);
                        }
                    }
                    else
                        ++m_frameCount;

                    break;
                }
        }

        return TinyFsmState.End();
    }

    /// <summary>
    /// 死亡ステートの実行
    /// </summary>
    /// <param name="fsmEvent"></param>
    /// <returns></returns>
    public TinyFsmState StateDead(TinyFsmEvent fsmEvent)
    {
        switch (fsmEvent.Signal)
        {
            case TinyFsmSignal.ENTER:                 //!< エンター
                {
                    m_moveTimer = 0f;
                    m_animator.CrossFadeInFixedTime("Dead", 0.1f);

                    m_frameCount = 0;

                    // 揺れる
                    m_transform.DOShakeRotation(0.75f, 60f, 10, 90f, true);

                    // Here volume and pitch are drawn inline from the chosen entry's volumeRange
                    // and pitchRange rather than through GetPlayData.
                    int kickCallDataIndex = UnityEngine.Random.Range(0, m_kickCalls.Length);

                    float kickCallClipVolume = UnityEngine.Random.Range(m_kickCalls[kickCallDataIndex].volumeRange.x, m_kickCalls[kickCallDataIndex].volumeRange.y);
                    float kickCallClipPitch = UnityEngine.Random.Range(m_kickCalls[kickCallDataIndex].pitchRange.x, m_kickCalls[kickCallDataIndex].pitchRange.y);
                    AudioManager.Instance.PlaySe(m_kickCalls[kickCallDataIndex].clip, kickCallClipVolume, kickCallClipPitch, m_transform, 2f, 8f);

                    AudioManager.Instance.PlaySe(m_kickFlipSound.clip, m_kickFlipSound.volume, m_kickFlipSound.pitch, m_transform, 2f, 8f);
                    break;
                }
            case TinyFsmSignal.UPDATE:                //!< アップデート
                {
                    float deltaTime = fsmEvent.GetDeltaTime;
                    m_moveTimer += 2f * deltaTime;

                    // 移動
                    m_controller.Move(m_damageDir * m_damageBlowPower * Mathf.Clamp01(1f - m_moveTimer) * deltaTime + Vector3.down * -Physics.gravity.y * deltaTime);

                    // ダメージから戻る
                    if (m_frameCount > 0)
                    {
                        // The chicken must also be grounded, so the pose that StateDeadEnd saves
                        // is one resting on the ground.
                        if (m_controller.isGrounded && m_animator.IsInTransition(0) == false)
                        {
                            if (m_animator.GetCurrentAnimatorStateInfo(0).IsName("DeadEnd"))
                                ChangeState(m_states[(int)EState.DEAD_END]);
                        }
                    }
                    else
                        ++m_frameCount;

                    break;
                }
        }

        return TinyFsmState.End();
    }

    /// <summary>
    /// 死亡ステートの実行
    /// </summary>
    /// <param name="fsmEvent"></param>
    /// <returns></returns>
    public TinyFsmState StateDeadEnd(TinyFsmEvent fsmEvent)
    {
        switch (fsmEvent.Signal)
        {
            case TinyFsmSignal.ENTER:                 //!< エンター
                {
                    // 死亡フラグを立てて死亡座標姿勢を保存する
                    PlayerData.Instance.m_switches[m_deadSwitchId] = true;

                    // Only the yaw is stored, because StateInit rebuilds the rotation as Euler(0,
                    // yaw, 0). Any shake tilt is dropped.
                    PlayerData.Instance.m_variables_float[m_deadVariableId] = m_transform.position.x;
                    PlayerData.Instance.m_variables_float[m_deadVariableId + 1] = m_transform.position.y;
                    PlayerData.Instance.m_variables_float[m_deadVariableId + 2] = m_transform.position.z;
                    PlayerData.Instance.m_variables_float[m_deadVariableId + 3] = m_transform.rotation.eulerAngles.y;

                    // No later state re-enables the controller, so the body stays where it was
                    // saved.
                    m_controller.enabled = false;

                    // Play snaps straight to DeadEnd with no blend.
                    m_animator.Play("DeadEnd");
                    break;
                }
            case TinyFsmSignal.UPDATE:                //!< アップデート
                {
                    break;
                }
            case TinyFsmSignal.FIXED_UPDATE:          //!< フィックスドアップデート
                {
                    break;
                }
            case TinyFsmSignal.EXIT:                  //!< イグジット
                {
                    break;
                }
        }

        return TinyFsmState.End();
    }

    /// <summary>
    /// 蹴られた
    /// </summary>
    public void MesKick(Vector3 pos)
    {
        // Kicks are ignored while in DAMAGE or DEAD, so one knockback costs only one health point.
        if (m_fsmBehavior.GetCurrentState() != m_states[(int)EState.DAMAGE]
            && m_fsmBehavior.GetCurrentState() != m_states[(int)EState.DEAD])
        {
            NsInputManager.Instance.PlayVibration(0.7f, 0.25f);

            // The kick sound gets a null transform and larger distance values (4 and 32) than the
            // chicken's own sounds.
            AudioManager.Instance.PlaySe(m_kickSound.clip, m_kickSound.volume, m_kickSound.pitch, null, 4f, 32f);

            // The knockback points from the kick point toward the chicken, flattened onto XZ. For
            // example, a chicken at (0,0,0) kicked from (1,0,0) gets (-1,0,0). A kick from
            // directly above normalizes to zero, so there is no push.
            m_damageDir = m_transform.position - pos;
            m_damageDir.y = 0f;
            m_damageDir.Normalize();

            // 体力減らす
            --m_health;
            // For example, health 1 drops to 0 and goes to DEAD; health 2 drops to 1 and goes to
            // DAMAGE.
            if (m_health > 0)
            {// まだ体力がある
                ChangeState(m_states[(int)EState.DAMAGE]);
            }
            else
            {// 0になったら死亡
                ChangeState(m_states[(int)EState.DEAD]);
            }
        }
    }
}
