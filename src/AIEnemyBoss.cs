/*
 * Runs a large chasing enemy as a finite state machine. Awake builds one TinyFsmState per EState
 * value, in enum order, and gives the INIT state to a TinyFsmBehavior; ChangeState records the
 * previous state before each switch. Each frame Update reads shared game switches and countdown
 * timers and turns them into user events (player death, hang rope, pile complete, impact attack,
 * vomit), which only some state handlers react to. The states choose the next action from
 * distance, angle, random rolls and the names of animator transitions. Animation events (the Ani
 * methods) and the attack-trigger hit reply feed back into the machine: they toggle hit boxes,
 * root motion, the shout post-effect, throws on the player and camera shake.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Rendering;
using UnityEngine.Rendering.HighDefinition;
using DG.Tweening;
using IE.RichFX;

// 巨大化敵AI
public class AIEnemyBoss : MonoBehaviour
{
    /// <summary>
    /// Animator layer indices. Layer 0 carries the body motion and these three carry face,
    /// breathing and blinking. The blink code in Update and _UpdateBreath only start a new clip
    /// while the target layer sits on its "Empty" state.
    /// </summary>
    private const int FACIAL_LAYER_ID = 2;
    private const int FACIAL_BREATH_LAYER_ID = 3;
    private const int FACIAL_BLINK_LAYER_ID = 4;

    /// <summary>
    /// Index into PlayerData.m_switches. While the enemy is in HIDE and this switch is set,
    /// StateHide moves it to EVENT_IDLE_NO_SAVE.
    /// </summary>
    private const int BATTLE_SWITCH_ID = 473;

    /// <summary>
    /// Set on entering CONTACT and cleared in INIT and HIDE, so this shared switch tells whether
    /// the enemy has engaged since it was last hidden.
    /// </summary>
    private const int CHASE_SWITCH_ID = 1;

    /// <summary>
    /// While this switch is set, Update dispatches HANG_ROPE every frame. HANG_ROPE_BACK_STEP stays
    /// put until both this switch and ENEMY_WAIT_SWITCH_ID are clear.
    /// </summary>
    private const int HANG_ROPE_SWITCH_ID = 543;

    /// <summary>
    /// Read only by StateHangRopeBackStep; it holds the enemy in that state after the rope switch
    /// clears.
    /// </summary>
    private const int ENEMY_WAIT_SWITCH_ID = 548;

    /// <summary>
    /// Dispatches PILE_COMPLETE each frame while set, but only when the hang rope switch is clear,
    /// because Update checks that switch first.
    /// </summary>
    private const int PILE_COMPLETE_SWITCH_ID = 474;

    /// <summary>
    /// Read in two places. Update only counts the impact-attack timer down while this switch is
    /// clear. StatePileCompleteRoar waits for it to become set before it leaves.
    /// </summary>
    private const int PILE_COMPLETE_END_SWITCH_ID = 526;

    /// <summary>
    /// Index into PlayerData.m_variables_int. The value is compared with
    /// CMN.CHICK_VAR.CHILD_ON_ENEMY when HIDE or INACTIVE exits, to decide whether the shoulder
    /// chick object is shown.
    /// </summary>
    private const int CHICK_STATE_VARIABLE_ID = 6;
    /// <summary>
    /// Index into SystemData.m_variables. The value picks the entry of every voice list and is used
    /// directly as an array index, so it must lie inside the length of each voice array.
    /// </summary>
    private const int VOICE_SYSTEM_VARIABLE_ID = 24;

    /// <summary>
    /// _CheckStuck samples the position once every 5 seconds. Moving less than 0.05 units between
    /// two samples counts as stuck.
    /// </summary>
    private const float STUCK_CHECK_INTERVAL = 5.00f;
    private const float STUCK_CHECK_DISTANCE = 0.05f;

    /// <summary>
    /// How often the chase and walk states send a fresh destination to NpcUtility: 0.25 s, so at
    /// most 4 path requests a second.
    /// </summary>
    private const float CHASE_SET_DESTINATION_INTERVAL = 0.25f;

    /// <summary>
    /// If the enemy falls below y = -200, Update calls _RecoveryPosition, which moves it back near
    /// the last m_recoveryPos.
    /// </summary>
    private const float RECOVERY_HEIGHT = -200.0f;

    /// <summary>
    /// The order of these values must match the order of the m_states array built in Awake, because
    /// every lookup is m_states[(int)EState.X]. A new state must be added at the same index in both
    /// places.
    /// </summary>
    public enum EState
    {
        INIT,
        INACTIVE,
        HIDE,
        CONTACT,
        CHASE_RUN,
        CHASE_IMPACT,
        DASH_JUMP,
        ATTACK,
        JUMP_ATTACK,
        IMPACT_ATTACK,
        THROW_ATTACK,
        THROW_HOLD,
        THROW,
        THROW_ROAR,
        THROW_FINISH,
        TURN_LEFT,
        TURN_RIGHT,
        WALK_FRONT,
        BACK_STEP,
        ROAR_IMPACT,
        VOMIT,
        PLAYER_DEAD,
        HANG_ROPE_BACK_STEP,
        PILE_COMPLETE_BACK_STEP,
        PILE_COMPLETE_ROAR,
        EVENT_IDLE_NO_SAVE
    }

    // ユーザーイベント(ステートマシンのシグナルと重ならないよう100から)
    public enum UserEvent
    {
        /// <summary>
        /// Update dispatches this every frame while the player is dead. Only CHASE_RUN,
        /// CHASE_IMPACT and WALK_FRONT handle it, so an attack in progress finishes first and the
        /// event takes effect once one of those states is entered.
        /// </summary>
        PLAYER_DEAD_START = 100,
        HANG_ROPE,
        PILE_COMPLETE,
        /// <summary>
        /// Dispatched every frame once m_impactAttackTimer drops below zero, outside the five
        /// states excluded in Update. Only StateWalkFront turns it into a state change. The timer
        /// is re-rolled only in IMPACT_ATTACK's EXIT, so the event keeps firing until that attack
        /// has been performed.
        /// </summary>
        IMPACT_ATTACK,
        /// <summary>
        /// Dispatched every frame after m_vomitTimer expires, until a state that handles it
        /// (CHASE_RUN, CHASE_IMPACT, THROW_ROAR, WALK_FRONT, ROAR_IMPACT) moves to VOMIT, whose
        /// EXIT re-rolls the timer.
        /// </summary>
        VOMIT,
        ANI_JUMP_START,
        // 以下は送られない
        IDLE_EXTEND,
        MOVE_EXTEND,
        ATTACK_EXTEND,
        SHOUT_EXTEND,
    }

    /// <summary>
    /// Movement settings passed to NpcUtility.MoveNpc. The run speed is also multiplied by the
    /// difficulty's m_enemyRunSpeedFix; the walk speed is used as is.
    /// </summary>
    [System.Serializable]
    public class MoveParam
    {
        [SerializeField] public float m_speed;
        [SerializeField] public float m_rotateSpeed;
        [SerializeField] public float m_acceleration;
    }

    [Header("レンダラー")]
    [SerializeField] private Renderer[] m_renderers;

    [Header("有効切り替えオブジェクト")]
    [SerializeField] private GameObject[] m_activeSwitchObjs;

    [Header("攻撃判定")]
    [SerializeField] private AttackTrigger[] m_attackTriggers;

    [Header("嘔吐発生間隔")]
    [SerializeField] private Vector2 m_vomitInterval;

    [Header("歩き移動設定")]
    [SerializeField] private MoveParam m_walkParam;

    [Header("走り移動設定")]
    [SerializeField] private MoveParam m_runParam;

    [Header("歩き時間")]
    [SerializeField] private Vector2 m_walkTime;

    [Header("走り時間")]
    [SerializeField] private Vector2 m_runTime;

    [Header("ダッシュジャンプの移動速度")]
    [SerializeField] private float m_dashJumpSpeed;

    [Header("ダッシュジャンプの旋回速度")]
    [SerializeField] private float m_dashJumpRotateSpeed;

    [Header("ダッシュジャンプ派生攻撃を発動するSqr距離")]
    [SerializeField] private float m_dashJumpAttackSqrDist;

    [Header("ひっかき攻撃を発動する距離")]
    [SerializeField] private float m_attackDist;

    [Header("ひっかき攻撃の旋回速度")]
    [SerializeField] private float m_attackRotateSpeed;

    [Header("攻撃データ(ひっかき)")]
    [SerializeField] private DataTable.AttackData m_attackDataClaw;

    [Header("飛びつきひっかき攻撃を発動する距離")]
    [SerializeField] private float m_jumpAttackDist;

    [Header("飛びつきひっかき攻撃を発動する角度")]
    [SerializeField] private float m_jumpAttackAngle;

    [Header("飛びつきひっかき攻撃の移動速度")]
    [SerializeField] private float m_jumpAttackSpeed;

    [Header("飛びつきひっかき攻撃の旋回速度")]
    [SerializeField] private float m_jumpAttackRotateSpeed;

    [Header("攻撃データ(飛びつきひっかき)")]
    [SerializeField] private DataTable.AttackData m_attackDataJumpClaw;

    [Header("特殊攻撃の発動間隔")]
    [SerializeField] private Vector2[] m_impactAttackInterval;

    [Header("特殊攻撃を発動する距離")]
    [SerializeField] private float m_impactAttackDist;

    [Header("特殊攻撃を発動する角度")]
    [SerializeField] private float m_impactAttackAngle;

    [Header("特殊攻撃の移動速度")]
    [SerializeField] private float m_impactAttackSpeed;

    [Header("特殊攻撃の旋回速度")]
    [SerializeField] private float m_impactAttackRotateSpeed;

    [Header("特殊攻撃のブレーキ距離")]
    [SerializeField] private float m_impactAttackBrakeDistance;

    [Header("攻撃データ(特殊攻撃)")]
    [SerializeField] private DataTable.AttackData m_attackDataImpactCore;

    [Header("特殊攻撃のカメラ揺れの距離範囲")]
    [SerializeField] private Vector2 m_impactAttackCameraShakeDistanceRange;

    [Header("特殊攻撃のカメラ揺れの位置強さ範囲")]
    [SerializeField] private Vector2 m_impactAttackCameraShakePosRange;

    [Header("特殊攻撃のカメラ揺れの回転強さ範囲")]
    [SerializeField] private Vector2 m_impactAttackCameraShakeRotRange;

    [Header("特殊攻撃のカメラ揺れの長さ")]
    [SerializeField] private float m_impactAttackCameraShakeDuration;

    [Header("特殊攻撃のカメラ揺れの回数")]
    [SerializeField] private int m_impactAttackCameraShakeVibrato;

    [Header("投げ攻撃の旋回速度")]
    [SerializeField] private float m_throwAttackRotateSpeed;

    [Header("攻撃データ(投げ)")]
    [SerializeField] private DataTable.AttackData m_attackDataThrow;

    [Header("投げの叩きつけダメージ")]
    [SerializeField] private float m_throwAttackDamage;

    [Header("投げのとどめダメージ")]
    [SerializeField] private float m_throwFinishDamage;

    [Header("投げとどめの速度")]
    [SerializeField] private float m_throwFinishSpeed;

    [Header("投げとどめの旋回速度")]
    [SerializeField] private float m_throwFinishRotateSpeed;

    [Header("投げとどめの距離")]
    [SerializeField] private float m_throwFinishDistance;

    [Header("投げ用トランスフォーム(プレイヤー頭)")]
    [SerializeField] private Transform m_throwPlayerHeadTransform;

    [Header("投げ用トランスフォーム(エネミー頭)")]
    [SerializeField] private Transform m_throwEnemyHeadTransform;

    [Header("バックステップの旋回速度")]
    [SerializeField] private float m_backStepRotateSpeed;

    [Header("バックステップ時の注視点")]
    [SerializeField] private Transform m_backStepLookAtTarget;

    [Header("叫び演出用ボリューム")]
    [SerializeField] private Volume m_shoutVolume;

    [Header("掴み演出用ボリューム")]
    [SerializeField] private Volume m_throwHoldVolume;

    [Header("掴み成功SE")]
    [SerializeField] private DataTable.AudioPlayData m_grabAudioPlayData;

    [Header("掴み締め上げSE")]
    [SerializeField] private DataTable.AudioPlayData[] m_strangleAudioPlayDatas;

    [Header("掴み締め上げSEの再生間隔")]
    [SerializeField] private float m_strangleAudioInterval;

    [Header("ボイス再生トランスフォーム")]
    [SerializeField] private Transform m_voiceTransform;

    [Header("叫びボイス")]
    [SerializeField] private DataTable.AudioPlayData[] m_contactVoiceDataList;

    [Header("威嚇ボイス")]
    [SerializeField] private DataTable.AudioRandomPlayData[] m_roarVoiceDataList;

    [Header("小攻撃ボイス")]
    [SerializeField] private DataTable.AudioRandomPlayData[] m_lowAttackVoicePlayDataList;

    [Header("大攻撃ボイス")]
    [SerializeField] private DataTable.AudioRandomPlayData[] m_highAttackVoicePlayDataList;

    [Header("特殊攻撃ボイス")]
    [SerializeField] private DataTable.AudioRandomPlayData[] m_impactAttackVoicePlayDataList;

    [Header("ステップボイス")]
    [SerializeField] private DataTable.AudioRandomPlayData[] m_stepVoicePlayDataList;

    [Header("息遣い(通常)")]
    [SerializeField] private DataTable.AudioRandomPlayDataRange[] m_voiceBreathIdlePlayDatList;

    [Header("息遣い(通常)の再生間隔")]
    [SerializeField] private Vector2 m_voiceBreathIdleInterval;

    [Header("吐血予兆ボイス")]
    [SerializeField] private DataTable.AudioRandomPlayData[] m_voiceVomitReadyPlayDataList;

    [Header("吐血ボイス")]
    [SerializeField] private DataTable.AudioRandomPlayData[] m_voiceVomitPlayDataList;

    [Header("まばたきの間隔")]
    [SerializeField] private Vector2 m_blinkInterval;

    [Header("首吊りロープ")]
    [SerializeField] private HangRopeController m_hangRopeController;

    [Header("肩乗りひよこオブジェクト")]
    [SerializeField] private GameObject m_chickObj;

    [Header("ボーナスコンテンツ管理")]
    [SerializeField] private EnemyBonusContentsManager m_bonusContentsManager;

    [Header("オーディオプレーヤー")]
    [SerializeField] private AudioPlayer m_audioPlayer;

    /// <summary>
    /// Added at runtime in Awake. Other code can read it to query the current state; it is cleared
    /// in OnDestroy.
    /// </summary>
    public TinyFsmBehavior m_fsmBehavior { get; private set; }
    /// <summary>
    /// One state per EState value, in enum order; see EState.
    /// </summary>
    public TinyFsmState[] m_states { get; private set; }
    /// <summary>
    /// Written only by ChangeState just before a switch. DashJump reads it to skip its step voice
    /// after BACK_STEP, and WalkFront reads it to ignore the impact event right after THROW_ROAR.
    /// </summary>
    private TinyFsmState m_prevState;
    private Transform m_transform;
    private CharacterController m_controller;
    private Animator m_animator;
    private NpcUtility m_npcUtil;
    private Transform m_playerTransform;
    /// <summary>
    /// Sub-phase counter for DASH_JUMP and BACK_STEP; both reset it to 0 on ENTER.
    /// </summary>
    private int m_stateId;
    /// <summary>
    /// Shared by several states for different purposes: the re-path countdown in the chase and walk
    /// states, and the 4-second hold in THROW_HOLD. Each state sets it in ENTER before it is used.
    /// </summary>
    private float m_timer;
    /// <summary>
    /// Together with m_stuckPos this persists across states, so a 5-second stuck window can span
    /// several state changes. Both start at default, so the first check compares the position with
    /// the origin.
    /// </summary>
    private float m_stuckTimer;
    /// <summary>
    /// Countdown for the current run or walk, rolled from m_runTime or m_walkTime on a successful
    /// ENTER.
    /// </summary>
    private float m_chaseTimer;
    private float m_vomitTimer;
    private float m_impactAttackTimer;
    /// <summary>
    /// Speed multiplier for the current jump or impact attack, set on that attack's ENTER.
    /// </summary>
    private float m_moveSpeedFix;
    private Vector3 m_stuckPos;
    /// <summary>
    /// Copy of the player's position, refreshed in Update only while the player is alive; the chase
    /// and walk states path toward it.
    /// </summary>
    private Vector3 m_chasePos;
    /// <summary>
    /// Updated each time a chase or walk state starts a path. It is the origin until the first path
    /// starts, and _RecoveryPosition returns the enemy here.
    /// </summary>
    private Vector3 m_recoveryPos;
    /// <summary>
    /// Set when MoveNpc fails during a state's ENTER. The next UPDATE of that state clears it and
    /// runs _StuckCommonAction.
    /// </summary>
    private bool m_navMeshStuckFlag;
    private RadialBlur m_radialBlur;
    private MotionBlur m_motionBlur;
    private RadialBlur m_throwHoldRadialBlur;
    /// <summary>
    /// m_isShouting switches Update between the shout ramp-up and the fade-out. m_shoutTimer
    /// measures time inside whichever phase is running and is reset to zero when the shout is
    /// switched on or off.
    /// </summary>
    private bool m_isShouting;
    private float m_shoutTimer;
    private float m_blinkTimer;
    private float m_breathTimer;
    private bool m_isFreeze;
    private bool m_isPause;
    /// <summary>
    /// Pose saved by LateUpdate while time runs, and restored every frame while Time.timeScale is
    /// zero.
    /// </summary>
    private Vector3 m_prevPosition;
    private Quaternion m_prevRotation;
    /// <summary>
    /// SetPileTransform stores a target in m_pileTransform. IMPACT_ATTACK's ENTER copies its
    /// position into m_pilePosition, sets m_pileFlag and clears the transform, so one pile target
    /// steers only the next impact attack.
    /// </summary>
    private bool m_pileFlag;
    private Transform m_pileTransform;
    private Vector3 m_pilePosition;

    private void Awake()
    {
        // The array order must match EState.
        m_states = new TinyFsmState[]
        {
            new TinyFsmState(StateInit),
            new TinyFsmState(StateInactive),
            new TinyFsmState(StateHide),
            new TinyFsmState(StateContact),
            new TinyFsmState(StateChaseRun),
            new TinyFsmState(StateChaseImpact),
            new TinyFsmState(StateDashJump),
            new TinyFsmState(StateAttack),
            new TinyFsmState(StateJumpAttack),
            new TinyFsmState(StateImpactAttack),
            new TinyFsmState(StateThrowAttack),
            new TinyFsmState(StateThrowHold),
            new TinyFsmState(StateThrow),
            new TinyFsmState(StateThrowRoar),
            new TinyFsmState(StateThrowFinish),
            new TinyFsmState(StateTurnLeft),
            new TinyFsmState(StateTurnRight),
            new TinyFsmState(StateWalkFront),
            new TinyFsmState(StateBackStep),
            new TinyFsmState(StateRoarImpact),
            new TinyFsmState(StateVomit),
            new TinyFsmState(StatePlayerDead),
            new TinyFsmState(StateHangRopeBackStep),
            new TinyFsmState(StatePileCompleteBackStep),
            new TinyFsmState(StatePileCompleteRoar),
            new TinyFsmState(StateEventIdleNoSave)
        };

        // The state machine component is added here, so a TinyFsmBehavior must not be placed on
        // the object by hand.
        m_fsmBehavior = gameObject.AddComponent(typeof(TinyFsmBehavior)) as TinyFsmBehavior;
        if (m_fsmBehavior != null)
        {
            // The description wraps this instance, and the initial state is INIT, whose handler
            // waits for the scene black-out to end.
            TinyFsmBehavior.Description desc = new TinyFsmBehavior.Description(this);
            desc.m_initState = m_states[(int)EState.INIT];
            m_fsmBehavior.SetUp(desc);
            m_prevState = m_states[(int)EState.INIT];
        }
    }

    private void Start()
    {
        // Start runs before the first Update, and every state except INIT uses these cached
        // components. An object tagged "Player" must exist at this point, or reading .transform on
        // the missing result throws.
        m_transform = transform;
        m_controller = GetComponent<CharacterController>();
        m_animator = GetComponent<Animator>();
        m_npcUtil = GetComponent<NpcUtility>();
        m_playerTransform = GameObject.FindWithTag("Player").transform;
        m_shoutVolume.profile.TryGet(out m_radialBlur);
        m_shoutVolume.profile.TryGet(out m_motionBlur);
        m_throwHoldVolume.profile.TryGet(out m_throwHoldRadialBlur);
        // Registers this enemy in the shared TemporaryData singleton so that other systems can
        // reach its transform and this component.
        SingletonMonoBehaviour<TemporaryData>.Instance.m_enemyTransform = m_transform;
        SingletonMonoBehaviour<TemporaryData>.Instance.m_aiEnemyBoss = this;
    }

    private void OnDestroy()
    {
        // Shuts down the state machine and clears the reference.
        if (m_fsmBehavior != null)
        {
            m_fsmBehavior.ShutDown();
            m_fsmBehavior = null;
        }
    }

    private void Update()
    {
        // While hidden, initialising or inactive, nothing below runs: no events, no fall recovery,
        // no shout effect and no blinking.
        if
        (
            m_fsmBehavior.GetCurrentState() == m_states[(int)EState.HIDE] ||
            m_fsmBehavior.GetCurrentState() == m_states[(int)EState.INIT] ||
            m_fsmBehavior.GetCurrentState() == m_states[(int)EState.INACTIVE]
        )
        {
            return;
        }

        float deltaTime = Time.deltaTime;

        // While the player is dead, only PLAYER_DEAD_START is sent, every frame; the chase target,
        // the switch events and both attack and vomit timers are frozen.
        if (SingletonMonoBehaviour<TemporaryData>.Instance.m_playerControl.IsDead())
        {
            TinyFsmEvent uevent = TinyFsmEvent.CreateUserEvent((int)UserEvent.PLAYER_DEAD_START);
            m_fsmBehavior.Dispatch(uevent);
        }
        else
        {
            // Kept current every frame so the chase and walk states always path to the player's
            // latest position.
            m_chasePos = m_playerTransform.position;

            // The hang-rope switch wins over the pile-complete switch: if both are set, only
            // HANG_ROPE is sent.
            if (SingletonMonoBehaviour<PlayerData>.Instance.m_switches[HANG_ROPE_SWITCH_ID])
            {
                TinyFsmEvent uevent = TinyFsmEvent.CreateUserEvent((int)UserEvent.HANG_ROPE);
                m_fsmBehavior.Dispatch(uevent);
            }
            else if (SingletonMonoBehaviour<PlayerData>.Instance.m_switches[PILE_COMPLETE_SWITCH_ID])
            {
                TinyFsmEvent uevent = TinyFsmEvent.CreateUserEvent((int)UserEvent.PILE_COMPLETE);
                m_fsmBehavior.Dispatch(uevent);
            }

            // 行動抽選
            if
            (
                m_fsmBehavior.GetCurrentState() != m_states[(int)EState.CHASE_IMPACT] &&
                m_fsmBehavior.GetCurrentState() != m_states[(int)EState.IMPACT_ATTACK] &&
                m_fsmBehavior.GetCurrentState() != m_states[(int)EState.HANG_ROPE_BACK_STEP] &&
                m_fsmBehavior.GetCurrentState() != m_states[(int)EState.PILE_COMPLETE_BACK_STEP] &&
                m_fsmBehavior.GetCurrentState() != m_states[(int)EState.PILE_COMPLETE_ROAR]
            )
            {
                // This block is skipped in CHASE_IMPACT, IMPACT_ATTACK and the three rope or pile
                // event states, so the timer neither counts nor fires there. Once negative, the
                // event is sent every frame, and the timer is not decremented further, until
                // IMPACT_ATTACK exits and re-rolls it.
                if (m_impactAttackTimer < 0.0f)
                {
                    TinyFsmEvent uevent = TinyFsmEvent.CreateUserEvent((int)UserEvent.IMPACT_ATTACK);
                    m_fsmBehavior.Dispatch(uevent);
                }
                else
                {
                    if (!SingletonMonoBehaviour<PlayerData>.Instance.m_switches[PILE_COMPLETE_END_SWITCH_ID])
                    {
                        m_impactAttackTimer -= deltaTime;
                    }
                }
            }

            // Counts down in every active state. After it expires the event repeats every frame
            // until a state that handles VOMIT picks it up.
            m_vomitTimer -= deltaTime;
            if (m_vomitTimer < 0.0f)
            {
                TinyFsmEvent uevent = TinyFsmEvent.CreateUserEvent((int)UserEvent.VOMIT);
                m_fsmBehavior.Dispatch(uevent);
            }
        }

        // The fall check runs even while the player is dead, so the enemy is recovered in any
        // active state.
        if (m_transform.position.y < RECOVERY_HEIGHT)
        {
            _RecoveryPosition();
        }

        // 叫び演出のポストエフェクト補正
        if (m_isShouting)
        {
            // The effect ramps in over 0.1 s and a sine wobble scaled by p is added on top. Once p
            // reaches 1, the intensity swings between 0.3 and 0.5 at 75 rad/s, the radius between
            // 0.8 and 1.0 at 100 rad/s, and the motion blur sits at 20.
            m_shoutTimer += deltaTime;
            float p = MathExtension.Percentile(m_shoutTimer, 0.00f, 0.1f);
            float intensity = Mathf.Lerp(0.0f, 0.4f, p) + Mathf.Sin(m_shoutTimer * 75.0f) * 0.1f * p;
            float radius = Mathf.Lerp(0.0f, 0.9f, p) + Mathf.Sin(m_shoutTimer * 100.0f) * 0.1f * p;
            m_radialBlur.intensity.value = intensity;
            m_radialBlur.radius.value = radius;
            m_motionBlur.intensity.value = Mathf.Lerp(1.0f, 20.0f, p);
        }
        else if (m_shoutVolume.gameObject.activeSelf)
        {
            // Fade-out over 2 s. Each frame lerps from the current value toward the rest values by
            // a growing p, so the values approach rest quickly. At p >= 1 they are set exactly (0,
            // 0 and 1) and the volume object is turned off, which also stops this branch.
            m_shoutTimer += deltaTime;
            float p = MathExtension.Percentile(m_shoutTimer, 0.00f, 2.0f);
            m_radialBlur.intensity.value = Mathf.Lerp(m_radialBlur.intensity.value, 0.0f, p);
            m_radialBlur.radius.value = Mathf.Lerp(m_radialBlur.radius.value, 0.0f, p);
            m_motionBlur.intensity.value = Mathf.Lerp(m_motionBlur.intensity.value, 1.0f, p);
            if (p >= 1.0f)
            {
                m_radialBlur.intensity.value = 0.0f;
                m_radialBlur.radius.value = 0.0f;
                m_motionBlur.intensity.value = 1.0f;
                m_shoutVolume.gameObject.SetActive(false);
            }
        }

        // The interval is re-rolled whenever it expires, even when the blink is skipped because
        // the blink layer is busy. A skipped blink therefore waits a whole new interval.
        m_blinkTimer -= deltaTime;
        if (m_blinkTimer < 0.0f)
        {
            m_blinkTimer = UnityEngine.Random.Range(m_blinkInterval.x, m_blinkInterval.y);
            if (!m_animator.IsInTransition(FACIAL_BLINK_LAYER_ID))
            {
                if (m_animator.GetCurrentAnimatorStateInfo(FACIAL_BLINK_LAYER_ID).IsName("Empty"))
                {
                    m_animator.CrossFadeInFixedTime("F_Blink", 0.05f, FACIAL_BLINK_LAYER_ID);
                }
            }
        }
    }

    /// <summary>
    /// With Time.timeScale at zero, the enemy is snapped back to the pose it had on the last frame
    /// time was running, so nothing else moves it while the game is stopped.
    /// </summary>
    private void LateUpdate()
    {
        if(Mathf.Approximately(Time.timeScale, 0.0f))
        {
            m_transform.SetPositionAndRotation(m_prevPosition, m_prevRotation);
        }
        else
        {
            m_prevPosition = m_transform.position;
            m_prevRotation = m_transform.rotation;
        }
    }

    // ステート遷移
    public void ChangeState(TinyFsmState nextState)
    {
        // All transitions in this class go through here so that m_prevState stays accurate.
        if (m_fsmBehavior != null)
        {
            m_prevState = m_fsmBehavior.GetCurrentState();
            m_fsmBehavior.ChangeState(nextState);
        }
    }

    // 初期化
    public TinyFsmState StateInit(TinyFsmEvent fsmEvent)
    {
        // Each state handler switches on the signal, runs ENTER, EXIT or UPDATE work or a user
        // event, and returns TinyFsmState.End(). INIT waits for the scene black-out to end, then
        // rolls the first vomit time and hides the enemy.
        switch (fsmEvent.Signal)
        {
            case TinyFsmSignal.ENTER:
                SingletonMonoBehaviour<PlayerData>.Instance.m_switches[CHASE_SWITCH_ID] = false;
                break;
            case TinyFsmSignal.UPDATE:
                if (!SingletonMonoBehaviour<TemporaryData>.Instance.m_isChangeSceneBlackOut)
                {
                    m_vomitTimer = UnityEngine.Random.Range(m_vomitInterval.x, m_vomitInterval.y);
                    ChangeState(m_states[(int)EState.HIDE]);
                }
                break;
            case TinyFsmSignal.EXIT:
                break;
            default:
                break;
        }

        return TinyFsmState.End();
    }

    public TinyFsmState StateInactive(TinyFsmEvent fsmEvent)
    {
        switch (fsmEvent.Signal)
        {
            case TinyFsmSignal.ENTER:
                // The NPC is stopped while its NavMeshAgent is still enabled, and only then is the
                // agent switched off, along with the controller, animator and all visuals. EXIT
                // turns them back on.
                m_npcUtil.StopNpc();
                m_npcUtil.GetNavMeshAgent().enabled = false;
                m_controller.enabled = false;
                m_animator.enabled = false;
                _SetVisible(false);
                m_chickObj.SetActive(false);
                m_bonusContentsManager.ResetBonusContents();
                break;
            case TinyFsmSignal.EXIT:
                m_npcUtil.GetNavMeshAgent().enabled = true;
                m_controller.enabled = true;
                m_animator.enabled = true;
                _SetVisible(true);
                // ひよこ生成
                if (SingletonMonoBehaviour<PlayerData>.Instance && SingletonMonoBehaviour<PlayerData>.Instance.m_variables_int[CHICK_STATE_VARIABLE_ID] == (int)CMN.CHICK_VAR.CHILD_ON_ENEMY)
                {
                    m_chickObj.SetActive(true);
                }
                m_bonusContentsManager.UpdateBonusContents();
                break;
            case TinyFsmSignal.UPDATE:
                break;
            default:
                break;
        }

        return TinyFsmState.End();
    }

    public TinyFsmState StateHide(TinyFsmEvent fsmEvent)
    {
        switch (fsmEvent.Signal)
        {
            case TinyFsmSignal.ENTER:
                // Same shutdown as INACTIVE, plus clearing OnBattle and the chase switch. EXIT
                // sets OnBattle again, so any state entered from HIDE starts in battle animation.
                SingletonMonoBehaviour<PlayerData>.Instance.m_switches[CHASE_SWITCH_ID] = false;
                m_npcUtil.StopNpc();
                m_npcUtil.GetNavMeshAgent().enabled = false;
                m_controller.enabled = false;
                m_animator.enabled = false;
                m_animator.SetBool("OnBattle", false);
                _SetVisible(false);
                m_chickObj.SetActive(false);
                m_bonusContentsManager.ResetBonusContents();
                break;
            case TinyFsmSignal.EXIT:
                m_npcUtil.GetNavMeshAgent().enabled = true;
                m_controller.enabled = true;
                m_animator.enabled = true;
                m_animator.SetBool("OnBattle", true);
                _SetVisible(true);
                // ひよこ生成
                if (SingletonMonoBehaviour<PlayerData>.Instance && SingletonMonoBehaviour<PlayerData>.Instance.m_variables_int[CHICK_STATE_VARIABLE_ID] == (int)CMN.CHICK_VAR.CHILD_ON_ENEMY)
                {
                    m_chickObj.SetActive(true);
                }
                m_bonusContentsManager.UpdateBonusContents();
                break;
            case TinyFsmSignal.UPDATE:
                // The only UPDATE exit: when the battle switch is set, the enemy goes to the event
                // idle. ForceAppear and EventMode can move it on as well.
                if (SingletonMonoBehaviour<PlayerData>.Instance.m_switches[BATTLE_SWITCH_ID])
                {
                    ChangeState(m_states[(int)EState.EVENT_IDLE_NO_SAVE]);
                }
                break;
        }

        return TinyFsmState.End();
    }

    public TinyFsmState StateContact(TinyFsmEvent fsmEvent)
    {
        switch (fsmEvent.Signal)
        {
            case TinyFsmSignal.ENTER:
                // Marks the chase as started, turns toward the player over 1 s, stops head
                // tracking and plays the shout clip together with its face.
                SingletonMonoBehaviour<PlayerData>.Instance.m_switches[CHASE_SWITCH_ID] = true;
                m_animator.applyRootMotion = false;
                m_npcUtil.StopNpc();
                m_npcUtil.TurnToPointByTime(m_playerTransform.position, 1.0f, Ease.OutCubic);
                m_npcUtil.DeleteLookAtTarget(0.25f);
                m_animator.CrossFadeInFixedTime("Shout", 0.25f);
                m_animator.Play("F_Shout", FACIAL_LAYER_ID);
                m_animator.Play("Empty", FACIAL_BREATH_LAYER_ID);
                break;
            case TinyFsmSignal.EXIT:
                m_animator.applyRootMotion = false;
                m_npcUtil.DeleteLookAtTarget(0.5f);
                // If the shout flag is still on, it is cleared here so that Update begins the
                // post-effect fade even when the shout-off animation event did not run.
                if (m_isShouting)
                {
                    m_isShouting = false;
                    m_shoutTimer = 0.0f;
                }
                break;
            case TinyFsmSignal.UPDATE:
                // Contact always ends in an impact attack as the shout blends to idle, with no
                // distance or angle check.
                if (m_animator.GetAnimatorTransitionInfo(0).IsUserName("ShoutToIdleBattle"))
                {
                    ChangeState(m_states[(int)EState.IMPACT_ATTACK]);
                }
                break;
        }

        return TinyFsmState.End();
    }

    public TinyFsmState StateChaseRun(TinyFsmEvent fsmEvent)
    {
        switch (fsmEvent.Signal)
        {
            case TinyFsmSignal.ENTER:
                // The head looks at the main camera while running. EXIT restores the default look
                // weights that the walk and back-step states also restore.
                m_npcUtil.SetLookAtTarget(Camera.main.transform, 0.5f);
                m_npcUtil.SetLookAtWeights(0.2f, 1.0f, 1.0f, 1.0f, 0.9f, 0.5f, 0.5f);
                // The difficulty's run factor scales both agent speed and run clip speed: with
                // m_speed 6 and a factor of 1.2, the agent runs at 7.2 and RunMotionSpeedFix
                // starts at 1.2.
                float enemyRunSpeedFixForEnter = SingletonMonoBehaviour<GameData>.Instance.m_difficultyData[(int)SingletonMonoBehaviour<PlayerData>.Instance.m_difficulty].m_enemyRunSpeedFix;
                m_animator.SetFloat("RunMotionSpeedFix", enemyRunSpeedFixForEnter);
                // On success, the recovery point, re-path timer and run duration are set, and the
                // Run clip is only restarted if it is not already playing. On failure, the flag
                // defers the stuck handling to the next UPDATE.
                if (m_npcUtil.MoveNpc(m_chasePos, m_runParam.m_speed * enemyRunSpeedFixForEnter, m_runParam.m_rotateSpeed, m_runParam.m_acceleration, true, CHASE_SET_DESTINATION_INTERVAL, true))
                {
                    m_recoveryPos = m_transform.position;
                    m_timer = CHASE_SET_DESTINATION_INTERVAL;
                    m_chaseTimer = UnityEngine.Random.Range(m_runTime.x, m_runTime.y);
                    if (!m_animator.GetCurrentAnimatorStateInfo(0).IsName("Run"))
                    {
                        m_animator.CrossFadeInFixedTime("Run", 0.5f);
                    }
                }
                else
                {
                    m_navMeshStuckFlag = true;
                }
                break;
            case TinyFsmSignal.EXIT:
                m_npcUtil.DeleteLookAtTarget(0.5f);
                m_npcUtil.SetLookAtWeights(0.2f, 1.0f, 1.0f, 0.8f, 0.8f, 0.5f, 0.5f);
                break;
            case TinyFsmSignal.UPDATE:
                // A path failure on ENTER is handled first. After that the 5-second stuck check
                // sends the enemy into a dash jump or back step with even odds.
                if (m_navMeshStuckFlag)
                {
                    m_navMeshStuckFlag = false;
                    _StuckCommonAction();
                }
                else
                {
                    if (_CheckStuck(fsmEvent.GetDeltaTime))
                    {
                        if (UnityEngine.Random.value < 0.5f)
                        {
                            ChangeState(m_states[(int)EState.DASH_JUMP]);
                        }
                        else
                        {
                            ChangeState(m_states[(int)EState.BACK_STEP]);
                        }
                    }
                    else
                    {
                        float deltaTime = fsmEvent.GetDeltaTime;
                        _UpdateBreath(deltaTime);
                        // Distance is measured in 3D. Inside m_attackDist a throw attack is chosen
                        // 20% of the time and a claw attack otherwise.
                        float distance = Vector3.Distance(m_playerTransform.position, m_transform.position);
                        // 攻撃発動判定
                        if (distance < m_attackDist)
                        {
                            if (UnityEngine.Random.value < 0.2f)
                            {
                                ChangeState(m_states[(int)EState.THROW_ATTACK]);
                            }
                            else
                            {
                                ChangeState(m_states[(int)EState.ATTACK]);
                            }
                        }
                        else
                        {
                            // The run countdown only ticks outside attack range. A jump attack
                            // needs the run time spent, the player inside m_jumpAttackDist and
                            // within m_jumpAttackAngle on the flat plane; break leaves the switch
                            // and skips the speed update for that frame.
                            m_chaseTimer -= fsmEvent.GetDeltaTime;
                            if (m_chaseTimer < 0.0f && distance < m_jumpAttackDist)
                            {
                                Vector3 d = m_playerTransform.position - m_transform.position;
                                d.y = 0.0f;
                                if (Vector3.Angle(m_transform.forward, d) <= m_jumpAttackAngle)
                                {
                                    ChangeState(m_states[(int)EState.JUMP_ATTACK]);
                                    break;
                                }
                            }
                            float enemyRunSpeedFixForUpdate = SingletonMonoBehaviour<GameData>.Instance.m_difficultyData[(int)SingletonMonoBehaviour<PlayerData>.Instance.m_difficulty].m_enemyRunSpeedFix;
                            float dashRatio = 1.0f;
                            // When nothing blocks the sides, dashRatio is actual speed over target
                            // speed, snapped to 1 from 0.99 up; when blocked it stays 1. The clip
                            // speed moves toward factor × max(0.3, ratio) by 8 × deltaTime per
                            // frame, e.g. at 60 fps about 13% of the gap each frame.
                            if ((m_controller.collisionFlags & CollisionFlags.Sides) == 0)
                            {
                                dashRatio = MathExtension.Percentile(m_controller.velocity.magnitude, 0.00f, m_runParam.m_speed * enemyRunSpeedFixForUpdate);
                                dashRatio = dashRatio >= 0.99f ? 1.0f : dashRatio;
                            }
                            m_animator.SetFloat("RunMotionSpeedFix", Mathf.Lerp(m_animator.GetFloat("RunMotionSpeedFix"), enemyRunSpeedFixForUpdate * Mathf.Max(0.30f, dashRatio), 8.0f * fsmEvent.GetDeltaTime));
                            // A new destination is sent only while the agent reports movement,
                            // every CHASE_SET_DESTINATION_INTERVAL seconds. A stopped agent is
                            // left to the stuck check.
                            if (m_npcUtil.IsMoving())
                            {
                                m_timer -= fsmEvent.GetDeltaTime;
                                if (m_timer < 0.0f)
                                {
                                    float enemyRunSpeedFixForSetDest = SingletonMonoBehaviour<GameData>.Instance.m_difficultyData[(int)SingletonMonoBehaviour<PlayerData>.Instance.m_difficulty].m_enemyRunSpeedFix;
                                    m_npcUtil.MoveNpc(m_chasePos, m_runParam.m_speed * enemyRunSpeedFixForSetDest, m_runParam.m_rotateSpeed, m_runParam.m_acceleration, true, CHASE_SET_DESTINATION_INTERVAL, true);
                                    m_timer = CHASE_SET_DESTINATION_INTERVAL;
                                }
                            }
                        }
                    }
                }
                break;
            // The chase reacts to vomiting, player death, the rope switch and the pile switch, but
            // not to the impact-attack event, which Update does not send in this state anyway.
            case (int)UserEvent.VOMIT:
                ChangeState(m_states[(int)EState.VOMIT]);
                break;
            case (int)UserEvent.PLAYER_DEAD_START:
                ChangeState(m_states[(int)EState.PLAYER_DEAD]);
                break;
            case (int)UserEvent.HANG_ROPE:
                ChangeState(m_states[(int)EState.HANG_ROPE_BACK_STEP]);
                break;
            case (int)UserEvent.PILE_COMPLETE:
                ChangeState(m_states[(int)EState.PILE_COMPLETE_BACK_STEP]);
                break;
        }

        return TinyFsmState.End();
    }

    public TinyFsmState StateChaseImpact(TinyFsmEvent fsmEvent)
    {
        switch (fsmEvent.Signal)
        {
            case TinyFsmSignal.ENTER:
                m_npcUtil.SetLookAtTarget(Camera.main.transform, 0.5f);
                m_npcUtil.SetLookAtWeights(0.2f, 1.0f, 1.0f, 1.0f, 0.9f, 0.5f, 0.5f);
                float enemyRunSpeedFixForEnter = SingletonMonoBehaviour<GameData>.Instance.m_difficultyData[(int)SingletonMonoBehaviour<PlayerData>.Instance.m_difficulty].m_enemyRunSpeedFix;
                m_animator.SetFloat("RunMotionSpeedFix", enemyRunSpeedFixForEnter);
                // Same start as CHASE_RUN, but without a run countdown: this chase lasts until it
                // gets into range for an attack.
                if (m_npcUtil.MoveNpc(m_chasePos, m_runParam.m_speed * enemyRunSpeedFixForEnter, m_runParam.m_rotateSpeed, m_runParam.m_acceleration, true, CHASE_SET_DESTINATION_INTERVAL, true))
                {
                    m_recoveryPos = m_transform.position;
                    m_timer = CHASE_SET_DESTINATION_INTERVAL;
                    if (!m_animator.GetCurrentAnimatorStateInfo(0).IsName("Run"))
                    {
                        m_animator.CrossFadeInFixedTime("Run", 0.5f);
                    }
                }
                else
                {
                    m_navMeshStuckFlag = true;
                }
                break;
            case TinyFsmSignal.EXIT:
                m_npcUtil.DeleteLookAtTarget(0.5f);
                m_npcUtil.SetLookAtWeights(0.2f, 1.0f, 1.0f, 0.8f, 0.8f, 0.5f, 0.5f);
                break;
            case TinyFsmSignal.UPDATE:
                if (m_navMeshStuckFlag)
                {
                    m_navMeshStuckFlag = false;
                    _StuckCommonAction();
                }
                else
                {
                    if (_CheckStuck(fsmEvent.GetDeltaTime))
                    {
                        if (UnityEngine.Random.value < 0.5f)
                        {
                            ChangeState(m_states[(int)EState.DASH_JUMP]);
                        }
                        else
                        {
                            ChangeState(m_states[(int)EState.BACK_STEP]);
                        }
                    }
                    else
                    {
                        float deltaTime = fsmEvent.GetDeltaTime;
                        _UpdateBreath(deltaTime);
                        float distance = Vector3.Distance(m_playerTransform.position, m_transform.position);
                        // 攻撃発動判定
                        if (distance < m_attackDist)
                        {
                            ChangeState(m_states[(int)EState.THROW_ATTACK]);
                        }
                        else
                        {
                            if (distance < m_impactAttackDist)
                            {
                                Vector3 d = m_playerTransform.position - m_transform.position;
                                d.y = 0.0f;
                                if (Vector3.Angle(m_transform.forward, d) <= m_impactAttackAngle)
                                {
                                    ChangeState(m_states[(int)EState.IMPACT_ATTACK]);
                                    break;
                                }
                            }
                            float enemyRunSpeedFixForUpdate = SingletonMonoBehaviour<GameData>.Instance.m_difficultyData[(int)SingletonMonoBehaviour<PlayerData>.Instance.m_difficulty].m_enemyRunSpeedFix;
                            float dashRatio = 1.0f;
                            if ((m_controller.collisionFlags & CollisionFlags.Sides) == 0)
                            {
                                dashRatio = MathExtension.Percentile(m_controller.velocity.magnitude, 0.00f, m_runParam.m_speed * enemyRunSpeedFixForUpdate);
                                dashRatio = dashRatio >= 0.99f ? 1.0f : dashRatio;
                            }

                            m_animator.SetFloat("RunMotionSpeedFix", Mathf.Lerp(m_animator.GetFloat("RunMotionSpeedFix"), enemyRunSpeedFixForUpdate * Mathf.Max(0.30f, dashRatio), 8.0f * fsmEvent.GetDeltaTime));
                            if (m_npcUtil.IsMoving())
                            {
                                m_timer -= fsmEvent.GetDeltaTime;
                                if (m_timer < 0.0f)
                                {
                                    float enemyRunSpeedFixForSetDest = SingletonMonoBehaviour<GameData>.Instance.m_difficultyData[(int)SingletonMonoBehaviour<PlayerData>.Instance.m_difficulty].m_enemyRunSpeedFix;
                                    m_npcUtil.MoveNpc(m_chasePos, m_runParam.m_speed * enemyRunSpeedFixForSetDest, m_runParam.m_rotateSpeed, m_runParam.m_acceleration, true, CHASE_SET_DESTINATION_INTERVAL, true);
                                    m_timer = CHASE_SET_DESTINATION_INTERVAL;
                                }
                            }
                        }
                    }
                }
                break;
            case (int)UserEvent.VOMIT:
                ChangeState(m_states[(int)EState.VOMIT]);
                break;
            case (int)UserEvent.PLAYER_DEAD_START:
                ChangeState(m_states[(int)EState.PLAYER_DEAD]);
                break;
            case (int)UserEvent.HANG_ROPE:
                ChangeState(m_states[(int)EState.HANG_ROPE_BACK_STEP]);
                break;
            case (int)UserEvent.PILE_COMPLETE:
                ChangeState(m_states[(int)EState.PILE_COMPLETE_BACK_STEP]);
                break;
        }

        return TinyFsmState.End();
    }

    public TinyFsmState StateDashJump(TinyFsmEvent fsmEvent)
    {
        switch (fsmEvent.Signal)
        {
            case TinyFsmSignal.ENTER:
                // Skips the step voice when coming from BACK_STEP, because BACK_STEP already calls
                // PlayVoice(4) on its own ENTER.
                if (m_prevState != m_states[(int)EState.BACK_STEP])
                {
                    PlayVoice(4);
                }
                m_npcUtil.StopNpc();
                m_animator.applyRootMotion = true;
                m_animator.CrossFadeInFixedTime("DashJump", 0.1f);
                // Trigger 0 gets claw data, so the attack that may branch from the dash jump hits
                // with claw settings.
                m_attackTriggers[0].SetAttackData(m_attackDataClaw);
                m_stateId = 0;
                break;
            case TinyFsmSignal.EXIT:
                m_animator.applyRootMotion = false;
                m_animator.SetBool("DashJumpAttack", false);
                _DisableAllAttackTriggers();
                break;
            case TinyFsmSignal.UPDATE:
                {
                    float deltaTime = fsmEvent.GetDeltaTime;
                    // Forward speed follows the clip's SpeedRatio curve. The downward term is
                    // -gravity.y × deltaTime, a constant fall of 9.81 units per second with
                    // default gravity (about 0.16 per frame at 60 fps), which keeps the controller
                    // on the ground.
                    m_controller.Move(m_transform.forward * m_dashJumpSpeed * m_animator.GetFloat("SpeedRatio") * deltaTime + Vector3.down * -Physics.gravity.y * deltaTime);

                    Vector3 dirToTarget = m_playerTransform.position - m_transform.position;
                    dirToTarget.y = 0.0f;
                    Quaternion targetRot = Quaternion.LookRotation(dirToTarget);
                    // Quaternion.Lerp clamps its factor to 1, so a large rotate speed or a long
                    // frame snaps straight to the player's flat direction.
                    m_transform.rotation = Quaternion.Lerp(m_transform.rotation, targetRot, m_dashJumpRotateSpeed * m_animator.GetFloat("RotateRatio") * deltaTime);

                    // Phase 0 covers the jump and its optional attack; phase 1 waits for the
                    // stand-up to finish.
                    switch (m_stateId)
                    {
                        case 0:
                            // With the attack flag set, the root motion is turned on as the dash
                            // jump blends into the attack, and the turn decision runs once the
                            // attack blends to idle.
                            if (m_animator.GetBool("DashJumpAttack"))
                            {
                                if (m_animator.GetAnimatorTransitionInfo(0).IsUserName("DashJumpToAttack"))
                                {
                                    m_animator.applyRootMotion = true;
                                }
                                // ステート遷移
                                else if (m_animator.GetAnimatorTransitionInfo(0).IsUserName("AttackToIdleBattle"))
                                {
                                    int needTurn = _IsNeedTurn(45.0f, m_playerTransform.position);
                                    if (needTurn == 0)
                                    {
                                        ChangeState(m_states[(int)EState.TURN_LEFT]);
                                    }
                                    else if (needTurn == 1)
                                    {
                                        ChangeState(m_states[(int)EState.TURN_RIGHT]);
                                    }
                                    else
                                    {
                                        ChangeState(m_states[(int)EState.WALK_FRONT]);
                                    }
                                }
                                else if (m_animator.GetCurrentAnimatorStateInfo(0).IsName("DashJump") && !m_animator.IsInTransition(0) && _IsNeedTurn(30.0f, m_playerTransform.position) >= 0)
                                {
                                    // The attack is cancelled if, while still fully in DashJump,
                                    // the player has moved 30° or more to either side.
                                    m_animator.SetBool("DashJumpAttack", false);
                                }
                            }
                            else
                            {
                                // ステート遷移
                                if (m_animator.GetAnimatorTransitionInfo(0).IsUserName("DashJumpToStandup"))
                                {
                                    // On the stand-up blend, the enemy runs again half the time if
                                    // the player is within 45° ahead; otherwise it moves to phase
                                    // 1 and waits for the stand-up to end.
                                    if (UnityEngine.Random.value < 0.5f && _IsNeedTurn(45.0f, m_playerTransform.position) < 0)
                                    {
                                        ChangeState(m_states[(int)EState.CHASE_RUN]);
                                    }
                                    else
                                    {
                                        ++m_stateId;
                                    }
                                }
                                // 攻撃派生判定
                                else if (Vector3.SqrMagnitude(m_playerTransform.position - m_transform.position) < m_dashJumpAttackSqrDist)
                                {
                                    // The attack branch is requested as soon as the player comes
                                    // within the squared distance during the jump.
                                    m_animator.SetBool("DashJumpAttack", true);
                                }
                            }
                            break;
                        // When the stand-up blends to idle, the enemy turns toward the player if
                        // they are more than 45° off, otherwise it walks.
                        case 1:
                            // ステート遷移
                            if (m_animator.GetAnimatorTransitionInfo(0).IsUserName("StandupToIdleBattle"))
                            {
                                int needTurn = _IsNeedTurn(45.0f, m_playerTransform.position);
                                if (needTurn == 0)
                                {
                                    ChangeState(m_states[(int)EState.TURN_LEFT]);
                                }
                                else if (needTurn == 1)
                                {
                                    ChangeState(m_states[(int)EState.TURN_RIGHT]);
                                }
                                else
                                {
                                    ChangeState(m_states[(int)EState.WALK_FRONT]);
                                }
                            }
                            break;
                    }
                }
                break;
        }

        return TinyFsmState.End();
    }

    public TinyFsmState StateAttack(TinyFsmEvent fsmEvent)
    {
        switch (fsmEvent.Signal)
        {
            // Both hand triggers get claw data. Root motion moves the enemy, while UPDATE only
            // turns it toward the player.
            case TinyFsmSignal.ENTER:
                m_animator.applyRootMotion = true;
                m_npcUtil.StopNpc();
                m_animator.CrossFadeInFixedTime("Attack", 0.1f);
                m_animator.CrossFadeInFixedTime("F_Attack", 0.1f, FACIAL_LAYER_ID);
                m_animator.Play("Empty", FACIAL_BREATH_LAYER_ID);
                m_attackTriggers[0].SetAttackData(m_attackDataClaw);
                m_attackTriggers[1].SetAttackData(m_attackDataClaw);
                break;
            case TinyFsmSignal.EXIT:
                m_animator.applyRootMotion = false;
                _DisableAllAttackTriggers();
                break;
            case TinyFsmSignal.UPDATE:
                {
                    // 対象方向へ旋回
                    Vector3 dirToTarget = m_playerTransform.position - m_transform.position;
                    // The direction is flattened so the enemy only yaws. Turn speed is scaled by
                    // the clip's RotateRatio curve.
                    dirToTarget.y = 0.0f;
                    Quaternion targetRot = Quaternion.LookRotation(dirToTarget);
                    m_transform.rotation = Quaternion.Lerp(m_transform.rotation, targetRot, m_attackRotateSpeed * m_animator.GetFloat("RotateRatio") * fsmEvent.GetDeltaTime);
                    if (m_animator.GetAnimatorTransitionInfo(0).IsUserName("AttackToIdleBattle"))
                    {
                        // Two independent rolls: 50% walk, then 50% of the rest jump attack, so
                        // 25% jump attack and 25% back step.
                        if (UnityEngine.Random.value < 0.5f)
                        {
                            ChangeState(m_states[(int)EState.WALK_FRONT]);
                        }
                        else if (UnityEngine.Random.value < 0.5f)
                        {
                            ChangeState(m_states[(int)EState.JUMP_ATTACK]);
                        }
                        else
                        {
                            ChangeState(m_states[(int)EState.BACK_STEP]);
                        }
                    }
                }
                break;
        }

        return TinyFsmState.End();
    }

    public TinyFsmState StateJumpAttack(TinyFsmEvent fsmEvent)
    {
        switch (fsmEvent.Signal)
        {
            case TinyFsmSignal.ENTER:
                // PlayVoice(3) itself skips half the time.
                PlayVoice(3);
                m_npcUtil.StopNpc();
                m_animator.applyRootMotion = true;
                m_animator.CrossFadeInFixedTime("JumpAttack", 0.1f);
                m_animator.CrossFadeInFixedTime("F_JumpAttack", 0.1f, FACIAL_LAYER_ID);
                m_animator.Play("Empty", FACIAL_BREATH_LAYER_ID);
                m_attackTriggers[1].SetAttackData(m_attackDataJumpClaw);
                float d = Vector3.Distance(m_playerTransform.position, m_transform.position);
                // The speed factor always lands in 0.4..1: Max(P, 0.3) + 0.1, clamped. A player
                // right next to the enemy gives 0.4; a fraction of 0.8 of m_jumpAttackDist gives
                // 0.9; at or beyond 0.9 the factor is 1.
                m_moveSpeedFix = Mathf.Clamp01(Mathf.Max(MathExtension.Percentile(d, 0.0f, m_jumpAttackDist), 0.30f) + 0.1f);
                break;
            case TinyFsmSignal.EXIT:
                m_animator.applyRootMotion = false;
                _DisableAllAttackTriggers();
                break;
            case TinyFsmSignal.UPDATE:
                {
                    float deltaTime = fsmEvent.GetDeltaTime;
                    m_controller.Move(m_transform.forward * m_jumpAttackSpeed * m_moveSpeedFix * m_animator.GetFloat("SpeedRatio") * deltaTime + Vector3.down * -Physics.gravity.y * deltaTime);

                    // 対象方向へ旋回
                    Vector3 dirToTarget = m_playerTransform.position - m_transform.position;
                    dirToTarget.y = 0.0f;
                    Quaternion targetRot = Quaternion.LookRotation(dirToTarget);
                    m_transform.rotation = Quaternion.Lerp(m_transform.rotation, targetRot, m_jumpAttackRotateSpeed * m_animator.GetFloat("RotateRatio") * deltaTime);
                    if (m_animator.GetAnimatorTransitionInfo(0).IsUserName("JumpAttackToIdleBattle"))
                    {
                        // After landing: turn if the player is more than 45° off, otherwise walk
                        // 75% of the time and back step 25%.
                        int needTurn = _IsNeedTurn(45.0f, m_playerTransform.position);
                        if (needTurn == 0)
                        {
                            ChangeState(m_states[(int)EState.TURN_LEFT]);
                        }
                        else if (needTurn == 1)
                        {
                            ChangeState(m_states[(int)EState.TURN_RIGHT]);
                        }
                        else
                        {
                            if (UnityEngine.Random.value < 0.75f)
                            {
                                ChangeState(m_states[(int)EState.WALK_FRONT]);
                            }
                            else
                            {
                                ChangeState(m_states[(int)EState.BACK_STEP]);
                            }
                        }
                    }
                }
                break;
        }

        return TinyFsmState.End();
    }

    public TinyFsmState StateImpactAttack(TinyFsmEvent fsmEvent)
    {
        switch (fsmEvent.Signal)
        {
            case TinyFsmSignal.ENTER:
                PlayVoice(6);
                m_npcUtil.StopNpc();
                m_animator.CrossFadeInFixedTime("AttackBreakBegin", 0.1f);
                m_animator.CrossFadeInFixedTime("F_AttackBreak", 0.1f, FACIAL_LAYER_ID);
                m_animator.Play("Empty", FACIAL_BREATH_LAYER_ID);
                m_moveSpeedFix = 1.0f;
                // Trigger 2 is given this object as owner and the impact data, so a hit reports
                // back to MesReplyAttackTriggerHit.
                m_attackTriggers[2].SetOwner(gameObject);
                m_attackTriggers[2].SetAttackData(m_attackDataImpactCore);
                // A pile target set through SetPileTransform is copied once and then cleared, so
                // this attack aims at where the pile stood on entry and the next attack aims at
                // the player again.
                if (m_pileTransform)
                {
                    m_pileFlag = true;
                    m_pilePosition = m_pileTransform.position;
                    m_pileTransform = null;
                }
                break;
            case TinyFsmSignal.EXIT:
                _DisableAllAttackTriggers();
                // Clears the pile aim and rolls the next impact time from the difficulty's range.
                // This is the only place the impact timer is reset, so leaving this state stops
                // the IMPACT_ATTACK events.
                m_pileFlag = false;
                if (SingletonMonoBehaviour<PlayerData>.Instance)
                {
                    m_impactAttackTimer = UnityEngine.Random.Range(m_impactAttackInterval[(int)SingletonMonoBehaviour<PlayerData>.Instance.m_difficulty].x, m_impactAttackInterval[(int)SingletonMonoBehaviour<PlayerData>.Instance.m_difficulty].y);
                }
                break;
            case TinyFsmSignal.UPDATE:
                {
                    float deltaTime = fsmEvent.GetDeltaTime;
                    // Forward speed is the product of the base speed, the brake factor and the
                    // clip's SpeedRatio, plus the same constant downward term as the dash jump.
                    m_controller.Move(m_transform.forward * m_impactAttackSpeed * m_moveSpeedFix * m_animator.GetFloat("SpeedRatio") * deltaTime + Vector3.down * -Physics.gravity.y * deltaTime);

                    // Both branches overwrite the forward default: the target is the pile snapshot
                    // while m_pileFlag is set, otherwise the player.
                    Vector3 dirToTarget = m_transform.forward;
                    if (m_pileFlag)
                    {
                        dirToTarget = m_pilePosition - m_transform.position;
                    }
                    else
                    {
                        dirToTarget = m_playerTransform.position - m_transform.position;
                    }
                    dirToTarget.y = 0.0f;
                    Quaternion targetRot = Quaternion.LookRotation(dirToTarget);
                    m_transform.rotation = Quaternion.Lerp(m_transform.rotation, targetRot, m_impactAttackRotateSpeed * m_animator.GetFloat("RotateRatio") * deltaTime);

                    // The brake factor only goes down: with a brake distance of 5, passing 2.5
                    // from the target caps it at 0.5, and it stays at or below 0.5 for the rest of
                    // the attack even if the target moves away.
                    float f = MathExtension.Percentile(dirToTarget.magnitude, 0.0f, m_impactAttackBrakeDistance);
                    if (f < m_moveSpeedFix)
                    {
                        m_moveSpeedFix = f;
                    }

                    // No user events are handled here, so player death or the rope and pile
                    // switches take effect only after this attack ends.
                    if (m_animator.GetAnimatorTransitionInfo(0).IsUserName("AttackBreakStandupToIdleBattle"))
                    {
                        int needTurn = _IsNeedTurn(45.0f, m_playerTransform.position);
                        if (needTurn == 0)
                        {
                            ChangeState(m_states[(int)EState.TURN_LEFT]);
                        }
                        else if (needTurn == 1)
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

        return TinyFsmState.End();
    }

    public TinyFsmState StateThrowAttack(TinyFsmEvent fsmEvent)
    {
        switch (fsmEvent.Signal)
        {
            case TinyFsmSignal.ENTER:
                m_animator.applyRootMotion = true;
                m_npcUtil.StopNpc();
                m_animator.CrossFadeInFixedTime("ThrowAttack", 0.25f);
                m_animator.CrossFadeInFixedTime("F_ThrowAttack", 0.1f, FACIAL_LAYER_ID);
                m_animator.Play("Empty", FACIAL_BREATH_LAYER_ID);
                // Both hand triggers get this object as owner and the throw data. A hit makes
                // MesReplyAttackTriggerHit move the enemy into THROW_HOLD.
                m_attackTriggers[0].SetOwner(gameObject);
                m_attackTriggers[1].SetOwner(gameObject);
                m_attackTriggers[0].SetAttackData(m_attackDataThrow);
                m_attackTriggers[1].SetAttackData(m_attackDataThrow);
                break;
            case TinyFsmSignal.EXIT:
                m_animator.applyRootMotion = false;
                _DisableAllAttackTriggers();
                break;
            case TinyFsmSignal.UPDATE:
                {
                    float deltaTime = fsmEvent.GetDeltaTime;
                    _UpdateBreath(deltaTime);

                    // 対象方向へ旋回
                    Vector3 dirToTarget = m_playerTransform.position - m_transform.position;
                    dirToTarget.y = 0.0f;
                    Quaternion targetRot = Quaternion.LookRotation(dirToTarget);
                    m_transform.rotation = Quaternion.Lerp(m_transform.rotation, targetRot, m_throwAttackRotateSpeed * m_animator.GetFloat("RotateRatio") * fsmEvent.GetDeltaTime);
                    if (m_animator.GetAnimatorTransitionInfo(0).IsUserName("ThrowAttackToIdleBattle"))
                    {
                        // A miss ends with 75% a turn or walk, chosen by the 45° check, and 25% a
                        // back step.
                        if (UnityEngine.Random.value < 0.75f)
                        {
                            int needTurn = _IsNeedTurn(45.0f, m_playerTransform.position);
                            if (needTurn == 0)
                            {
                                ChangeState(m_states[(int)EState.TURN_LEFT]);
                            }
                            else if (needTurn == 1)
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
                            ChangeState(m_states[(int)EState.BACK_STEP]);
                        }
                    }
                }
                break;
        }

        return TinyFsmState.End();
    }

    public TinyFsmState StateThrowHold(TinyFsmEvent fsmEvent)
    {
        switch (fsmEvent.Signal)
        {
            case TinyFsmSignal.ENTER:
                // Hands the player over to the hold, anchored to the two head transforms, and
                // starts the hold clip at a random 0–12 s fixed-time offset so repeated holds
                // don't look the same.
                SingletonMonoBehaviour<TemporaryData>.Instance.m_playerControl.BeginExternalThrowHold(m_throwPlayerHeadTransform, m_throwEnemyHeadTransform);
                SingletonMonoBehaviour<TemporaryData>.Instance.m_playerControl.PlayHoldVoice();
                m_npcUtil.SetLookAtTarget(Camera.main.transform, 2.0f);
                m_npcUtil.TurnToPointByTime(m_playerTransform.position, 0.5f, Ease.OutSine);
                m_animator.CrossFadeInFixedTime("ThrowHold", 0.5f, 0, UnityEngine.Random.Range(0.0f, 12.0f));
                m_animator.CrossFadeInFixedTime("Empty", 0.1f, FACIAL_LAYER_ID);
                // The strangle sounds run as a coroutine alongside the state. The hold volume
                // fades in from 0 to 1 over 3 s with a bounce ease.
                StartCoroutine(_PlayStrangleSound());
                m_throwHoldVolume.weight = 0.0f;
                m_throwHoldVolume.gameObject.SetActive(true);
                DOTween.To(() => m_throwHoldVolume.weight, (x) => m_throwHoldVolume.weight = x, 1.0f, 3.0f).SetEase(Ease.InOutBounce);
                // The hold lasts 4 seconds before the outcome is decided.
                m_timer = 4.0f;
                break;
            case TinyFsmSignal.EXIT:
                m_npcUtil.DeleteLookAtTarget(0.5f);
                break;
            case TinyFsmSignal.UPDATE:
                float deltaTime = fsmEvent.GetDeltaTime;
                _UpdateBreath(deltaTime);
                // The hold blur radius pulses between 0.7 and 1.0 at 8 rad/s of level time.
                m_throwHoldRadialBlur.radius.value = 0.85f + Mathf.Sin(Time.timeSinceLevelLoad * 8.0f) * 0.15f;
                m_timer -= fsmEvent.GetDeltaTime;
                // After the hold, the finishing throw is used when the player's health ratio is at
                // or below the difficulty's instant-death ratio, e.g. 0.25 against a limit of 0.3;
                // otherwise a normal throw follows.
                if (m_timer < 0.0f)
                {
                    // 即死判定
                    if (SingletonMonoBehaviour<PlayerData>.Instance.GetHealthRatio() <= SingletonMonoBehaviour<GameData>.Instance.m_difficultyData[(int)SingletonMonoBehaviour<PlayerData>.Instance.m_difficulty].m_enemyInstantDeathAttackRatio)
                    {
                        ChangeState(m_states[(int)EState.THROW_FINISH]);
                    }
                    else
                    {
                        ChangeState(m_states[(int)EState.THROW]);
                    }
                }
                break;
        }

        return TinyFsmState.End();
    }

    public TinyFsmState StateThrow(TinyFsmEvent fsmEvent)
    {
        switch (fsmEvent.Signal)
        {
            case TinyFsmSignal.ENTER:
                m_animator.applyRootMotion = true;
                m_animator.CrossFadeInFixedTime("Throw", 0.5f);
                // The weight is set to 1 in case the fade-in tween has not finished, then faded to
                // 0 over 0.5 s, after which the volume object is turned off.
                m_throwHoldVolume.weight = 1.0f;
                DOTween.To(() => m_throwHoldVolume.weight, (x) => m_throwHoldVolume.weight = x, 0.0f, 0.5f).SetEase(Ease.OutQuad).OnComplete(() =>
                {
                    m_throwHoldVolume.gameObject.SetActive(false);
                });
                break;
            case TinyFsmSignal.EXIT:
                m_animator.applyRootMotion = false;
                break;
            case TinyFsmSignal.UPDATE:
                // After the throw, the enemy roars; AniThrowRelease, called from the clip,
                // releases the player.
                if (m_animator.GetAnimatorTransitionInfo(0).IsUserName("ThrowToIdleBattle"))
                {
                    ChangeState(m_states[(int)EState.THROW_ROAR]);
                }
                break;
        }

        return TinyFsmState.End();
    }

    public TinyFsmState StateThrowRoar(TinyFsmEvent fsmEvent)
    {
        switch (fsmEvent.Signal)
        {
            case TinyFsmSignal.ENTER:
                m_npcUtil.StopNpc();
                // Turns to face the player over 1.2 s while roaring. Only a vomit can interrupt
                // it; otherwise a walk follows.
                m_npcUtil.TurnToPointByTime(m_playerTransform.position, 1.2f, Ease.OutCubic);
                // モーション変更
                m_animator.CrossFadeInFixedTime("Roar", 0.25f);
                m_animator.CrossFadeInFixedTime("F_Roar", 0.1f, FACIAL_LAYER_ID);
                m_animator.Play("Empty", FACIAL_BREATH_LAYER_ID);
                break;
            case TinyFsmSignal.EXIT:
                m_npcUtil.DeleteLookAtTarget(0.5f);
                break;
            case TinyFsmSignal.UPDATE:
                if (m_animator.GetAnimatorTransitionInfo(0).IsUserName("RoarToIdleBattle"))
                {
                    ChangeState(m_states[(int)EState.WALK_FRONT]);
                }
                break;
            case (int)UserEvent.VOMIT:
                ChangeState(m_states[(int)EState.VOMIT]);
                break;
        }

        return TinyFsmState.End();
    }

    public TinyFsmState StateThrowFinish(TinyFsmEvent fsmEvent)
    {
        switch (fsmEvent.Signal)
        {
            case TinyFsmSignal.ENTER:
                m_animator.applyRootMotion = true;
                m_animator.CrossFadeInFixedTime("ThrowFinish", 0.5f);
                m_throwHoldVolume.weight = 1.0f;
                DOTween.To(() => m_throwHoldVolume.weight, (x) => m_throwHoldVolume.weight = x, 0.0f, 0.5f).SetEase(Ease.OutQuad).OnComplete(() =>
                {
                    m_throwHoldVolume.gameObject.SetActive(false);
                });
                break;
            case TinyFsmSignal.EXIT:
                m_animator.applyRootMotion = false;
                // Turns the controller back on in case an animation event switched it off during
                // the finish.
                m_controller.enabled = true;
                break;
            case TinyFsmSignal.UPDATE:
                {
                    float deltaTime = fsmEvent.GetDeltaTime;
                    // The flattened direction is normalised; if the two positions share x and z it
                    // stays zero, and the look rotation gets no direction.
                    Vector3 dir = m_playerTransform.position - m_transform.position;
                    dir.y = 0.0f;
                    dir.Normalize();
                    float speedRatio = m_animator.GetFloat("SpeedRatio");
                    // The enemy is pulled toward a point m_throwFinishDistance short of the
                    // player, for example 2 units in front of them, at a rate scaled by the clip's
                    // SpeedRatio.
                    Vector3 targetPos = m_playerTransform.position - dir * m_throwFinishDistance;
                    m_transform.position = Vector3.Lerp(m_transform.position, targetPos, m_throwFinishSpeed * speedRatio * deltaTime);
                    Quaternion targetRot = Quaternion.LookRotation(dir);
                    m_transform.rotation = Quaternion.Lerp(m_transform.rotation, targetRot, m_throwFinishRotateSpeed * speedRatio * deltaTime);
                    if (m_animator.GetAnimatorTransitionInfo(0).IsUserName("ThrowFinishToIdleBattle"))
                    {
                        ChangeState(m_states[(int)EState.THROW_ROAR]);
                    }
                }
                break;
        }

        return TinyFsmState.End();
    }

    public TinyFsmState StateTurnLeft(TinyFsmEvent fsmEvent)
    {
        switch (fsmEvent.Signal)
        {
            case TinyFsmSignal.ENTER:
                m_npcUtil.StopNpc();
                m_npcUtil.SetLookAtTarget(Camera.main.transform, 1.0f);
                // Root motion plays the turn clip while NpcUtility rotates toward the player over
                // 2 s. RIGHT differs only in its clip name.
                m_animator.applyRootMotion = true;
                // 対象方向に向き直る
                m_npcUtil.TurnToPointByTime(m_playerTransform.position, 2.0f, Ease.OutSine);
                m_animator.CrossFadeInFixedTime("TurnL", 0.25f);
                break;
            case TinyFsmSignal.EXIT:
                m_npcUtil.DeleteLookAtTarget(0.5f);
                m_animator.applyRootMotion = false;
                break;
            case TinyFsmSignal.UPDATE:
                {
                    float deltaTime = fsmEvent.GetDeltaTime;
                    _UpdateBreath(deltaTime);
                    // When the turn ends, 80% walk and 20% back step.
                    if (m_animator.GetAnimatorTransitionInfo(0).IsUserName("TurnToIdleBattle"))
                    {
                        if (UnityEngine.Random.value < 0.8f)
                        {
                            ChangeState(m_states[(int)EState.WALK_FRONT]);
                        }
                        else
                        {
                            ChangeState(m_states[(int)EState.BACK_STEP]);
                        }
                    }
                }
                break;
        }

        return TinyFsmState.End();
    }

    public TinyFsmState StateTurnRight(TinyFsmEvent fsmEvent)
    {
        switch (fsmEvent.Signal)
        {
            case TinyFsmSignal.ENTER:
                m_npcUtil.StopNpc();
                m_npcUtil.SetLookAtTarget(Camera.main.transform, 1.0f);
                m_animator.applyRootMotion = true;
                // 対象方向に向き直る
                m_npcUtil.TurnToPointByTime(m_playerTransform.position, 2.0f, Ease.OutSine);
                m_animator.CrossFadeInFixedTime("TurnR", 0.25f);
                break;
            case TinyFsmSignal.EXIT:
                m_npcUtil.DeleteLookAtTarget(0.5f);
                m_animator.applyRootMotion = false;
                break;
            case TinyFsmSignal.UPDATE:
                {
                    float deltaTime = fsmEvent.GetDeltaTime;
                    _UpdateBreath(deltaTime);
                    if (m_animator.GetAnimatorTransitionInfo(0).IsUserName("TurnToIdleBattle"))
                    {
                        if (UnityEngine.Random.value < 0.8f)
                        {
                            ChangeState(m_states[(int)EState.WALK_FRONT]);
                        }
                        else
                        {
                            ChangeState(m_states[(int)EState.BACK_STEP]);
                        }
                    }
                }
                break;
        }
        return TinyFsmState.End();
    }

    public TinyFsmState StateWalkFront(TinyFsmEvent fsmEvent)
    {
        switch (fsmEvent.Signal)
        {
            case TinyFsmSignal.ENTER:
                m_npcUtil.StopNpc();
                m_npcUtil.SetLookAtTarget(Camera.main.transform, 0.5f);
                m_npcUtil.SetLookAtWeights(0.10f, 1.0f, 1.0f, 1.0f, 0.9f, 0.5f, 0.5f);
                // Walk speed ignores the difficulty factor. MoveNpc gets 0.1 here while re-pathing
                // in UPDATE uses the 0.25 s interval.
                if (m_npcUtil.MoveNpc(m_chasePos, m_walkParam.m_speed, m_walkParam.m_rotateSpeed, m_walkParam.m_acceleration, true, 0.1f, true))
                {
                    m_recoveryPos = m_transform.position;
                    m_timer = CHASE_SET_DESTINATION_INTERVAL;
                    m_chaseTimer = UnityEngine.Random.Range(m_walkTime.x, m_walkTime.y);
                    // 開始位置を調整する
                    if (m_animator.GetCurrentAnimatorStateInfo(0).IsName("TurnL"))
                    {
                        // Coming out of a turn, the walk clip starts at a fixed offset: 0 s after
                        // TurnL and 1.714 s after TurnR. Any other non-walk clip blends in from
                        // the start.
                        m_animator.CrossFadeInFixedTime("WalkFront", 0.5f, 0, 0.000f);
                    }
                    else if (m_animator.GetCurrentAnimatorStateInfo(0).IsName("TurnR"))
                    {
                        m_animator.CrossFadeInFixedTime("WalkFront", 0.5f, 0, 1.714f);
                    }
                    else if (!m_animator.GetCurrentAnimatorStateInfo(0).IsName("WalkFront"))
                    {
                        m_animator.CrossFadeInFixedTime("WalkFront", 0.5f);
                    }
                }
                else
                {
                    m_navMeshStuckFlag = true;
                }
                break;
            case TinyFsmSignal.EXIT:
                m_npcUtil.DeleteLookAtTarget(0.5f);
                m_npcUtil.SetLookAtWeights(0.2f, 1.0f, 1.0f, 0.8f, 0.8f, 0.5f, 0.5f);
                break;
            case TinyFsmSignal.UPDATE:
                if (m_navMeshStuckFlag)
                {
                    m_navMeshStuckFlag = false;
                    _StuckCommonAction();
                }
                else
                {
                    if (_CheckStuck(fsmEvent.GetDeltaTime))
                    {
                        if (UnityEngine.Random.value < 0.5f)
                        {
                            ChangeState(m_states[(int)EState.DASH_JUMP]);
                        }
                        else
                        {
                            ChangeState(m_states[(int)EState.BACK_STEP]);
                        }
                    }
                    else
                    {
                        float deltaTime = fsmEvent.GetDeltaTime;
                        _UpdateBreath(deltaTime);
                        float distance = Vector3.Distance(m_playerTransform.position, m_transform.position);
                        // 攻撃発動判定
                        if (distance < m_attackDist)
                        {
                            if (UnityEngine.Random.value < 0.2f)
                            {
                                ChangeState(m_states[(int)EState.THROW_ATTACK]);
                            }
                            else
                            {
                                ChangeState(m_states[(int)EState.ATTACK]);
                            }
                        }
                        // 移動終了
                        else
                        {
                            m_chaseTimer -= fsmEvent.GetDeltaTime;
                            // When the walk time runs out, a jump attack is chosen if the player
                            // is close and ahead; otherwise the enemy runs 80% of the time and
                            // dash jumps 20%.
                            if (m_chaseTimer < 0.0f)
                            {
                                // 飛びつき攻撃発動判定
                                if (distance < m_jumpAttackDist)
                                {
                                    Vector3 d = m_playerTransform.position - m_transform.position;
                                    d.y = 0.0f;
                                    if (Vector3.Angle(m_transform.forward, d) <= m_jumpAttackAngle)
                                    {
                                        ChangeState(m_states[(int)EState.JUMP_ATTACK]);
                                        break;
                                    }
                                }
                                if (UnityEngine.Random.value < 0.8f)
                                {
                                    ChangeState(m_states[(int)EState.CHASE_RUN]);
                                }
                                else
                                {
                                    ChangeState(m_states[(int)EState.DASH_JUMP]);
                                }
                            }
                            else if (m_npcUtil.IsMoving())
                            {
                                // Re-pathing only happens while the walk time lasts and the agent
                                // is moving.
                                m_timer -= fsmEvent.GetDeltaTime;
                                if (m_timer < 0.0f)
                                {
                                    m_npcUtil.MoveNpc(m_chasePos, m_walkParam.m_speed, m_walkParam.m_rotateSpeed, m_walkParam.m_acceleration, true, 0.1f, true);
                                    m_timer = CHASE_SET_DESTINATION_INTERVAL;
                                }
                            }
                        }
                    }
                }
                break;
            case (int)UserEvent.VOMIT:
                ChangeState(m_states[(int)EState.VOMIT]);
                break;
            case (int)UserEvent.PLAYER_DEAD_START:
                ChangeState(m_states[(int)EState.PLAYER_DEAD]);
                break;
            case (int)UserEvent.HANG_ROPE:
                ChangeState(m_states[(int)EState.HANG_ROPE_BACK_STEP]);
                break;
            case (int)UserEvent.PILE_COMPLETE:
                ChangeState(m_states[(int)EState.PILE_COMPLETE_BACK_STEP]);
                break;
            case (int)UserEvent.IMPACT_ATTACK:
                // WALK_FRONT is the only state that acts on the impact-attack event, roaring
                // first. Right after THROW_ROAR the event is ignored; it keeps arriving each frame
                // and is acted on the next time a walk starts from another state.
                if (m_prevState != m_states[(int)EState.THROW_ROAR])
                {
                    ChangeState(m_states[(int)EState.ROAR_IMPACT]);
                }
                break;
            case (int)UserEvent.IDLE_EXTEND:
                break;
            case (int)UserEvent.MOVE_EXTEND:
                break;
            case (int)UserEvent.ATTACK_EXTEND:
                break;
            case (int)UserEvent.SHOUT_EXTEND:
                break;
        }

        return TinyFsmState.End();
    }

    public TinyFsmState StateBackStep(TinyFsmEvent fsmEvent)
    {
        switch (fsmEvent.Signal)
        {
            case TinyFsmSignal.ENTER:
                // PlayVoice(4) skips half the time. The head tracks m_backStepLookAtTarget while
                // the body keeps turning toward the player.
                PlayVoice(4);
                m_npcUtil.StopNpc();
                m_npcUtil.SetLookAtTarget(m_backStepLookAtTarget, 0.5f);
                m_npcUtil.SetLookAtWeights(0.0f, 1.0f, 1.0f, 1.0f, 0.1f, 0.1f, 0.5f);
                m_animator.applyRootMotion = true;
                m_animator.CrossFadeInFixedTime("BackStep", 0.25f);
                m_stateId = 0;
                break;
            case TinyFsmSignal.EXIT:
                m_npcUtil.DeleteLookAtTarget(0.5f);
                m_npcUtil.SetLookAtWeights(0.2f, 1.0f, 1.0f, 0.8f, 0.8f, 0.5f, 0.5f);
                m_animator.applyRootMotion = false;
                break;
            case TinyFsmSignal.UPDATE:
                {
                    float deltaTime = fsmEvent.GetDeltaTime;
                    // 対象方向へ旋回
                    Vector3 dirToTarget = m_playerTransform.position - m_transform.position;
                    dirToTarget.y = 0.0f;
                    Quaternion targetRot = Quaternion.LookRotation(dirToTarget);
                    m_transform.rotation = Quaternion.Lerp(m_transform.rotation, targetRot, m_backStepRotateSpeed * m_animator.GetFloat("RotateRatio") * deltaTime);
                    switch (m_stateId)
                    {
                        case 0:
                            // As the back step blends into the stand-up, 25% of the time the enemy
                            // dash jumps at once; otherwise phase 1 waits for the stand-up to end
                            // and then walks.
                            if (m_animator.GetAnimatorTransitionInfo(0).IsUserName("BackStepToStandup"))
                            {
                                if (UnityEngine.Random.value < 0.25f)
                                {
                                    ChangeState(m_states[(int)EState.DASH_JUMP]);
                                }
                                else
                                {
                                    ++m_stateId;
                                }
                            }
                            break;
                        case 1:
                            // ステート遷移
                            if (m_animator.GetAnimatorTransitionInfo(0).IsUserName("StandupToIdleBattle"))
                            {
                                ChangeState(m_states[(int)EState.WALK_FRONT]);
                            }
                            break;
                    }
                }
                break;
        }

        return TinyFsmState.End();
    }

    public TinyFsmState StateRoarImpact(TinyFsmEvent fsmEvent)
    {
        switch (fsmEvent.Signal)
        {
            case TinyFsmSignal.ENTER:
                m_npcUtil.StopNpc();
                // Roars toward the player, then decides: impact attack if they are in range and
                // within the angle, otherwise an impact chase until they are.
                m_npcUtil.TurnToPointByTime(m_playerTransform.position, 1.2f, Ease.OutCubic);
                m_npcUtil.DeleteLookAtTarget(0.25f);
                // モーション変更
                m_animator.CrossFadeInFixedTime("Roar", 0.25f);
                m_animator.CrossFadeInFixedTime("F_Roar", 0.1f, FACIAL_LAYER_ID);
                m_animator.Play("Empty", FACIAL_BREATH_LAYER_ID);
                break;
            case TinyFsmSignal.EXIT:
                m_npcUtil.DeleteLookAtTarget(0.5f);
                break;
            case TinyFsmSignal.UPDATE:
                if (m_animator.GetAnimatorTransitionInfo(0).IsUserName("RoarToIdleBattle"))
                {
                    // 攻撃発動判定
                    if (Vector3.Distance(m_playerTransform.position, m_transform.position) < m_impactAttackDist)
                    {
                        Vector3 d = m_playerTransform.position - m_transform.position;
                        d.y = 0.0f;
                        if (Vector3.Angle(m_transform.forward, d) <= m_impactAttackAngle)
                        {
                            ChangeState(m_states[(int)EState.IMPACT_ATTACK]);
                            break;
                        }
                    }
                    ChangeState(m_states[(int)EState.CHASE_IMPACT]);
                }
                break;
            // Handles vomiting and the rope and pile switches, but not player death.
            case (int)UserEvent.VOMIT:
                ChangeState(m_states[(int)EState.VOMIT]);
                break;
            case (int)UserEvent.HANG_ROPE:
                ChangeState(m_states[(int)EState.HANG_ROPE_BACK_STEP]);
                break;
            case (int)UserEvent.PILE_COMPLETE:
                ChangeState(m_states[(int)EState.PILE_COMPLETE_BACK_STEP]);
                break;
        }
        return TinyFsmState.End();
    }

    public TinyFsmState StateVomit(TinyFsmEvent fsmEvent)
    {
        switch (fsmEvent.Signal)
        {
            case TinyFsmSignal.ENTER:
                m_npcUtil.StopNpc();
                m_animator.applyRootMotion = true;
                m_animator.CrossFadeInFixedTime("Vomit", 0.5f);
                m_animator.Play("F_Vomit", FACIAL_LAYER_ID);
                m_animator.Play("Empty", FACIAL_BREATH_LAYER_ID);
                break;
            case TinyFsmSignal.EXIT:
                m_animator.applyRootMotion = false;
                // Rolls the next vomit time here, which stops the VOMIT events that have been
                // repeating since the timer expired.
                m_vomitTimer = UnityEngine.Random.Range(m_vomitInterval.x, m_vomitInterval.y);
                break;
            case TinyFsmSignal.UPDATE:
                if (m_animator.GetAnimatorTransitionInfo(0).IsUserName("VomitToIdle"))
                {
                    int needTurn = _IsNeedTurn(45.0f, m_playerTransform.position);
                    if (needTurn == 0)
                    {
                        ChangeState(m_states[(int)EState.TURN_LEFT]);
                    }
                    else if (needTurn == 1)
                    {
                        ChangeState(m_states[(int)EState.TURN_RIGHT]);
                    }
                    else
                    {
                        ChangeState(m_states[(int)EState.WALK_FRONT]);
                    }
                }
                break;
        }

        return TinyFsmState.End();
    }

    public TinyFsmState StatePlayerDead(TinyFsmEvent fsmEvent)
    {
        switch (fsmEvent.Signal)
        {
            case TinyFsmSignal.ENTER:
                // 戦闘終了処理
                m_animator.SetBool("OnBattle", false);
                m_npcUtil.StopNpc();
                if (!m_animator.GetCurrentAnimatorStateInfo(0).IsTag("Idle"))
                {
                    m_animator.CrossFadeInFixedTime("Idle", 0.5f);
                }
                break;
            case TinyFsmSignal.EXIT:
                break;
            case TinyFsmSignal.UPDATE:
                break;
        }

        return TinyFsmState.End();
    }

    public TinyFsmState StateHangRopeBackStep(TinyFsmEvent fsmEvent)
    {
        switch (fsmEvent.Signal)
        {
            case TinyFsmSignal.ENTER:
                m_npcUtil.StopNpc();
                m_npcUtil.SetLookAtTarget(m_backStepLookAtTarget, 0.5f);
                m_npcUtil.SetLookAtWeights(0.0f, 1.0f, 1.0f, 1.0f, 0.1f, 0.1f, 0.5f);
                m_animator.applyRootMotion = true;
                m_animator.CrossFadeInFixedTime("BackStep", 0.25f);
                // The enemy's audio player is silenced for this event back step and restored on
                // EXIT, which also turns the controller back on.
                m_audioPlayer.SetVolumeRate(0.0f);
                break;
            case TinyFsmSignal.EXIT:
                m_npcUtil.DeleteLookAtTarget(0.5f);
                m_npcUtil.SetLookAtWeights(0.2f, 1.0f, 1.0f, 0.8f, 0.8f, 0.5f, 0.5f);
                m_animator.applyRootMotion = false;
                m_controller.enabled = true;
                m_audioPlayer.SetVolumeRate(1.0f);
                break;
            case TinyFsmSignal.UPDATE:
                {
                    float deltaTime = fsmEvent.GetDeltaTime;
                    // 対象方向へ旋回
                    Vector3 dirToTarget = m_playerTransform.position - m_transform.position;
                    dirToTarget.y = 0.0f;
                    Quaternion targetRot = Quaternion.LookRotation(dirToTarget);
                    m_transform.rotation = Quaternion.Lerp(m_transform.rotation, targetRot, m_backStepRotateSpeed * m_animator.GetFloat("RotateRatio") * deltaTime);
                    // Once fully settled in an Idle-tagged clip, the character controller is
                    // switched off.
                    if (!m_animator.IsInTransition(0))
                    {
                        if (m_animator.GetCurrentAnimatorStateInfo(0).IsTag("Idle"))
                        {
                            m_controller.enabled = false;
                        }
                    }

                    // The enemy stays here while either the rope switch or the wait switch is set,
                    // even though Update keeps sending HANG_ROPE, which this state ignores. When
                    // both are clear it walks again.
                    if (!SingletonMonoBehaviour<PlayerData>.Instance.m_switches[HANG_ROPE_SWITCH_ID] && !SingletonMonoBehaviour<PlayerData>.Instance.m_switches[ENEMY_WAIT_SWITCH_ID])
                    {
                        if (m_animator.GetAnimatorTransitionInfo(0).IsUserName("StandupToIdleBattle") || m_animator.GetCurrentAnimatorStateInfo(0).IsTag("Idle"))
                        {
                            ChangeState(m_states[(int)EState.WALK_FRONT]);
                        }
                    }
                }
                break;
        }

        return TinyFsmState.End();
    }

    public TinyFsmState StatePileCompleteBackStep(TinyFsmEvent fsmEvent)
    {
        switch (fsmEvent.Signal)
        {
            case TinyFsmSignal.ENTER:
                m_npcUtil.StopNpc();
                m_npcUtil.SetLookAtTarget(m_backStepLookAtTarget, 0.5f);
                m_npcUtil.SetLookAtWeights(0.0f, 1.0f, 1.0f, 1.0f, 0.1f, 0.1f, 0.5f);
                m_animator.applyRootMotion = true;
                m_animator.CrossFadeInFixedTime("BackStep", 0.25f);
                // Same back step as the rope variant, but after the stand-up it moves on to
                // PILE_COMPLETE_ROAR.
                m_audioPlayer.SetVolumeRate(0.0f);
                break;
            case TinyFsmSignal.EXIT:
                m_npcUtil.DeleteLookAtTarget(0.5f);
                m_npcUtil.SetLookAtWeights(0.2f, 1.0f, 1.0f, 0.8f, 0.8f, 0.5f, 0.5f);
                m_animator.applyRootMotion = false;
                m_audioPlayer.SetVolumeRate(1.0f);
                break;
            case TinyFsmSignal.UPDATE:
                {
                    float deltaTime = fsmEvent.GetDeltaTime;
                    // 対象方向へ旋回
                    Vector3 dirToTarget = m_playerTransform.position - m_transform.position;
                    dirToTarget.y = 0.0f;
                    Quaternion targetRot = Quaternion.LookRotation(dirToTarget);
                    m_transform.rotation = Quaternion.Lerp(m_transform.rotation, targetRot, m_backStepRotateSpeed * m_animator.GetFloat("RotateRatio") * deltaTime);
                    // ステート遷移
                    if (m_animator.GetAnimatorTransitionInfo(0).IsUserName("StandupToIdleBattle"))
                    {
                        ChangeState(m_states[(int)EState.PILE_COMPLETE_ROAR]);
                    }
                }
                break;
        }

        return TinyFsmState.End();
    }

    public TinyFsmState StatePileCompleteRoar(TinyFsmEvent fsmEvent)
    {
        switch (fsmEvent.Signal)
        {
            case TinyFsmSignal.UPDATE:
                // This state has no ENTER work and waits only for the pile-end switch. Update also
                // pauses the impact countdown here, and the countdown stays paused for as long as
                // that switch remains set.
                if (SingletonMonoBehaviour<PlayerData>.Instance.m_switches[PILE_COMPLETE_END_SWITCH_ID])
                {
                    int needTurn = _IsNeedTurn(45.0f, m_playerTransform.position);
                    if (needTurn == 0)
                    {
                        ChangeState(m_states[(int)EState.TURN_LEFT]);
                    }
                    else if (needTurn == 1)
                    {
                        ChangeState(m_states[(int)EState.TURN_RIGHT]);
                    }
                    else
                    {
                        ChangeState(m_states[(int)EState.WALK_FRONT]);
                    }
                }
                break;
        }

        return TinyFsmState.End();
    }

    public TinyFsmState StateEventIdleNoSave(TinyFsmEvent fsmEvent)
    {
        switch (fsmEvent.Signal)
        {
            case TinyFsmSignal.ENTER:
                // Only plays idle. Update still runs in this state, so the vomit and impact timers
                // may already have expired when the enemy leaves it.
                m_animator.CrossFadeInFixedTime("Idle", 0.5f);
                break;
        }

        return TinyFsmState.End();
    }

    public void EventMode(int id)
    {
        // Id 0 puts the enemy in event idle and id 1 starts the contact shout; other ids do
        // nothing.
        switch (id)
        {
            case 0:
                ChangeState(m_states[(int)EState.EVENT_IDLE_NO_SAVE]);
                break;
            case 1:
                ChangeState(m_states[(int)EState.CONTACT]);
                break;
            default:
                break;
        }
    }

    public void ForceSetEnabled(bool enabled)
    {
        // Enabling rolls a fresh vomit time and goes to event idle. Disabling fades out any
        // "Enemy" voice over 0.5 s and hides the enemy.
        if (enabled)
        {
            m_vomitTimer = UnityEngine.Random.Range(m_vomitInterval.x, m_vomitInterval.y);
            ChangeState(m_states[(int)EState.EVENT_IDLE_NO_SAVE]);
        }
        else
        {
            if (SingletonMonoBehaviour<AudioManager>.Instance.IsPlayVoice(null, null, "Enemy"))
            {
                SingletonMonoBehaviour<AudioManager>.Instance.StopVoice(null, null, "Enemy", 0.5f);
            }
            ChangeState(m_states[(int)EState.HIDE]);
        }
    }

    // ひっかかり判定
    private bool _CheckStuck(float deltaTime)
    {
        // Returns true at most once per STUCK_CHECK_INTERVAL: when the timer lapses, it compares
        // the position with the one saved 5 s earlier, saves the new sample and restarts the
        // timer.
        m_stuckTimer -= deltaTime;
        if (m_stuckTimer < 0.0f)
        {
            float stuckDistance = Vector3.Distance(m_transform.position, m_stuckPos);
            m_stuckTimer = STUCK_CHECK_INTERVAL;
            m_stuckPos = m_transform.position;
            if (stuckDistance < STUCK_CHECK_DISTANCE)
            {
                return true;
            }
        }
        return false;
    }

    // ひっかかり共通行動
    private void _StuckCommonAction()
    {
        // Used after a failed path request: turn if the player is more than 45° off, otherwise use
        // the impact attack.
        int needTurn = _IsNeedTurn(45.0f, m_playerTransform.position);
        if (needTurn == 0)
        {
            ChangeState(m_states[(int)EState.TURN_LEFT]);
        }
        else if (needTurn == 1)
        {
            ChangeState(m_states[(int)EState.TURN_RIGHT]);
        }
        else
        {
            ChangeState(m_states[(int)EState.IMPACT_ATTACK]);
        }
    }

    // 攻撃判定無効化
    private void _DisableAllAttackTriggers()
    {
        // Unity's object truth test skips empty or destroyed entries.
        foreach (var trigger in m_attackTriggers)
        {
            if (trigger)
            {
                trigger.SetEnable(false);
            }
        }
    }

    // レンダラーの表示切り替え
    private void _SetVisible(bool visible)
    {
        // Neither loop checks for null, so every entry of both arrays must be assigned.
        foreach (var r in m_renderers)
        {
            r.enabled = visible;
        }
        foreach (var o in m_activeSwitchObjs)
        {
            o.SetActive(visible);
        }
    }

    // レンダラーから影の描画を切り替える
    private void _SetShadowVisible(bool visible)
    {
        // Switches shadow casting on or off for every renderer in m_renderers.
        foreach (var r in m_renderers)
        {
            if (visible)
            {
                r.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On;
            }
            else
            {
                r.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
            }
        }
    }

    // 対象方向転換必要判定
    private int _IsNeedTurn(float needAngle, Vector3 pos)
    {
        // Returns 0 when the target is left of the cone, 1 when it is right of it, and -1 inside
        // it. With needAngle 45, a = 0.25: a player 90° left gives t = -0.5, so 0, and one 30°
        // right gives about 0.17, so -1.
        float a = needAngle / 180.0f;
        Vector3 c = Vector3.Cross(m_transform.forward, pos - m_transform.position);
        // A negative cross product y means the target lies to the left. The angle uses the
        // unflattened 3D direction, so a height difference widens it.
        float t = Vector3.Angle(m_transform.forward, pos - m_transform.position) * (c.y < 0.0f ? -1 : 1) / 180.0f;
        if (t <= -a)
        {
            return 0;
        }
        if (t >= a)
        {
            return 1;
        }
        return -1;
    }

    // 位置復帰
    private void _RecoveryPosition()
    {
        Vector3 position = m_recoveryPos;
        NavMeshHit result;
        // Looks for the NavMesh within 5 units of the saved point and uses the raw point if none
        // is found.
        if (NavMesh.SamplePosition(m_recoveryPos, out result, 5.0f, NavMesh.AllAreas))
        {
            position = result.position;
        }
        // The controller is turned off while the transform is moved, since an enabled
        // CharacterController can override a direct position change. It is turned back on only if
        // it was on before.
        bool enableForLastFrame = m_controller.enabled;
        m_controller.enabled = false;
        m_transform.position = position;
        if (enableForLastFrame)
        {
            m_controller.enabled = true;
        }
        NavMeshAgent agent = GetComponent<NavMeshAgent>();
        if (agent)
        {
            // Warping the agent keeps its internal position in step with the teleport.
            agent.Warp(position);
        }
    }

    // 攻撃判定を許可する状態かを確認する
    private bool _IsPermissionAttackTrigger()
    {
        TinyFsmState currentState = m_fsmBehavior.GetCurrentState();
        // Animation events can enable a hit box only in these five attack states, so an event that
        // fires after the state has changed does nothing.
        if (currentState == m_states[(int)EState.ATTACK] ||
           currentState == m_states[(int)EState.JUMP_ATTACK] ||
           currentState == m_states[(int)EState.IMPACT_ATTACK] ||
           currentState == m_states[(int)EState.THROW_ATTACK] ||
           currentState == m_states[(int)EState.DASH_JUMP])
        {
            return true;
        }
        return false;
    }

    // 掴み締め上げ音再生
    private IEnumerator _PlayStrangleSound()
    {
        // Each strangle sound is followed by the interval wait, including the last one.
        foreach (var d in m_strangleAudioPlayDatas)
        {
            SingletonMonoBehaviour<AudioManager>.Instance.PlaySe(d.clip, d.volume, d.pitch);
            yield return new WaitForSeconds(m_strangleAudioInterval);
        }
    }

    public void SetPileTransform(Transform pileTransform)
    {
        // Aims the next impact attack at this pile; see IMPACT_ATTACK's ENTER.
        m_pileTransform = pileTransform;
    }

    // ###############################################################################################
    // メッセージ応答
    // ###############################################################################################

    // 攻撃判定ヒット
    public void MesReplyAttackTriggerHit(AttackTrigger attackTrigger)
    {
        // Hits are ignored once the player is dead. Only throw and impact hits act here: a throw
        // hit vibrates, plays the grab sound and starts the hold, and an impact hit blows the
        // player off.
        if (SingletonMonoBehaviour<TemporaryData>.Instance.m_playerControl.IsDead())
        {
            return;
        }

        TinyFsmState currentState = m_fsmBehavior.GetCurrentState();
        // 掴み攻撃
        if (currentState == m_states[(int)EState.THROW_ATTACK])
        {
            SingletonMonoBehaviour<NsInputManager>.Instance.PlayVibration(0.4f, 0.4f, NsInputManager.VibrationMotorType.BOTH);
            SingletonMonoBehaviour<AudioManager>.Instance.PlaySe(m_grabAudioPlayData.clip, m_grabAudioPlayData.volume, m_grabAudioPlayData.pitch);
            ChangeState(m_states[(int)EState.THROW_HOLD]);
        }
        else if (currentState == m_states[(int)EState.IMPACT_ATTACK])
        {
            SingletonMonoBehaviour<TemporaryData>.Instance.m_playerControl.BeginBlowOff();
        }
    }

    // ###############################################################################################
    // アニメーションイベント
    // ###############################################################################################

    // 攻撃判定有効化
    public void AniEnableAttackTrigger(int id)
    {
        // The id indexes m_attackTriggers directly, so an id outside the array throws.
        if (_IsPermissionAttackTrigger() && m_attackTriggers[id])
        {
            m_attackTriggers[id].SetEnable(true);
        }
    }

    // 攻撃判定無効化
    public void AniDisableAttackTrigger(int id)
    {
        if (m_attackTriggers[id])
        {
            m_attackTriggers[id].SetEnable(false);
        }
    }

    // ルートモーション有効化
    public void AniEnableRootMotion()
    {
        m_animator.applyRootMotion = true;
    }

    // ルートモーション無効化
    public void AniDisableRootMotion()
    {
        m_animator.applyRootMotion = false;
    }

    // ジャンプ開始
    public void AniJumpStart()
    {
        // Sends ANI_JUMP_START to the state machine.
        TinyFsmEvent uevent = TinyFsmEvent.CreateUserEvent((int)UserEvent.ANI_JUMP_START);
        m_fsmBehavior.Dispatch(uevent);
    }

    // プレイヤーに対する注視のON/OFF
    public void AniSetLookAtTarget(int id)
    {
        // Id 0 looks at the main camera and id 1 stops looking; other ids do nothing.
        switch (id)
        {
            case 0:
                m_npcUtil.SetLookAtTarget(Camera.main.transform, 0.1f);
                break;
            case 1:
                m_npcUtil.DeleteLookAtTarget(0.5f);
                break;
        }
    }

    // 投げ終了
    public void AniThrowRelease()
    {
        // The first argument to BeginExternalThrow is true only when the release comes during
        // THROW_FINISH. Both cases pass the same throw damage.
        if (m_fsmBehavior.GetCurrentState() == m_states[(int)EState.THROW_FINISH])
        {
            SingletonMonoBehaviour<TemporaryData>.Instance.m_playerControl.BeginExternalThrow(true, m_throwAttackDamage);
        }
        else
        {
            SingletonMonoBehaviour<TemporaryData>.Instance.m_playerControl.BeginExternalThrow(false, m_throwAttackDamage);
        }
    }

    // capsuleコライダー切り替え
    public void AniSetEnableCharacterController(int enable)
    {
        // Only 1 enables the controller; any other value disables it.
        if (enable == 1)
        {
            m_controller.enabled = true;
        }
        else
        {
            m_controller.enabled = false;
        }
    }

    // ジャンプ用レイヤー切り替え
    public void AniSetJumpMode(int enable)
    {
        // 1 moves the object to layer 26 and any other value to layer 21.
        if (enable == 1)
        {
            m_transform.gameObject.layer = 26;
        }
        else
        {
            m_transform.gameObject.layer = 21;
        }
    }

    public void AniInstantDeathDamage(int id)
    {
        // Plays the claw hit sounds at the main camera, skipping null entries. Id 1 then applies
        // damage equal to the game's maximum health with the flag set; any other id applies
        // m_throwFinishDamage.
        foreach (var v in m_attackDataClaw.hitSound.GetPlayDatas())
        {
            if (v == null)
            {
                continue;
            }
            SingletonMonoBehaviour<AudioManager>.Instance.PlaySe(v.clip, v.volume, v.pitch, Camera.main.transform);
        }
        if (id == 1)
        {
            SingletonMonoBehaviour<TemporaryData>.Instance.m_playerControl.ApplyDamage(SingletonMonoBehaviour<GameData>.Instance.m_maxHealth, Vector3.zero, true, 0, false);
        }
        else
        {
            SingletonMonoBehaviour<TemporaryData>.Instance.m_playerControl.ApplyDamage(m_throwFinishDamage, Vector3.zero, false, 0, false);
        }
    }

    public void AniSetShout(int enabled)
    {
        if (enabled == 1)
        {
            m_shoutVolume.gameObject.SetActive(true);
            m_isShouting = true;
            m_shoutTimer = 0.0f;
            // 225 is 15 squared, so the pad only vibrates when the player is within 15 units of
            // the enemy.
            if ((m_playerTransform.position - m_transform.position).sqrMagnitude <= 225.0f)
            {
                SingletonMonoBehaviour<NsInputManager>.Instance.PlayVibration(0.6f, 1.2f, NsInputManager.VibrationMotorType.BOTH);
            }
        }
        else
        {
            // Turning the shout off leaves the volume active, so Update runs its 2-second fade
            // from a zeroed timer.
            m_isShouting = false;
            m_shoutTimer = 0.0f;
        }
    }

    public void AniImpactShakeCamera()
    {
        // Distance is in 3D. The rope shakes on every call, even when the player is too far for
        // camera shake.
        float dist = Vector3.Distance(m_transform.position, m_playerTransform.position);
        if (dist < m_impactAttackCameraShakeDistanceRange.x)
        {
            float p = MathExtension.Percentile(dist, m_impactAttackCameraShakeDistanceRange.x, m_impactAttackCameraShakeDistanceRange.y);
            float pos = Mathf.Lerp(m_impactAttackCameraShakePosRange.x, m_impactAttackCameraShakePosRange.y, p);
            float rot = Mathf.Lerp(m_impactAttackCameraShakeRotRange.x, m_impactAttackCameraShakeRotRange.y, p);
            SingletonMonoBehaviour<TemporaryData>.Instance.m_mainCameraControl.ShakeCameraPosition(m_impactAttackCameraShakeDuration, pos, m_impactAttackCameraShakeVibrato, true);
            SingletonMonoBehaviour<TemporaryData>.Instance.m_mainCameraControl.ShakeCameraRotation(m_impactAttackCameraShakeDuration, rot, m_impactAttackCameraShakeVibrato, true);
            SingletonMonoBehaviour<NsInputManager>.Instance.PlayVibration(p * 0.5f, 0.5f, NsInputManager.VibrationMotorType.BOTH);
        }
        m_hangRopeController.AttackShake();
    }

    public void SetFreeze(bool enabled)
    {
        // Disables this component, the state machine and NpcUtility, pauses DOTween tweens on the
        // transform and stops the animator. Disabling this component also stops Update and
        // LateUpdate.
        m_isFreeze = enabled;
        this.enabled = !enabled;
        m_fsmBehavior.enabled = !enabled;
        m_npcUtil.enabled = !enabled;
        if (enabled)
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

    public bool IsFreeze()
    {
        return m_isFreeze;
    }

    public void SetPause(bool enabled)
    {
        // Same toggles as SetFreeze plus the AIEnemyPauseExtension component, which must be
        // present on the object. Freeze and pause write the same enabled flags, so the later call
        // decides whether the enemy runs.
        m_isPause = enabled;
        this.enabled = !enabled;
        m_fsmBehavior.enabled = !enabled;
        m_npcUtil.enabled = !enabled;
        if (enabled)
        {
            m_transform.DOPause();
            m_animator.speed = 0.0f;
            GetComponent<AIEnemyPauseExtension>().SetEnabled(true);
        }
        else
        {
            m_transform.DOPlay();
            m_animator.speed = 1.0f;
            GetComponent<AIEnemyPauseExtension>().SetEnabled(false);
        }
    }

    public bool IsPause()
    {
        return m_isPause;
    }

    private void _UpdateBreath(float deltaTime)
    {
        // The timer counts only while a state calls this, and a blocked breath leaves it expired
        // so the breath plays at the first free moment.
        m_breathTimer -= deltaTime;
        // 息遣いの再生
        if (!SingletonMonoBehaviour<AudioManager>.Instance.IsPlayVoice(null, null, "Enemy") && m_breathTimer < 0.0f && !m_animator.IsInTransition(FACIAL_BREATH_LAYER_ID))
        {
            // A breath needs no "Enemy" voice playing, and both the breath and face layers sitting
            // on "Empty" and not blending; then the timer is re-rolled and the breath voice and
            // clip start.
            if (m_animator.GetCurrentAnimatorStateInfo(FACIAL_BREATH_LAYER_ID).IsName("Empty") && !m_animator.IsInTransition(FACIAL_LAYER_ID))
            {
                if (m_animator.GetCurrentAnimatorStateInfo(FACIAL_LAYER_ID).IsName("Empty"))
                {
                    m_breathTimer = UnityEngine.Random.Range(m_voiceBreathIdleInterval.x, m_voiceBreathIdleInterval.y);
                    int voiceId = SingletonMonoBehaviour<SystemData>.Instance.m_variables[VOICE_SYSTEM_VARIABLE_ID];
                    DataTable.AudioPlayData d = m_voiceBreathIdlePlayDatList[voiceId].GetPlayData();
                    SingletonMonoBehaviour<AudioManager>.Instance.PlayVoice(d.clip, d.volume, d.pitch, m_voiceTransform, 1.0f, 16.0f, false, "Enemy", AudioManager.AudioSourcePriorityType.Medium, false, true, 0);
                    m_animator.CrossFadeInFixedTime("F_Breath", 0.5f, FACIAL_BREATH_LAYER_ID);
                }
            }
        }
    }

    public void ForceAppear()
    {
        // Has an effect only from HIDE, where it starts the contact shout; ForceDisappear hides
        // from any state.
        if (m_fsmBehavior.GetCurrentState() == m_states[(int)EState.HIDE])
        {
            ChangeState(m_states[(int)EState.CONTACT]);
        }
    }

    public void ForceDisappear()
    {
        ChangeState(m_states[(int)EState.HIDE]);
    }

    public void PlayVoice(int id)
    {
        // The voice system variable picks the entry of each list. Ids without a case (for example
        // 5, or 7 to 9) play nothing.
        int voiceId = SingletonMonoBehaviour<SystemData>.Instance.m_variables[VOICE_SYSTEM_VARIABLE_ID];
        switch (id)
        {
            case 0:
            {
                SingletonMonoBehaviour<AudioManager>.Instance.PlayVoice(m_contactVoiceDataList[voiceId].clip, m_contactVoiceDataList[voiceId].volume, m_contactVoiceDataList[voiceId].pitch, m_voiceTransform, 2.0f, 24.0f, false, "Enemy", AudioManager.AudioSourcePriorityType.Medium, false, true, 5);
            }
            break;
            case 1:
            {
                DataTable.AudioPlayData d = m_roarVoiceDataList[voiceId].GetPlayData();
                SingletonMonoBehaviour<AudioManager>.Instance.PlayVoice(d.clip, d.volume, d.pitch, m_voiceTransform, 1.0f, 16.0f, false, "Enemy", AudioManager.AudioSourcePriorityType.Medium, false, true, 5);
            }
            break;
            case 2:
            {
                // The low-attack voice plays 30% of the time, and only if none of this entry's
                // clips is already playing.
                if (Random.value < 0.7f)
                {
                    return;
                }
                foreach (var m in m_lowAttackVoicePlayDataList[voiceId].playDatas)
                {
                    if (SingletonMonoBehaviour<AudioManager>.Instance.IsPlayVoice(m.clip, null, ""))
                    {
                        return;
                    }
                }
                DataTable.AudioPlayData d = m_lowAttackVoicePlayDataList[voiceId].GetPlayData();
                SingletonMonoBehaviour<AudioManager>.Instance.PlayVoice(d.clip, d.volume, d.pitch, m_voiceTransform, 1.0f, 16.0f, false, "Enemy", AudioManager.AudioSourcePriorityType.Medium, false, true, 5);
            }
            break;
            case 3:
            {
                if (Random.value < 0.5f)
                {
                    return;
                }
                DataTable.AudioPlayData d = m_highAttackVoicePlayDataList[voiceId].GetPlayData();
                SingletonMonoBehaviour<AudioManager>.Instance.PlayVoice(d.clip, d.volume, d.pitch, m_voiceTransform, 1.0f, 16.0f, false, "Enemy", AudioManager.AudioSourcePriorityType.Medium, false, true, 5);
            }
            break;
            case 4:
            {
                // The step voice skips half the time, and always during the two event back steps,
                // whose audio player is muted.
                if (Random.value < 0.5f)
                {
                    return;
                }
                var v = m_fsmBehavior.GetCurrentState();
                if (v == m_states[(int)EState.HANG_ROPE_BACK_STEP] || v == m_states[(int)EState.PILE_COMPLETE_BACK_STEP])
                {
                    return;
                }
                DataTable.AudioPlayData d = m_stepVoicePlayDataList[voiceId].GetPlayData();
                SingletonMonoBehaviour<AudioManager>.Instance.PlayVoice(d.clip, d.volume, d.pitch, m_voiceTransform, 1.0f, 16.0f, false, "Enemy", AudioManager.AudioSourcePriorityType.Medium, false, true, 5);
            }
            break;
            case 6:
            {
                DataTable.AudioPlayData d = m_impactAttackVoicePlayDataList[voiceId].GetPlayData();
                SingletonMonoBehaviour<AudioManager>.Instance.PlayVoice(d.clip, d.volume, d.pitch, m_voiceTransform, 1.0f, 16.0f, false, "Enemy", AudioManager.AudioSourcePriorityType.Medium, false, true, 5);
            }
            break;
            case 10:
            {
                DataTable.AudioPlayData d = m_voiceVomitReadyPlayDataList[voiceId].GetPlayData();
                SingletonMonoBehaviour<AudioManager>.Instance.PlayVoice(d.clip, d.volume, d.pitch, m_voiceTransform, 1.0f, 16.0f, false, "Enemy", AudioManager.AudioSourcePriorityType.Medium, false, true, 5);
            }
            break;
            case 11:
            {
                DataTable.AudioPlayData d = m_voiceVomitPlayDataList[voiceId].GetPlayData();
                SingletonMonoBehaviour<AudioManager>.Instance.PlayVoice(d.clip, d.volume, d.pitch, m_voiceTransform, 1.0f, 16.0f, false, "Enemy", AudioManager.AudioSourcePriorityType.Medium, false, true, 5);
            }
            break;
        }
    }
}
