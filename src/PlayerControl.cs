/*
 * Drives the first-person player character. The TinyFsmState entries built in Awake wrap one
 * handler per EState, and each handler reacts to ENTER, UPDATE and EXIT signals. The handlers read
 * input and set m_inputAxis, m_moveSpeed, m_rotateSpeed and m_gravity; Update then turns those
 * values into camera-relative CharacterController moves and also ticks health regeneration, item
 * recovery, stamina, exhaustion, screen effects and breath sounds. Health, stamina, items and
 * switches live in PlayerData, scene flags and the camera in TemporaryData, and tuning in
 * GameData, so most decisions read and write those shared singletons. Knockdowns, throws and
 * stand-ups are paced by DOTween tweens whose completion callbacks advance m_stateId, so the order
 * of those callbacks is part of the control flow.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

using DG.Tweening;

/// <summary>
/// プレイヤー制御スクリプト.
/// </summary>
public class PlayerControl : MonoBehaviour
{
    /// <summary>
    /// Order must match the m_states array built in Awake, because every lookup indexes that array
    /// with (int)EState; a new state needs its handler inserted at the same position there.
    /// </summary>
    public enum EState
    {
        GROUNDED,
        FALL,
        LANDING,
        DEAD,
        BLOW_OFF,
        EXTERNAL_THROW_HOLD,
        EXTERNAL_THROW,
        EXTERNAL_THROW_STANDUP,
        DBG_NOCLIP,
    }

    /// <summary>
    /// Added to this GameObject at runtime in Awake rather than placed in the scene; ChangeState
    /// and OnDestroy check it for null before use.
    /// </summary>
    public TinyFsmBehavior m_fsmBehavior
    {
        get;
        private set;
    }

    /// <summary>
    /// Indexed by (int)EState; comparing GetCurrentState() against an entry is how IsDead,
    /// IsNoclip, IsGroundedState, ApplyDamage and the stamina logic tell which handler is active.
    /// </summary>
    public TinyFsmState[] m_states
    {
        get;
        private set;
    }

    /// <summary>
    /// Selects which ColliderParam set ChangeColliderMode copies onto the controller, damage
    /// trigger and physics capsule.
    /// </summary>
    public enum ColliderMode
    {
        STAND,
        CROUCH,
    }

    /// <summary>
    /// Written through _SetGroundMoveState by the state handlers and read by GetGroundMoveState and
    /// OnControllerColliderHit; SetGroundMoveStateForce casts a plain int to this type, so the
    /// numeric order of the members matters to callers.
    /// </summary>
    public enum GroundMoveState
    {
        IDLE,
        WALK,
        RUN,
        TIRED_IDLE,
        TIRED_WALK,
        TIRED_RUN,
        CROUCH_IDLE,
        CROUCH_WALK,
    }

    /// <summary>
    /// 地面移動設定構造体.
    /// </summary>
    [System.Serializable]
    private class MoveParam
    {
        public float m_speed; /// 移動速度.
        public float m_rotateSpeed; /// 回転速度.
        /// <summary>
        /// Used as the t rate in Mathf.Lerp(current, m_speed, m_acceleration * deltaTime), so it is
        /// a per-second approach factor rather than units per second squared; larger values reach
        /// m_speed in fewer frames.
        /// </summary>
        public float m_acceleration; /// 加速度.
    }

    /// <summary>
    /// Characterコントローラーコリジョン設定構造体.
    /// </summary>
    [System.Serializable]
    private class ColliderParam
    {
        /// <summary>
        /// Every center value here is a vertical offset only; ChangeColliderMode builds Vector3(0,
        /// value, 0) from it, and _IsCanStand also reads m_center and m_height of the standing set
        /// to test headroom.
        /// </summary>
        public float m_center; /// Position.
        public float m_height; /// Height.
        /// <summary>
        /// Copied onto CharacterController.stepOffset, so crouching and standing can climb
        /// different step heights.
        /// </summary>
        public float m_stepOffset; /// StepOffset.
        public float m_damageCenter; /// Position.
        public float m_damageHeight; /// Height.
        public float m_physicsCenter; /// Position.
        public float m_physicsHeight; /// Height.
    }

    /// <summary>
    /// ダメージオーバーレイ設定構造体.
    /// </summary>
    [System.Serializable]
    private class DamageOverlayParam
    {
        public Texture2D m_damageOverlayTexture; /// ダメージオーバーレイテクスチャー.
        public Texture2D m_damageMaskTexture; /// ダメージオーバーレイマスクテクスチャー.
        /// <summary>
        /// Read against the fraction of health missing (0 at full, 1 at empty) in
        /// _UpdateScreenEffect: x is where the overlay starts to appear and y where its base
        /// opacity is full; x and y must differ because their difference is a divisor there.
        /// </summary>
        public Vector2 m_damageOverlayOpacityRange; /// オーバーレイの不透明度範囲.
        /// <summary>
        /// Same missing-health mapping as the opacity range, feeding the mask threshold passed to
        /// UpdateOverlayImm.
        /// </summary>
        public Vector2 m_damageOverlayThresholdRange; /// オーバーレイのしきい値範囲.
        /// <summary>
        /// Missing-health window across which the blink speed moves from the x value to the y value
        /// of m_damageOverlayBlinkSpeedRange.
        /// </summary>
        public Vector2 m_damageOverlayBlinkRange; /// オーバーレイの点滅範囲.
        public Vector2 m_damageOverlayBlinkSpeedRange; /// オーバーレイの点滅速度範囲.
        public Sprite[] m_damageSprites; /// ダメージ時に表示するスプライト.
        /// <summary>
        /// Parallel to m_damageSprites: ApplyDamage draws one random index and uses it for both
        /// arrays, so this array needs at least as many entries.
        /// </summary>
        public Vector2[] m_damageSpriteSize; /// ダメージ時に表示するスプライトのサイズ.
    }

    /// <summary>
    /// 心音設定構造.
    /// </summary>
    [System.Serializable]
    private class HeartBeatParam
    {
        public AudioClip m_heartBeatSound; /// 心音.
        /// <summary>
        /// Heartbeat spacing below m_healthThreshold[0]: x applies just under the threshold and y
        /// as health nears zero, interpolated by 1 - health / threshold.
        /// </summary>
        public Vector2 m_heartBeatIntervalRange; /// 心音の間隔範囲.
        public Vector2 m_heartBeatPitchRange; /// 心音のPitch値範囲.
        public Vector2 m_heartBeatIntensityRange; /// 心音範囲.
        public Vector2 m_heartBeatDurationRange; /// 心音の継続時間範囲.
    }

    /// <summary>
    /// 地面移動設定.
    /// </summary>
    [SerializeField]
    [Header("歩き移動設定")]
    private MoveParam m_walkParam;
    [SerializeField]
    [Header("走り移動設定")]
    private MoveParam m_runParam;
    [SerializeField]
    [Header("疲労歩き移動設定")]
    private MoveParam m_tiredWalkParam;
    [SerializeField]
    [Header("疲労走り移動設定")]
    private MoveParam m_tiredRunParam;
    [SerializeField]
    [Header("しゃがみ移動設定")]
    private MoveParam m_crouchParam;
    /// <summary>
    /// Lerp rate toward zero speed when there is no move input on the ground; per second, like
    /// MoveParam.m_acceleration.
    /// </summary>
    [SerializeField]
    [Header("地上の減速度")]
    private float m_groundBrake;
    /// <summary>
    /// Lerp rate toward zero speed while in FALL, so horizontal drift dies out in the air.
    /// </summary>
    [SerializeField]
    [Header("空中の減速度")]
    private float m_airBrake;
    /// <summary>
    /// x is the air time above which landing plays the camera dip and landing sound; y is the air
    /// time at which those effects reach full strength.
    /// </summary>
    [SerializeField]
    [Header("着地硬直が発生する滞空時間")]
    private Vector2 m_landOccurAirTime;

    /// <summary>
    /// コリジョン設定.
    /// </summary>
    [SerializeField]
    [Header("立ちコリジョン設定")]
    private ColliderParam m_standColParam;
    /// <summary>
    /// Applied only when the crouch head tween completes; standing switches back to m_standColParam
    /// at once.
    /// </summary>
    [SerializeField]
    [Header("しゃがみコリジョン設定")]
    private ColliderParam m_crouchColParam;
    /// <summary>
    /// Layers tested by _IsCanStand for headroom and by the stand-up sphere casts in StateBlowOff
    /// that keep the head out of walls.
    /// </summary>
    [SerializeField]
    [Header("しゃがみチェックレイヤー")]
    private LayerMask m_crouchLayerMask;
    /// <summary>
    /// Resized together with the controller and damage trigger in ChangeColliderMode; nothing else
    /// here changes it.
    /// </summary>
    [SerializeField]
    [Header("Physicsコライダ")]
    private CapsuleCollider m_physicsCollider;

    /// <summary>
    /// 重力設定.
    /// </summary>
    [SerializeField]
    [Header("基本重力")]
    private float m_baseGravity;
    /// <summary>
    /// Downward speed applied when the probe ahead finds no floor within m_fallStepHeight while the
    /// controller still reports grounded, which is the situation at a ledge.
    /// </summary>
    [SerializeField]
    [Header("崖際重力")]
    private float m_edgeGravity;
    /// <summary>
    /// Length of the downward ray cast from next frame's position in Update; floor within this
    /// distance keeps m_baseGravity, anything farther counts as a drop.
    /// </summary>
    [SerializeField]
    [Header("落下移行ステップ高さ")]
    private float m_fallStepHeight;

    /// <summary>
    /// 【以下 ゲーム固有】.
    /// </summary>
    [Space]
    [Header("【以下 ゲーム固有】")]
    [SerializeField]
    [Header("グラフィック親オブジェクト")]
    private Transform m_graphicTransform;
    [SerializeField]
    [Header("頭オブジェクト")]
    private Transform m_headTransform;
    /// <summary>
    /// Local y the head tweens to when crouching; standing returns it to m_headHeight captured in
    /// Start.
    /// </summary>
    [SerializeField]
    [Header("しゃがみの高さ")]
    private float m_crouchHeight;
    /// <summary>
    /// Duration of the head tween in _SetCrouch; the crouch collider only switches when the tween
    /// finishes, so a longer time delays the smaller collider.
    /// </summary>
    [SerializeField]
    [Header("しゃがみ移行時間")]
    private float m_crouchTime;
    [SerializeField]
    [Header("しゃがみ遷移タイプ")]
    private Ease m_crouchEaseType;
    [SerializeField]
    [Header("ヘッドコントローラ")]
    private HeadController m_headController;
    /// <summary>
    /// Instantiated by StateDead unless m_isLayDeath is set, in which case m_deadDollLayPrefab is
    /// used; each prefab needs child transforms "Head" and "Body" and a Rigidbody on "Body".
    /// </summary>
    [SerializeField]
    [Header("死亡時のラグドール")]
    private GameObject m_deadDollPrefab;
    [SerializeField]
    [Header("死亡時のラグドール(即死)")]
    private GameObject m_deadDollLayPrefab;
    [SerializeField]
    [Header("回復薬プレハブ")]
    private GameObject m_pillsPrefab;
    /// <summary>
    /// Index 0 plays when a pill is taken out, index 1 when Recovery starts, so at least two clips
    /// are needed.
    /// </summary>
    [SerializeField]
    [Header("回復薬の効果音")]
    private AudioClip[] m_pillsSounds;
    [SerializeField]
    [Header("懐中電灯プレハブ")]
    private GameObject m_flashlightPrefab;
    /// <summary>
    /// Pose of the flashlight's "root" child when it is first instantiated, and the pose it returns
    /// to before being destroyed.
    /// </summary>
    [SerializeField]
    [Header("懐中電灯の取り出し位置")]
    private Vector3 m_flashlightTakePos;
    [SerializeField]
    [Header("懐中電灯の取り出し回転")]
    private Vector3 m_flashlightTakeRot;
    /// <summary>
    /// Pose the flashlight's root settles into while on; GetFlashLightStayPos and
    /// GetFlashLightStayRot expose it.
    /// </summary>
    [SerializeField]
    [Header("懐中電灯の構え位置")]
    private Vector3 m_flashlightStayPos;
    [SerializeField]
    [Header("懐中電灯の構え回転")]
    private Vector3 m_flashlightStayRot;
    /// <summary>
    /// Index 0 plays on drawing the flashlight, index 1 on putting it away.
    /// </summary>
    [SerializeField]
    [Header("懐中電灯の効果音")]
    private AudioClip[] m_flashlightSounds;
    [SerializeField]
    [Header("ダメージオーバーレイ設定")]
    private DamageOverlayParam m_damageOverlayParam;
    [SerializeField]
    [Header("心音設定")]
    private HeartBeatParam m_heartBeatParam;
    [SerializeField]
    [Header("着地SE")]
    private DataTable.AudioPlayDataRange m_landAudioPlayData;
    [SerializeField]
    [Header("ダウンSE")]
    private DataTable.AudioPlayDataRange m_downAudioPlayData;
    /// <summary>
    /// Indexed directly: StateBlowOff plays entries 0, 2 and 3 and StateExternalThrowStandup plays
    /// 0 through 3, so the array needs at least four entries.
    /// </summary>
    [SerializeField]
    [Header("起き上がりSE")]
    private DataTable.AudioPlayDataRange[] m_standupAudioPlayDatas;
    /// <summary>
    /// Seconds of extra invincibility started when a blow-off or throw stand-up sequence exits;
    /// Update counts it down and then turns the damage trigger back on.
    /// </summary>
    [SerializeField]
    [Header("起き上がり後の無敵時間")]
    private float m_standupInvincibleTime;

    /// <summary>
    /// 地面検出.
    /// </summary>
    [SerializeField]
    [Header("地面検出レイヤー")]
    private LayerMask m_groundCheckLayerMask;

    /// <summary>
    /// ボイス設定.
    /// </summary>
    [SerializeField]
    [Header("息遣い(平時通常)")]
    private DataTable.AudioRandomPlayData m_voiceBreathNeutralPlayData;
    /// <summary>
    /// Every breath interval pair is a random range in seconds; Random.Range(x, y) picks the wait
    /// until the next breath of that kind.
    /// </summary>
    [SerializeField]
    [Header("息遣い(平時通常)の再生間隔")]
    private Vector2 m_voiceBreathNeutralInterval;
    [SerializeField]
    [Header("息遣い(探索通常)")]
    private DataTable.AudioRandomPlayData m_voiceBreathExplorePlayData;
    [SerializeField]
    [Header("息遣い(探索通常)の再生間隔")]
    private Vector2 m_voiceBreathExploreInterval;
    [SerializeField]
    [Header("息遣い(瀕死)")]
    private DataTable.AudioRandomPlayData m_voiceBreathDangerPlayData;
    [SerializeField]
    [Header("息遣い(瀕死)の再生間隔")]
    private Vector2 m_voiceBreathDangerInterval;
    [SerializeField]
    [Header("息遣い(緊迫)")]
    private DataTable.AudioRandomPlayData m_voiceBreathTensionPlayData;
    [SerializeField]
    [Header("息遣い(緊迫)の再生間隔")]
    private Vector2 m_voiceBreathTensionInterval;
    [SerializeField]
    [Header("息遣い(対峙)")]
    private DataTable.AudioRandomPlayData m_voiceBreathFearPlayData;
    [SerializeField]
    [Header("息遣い(対峙)の再生間隔")]
    private Vector2 m_voiceBreathFearInterval;
    [SerializeField]
    [Header("息遣い(対峙瀕死)")]
    private DataTable.AudioRandomPlayData m_voiceBreathFearDangerPlayData;
    [SerializeField]
    [Header("息遣い(対峙瀕死)の再生間隔")]
    private Vector2 m_voiceBreathFearDangerInterval;
    [SerializeField]
    [Header("息遣い(隠れ)")]
    private DataTable.AudioRandomPlayData m_voiceBreathHidePlayData;
    [SerializeField]
    [Header("息遣い(隠れ)の再生間隔")]
    private Vector2 m_voiceBreathHideInterval;
    /// <summary>
    /// Run breaths are started looping and only when not already playing; Update replaces or fades
    /// them when running stops.
    /// </summary>
    [SerializeField]
    [Header("走り息遣い(通常)")]
    private DataTable.AudioPlayData m_voiceBreathRunNormalPlayData;
    [SerializeField]
    [Header("走り息遣い(逃走)")]
    private DataTable.AudioPlayData m_voiceBreathRunChasePlayData;
    [SerializeField]
    [Header("走り息遣い(疲労)")]
    private DataTable.AudioPlayData m_voiceBreathRunTiredPlayData;
    [SerializeField]
    [Header("走り終了息遣い(通常)")]
    private DataTable.AudioRandomPlayData m_voiceBreathRunStopNormalPlayData;
    [SerializeField]
    [Header("走り終了息遣い(疲労)")]
    private DataTable.AudioRandomPlayData m_voiceBreathRunStopTiredPlayData;
    /// <summary>
    /// Played once when stamina reaches zero, unless breathing is suppressed through
    /// m_breathInactiveTimer.
    /// </summary>
    [SerializeField]
    [Header("走り強制終了息遣い")]
    private DataTable.AudioPlayData m_voiceBreathRunExhaustPlayData;
    [SerializeField]
    [Header("ボイス(回復)")]
    private DataTable.AudioRandomPlayData m_voiceRecoveryPlayData;
    [SerializeField]
    [Header("ボイス(小ダメージ)")]
    private DataTable.AudioRandomPlayData m_voiceLowDamagePlayData;
    [SerializeField]
    [Header("ボイス(大ダメージ)")]
    private DataTable.AudioRandomPlayData m_voiceHighDamagePlayData;
    [SerializeField]
    [Header("ボイス(掴まれ)")]
    private DataTable.AudioRandomPlayData m_voiceHoldPlayData;
    [SerializeField]
    [Header("ボイス(ダウン)")]
    private DataTable.AudioRandomPlayData m_voiceDownPlayData;
    [SerializeField]
    [Header("ボイス(ダウン起き上がり")]
    private DataTable.AudioRandomPlayData m_voiceStandupPlayData;
    [SerializeField]
    [Header("ボイス(死亡)")]
    private DataTable.AudioRandomPlayData m_voiceDeadPlayData;

    /// <summary>
    /// リバーブ設定.
    /// </summary>
    [SerializeField]
    [Header("瀕死用リバーブフィルター")]
    private AudioReverbFilter m_reverbFilter;
    /// <summary>
    /// Reverb level reached at zero health and set at once on death; below m_healthThreshold[0] the
    /// filter eases toward a fraction of it matching how far health has dropped.
    /// </summary>
    [SerializeField]
    [Header("瀕死時リバーブレベル")]
    private float m_reverbLevel;
    /// <summary>
    /// Largest change in reverbLevel per second passed to MoveTowards; fades after death or while
    /// filters are disabled use a tenth of it.
    /// </summary>
    [SerializeField]
    [Header("瀕死時リバーブ遷移速度")]
    private float m_reverbTransitSpeed;

    /// <summary>
    /// コンポーネント参照.
    /// </summary>
    private Transform m_transform;
    /// <summary>
    /// Moved every frame from Update; disabled around teleports because an enabled
    /// CharacterController overrides direct writes to the transform position.
    /// </summary>
    private CharacterController m_controller;
    /// <summary>
    /// Turning this off is part of the Unrecognised status; GetPlayerStatus reads it back.
    /// </summary>
    private Collider m_insightCollider;
    /// <summary>
    /// Toggled together with the controller by the CharacterController status and by noclip.
    /// </summary>
    private Collider m_blockCollider;
    /// <summary>
    /// Its enabled flag is the only invincibility state: disabled means invincible, as IsInvincible
    /// and GetPlayerStatus read it.
    /// </summary>
    private CapsuleCollider m_damageTrigger;
    private Animator m_animator;
    /// <summary>
    /// Found by tag in Start; its current target receives the Action button press in StateGrounded.
    /// </summary>
    private ActionTrigger m_actionTrigger;

    /// <summary>
    /// 移動情報.
    /// </summary>
    private Vector2 m_inputAxis;
    /// <summary>
    /// Camera-relative, flattened direction that is rewritten only while there is input, so after
    /// release the player keeps sliding along it while m_moveSpeed decays.
    /// </summary>
    private Vector3 m_moveDirection;
    /// <summary>
    /// Horizontal speed in units per second, eased toward the gait's MoveParam speed each grounded
    /// frame and toward zero by the brakes.
    /// </summary>
    private float m_moveSpeed;
    private float m_rotateSpeed;
    /// <summary>
    /// Downward speed in units per second, not an acceleration; FALL and the external states raise
    /// it each frame and Update subtracts m_gravity * deltaTime from the move.
    /// </summary>
    private float m_gravity;
    /// <summary>
    /// Seconds since entering FALL; compared with m_landOccurAirTime on touchdown.
    /// </summary>
    private float m_airTime;
    /// <summary>
    /// Set while a blow-off or throw sequence moves the player itself; Update skips its own
    /// controller moves so the state handler's moves are the only ones.
    /// </summary>
    private bool m_isExternal;
    private bool m_isRun;
    private bool m_isCrouch;
    /// <summary>
    /// Last crouch value passed to _SetCrouch; the grounded handler compares against it so the head
    /// tween and collider change run once per change instead of every frame.
    /// </summary>
    private bool m_isCrouchBefore;
    /// <summary>
    /// Set through ChangePlayerStatus with ForceCrouch; overrides crouch input and blocks running
    /// each grounded frame.
    /// </summary>
    private bool m_isCrouchForce;
    /// <summary>
    /// Set when stamina hits zero and cleared only when PlayerData.IsTired() turns false; while
    /// set, running is refused, stamina regenerates at half speed and the tired screen effect fades
    /// out.
    /// </summary>
    private bool m_isExhausted;
    /// <summary>
    /// Last position where the player stood grounded with control; _RecoveryPosition returns there
    /// after a fall below RECOVERY_HEIGHT.
    /// </summary>
    private Vector3 m_recoveryPos;
    /// <summary>
    /// Refreshed in FixedUpdate; GetGroundNormal returns it only while grounded.
    /// </summary>
    private Vector3 m_groundNormal = Vector3.up;
    private RaycastHit m_raycastHit;
    private RaycastHit m_raycastHitGround;

    /// <summary>
    /// ゲーム用情報.
    /// </summary>
    private GroundMoveState m_groundMoveState;
    /// <summary>
    /// While true, _SetGroundMoveState ignores the handlers so an externally forced value stays in
    /// place.
    /// </summary>
    private bool m_groundMoveStateForcedFlag;
    /// <summary>
    /// Sub-step counter for the staged states (Dead, BlowOff, ExternalThrowStandup); tween
    /// callbacks also increment it, so some values have no case and just wait for a callback.
    /// </summary>
    private int m_stateId;
    /// <summary>
    /// Seconds counter shared by several states; each one resets it on entry or at the sub-step
    /// that starts timing.
    /// </summary>
    private float m_timer;
    /// <summary>
    /// Head local y at Start, treated as the standing height for crouch and stand-up tweens.
    /// </summary>
    private float m_headHeight;
    /// <summary>
    /// Stored by the killing ApplyDamage call and applied as an impulse to the ragdoll body in
    /// StateDead.
    /// </summary>
    private Vector3 m_knockbackDir;
    private Vector3 m_blowOffDir;
    /// <summary>
    /// Countdown to natural health regeneration: set after a survived hit, negative means idle, and
    /// the frame it crosses zero starts the "HealthRecovery" tween once.
    /// </summary>
    private float m_recoveryTimer;
    /// <summary>
    /// Non-null from _UseRecoveryItem until the instantiated pill object is destroyed; blocks a
    /// second use and drives IsItemRecovery and GetRecoveryStatus.
    /// </summary>
    private GameObject m_pillsObj;
    /// <summary>
    /// Set by Recovery; while set and no event runs, Update adds a full bar of health and stamina
    /// per second until m_itemRecoveryTimer drops below zero.
    /// </summary>
    private bool m_itemRecoveryFlag;
    private float m_itemRecoveryTimer;
    private bool m_flashlightFlag;
    private FlashLightController m_flashLightController;
    /// <summary>
    /// A flashlight toggle requested while the old instance is still being destroyed; the state
    /// handlers retry it every frame until it goes through.
    /// </summary>
    private bool m_reserveTurnFlashLight;
    /// <summary>
    /// Frames left after _TurnOffFlashLightEnd before a new flashlight may be created; Update
    /// counts it down.
    /// </summary>
    private int m_flashLightDestroyFrameCount;
    /// <summary>
    /// Picture slot for the next damage splash; cycles 25 to 29, so at most five splashes show at
    /// once and the sixth reuses the oldest slot.
    /// </summary>
    private int m_damagePictureId;
    /// <summary>
    /// Running phase of the overlay's sine blink; advances faster as health falls.
    /// </summary>
    private float m_damageOverlayTimer;
    /// <summary>
    /// Countdown to the next heartbeat, rumble or blur pulse in _UpdateScreenEffect; exhaustion
    /// sets it to 2.5 to hold off the first pulse.
    /// </summary>
    private float m_heartBeatTimer;
    /// <summary>
    /// Set by BeginExternalThrow and read when the throw lands and when deciding whether the
    /// stand-up follows.
    /// </summary>
    private bool m_throwInstantDeath;
    private float m_throwDamage;
    private Transform m_throwPlayerHead;
    private Transform m_throwEnemyHead;
    /// <summary>
    /// Set when a killing hit lands during EXTERNAL_THROW; StateDead then spawns the lying ragdoll
    /// with a random roll.
    /// </summary>
    private bool m_isLayDeath;
    /// <summary>
    /// Paces the rumble pulses during the hold.
    /// </summary>
    private float m_vibrationTimer;
    /// <summary>
    /// True during the grace period after standing up; any explicit Invincible status change clears
    /// it, so the timer cannot later switch the damage trigger back on by surprise.
    /// </summary>
    private bool m_isBlowOffInvincible;
    private float m_blowOffInvincibleTimer;
    /// <summary>
    /// Breathing is suppressed while this is zero or positive; Update counts it down only until it
    /// turns negative, so it stays negative until SetBreathInactiveTime sets a new duration.
    /// Starting at 0, the first Update makes it negative.
    /// </summary>
    private float m_breathInactiveTimer;
    /// <summary>
    /// Countdown to the next idle breath in StateGrounded; reset to a random interval each time one
    /// plays.
    /// </summary>
    private float m_breathTimer;
    /// <summary>
    /// Seconds of the current continuous run; decides whether stopping plays a winded breath.
    /// </summary>
    private float m_breathRunStopTimer;
    /// <summary>
    /// Index into the noclip speeds 0.5, 10 and 30 units per second; starts on 10.
    /// </summary>
    private int m_dbgNoClipSpeedId = 1;
    /// <summary>
    /// Set by MesRecoveryStamina; Update refills stamina at a full bar per second until full, even
    /// during events.
    /// </summary>
    private bool m_eventStaminaRecoveryFlag;
    /// <summary>
    /// When set, the tired screen effect is fed max stamina so it shows nothing.
    /// </summary>
    private bool m_disableTiredScreenEffect;
    /// <summary>
    /// Lets the flashlight be toggled while general player control is locked, in GROUNDED and FALL.
    /// </summary>
    private bool m_isLightItemControlOnly;
    /// <summary>
    /// Once MesDisableAudioReverbFilter sets it, nothing here clears it, so low-health reverb stays
    /// off.
    /// </summary>
    private bool m_disableAudioFilter;

    /// <summary>
    /// 定数.
    /// </summary>
    private const int PILLS_ITEM_ID = 2;
    /// <summary>
    /// These ids index the PlayerData item, switch and variable tables, so each must match the
    /// entry the rest of the game uses for that purpose.
    /// </summary>
    private const int FLASH_LIGHT_ITEM_ID = 5;
    private const int FLASH_LIGHT_SWITCH_ID = 16;
    private const int HIDE_SWITCH_ID = 17;
    private const int CHASE_SWITCH_ID = 1;
    private const int EXPLORE_SWITCH_ID = 10;
    private const int EXPLORE_BGM_SWITCH_ID = 273;
    private const int TENSION_BGM_COUNT_VARIABLE_ID = 38;
    private const int BLOW_OFF_SWITCH_ID = 525;
    private const int TALISMAN_SWITCH_ID = 20;
    /// <summary>
    /// World y below which Update teleports the player back to m_recoveryPos.
    /// </summary>
    private const float RECOVERY_HEIGHT = -100;
    /// <summary>
    /// Runs at least this many seconds long make stopping play the winded breath instead of a fade.
    /// </summary>
    private const float RUN_STOP_BREATH_PLAY_TIME = 4;
    /// <summary>
    /// Used twice: a stamina ratio at or below it makes stopping a run play the winded breath, and
    /// Update also compares m_itemRecoveryTimer against it, so the recovery voice plays about 0.3
    /// seconds after Recovery starts its one-second timer.
    /// </summary>
    private const float RUN_STOP_BREATH_PLAY_STAMINA_RATIO = 0.7f;
    private const int EGG_USE_SWITCH_ID = 24;
    private const float EGG_DAMAGE_REDUCTION_RATE = 0.05f;

    /// <summary>
    /// Awake.
    /// </summary>
    private void Awake()
    {
		// Entries must follow EState order since every lookup uses (int)EState.
		m_states = new TinyFsmState[] 
        {
        	new TinyFsmState(StateGrounded),
            new TinyFsmState(StateFall),
            new TinyFsmState(StateLanding),
            new TinyFsmState(StateDead),
            new TinyFsmState(StateBlowOff),
            new TinyFsmState(StateExternalThrowHold),
            new TinyFsmState(StateExternalThrow),
            new TinyFsmState(StateExternalThrowStandup),
            new TinyFsmState(StateDbgNoclip),
		};

        // The FSM is created here, in Awake, so it exists before Start and before any handler
        // needs it.
        m_fsmBehavior = (TinyFsmBehavior)gameObject.AddComponent(typeof(TinyFsmBehavior));
        if(m_fsmBehavior != null)
        {
            TinyFsmBehavior.Description desc = new TinyFsmBehavior.Description(this);
            // GROUNDED is the starting state; its ENTER sets base gravity and the IDLE gait.
            desc.m_initState = m_states[(int)EState.GROUNDED];
            m_fsmBehavior.SetUp(desc);
        }
    }

    /// <summary>
    /// Use this for initialization.
    /// </summary>
    private void Start()
    {
        // Lookups expect child objects "InsightBody", "BlockBody" and "DamageTrigger" and an
        // object tagged "ActionTrigger"; a missing one makes the GetComponent call on a null
        // result throw.
        m_transform = transform;
        m_controller = GetComponent<CharacterController>();
        m_insightCollider = m_transform.Find("InsightBody").GetComponent<Collider>();
        m_blockCollider = m_transform.Find("BlockBody").GetComponent<Collider>();
        m_damageTrigger = m_transform.Find("DamageTrigger").GetComponent<CapsuleCollider>();
        m_animator = GetComponent<Animator>();
        m_actionTrigger = GameObject.FindWithTag("ActionTrigger").GetComponent<ActionTrigger>();

        // Must follow the controller and damage trigger lookups, since ChangeColliderMode writes
        // to both.
        ChangeColliderMode(ColliderMode.STAND);

        // Registers this instance so other systems reach the player through TemporaryData.
        TemporaryData.Instance.m_playerControl = this;

        // Adds a full bar of stamina whenever the player is loaded.
        PlayerData.Instance.AddStamina(GameData.Instance.m_maxStamina);
        // Captured before any crouch tween moves the head, so it holds the standing height.
        m_headHeight = m_headTransform.localPosition.y;

        // Restores a flashlight that was on in saved data, skipping the draw animation.
        if(PlayerData.Instance.m_flashlightFlag == true)
        {
            TurnFlashLight(true, true);
        }

        // First slot of the 25 to 29 picture range that ApplyDamage cycles through.
        m_damagePictureId = 25;

        // Reverb starts off at level 0; _UpdateScreenEffect turns it on only below the health
        // threshold or on death.
        m_reverbFilter.enabled = false;
        m_reverbFilter.reverbLevel = 0;

        // The first idle breath waits for the explore interval when that switch is set, otherwise
        // for the neutral interval.
        if(PlayerData.Instance.m_switches[EXPLORE_SWITCH_ID] == true)
        {
            m_breathTimer = Random.Range(m_voiceBreathExploreInterval.x, m_voiceBreathExploreInterval.y);
        }
        else
        {
            m_breathTimer = Random.Range(m_voiceBreathNeutralInterval.x, m_voiceBreathNeutralInterval.y);
        }

        // This switch is cleared on every load of the player.
        PlayerData.Instance.m_switches[TALISMAN_SWITCH_ID] = false;
    }

    private void OnDestroy()
    {
        // The FSM is shut down and the reference cleared; ChangeState checks for null, so later
        // calls do nothing.
        if(m_fsmBehavior != null)
        {
            m_fsmBehavior.ShutDown();
            m_fsmBehavior = null;
        }

		// The health tween was made with DOTween.To and an id rather than on this object, so it is
		// killed by that id here.
		DOTween.Kill("HealthRecovery");
    }

    /// <summary>
    /// Update.
    /// </summary>
    private void Update()
    {
        // Runs every frame in every state; the state handlers only set the values consumed here.
        float deltaTime = Time.deltaTime;

        // The virtual camera supplies the view axes; without a camera the previous m_moveDirection
        // is kept.
        Transform cameraTransform = null;
        if(TemporaryData.Instance.m_mainCameraControl)
        {
            cameraTransform = TemporaryData.Instance.m_mainCameraControl.GetVirtualCamera().transform;
        }

        if(cameraTransform)
        {
            // Zero input leaves m_moveDirection unchanged, which is what lets the character coast
            // to a stop.
            if((Mathf.Approximately(m_inputAxis.x, 0.0f) == false)
            || (Mathf.Approximately(m_inputAxis.y, 0.0f) == false))
            {
                // Camera forward and right with y removed, weighted by the stick axes. Example:
                // camera facing down the z axis and input (1, 1) give (1, 0, 1), normalized before
                // use below.
                m_moveDirection = (m_inputAxis.y * Vector3.Scale(cameraTransform.forward, new Vector3(1.0f, 0.0f, 1.0f))) + (m_inputAxis.x * Vector3.Scale(cameraTransform.right, new Vector3(1.0f, 0.0f, 1.0f)));
            }
        }

        // Movement is skipped while the controller is off, during scene changes, while any tween
        // runs on the transform, and while an external sequence moves the player itself.
        if((m_controller.enabled == true)
        && (TemporaryData.Instance.m_isChangeScene == false)
        && (DOTween.IsTweening(m_transform) == false)
        && (m_isExternal == false))
        {
            // The zero check keeps normalized and LookRotation from receiving a zero vector.
            if(Vector3Extension.IsEqual(m_moveDirection, Vector3.zero) == false)
            {
                // This frame's horizontal step. Example: speed 4 and deltaTime 0.02 give a 0.08
                // unit step.
                Vector3 moveMove = m_moveDirection.normalized * (m_moveSpeed * deltaTime);
                // Probes from 0.01 above where the step lands; floor within m_fallStepHeight below
                // keeps normal gravity, so walking down small steps stays grounded. The probe runs
                // in every state that reaches here, so near floor it also resets m_gravity during
                // FALL.
                if(Physics.Raycast(m_transform.position + moveMove + (Vector3.up * 0.01f), Vector3.down, out m_raycastHit, m_fallStepHeight, m_groundCheckLayerMask) == true)
                {
                    m_gravity = m_baseGravity;
                }
                else if(m_controller.isGrounded == true)
                {
                    // No floor ahead while still grounded means the step leaves a ledge, and the
                    // edge gravity pulls the player over it; when neither case holds, m_gravity
                    // keeps the value the state set.
                    m_gravity = m_edgeGravity;
                }
                // Horizontal step and fall are combined in one Move so collision is resolved once.
                m_controller.Move(moveMove + (Vector3.down * (m_gravity * deltaTime)));

                // Turn rate scales with stick tilt, so small tilts turn slowly; m_rotateSpeed is 0
                // in FALL, which freezes facing in the air.
                float rotateAmount = Mathf.Clamp01(m_inputAxis.magnitude);
                if(Mathf.Approximately(rotateAmount, 0.0f) == false)
                {
                    Quaternion rotateFrom = Quaternion.LookRotation(m_moveDirection);
                	// Slerp by a per-frame fraction approaches the target exponentially. Example:
                	// rotate speed 10, full tilt and deltaTime 0.02 cover 20% of the remaining
                	// angle this frame.
                	m_transform.rotation = Quaternion.Slerp(m_transform.rotation, rotateFrom, m_rotateSpeed * rotateAmount * deltaTime);
                }
            }
            else
            {
            	// With no direction only gravity is applied, which keeps isGrounded current.
            	m_controller.Move(Vector3.down * (m_gravity * deltaTime));
            }
        }

        bool isEvent = TemporaryData.Instance.m_isEvent;
        // Natural regeneration: ApplyDamage sets a delay, and on the frame it crosses zero health
        // is tweened up to the next threshold.
        if(m_recoveryTimer >= 0.0f)
        {
            m_recoveryTimer -= deltaTime;
            if(m_recoveryTimer < 0.0f)
            {
                // Picks the first m_healthThreshold entry at or above current health, or max
                // health if none qualifies. Example: thresholds 30 and 60 with health 45 give 60,
                // so regeneration refills only to the next step.
                float hpThreshold = GameData.Instance.m_maxHealth;
                for(int i = 0; i < GameData.Instance.m_healthThreshold.Length; i++)
                {
                    if(PlayerData.Instance.m_health <= GameData.Instance.m_healthThreshold[i])
                    {
                        hpThreshold = GameData.Instance.m_healthThreshold[i];
                        break;
                    }
                }

		        DOTween.Kill("HealthRecovery");
                // Speed-based tween: the duration argument is a rate in health per second, scaled
                // by the difficulty's recovery multiplier; the id lets damage, pills and OnDestroy
                // kill it.
                DOTween.To(()=> PlayerData.Instance.m_health, x => PlayerData.Instance.m_health = x, hpThreshold, (GameData.Instance.m_healthRecoverySpeed * GameData.Instance.m_difficultyData[(int)PlayerData.Instance.m_difficulty].m_healthRecoverySpeedFix)).SetSpeedBased(true).SetId("HealthRecovery");
            }
        }
        else if(DOTween.IsTweening("HealthRecovery") == true)
        {
            // The second argument limits the check to playing tweens, so this pauses a running
            // tween when an event begins and resumes the paused one when it ends.
            if(DOTween.IsTweening("HealthRecovery", true) == true)
            {
                if(isEvent == true)
                {
                    DOTween.Pause("HealthRecovery");
                }
            }
            else
            {
                if(isEvent == false)
                {
                    DOTween.Play("HealthRecovery");
                }
            }
        }

        // Item recovery is frozen during events and resumes afterward.
        if((m_itemRecoveryFlag == true)
        && (isEvent == false))
        {
        	m_isExhausted = false;
		    // A full bar per second, so the one-second timer from Recovery refills both stats from
		    // empty.
		    PlayerData.Instance.AddHealth(GameData.Instance.m_maxHealth * deltaTime);
		    PlayerData.Instance.AddStamina(GameData.Instance.m_maxStamina * deltaTime);

            float oldTime = m_itemRecoveryTimer;
            m_itemRecoveryTimer -= deltaTime;

            // Fires on the frame the timer crosses 0.7 going down, about 0.3 seconds into
            // recovery, and is skipped during a chase.
            if((RUN_STOP_BREATH_PLAY_STAMINA_RATIO < oldTime) && (RUN_STOP_BREATH_PLAY_STAMINA_RATIO >= m_itemRecoveryTimer))
            {
                if(PlayerData.Instance.m_switches[CHASE_SWITCH_ID] == false)
                {
                    DataTable.AudioPlayData playData = m_voiceRecoveryPlayData.GetPlayData();
                    AudioManager.Instance.PlayVoice(playData.clip, playData.volume, playData.pitch, null, 4.0f, 32.0f, false, "Minato", AudioManager.AudioSourcePriorityType.Medium, false, false, 4);
                }
            }

            if(m_itemRecoveryTimer < 0.0f)
            {
                m_itemRecoveryFlag = false;
            }
        }

        // Gradual refill started by MesRecoveryStamina; it stops itself once stamina is full.
        if(m_eventStaminaRecoveryFlag == true)
        {
            PlayerData.Instance.AddStamina(GameData.Instance.m_maxStamina * deltaTime);
            if(PlayerData.Instance.IsFullStamina() == true)
            {
                m_eventStaminaRecoveryFlag = false;
            }
        }

        // Running on the ground drains stamina; with the difficulty's chase-only option it drains
        // only while the chase switch is set.
        if((m_fsmBehavior.GetCurrentState() == m_states[(int)EState.GROUNDED])
        && (m_isRun == true))
        {
            if((GameData.Instance.m_difficultyData[(int)PlayerData.Instance.m_difficulty].m_staminaDecreaseOnlyChase == false)
            || (PlayerData.Instance.m_switches[CHASE_SWITCH_ID] == true))
            {
                PlayerData.Instance.AddStamina(-GameData.Instance.m_staminaDecreaseSpeed * GameData.Instance.m_difficultyData[(int)PlayerData.Instance.m_difficulty].m_staminaDecreaseSpeedFix * deltaTime);
            }
        }
        else if((PlayerData.Instance.m_stamina < GameData.Instance.m_maxStamina) && (!isEvent))
        {
            // Exhaustion halves regeneration, lengthening the lockout; no regeneration happens
            // during events or while running on the ground.
            float rate = m_isExhausted ? 0.5f : 1;
            PlayerData.Instance.AddStamina(GameData.Instance.m_staminaRecoverySpeed * rate * GameData.Instance.m_difficultyData[(int)PlayerData.Instance.m_difficulty].m_staminaRecoverySpeedFix * deltaTime);
        }

        // Exhaustion ends only when stamina climbs out of the tired range, and then the bar is
        // filled to max at once.
        if((m_isExhausted == true) && (PlayerData.Instance.IsTired() == false))
        {
            m_isExhausted = false;
            PlayerData.Instance.AddStamina(GameData.Instance.m_maxStamina);
        }
        else if(Mathf.Approximately(PlayerData.Instance.m_stamina, 0.0f) == true)
        {
            // The one-shot exhausted gasp respects the breath suppression timer.
            if(m_breathInactiveTimer < 0.0f)
            {
                AudioManager.Instance.PlayVoice(m_voiceBreathRunExhaustPlayData.clip, m_voiceBreathRunExhaustPlayData.volume, m_voiceBreathRunExhaustPlayData.pitch, null, 4.0f, 32.0f, false, "Minato", AudioManager.AudioSourcePriorityType.Medium, false, false, 1);
            }

            // Applies on each frame stamina sits at zero, re-arming the heartbeat delay and blur;
            // once regeneration lifts stamina, only the exhausted flag remains.
            m_isExhausted = true;
            m_heartBeatTimer = 2.5f;
            VolumeController.Instance.OneShotBlur(8.0f, 1.0f, 1.0f, 0.5f, Ease.InBounce, Ease.InOutBounce, false);
            VolumeController.Instance.OneShotRadialBlur(0.1f, 1.0f, 1.0f, 0.5f, Ease.Linear, Ease.Linear, false);
        }

        // Grace period after standing up; when it runs out, the damage trigger is turned back on
        // through ChangePlayerStatus.
        if(m_isBlowOffInvincible == true)
        {
            m_blowOffInvincibleTimer -= deltaTime;
            if(m_blowOffInvincibleTimer <= 0.0f)
            {
                m_isBlowOffInvincible = false;

                ChangePlayerStatus(EventCommand_ChangePlayerStatus.StatusType.Invincible, false);
            }
        }

        // Health and stamina feedback is refreshed every frame, in every state.
        _UpdateScreenEffect();

        // Falling out of the level teleports the player back to the last grounded position.
        if(m_transform.position.y < RECOVERY_HEIGHT)
        {
            _RecoveryPosition();
        }

        // Counts down the two-frame wait after a flashlight is destroyed.
        if(m_flashLightDestroyFrameCount > 0)
        {
            m_flashLightDestroyFrameCount--;
        }

        // Stops at the first negative value, so a negative timer means breathing is allowed.
        if (m_breathInactiveTimer >= 0.0f)
            m_breathInactiveTimer -= deltaTime;

        // When running ends, a playing normal or chase run loop is followed by a winded breath
        // after long runs or at low stamina and otherwise faded out over 0.5 seconds; a tired run
        // loop always gets the tired stop breath.
        if(m_isRun == false)
        {
            if(AudioManager.Instance.IsPlayVoice(m_voiceBreathRunNormalPlayData.clip, null, "") == true
            || AudioManager.Instance.IsPlayVoice(m_voiceBreathRunChasePlayData.clip, null, "") == true)
            {
                if(m_breathRunStopTimer >= RUN_STOP_BREATH_PLAY_TIME || PlayerData.Instance.GetStaminaRatio() <= RUN_STOP_BREATH_PLAY_STAMINA_RATIO)
                {
                    DataTable.AudioPlayData playData = m_voiceBreathRunStopNormalPlayData.GetPlayData();
                    AudioManager.Instance.PlayVoice(playData.clip, playData.volume, playData.pitch, null, 4.0f, 32.0f, false, "Minato", AudioManager.AudioSourcePriorityType.Medium, false, false, 1);
                }
                else
                {
                    AudioManager.Instance.StopVoice(null, null, "Minato", 0.5f);
                }
            }
            else if(AudioManager.Instance.IsPlayVoice(m_voiceBreathRunTiredPlayData.clip, null, "") == true)
            {
                DataTable.AudioPlayData playData = m_voiceBreathRunStopTiredPlayData.GetPlayData();
                AudioManager.Instance.PlayVoice(playData.clip, playData.volume, playData.pitch, null, 4.0f, 32.0f, false, "Minato", AudioManager.AudioSourcePriorityType.Medium, false, false, 1);
            }

            // Reset on every non-running frame, so it measures only the current run.
            m_breathRunStopTimer = 0;
        }
        else
        {
            m_breathRunStopTimer += deltaTime;
        }

        // Priorities 0 and 1 are the ones this class gives to breathing, so events cut breathing
        // while leaving higher-priority lines playing.
        if(TemporaryData.Instance.m_isEvent == true)
        {
            int voicePriority = AudioManager.Instance.GetVoicePriority("Minato");
            if((0 <= voicePriority) && (voicePriority <= 1))
            {
                AudioManager.Instance.StopVoice(null, null, "Minato", 0.5f);
            }
        }
    }

    /// <summary>
    /// FixedUpdate.
    /// </summary>
    private void FixedUpdate()
    {
        // Sampled in the physics step: a 0.5 ray from 0.25 above the feet finds floor up to 0.25
        // below them; otherwise the normal falls back to straight up.
        if(m_controller.isGrounded == true)
        {
            if(Physics.Raycast(m_transform.position + (Vector3.up * 0.25f), Vector3.down, out m_raycastHitGround, 0.5f, m_groundCheckLayerMask) == true)
            {
                m_groundNormal = m_raycastHitGround.normal;
            }
            else
            {
                m_groundNormal = Vector3.up;
            }
        }
        else
        {
            m_groundNormal = Vector3.up;
        }
    }

    /// <summary>
    /// Forwards to the FSM and does nothing if it was never created or has been shut down.
    /// </summary>
    public void ChangeState(TinyFsmState nextState)
    {
        if(m_fsmBehavior != null)
        {
            m_fsmBehavior.ChangeState(nextState);
        }
    }

    /// <summary>
    /// Walking state: reads input, sets speed, turn rate and gait for Update, handles crouch,
    /// menus, action, pills and the flashlight, and drops into FALL once the controller loses
    /// ground.
    /// </summary>
    public TinyFsmState StateGrounded(TinyFsmEvent fsmEvent)
    {
        switch(fsmEvent.Signal)
        {
            case TinyFsmSignal.ENTER:
            {
                // Entering the ground state restores normal gravity, discarding the speed built up
                // while falling.
                m_gravity = m_baseGravity;

                _SetGroundMoveState(GroundMoveState.IDLE);

                break;
            }

            case TinyFsmSignal.EXIT:
            {
                // Leaving resets the gait so animations and footsteps do not keep the last one.
                _SetGroundMoveState(GroundMoveState.IDLE);

                break;
            }

            case TinyFsmSignal.UPDATE:
            {
                float deltaTime = fsmEvent.GetDeltaTime;

                // Input is read only while the game allows player control; otherwise the else
                // branch zeroes movement.
                if(TemporaryData.Instance.IsPlayerControllable() == true)
                {
                    // Saved on each controllable grounded frame as the return point for
                    // _RecoveryPosition.
                    m_recoveryPos = m_transform.position;

                    // Breath sounds are skipped while suppression is active.
                    if (m_breathInactiveTimer < 0.0f)
                    {
                        // Running plays a looping run breath chosen tired first, then chase, then
                        // normal; other gaits count down to periodic idle breaths.
                        if (m_isRun == true && m_isExhausted == false)
                        {
                            if (PlayerData.Instance.IsTired() == true)
                            {
                                if (AudioManager.Instance.IsPlayVoice(m_voiceBreathRunTiredPlayData.clip, null, "") == false)
                                {
                                    AudioManager.Instance.PlayVoice(m_voiceBreathRunTiredPlayData.clip, m_voiceBreathRunTiredPlayData.volume, m_voiceBreathRunTiredPlayData.pitch, null, 4.0f, 32.0f, true, "Minato", AudioManager.AudioSourcePriorityType.Medium, false, false, 1);
                                }
                            }
                            else if (PlayerData.Instance.m_switches[CHASE_SWITCH_ID] == true)
                            {
                                if (AudioManager.Instance.IsPlayVoice(m_voiceBreathRunChasePlayData.clip, null, "") == false)
                                {
                                    AudioManager.Instance.PlayVoice(m_voiceBreathRunChasePlayData.clip, m_voiceBreathRunChasePlayData.volume, m_voiceBreathRunChasePlayData.pitch, null, 4.0f, 32.0f, true, "Minato", AudioManager.AudioSourcePriorityType.Medium, false, false, 1);
                                }
                            }
                            else
                            {
                                if (AudioManager.Instance.IsPlayVoice(m_voiceBreathRunNormalPlayData.clip, null, "") == false)
                                {
                                    AudioManager.Instance.PlayVoice(m_voiceBreathRunNormalPlayData.clip, m_voiceBreathRunNormalPlayData.volume, m_voiceBreathRunNormalPlayData.pitch, null, 4.0f, 32.0f, true, "Minato", AudioManager.AudioSourcePriorityType.Medium, false, false, 1);
                                }
                            }
                        }
                        else
                        {
                            m_breathTimer -= deltaTime;
                            if (m_breathTimer < 0.0f)
                            {
                                // Idle breath in priority order: low health at or below the first
                                // threshold, then chase, then exploration, then neutral; each
                                // branch sets its own random wait before the next breath.
                                if (PlayerData.Instance.m_health <= GameData.Instance.m_healthThreshold[0])
                                {
                                    if (PlayerData.Instance.m_switches[CHASE_SWITCH_ID] == true)
                                    {
                                        m_breathTimer = Random.Range(m_voiceBreathFearDangerInterval.x, m_voiceBreathFearDangerInterval.y);
                                        DataTable.AudioPlayData playData = m_voiceBreathFearDangerPlayData.GetPlayData();
                                        AudioManager.Instance.PlayVoice(playData.clip, playData.volume, playData.pitch, null, 4.0f, 32.0f, false, "Minato", AudioManager.AudioSourcePriorityType.Medium, false, false, 0);
                                    }
                                    else
                                    {
                                        m_breathTimer = Random.Range(m_voiceBreathDangerInterval.x, m_voiceBreathDangerInterval.y);
                                        DataTable.AudioPlayData playData = m_voiceBreathDangerPlayData.GetPlayData();
                                        AudioManager.Instance.PlayVoice(playData.clip, playData.volume, playData.pitch, null, 4.0f, 32.0f, false, "Minato", AudioManager.AudioSourcePriorityType.Medium, false, false, 0);
                                    }
                                }
                                else if (PlayerData.Instance.m_switches[CHASE_SWITCH_ID] == true)
                                {
                                    // During a chase the hide switch wins over crouching, which
                                    // wins over the plain fear breath.
                                    if (PlayerData.Instance.m_switches[HIDE_SWITCH_ID] == true)
                                    {
                                        m_breathTimer = Random.Range(m_voiceBreathHideInterval.x, m_voiceBreathHideInterval.y);
                                        DataTable.AudioPlayData playData = m_voiceBreathHidePlayData.GetPlayData();
                                        AudioManager.Instance.PlayVoice(playData.clip, playData.volume, playData.pitch, null, 4.0f, 32.0f, false, "Minato", AudioManager.AudioSourcePriorityType.Medium, false, false, 0);
                                    }
                                    else if (m_isCrouch == true)
                                    {
                                        m_breathTimer = Random.Range(m_voiceBreathTensionInterval.x, m_voiceBreathTensionInterval.y);
                                        DataTable.AudioPlayData playData = m_voiceBreathTensionPlayData.GetPlayData();
                                        AudioManager.Instance.PlayVoice(playData.clip, playData.volume, playData.pitch, null, 4.0f, 32.0f, false, "Minato", AudioManager.AudioSourcePriorityType.Medium, false, false, 0);
                                    }
                                    else
                                    {
                                        m_breathTimer = Random.Range(m_voiceBreathFearInterval.x, m_voiceBreathFearInterval.y);
                                        DataTable.AudioPlayData playData = m_voiceBreathFearPlayData.GetPlayData();
                                        AudioManager.Instance.PlayVoice(playData.clip, playData.volume, playData.pitch, null, 4.0f, 32.0f, false, "Minato", AudioManager.AudioSourcePriorityType.Medium, false, false, 0);
                                    }
                                }
                                else if (PlayerData.Instance.m_switches[EXPLORE_SWITCH_ID] == true)
                                {
                                    // In exploration with that BGM switch on and a positive
                                    // tension counter, hide or tension breaths replace the normal
                                    // explore breath.
                                    if (PlayerData.Instance.m_switches[EXPLORE_BGM_SWITCH_ID] == true && PlayerData.Instance.m_variables_int[TENSION_BGM_COUNT_VARIABLE_ID] > 0)
                                    {
                                        if (PlayerData.Instance.m_switches[HIDE_SWITCH_ID] == true)
                                        {
                                            m_breathTimer = Random.Range(m_voiceBreathHideInterval.x, m_voiceBreathHideInterval.y);
                                            DataTable.AudioPlayData playData = m_voiceBreathHidePlayData.GetPlayData();
                                            AudioManager.Instance.PlayVoice(playData.clip, playData.volume, playData.pitch, null, 4.0f, 32.0f, false, "Minato", AudioManager.AudioSourcePriorityType.Medium, false, false, 0);
                                        }
                                        else
                                        {
                                            m_breathTimer = Random.Range(m_voiceBreathTensionInterval.x, m_voiceBreathTensionInterval.y);
                                            DataTable.AudioPlayData playData = m_voiceBreathTensionPlayData.GetPlayData();
                                            AudioManager.Instance.PlayVoice(playData.clip, playData.volume, playData.pitch, null, 4.0f, 32.0f, false, "Minato", AudioManager.AudioSourcePriorityType.Medium, false, false, 0);
                                        }
                                    }
                                    else
                                    {
                                        m_breathTimer = Random.Range(m_voiceBreathExploreInterval.x, m_voiceBreathExploreInterval.y);
                                        DataTable.AudioPlayData playData = m_voiceBreathExplorePlayData.GetPlayData();
                                        AudioManager.Instance.PlayVoice(playData.clip, playData.volume, playData.pitch, null, 4.0f, 32.0f, false, "Minato", AudioManager.AudioSourcePriorityType.Medium, false, false, 0);
                                    }
                                }
                                else
                                {
                                    // Default breath when no condition switch applies.
                                    m_breathTimer = Random.Range(m_voiceBreathNeutralInterval.x, m_voiceBreathNeutralInterval.y);
                                    DataTable.AudioPlayData playData = m_voiceBreathNeutralPlayData.GetPlayData();
                                    AudioManager.Instance.PlayVoice(playData.clip, playData.volume, playData.pitch, null, 4.0f, 32.0f, false, "Minato", AudioManager.AudioSourcePriorityType.Medium, false, false, 0);
                                }
                            }
                        }
                    }

                    // Move input is cleared when moving is not allowed, even if other controls
                    // still work.
                    if(TemporaryData.Instance.IsCanMove() == true)
                    {
                        m_inputAxis = NsInputManager.Instance.GetAxis2D("MoveHorizontal", "MoveVertical");
                    }
                    else
                    {
                        m_inputAxis = Vector2.zero;
                    }

                    // Running needs permission and no exhaustion; otherwise it is forced off.
                    if((TemporaryData.Instance.IsCanRun() == true) && (m_isExhausted == false))
                    {
                        // Toggle mode flips on press; hold mode follows the button every frame.
                        if(OptionData.Instance.m_runInputType == OptionData.RunInputType.TOGGLE)
                        {
			                if(NsInputManager.Instance.GetButtonDown("Run") == true)
                            {
                                m_isRun = !m_isRun;

                                // Starting to run while crouched stands up only with headroom;
                                // otherwise the run request is dropped.
                                if((m_isRun == true) && (m_isCrouch == true))
                                {
                                    if(_IsCanStand() == true)
                                    {
                                        m_isCrouch = false;
                                    }
                                    else
                                    {
                                        m_isRun = false;
                                    }
                                }
                            }
                        }
                        else
                        {
			                // Same headroom rule as toggle mode, applied on each frame the button
			                // is held.
			                m_isRun = NsInputManager.Instance.GetButton("Run");
                            if((m_isRun == true) && (m_isCrouch == true))
                            {
                                if(_IsCanStand() == true)
                                {
                                    m_isCrouch = false;
                                }
                                else
                                {
                                    m_isRun = false;
                                }
                            }
                        }
                    }
                    else
                    {
                        m_isRun = false;
                    }

                    // When crouching is not allowed, crouch is cleared without a headroom check.
                    if(TemporaryData.Instance.IsCanCrouch() == true)
                    {
                        if(OptionData.Instance.m_crouchInputType == OptionData.CrouchInputType.TOGGLE)
                        {
			                if(NsInputManager.Instance.GetButtonDown("Crouch") == true)
                            {
                                // _IsCanStand returns true when not crouching, so entering crouch
                                // is always allowed while leaving it needs headroom.
                                if(_IsCanStand() == true)
                                {
                                    m_isCrouch = !m_isCrouch;
                                }

                                if((m_isRun == true) && (m_isCrouch == true))
                                {
                                    m_isRun = false;
                                }
                            }
                        }
                        else
                        {
                            // In hold mode, releasing the button under a low ceiling keeps the
                            // player crouched until there is room.
                            if(_IsCanStand() == true)
                            {
			                    m_isCrouch = NsInputManager.Instance.GetButton("Crouch");
                            }

                            // Crouching cancels running in either mode.
                            if((m_isRun == true) && (m_isCrouch == true))
                            {
                                m_isRun = false;
                            }
                        }
                    }
                    else
                    {
                        m_isCrouch = false;
                    }

                    // Forced crouch is applied after input so it always wins.
                    if(m_isCrouchForce == true)
                    {
                        m_isCrouch = true;
                        m_isRun = false;
                    }

                    // Only one of these buttons is handled per frame because of the else-if chain,
                    // in the order listed.
                    if(NsInputManager.Instance.GetButtonDown("Menu") == true)
                    {
                        UIMenu.Instance.Show((int)UIMenu.MenuCategory.Inventory);
                    }
                    else if(NsInputManager.Instance.GetButtonDown("Map") == true)
                    {
                        UIMenu.Instance.Show((int)UIMenu.MenuCategory.Map);
                    }
                    else if(NsInputManager.Instance.GetButtonDown("File") == true)
                    {
                        UIMenu.Instance.Show((int)UIMenu.MenuCategory.File);
                    }
                    else if(NsInputManager.Instance.GetButtonDown("Action") == true)
                    {
                        // Action is ignored during events or when nothing is targeted.
                        if ((TemporaryData.Instance.m_isEvent == false) && (m_actionTrigger.GetCurrentTarget() != null))
                        {
                            m_actionTrigger.GetCurrentTarget().ExecuteEventFromAction();
                        }
                    }
                    else if(NsInputManager.Instance.GetButtonDown("Recovery") == true)
                    {
                        // A pill needs no recovery in progress, no pill object already shown, at
                        // least one pill owned, and the camera not looking back.
                        if((m_itemRecoveryFlag == false)
                        && (m_pillsObj == null)
                        && (PlayerData.Instance.HaveItem(PILLS_ITEM_ID) == true)
                        && (TemporaryData.Instance.m_mainCameraControl.IsLookBack() == false))
                        {
                            // With health and stamina both full the buzzer plays and no pill is
                            // spent.
                            if((PlayerData.Instance.IsFullHealth() == false) || (PlayerData.Instance.IsFullStamina() == false))
                            {
                                _UseRecoveryItem();
                            }
                            else
                            {
                                AudioManager.Instance.PlayPresetSe(AudioManager.PresetSeType.Buzzer);
                            }
                        }
                    }
                    else if((NsInputManager.Instance.GetButtonDown("FlashLight") == true) || (m_reserveTurnFlashLight == true))
                    {
                        // The toggle needs permission and the item; if the old instance is still
                        // being destroyed the request is kept in m_reserveTurnFlashLight, and
                        // since this branch also runs while that flag is set, it is retried next
                        // frame.
                        if((TemporaryData.Instance.IsCanLightItem() == true) && (PlayerData.Instance.HaveItem(FLASH_LIGHT_ITEM_ID) == true))
                        {
                            if(m_flashLightDestroyFrameCount > 0)
                            {
                                m_reserveTurnFlashLight = true;
                            }
                            else
                            {
                                TurnFlashLight(!m_flashlightFlag, false);
                            }
                        }
                    }
                }
                else
                {
                    // With control locked: stop movement and running, keep forced crouch, and
                    // clear crouch only where crouching is not allowed.
                    m_inputAxis = Vector2.zero;
                    m_isRun = false;
                    if(m_isCrouchForce == true)
                    {
                        m_isCrouch = true;
                    }
                    else
                    {
                        if(TemporaryData.Instance.IsCanCrouch() == false)
                        {
                            m_isCrouch = false;
                        }
                    }

                    // LightItemControlOnly still lets the flashlight be toggled during a control
                    // lock.
                    if(m_isLightItemControlOnly == true)
                    {
                        if((NsInputManager.Instance.GetButtonDown("FlashLight") == true) || (m_reserveTurnFlashLight == true))
                        {
                            if((TemporaryData.Instance.IsCanLightItem() == true) && (PlayerData.Instance.HaveItem(FLASH_LIGHT_ITEM_ID) == true))
                            {
                                if(m_flashLightDestroyFrameCount > 0)
                                {
                                    m_reserveTurnFlashLight = true;
                                }
                                else
                                {
                                    TurnFlashLight(!m_flashlightFlag, false);
                                }
                            }
                        }
                    }
                }

                // With input a gait is chosen; without it the player brakes.
                if((Mathf.Approximately(m_inputAxis.x, 0.0f) == false)
                || (Mathf.Approximately(m_inputAxis.y, 0.0f) == false))
                {
                    if(m_isRun == true)
                    {
                        // Backward input (negative vertical axis) cancels running.
                        if(m_inputAxis.y < 0.0f)
                        {
                            m_isRun = false;
                        }
                    }

                    if(m_isRun == true)
                    {
                        if(PlayerData.Instance.IsTired() == true)
                        {
                            // Each gait eases speed toward its target with Lerp. Example: current
                            // 2, target 4, acceleration 5 and deltaTime 0.02 give 2 + (4 - 2) x
                            // 0.1 = 2.2 this frame.
                            m_moveSpeed = Mathf.Lerp(m_moveSpeed, m_tiredRunParam.m_speed, m_tiredRunParam.m_acceleration * deltaTime);
                            m_rotateSpeed = m_tiredRunParam.m_rotateSpeed;
                            _SetGroundMoveState(GroundMoveState.TIRED_RUN);
                        }
                        else
                        {
                            m_moveSpeed = Mathf.Lerp(m_moveSpeed, m_runParam.m_speed, m_runParam.m_acceleration * deltaTime);
                            m_rotateSpeed = m_runParam.m_rotateSpeed;
                            _SetGroundMoveState(GroundMoveState.RUN);
                        }
                    }
                    else if(m_isCrouch == true)
                    {
                        // Crouching is tested after running; the two were already made exclusive
                        // above.
                        m_moveSpeed = Mathf.Lerp(m_moveSpeed, m_crouchParam.m_speed, m_crouchParam.m_acceleration * deltaTime);
                        m_rotateSpeed = m_crouchParam.m_rotateSpeed;
                        _SetGroundMoveState(GroundMoveState.CROUCH_WALK);
                    }
                    else if(PlayerData.Instance.IsTired() == true)
                    {
                        m_moveSpeed = Mathf.Lerp(m_moveSpeed, m_tiredWalkParam.m_speed, m_tiredWalkParam.m_acceleration * deltaTime);
                        m_rotateSpeed = m_tiredWalkParam.m_rotateSpeed;
                        _SetGroundMoveState(GroundMoveState.TIRED_WALK);
                    }
                    else
                    {
                        m_moveSpeed = Mathf.Lerp(m_moveSpeed, m_walkParam.m_speed, m_walkParam.m_acceleration * deltaTime);
                        m_rotateSpeed = m_walkParam.m_rotateSpeed;
                        _SetGroundMoveState(GroundMoveState.WALK);
                    }
                }
                else
                {
                    // In toggle mode releasing the stick also ends the run, so the next move
                    // starts as a walk.
                    if(OptionData.Instance.m_runInputType == OptionData.RunInputType.TOGGLE)
                    {
                        m_isRun  = false;
                    }

                    // The brake eases speed to zero; Update keeps moving along the last direction
                    // until it arrives.
                    m_moveSpeed = Mathf.Lerp(m_moveSpeed, 0.0f, m_groundBrake * deltaTime);

                    if (m_isCrouch == true)
                    {
                        _SetGroundMoveState(GroundMoveState.CROUCH_IDLE);
                    }
                    else if(PlayerData.Instance.IsTired() == true)
                    {
                        _SetGroundMoveState(GroundMoveState.TIRED_IDLE);
                    }
                    else
                    {
                        _SetGroundMoveState(GroundMoveState.IDLE);
                    }
                }

                // Crouch changes are applied once, on the change, through the head tween and
                // collider resize.
                if(m_isCrouch != m_isCrouchBefore)
                {
                    m_isCrouchBefore = m_isCrouch;
                    _SetCrouch(m_isCrouch);
                }

                // Scene changes are excluded so teleports during loading do not start a fall.
                if((m_controller.isGrounded == false) && (TemporaryData.Instance.m_isChangeScene == false))
                {
                    ChangeState(m_states[(int)EState.FALL]);
                }
                break;
            }
        }

        return TinyFsmState.End();
    }

    /// <summary>
    /// Airborne state: builds fall speed, brakes horizontal drift, still allows menus, pills and
    /// the flashlight, and on touchdown plays a landing dip scaled by air time before returning to
    /// GROUNDED.
    /// </summary>
    public TinyFsmState StateFall(TinyFsmEvent fsmEvent)
    {
        switch(fsmEvent.Signal)
        {
            case TinyFsmSignal.ENTER:
            {
                // A zero turn rate stops Update from rotating the player in the air.
                m_rotateSpeed = 0.0f;

                // Fall speed restarts from zero and grows each frame.
                m_gravity = 0.0f;
                m_airTime = 0.0f;

                break;
            }

            case TinyFsmSignal.EXIT:
            {
                m_airTime = 0.0f;

                break;
            }

            case TinyFsmSignal.UPDATE:
            {
                // Physics.gravity.y is negative, so this raises the downward speed. Example: with
                // the default -9.81 and 0.5 seconds in the air, m_gravity is about 4.9 units per
                // second.
                m_gravity -= Physics.gravity.y * fsmEvent.GetDeltaTime;
                m_airTime += fsmEvent.GetDeltaTime;
                
                // Horizontal speed decays by the air brake while the direction stays as it was
                // when leaving the ground.
                m_moveSpeed = Mathf.Lerp(m_moveSpeed, 0.0f, m_airBrake * fsmEvent.GetDeltaTime);

                // In the air neither the Action button nor move input is read.
                if(TemporaryData.Instance.IsPlayerControllable() == true)
                {
                    if(NsInputManager.Instance.GetButtonDown("Menu") == true)
                    {
                        UIMenu.Instance.Show((int)UIMenu.MenuCategory.Inventory);
                    }
                    else if(NsInputManager.Instance.GetButtonDown("Map") == true)
                    {
                        UIMenu.Instance.Show((int)UIMenu.MenuCategory.Map);
                    }
                    else if(NsInputManager.Instance.GetButtonDown("File") == true)
                    {
                        UIMenu.Instance.Show((int)UIMenu.MenuCategory.File);
                    }
                    else if(NsInputManager.Instance.GetButtonDown("Recovery") == true)
                    {
                        // Same pill rules as on the ground, but nothing plays when no pill is
                        // needed.
                        if((m_itemRecoveryFlag == false)
                        && (m_pillsObj == null)
                        && (PlayerData.Instance.HaveItem(PILLS_ITEM_ID) == true)
                        && ((PlayerData.Instance.IsFullHealth() == false) || (PlayerData.Instance.IsFullStamina() == false))
                        && (TemporaryData.Instance.m_mainCameraControl.IsLookBack() == false))
                        {
                            _UseRecoveryItem();
                        }
                    }
                    else if((NsInputManager.Instance.GetButtonDown("FlashLight") == true) || (m_reserveTurnFlashLight == true))
                    {
                        if((TemporaryData.Instance.IsCanLightItem() == true) && (PlayerData.Instance.HaveItem(FLASH_LIGHT_ITEM_ID) == true))
                        {
                            if(m_flashLightDestroyFrameCount > 0)
                            {
                                m_reserveTurnFlashLight = true;
                            }
                            else
                            {
                                TurnFlashLight(!m_flashlightFlag, false);
                            }
                        }
                    }

                }
                else
                {
                    if(m_isLightItemControlOnly == true)
                    {
                        if((NsInputManager.Instance.GetButtonDown("FlashLight") == true) || (m_reserveTurnFlashLight == true))
                        {
                            if((TemporaryData.Instance.IsCanLightItem() == true) && (PlayerData.Instance.HaveItem(FLASH_LIGHT_ITEM_ID) == true))
                            {
                                if(m_flashLightDestroyFrameCount > 0)
                                {
                                    m_reserveTurnFlashLight = true;
                                }
                                else
                                {
                                    TurnFlashLight(!m_flashlightFlag, false);
                                }
                            }
                        }
                    }
                }

                // Short falls return to GROUNDED quietly; longer ones play the landing effects
                // first.
                if(m_controller.isGrounded == true)
                {
                    if (m_airTime > m_landOccurAirTime.x)
                    {
                        // ratio is only used as Lerp t below, and Mathf.Lerp clamps t to 0..1, so
                        // the effects stop growing past m_landOccurAirTime.y.
                        float ratio = MathExtension.Percentile(m_airTime, m_landOccurAirTime.x, m_landOccurAirTime.y);

                        m_inputAxis = Vector2.zero;
                        // Landing keeps 80% of speed after the shortest qualifying fall and 50%
                        // after the longest; input is cleared for this frame.
                        m_moveSpeed *= Mathf.Lerp(0.8f, 0.5f, ratio);
                        // Longer falls give a louder, differently pitched landing sound heard up
                        // to 6 units away instead of 2.
                        AudioManager.Instance.PlaySe(m_landAudioPlayData.clip, Mathf.Lerp(m_landAudioPlayData.volumeRange.x, m_landAudioPlayData.volumeRange.y, ratio), Mathf.Lerp(m_landAudioPlayData.pitchRange.x, m_landAudioPlayData.pitchRange.y, ratio), m_transform, 2.0f, Mathf.Lerp(2.0f, 6.0f, ratio), false, "", AudioManager.AudioSourcePriorityType.Medium, true);

                        // The graphic parent dips then springs back; DOKill first so a new landing
                        // does not fight a dip still running.
                        m_graphicTransform.DOKill();
                        Sequence sequence = DOTween.Sequence();
                        sequence.Append(m_graphicTransform.DOLocalMoveY(Mathf.Lerp(-0.1f, -0.2f, ratio), 0.2f).SetEase(Ease.OutQuad));
                        sequence.Append(m_graphicTransform.DOLocalMoveY(0.0f, 0.5f).SetEase(Ease.OutBack));
                    }

                    ChangeState(m_states[(int)EState.GROUNDED]);
                }
                break;
           }
        }

        return TinyFsmState.End();
    }

    /// <summary>
    /// Sets base gravity and hands over to GROUNDED on its first update.
    /// </summary>
    public TinyFsmState StateLanding(TinyFsmEvent fsmEvent)
    {
        switch(fsmEvent.Signal)
        {
            case TinyFsmSignal.ENTER:
            {
                m_gravity = m_baseGravity;
                break;
            }

            case TinyFsmSignal.UPDATE:
            {
                ChangeState(m_states[(int)EState.GROUNDED]);

                break;
            }

            case TinyFsmSignal.EXIT:
            {
                break;
            }
        }

        return TinyFsmState.End();
    }

    /// <summary>
    /// Death: ENTER plays the death voice, shows game over, shakes and locks the camera and turns
    /// off every collider and the camera controller; the first UPDATE spawns blood and a ragdoll.
    /// </summary>
    public TinyFsmState StateDead(TinyFsmEvent fsmEvent)
    {
        switch(fsmEvent.Signal)
        {
            case TinyFsmSignal.ENTER:
            {
                DataTable.AudioPlayData playData = m_voiceDeadPlayData.GetPlayData();
                AudioManager.Instance.PlayVoice(playData.clip, playData.volume, playData.pitch, null, 4.0f, 32.0f, false, "Minato", AudioManager.AudioSourcePriorityType.Medium, false, false, 6);

                // Sub-step 0 makes the ragdoll spawn exactly once, on the first update.
                m_stateId = 0;
                UIGameOver.Instance.Show();

                DataTable.ShakeParam posParam = GameData.Instance.m_deadCameraShakePos;
                DataTable.ShakeParam rotParam = GameData.Instance.m_deadCameraShakeRot;
                TemporaryData.Instance.m_mainCameraControl.ShakeCameraPosition(posParam.duration, posParam.strength, posParam.vibrato, false);
                TemporaryData.Instance.m_mainCameraControl.ShakeCameraRotation(rotParam.duration, rotParam.strength, rotParam.vibrato, false);
                // Player and camera control are both locked; nothing in this state releases them.
                TemporaryData.Instance.SetControlLock(TemporaryData.ControlLockType.PLAYER);
                TemporaryData.Instance.SetControlLock(TemporaryData.ControlLockType.CAMERA);

                // With the controller off, Update stops moving the player.
                m_controller.enabled = false;
                m_insightCollider.enabled = false;
                m_blockCollider.enabled = false;
                m_damageTrigger.enabled = false;
                TemporaryData.Instance.m_mainCameraControl.enabled = false;

                if(m_flashLightController != null)
                {
                    m_flashLightController.Dead();
                }

                // Reverb jumps to its full level at once; after death _UpdateScreenEffect only
                // fades it down slowly.
                if(m_reverbFilter.enabled == false)
                {
                    m_reverbFilter.enabled = true;
                }
                m_reverbFilter.reverbLevel = m_reverbLevel;

                break;
            }

            case TinyFsmSignal.UPDATE:
            {
                if(m_stateId == 0)
                {
                    Transform cameraTransform = TemporaryData.Instance.m_mainCameraControl.transform;
                    // Blood is placed within 0.1 of the camera in its plane, with a random yaw.
                    Vector3 pos = cameraTransform.position + (cameraTransform.up * Random.Range(-0.1f, 0.1f)) + (cameraTransform.right * Random.Range(-0.1f, 0.1f));
                    Vector3 rot = new Vector3(0.0f, Random.Range(-180.0f, 180.0f), 0.0f);
                    EffectController effectControl = EffectManager.Instance.PlayEffect(17, pos, Quaternion.Euler(rot), DataTable.TimeType.GameTime);
                    // The blood uses the player's feet height as its ground level.
                    effectControl.gameObject.GetComponent<BFX_BloodSettings>().GroundHeight = m_transform.position.y;

                    // The ragdoll spawns at the player's position facing the camera's yaw; the
                    // lying variant also gets a random roll of up to 15 degrees either way.
                    GameObject ragDoll = Instantiate(m_isLayDeath == true ? m_deadDollLayPrefab : m_deadDollPrefab, m_transform.position, Quaternion.Euler(0.0f, TemporaryData.Instance.m_mainCameraControl.transform.eulerAngles.y, (m_isLayDeath == true ? Random.Range(-15.0f, 15.0f) : 0.0f)));
                    Transform head = ragDoll.transform.Find("Head");
                    // The ragdoll's "Head" child is handed to the head controller's dead mode.
                    m_headController.SetDeadMode(head);

                    Rigidbody rigidBody = ragDoll.transform.Find("Body").GetComponent<Rigidbody>();
                    // The knockback direction from the killing hit is applied as an impulse, so
                    // its length sets the strength.
                    rigidBody.AddForce(m_knockbackDir, ForceMode.Impulse);

                    // Near clip moved to 0.05 so geometry close to the view stays visible.
                    TemporaryData.Instance.m_mainCameraControl.GetVirtualCamera().m_Lens.NearClipPlane = 0.05f;

                    m_stateId++;
                }

                break;
            }

            case TinyFsmSignal.EXIT:
            {
                break;
            }
        }

        return TinyFsmState.End();
    }

    /// <summary>
    /// 弾かれ処理.
    /// </summary>
    public TinyFsmState StateBlowOff(TinyFsmEvent fsmEvent)
    {
        // Blow-off knockdown run as numbered sub-steps: slide away from the enemy for 1.5 seconds,
        // stand up in stages paced by timers and tween callbacks, then return to GROUNDED; EXIT
        // restores control and starts the grace period.
        switch(fsmEvent.Signal)
        {
            case TinyFsmSignal.ENTER:
            {
                // This switch stays set for the whole sequence and is cleared on EXIT.
                PlayerData.Instance.m_switches[BLOW_OFF_SWITCH_ID] = true;

                m_inputAxis = Vector2.zero;
                m_isExternal = true;
                m_isRun = false;
                m_isCrouch = false;
                // Invincible for the whole sequence by turning off the damage trigger.
                ChangePlayerStatus(EventCommand_ChangePlayerStatus.StatusType.Invincible, true);
                ChangeColliderMode(ColliderMode.STAND);
                _SetGroundMoveState(GroundMoveState.IDLE);

                // The flashlight is posed by its own event mode while the player is down.
                if(m_flashlightFlag == true)
                {
                    m_flashLightController.BeginEventMode(1.0f, Ease.InOutQuad, new Vector3(0, -0.5f, 0.0f), 8.0f, 90, Vector3.forward - Vector3.up * 2, 8);
                }

                // Player and camera control are locked; EXIT releases them.
                TemporaryData.Instance.SetControlLock(TemporaryData.ControlLockType.PLAYER);
                TemporaryData.Instance.SetControlLock(TemporaryData.ControlLockType.CAMERA);
                // Camera pitch eases to -75 over 0.75 seconds, keeping the current yaw.
                Vector2 rot = TemporaryData.Instance.m_mainCameraControl.GetCameraRot();
                TemporaryData.Instance.m_mainCameraControl.TransitCameraRot(0.75f, Ease.InOutSine, -75, rot.y);

                // Horizontal direction from the enemy to the player, normalized;
                // TemporaryData.m_enemyTransform must be set before this state starts.
                m_blowOffDir = m_transform.position - TemporaryData.Instance.m_enemyTransform.position;
                m_blowOffDir.y = 0.0f;
                m_blowOffDir.Normalize();

                NsInputManager.Instance.PlayVibration(0.6f, 0.3f, NsInputManager.VibrationMotorType.BOTH);
                
                // The down sound is delayed 0.4 seconds by coroutine.
                StartCoroutine(_PlayDownSound(0.4f));

                m_headTransform.DOKill();
                // Head hop; when it lands the down voice plays, the hit is applied and a stronger
                // rumble plays.
                m_headTransform.DOLocalJump(new Vector3(0.0f, 0.2f, 0.0f), 0.25f, 1, 0.5f).SetEase(Ease.OutBounce).OnComplete(() =>
                {
                    DataTable.AudioPlayData playData = m_voiceDownPlayData.GetPlayData();
                    AudioManager.Instance.PlayVoice(playData.clip, playData.volume, playData.pitch, null, 4.0f, 32.0f, false, "Minato", AudioManager.AudioSourcePriorityType.Medium, false, false, 5);

                    // Damage of exactly 1.0 bypasses the difficulty multiplier in ApplyDamage, and
                    // enableDeath false means this hit never enters DEAD.
                    ApplyDamage(1.0f, -m_transform.forward, false);

                    NsInputManager.Instance.PlayVibration(1.0f, 0.5f, NsInputManager.VibrationMotorType.BOTH);
                });

                // Sub-step counter and timer restart for the sequence.
                m_stateId = 0;
                m_timer = 0.0f;

                break;
            }

            case TinyFsmSignal.UPDATE:
            {
                float deltaTime = fsmEvent.GetDeltaTime;

                // Sub-steps 4 and 6 have no case: steps 3 and 5 advance once themselves and their
                // tween callbacks advance again, so the default case waits until each tween
                // finishes.
                switch(m_stateId)
                {
                    case 0:
                    {
                        m_timer += deltaTime;
                        // Used only as Lerp t, which is clamped, so the slide speed falls from 10
                        // to 0 over the first second.
                        float rate = MathExtension.Percentile(m_timer, 0.0f, 1.0f);

                        if(m_controller)
                        {
                            if(m_controller.isGrounded == true)
                            {
                                // Fall speed stays zero while grounded and grows while airborne.
                                m_gravity = 0.0f;
                            }
                            else
                            {
                                m_gravity -= Physics.gravity.y * deltaTime;
                            }
                            // Slide and fall in one Move. Example: at 0.5 seconds the slide speed
                            // is 5 units per second.
                            m_controller.Move((m_blowOffDir * Mathf.Lerp(10.0f, 0.0f, rate) * deltaTime) + (Vector3.down * m_gravity * deltaTime));
                        }

                        // After 1.5 seconds the controller and block collider are switched off for
                        // the stand-up; EXIT turns them back on.
                        if(m_timer >= 1.5f)
                        {
                            ChangePlayerStatus(EventCommand_ChangePlayerStatus.StatusType.CharacterController, false);
                            m_stateId++;
                        }
                        break;
                    }

                    case 1:
                    {
                        // Single-frame sub-step: stand-up voice and first stand-up sound, with the
                        // tired run gait set while rising.
                        DataTable.AudioPlayData playData = m_voiceStandupPlayData.GetPlayData();
                        AudioManager.Instance.PlayVoice(playData.clip, playData.volume, playData.pitch, null, 4.0f, 32.0f, false, "Minato", AudioManager.AudioSourcePriorityType.Medium, false, false, 5);

                        playData = m_standupAudioPlayDatas[0].GetPlayData();
                        AudioManager.Instance.PlaySe(playData.clip, playData.volume, playData.pitch);
                        _SetGroundMoveState(GroundMoveState.TIRED_RUN);

                        if(m_flashlightFlag == true)
                        {
                            m_flashLightController.BeginEventMode(1.0f, Ease.OutBack, new Vector3(0.0f, -0.5f, 0.0f), 8, 90, Vector3.forward, 4);
                        }

                        {
                            // Sphere cast of radius 0.2 from 0.6 above the feet along the head's
                            // flattened forward; a hit shortens how far the head leans forward so
                            // it stays out of walls.
                            RaycastHit raycastHit;
                            float headPosZ = 0.25f;
                            Vector3 headSpherePos = m_transform.position + (Vector3.up * 0.6f);
                            Vector3 headSphereDir = m_headTransform.forward;
                            headSphereDir.y = 0.0f;
                            if(Physics.SphereCast(headSpherePos, 0.2f, headSphereDir, out raycastHit, headPosZ, m_crouchLayerMask) == true)
                            {
                                headPosZ = raycastHit.distance;
                            }

                            m_headTransform.DOKill();
                            // Head rises to a small random sideways offset, then settles at height
                            // 0.7.
                            m_headTransform.DOLocalMove(new Vector3(Random.Range(-0.05f, 0.05f), 0.6f, headPosZ), 0.9f).SetEase(Ease.OutBack).OnComplete(() =>
                            {
                                m_headTransform.DOLocalMove(new Vector3(0.0f, 0.7f, 0.0f), 0.75f).SetEase(Ease.OutBack);
                            });
                        }

                        // Camera pitch eases to -15 over one second.
                        Vector2 rot = TemporaryData.Instance.m_mainCameraControl.GetCameraRot();
                        TemporaryData.Instance.m_mainCameraControl.TransitCameraRot(1.0f, Ease.OutBack, -15, rot.y);

                        m_stateId++;
                        m_timer = 0.0f;
                        break;
                    }

                    // Waits 0.75 seconds.
                    case 2:
                    {
                        m_timer += deltaTime;
                        if(m_timer >= 0.75f)
                        {
                            m_stateId++;
                        }
                        break;
                    }

                    // Third stand-up sound, gait back to IDLE, a second lean of up to 0.4 limited
                    // by the same sphere cast, and camera pitch to 60.
                    case 3:
                    {
                        DataTable.AudioPlayData playData = m_standupAudioPlayDatas[2].GetPlayData();
                        AudioManager.Instance.PlaySe(playData.clip, playData.volume, playData.pitch);
                        _SetGroundMoveState(GroundMoveState.IDLE);

                        if(m_flashlightFlag == true)
                        {
                            m_flashLightController.BeginEventMode(0.6f, Ease.InOutSine, new Vector3(0.0f, -0.5f, 0.0f), 8, 90, Vector3.forward + Vector3.up, 4);
                        }

                        {
                            RaycastHit raycastHit;
                            float headPosZ = 0.4f;
                            Vector3 headSpherePos = m_transform.position + (Vector3.up * 0.6f);
                            Vector3 headSphereDir = m_headTransform.forward;
                            headSphereDir.y = 0.0f;
                            if(Physics.SphereCast(headSpherePos, 0.2f, headSphereDir, out raycastHit, headPosZ, m_crouchLayerMask) == true)
                            {
                                headPosZ = raycastHit.distance;
                            }

                            m_headTransform.DOKill();
                            // The callback moves the counter from 4 to 5 once the lean completes.
                            m_headTransform.DOLocalMove(new Vector3(Random.Range(-0.05f, 0.05f), 0.6f, headPosZ), 0.6f).SetEase(Ease.OutBack).OnComplete(() =>
                            {
                                m_stateId++;
                            });
                        }

                        Vector2 rot = TemporaryData.Instance.m_mainCameraControl.GetCameraRot();
                        TemporaryData.Instance.m_mainCameraControl.TransitCameraRot(0.6f, Ease.OutSine, 60, rot.y);

                        // Moves to 4, which has no case, so the sequence waits for the callback
                        // above.
                        m_stateId++;
                        break;
                    }

                    // Final sound, flashlight leaves event mode, head returns to standing height
                    // and camera to level; the callback moves 6 to 7.
                    case 5:
                    {
                        DataTable.AudioPlayData playData = m_standupAudioPlayDatas[3].GetPlayData();
                        AudioManager.Instance.PlaySe(playData.clip, playData.volume, playData.pitch);

                        if(m_flashlightFlag == true)
                        {
                            m_flashLightController.EndEventMode(1.0f, Ease.OutBack);
                        }

                        m_headTransform.DOKill();
                        m_headTransform.DOLocalMove(new Vector3(0.0f, m_headHeight, 0.0f), 1.0f).SetEase(Ease.InOutQuad).OnComplete(()=>
                        {
                            m_stateId++;
                        });

                        Vector2 rot = TemporaryData.Instance.m_mainCameraControl.GetCameraRot();
                        TemporaryData.Instance.m_mainCameraControl.TransitCameraRot(1.0f, Ease.InOutBack, 0, rot.y);

                        m_stateId++;
                        break;
                    }

                    // Once the head is back, the sequence hands over to GROUNDED.
                    case 7:
                    {
                        ChangeState(m_states[(int)EState.GROUNDED]);
                        break;
                    }

                    default:
                    {
                        break;
                    }
                }

                // After the slide the flashlight can be toggled during the stand-up.
                if(m_stateId >= 1)
                {
                    if((NsInputManager.Instance.GetButtonDown("FlashLight") == true) || (m_reserveTurnFlashLight == true))
                    {
                        if((TemporaryData.Instance.IsCanLightItem() == true) && (PlayerData.Instance.HaveItem(FLASH_LIGHT_ITEM_ID) == true))
                        {
                            if(m_flashLightDestroyFrameCount > 0)
                            {
                                m_reserveTurnFlashLight = true;
                            }
                            else
                            {
                                TurnFlashLight(!m_flashlightFlag, false);
                            }
                        }
                    }
                }

                break;
            }

            case TinyFsmSignal.EXIT:
            {
                // Null checks guard against the singletons being gone when EXIT runs during
                // shutdown.
                if(PlayerData.Instance)
                {
                    PlayerData.Instance.m_switches[BLOW_OFF_SWITCH_ID] = false;
                }
                // The grace period starts; Update turns the damage trigger back on after
                // m_standupInvincibleTime seconds.
                m_isBlowOffInvincible = true;
                m_blowOffInvincibleTimer = m_standupInvincibleTime;

                // Controller and block collider back on; this runs on every exit, even one before
                // sub-step 1.
                ChangePlayerStatus(EventCommand_ChangePlayerStatus.StatusType.CharacterController, true);

                // Update resumes its own movement.
                m_isExternal = false;

                if(TemporaryData.Instance)
                {
                    TemporaryData.Instance.ResetControlLock(TemporaryData.ControlLockType.PLAYER);
                    TemporaryData.Instance.ResetControlLock(TemporaryData.ControlLockType.CAMERA);
                }
                break;
            }
        }

        return TinyFsmState.End();
    }

    /// <summary>
    /// 捕まえられている.
    /// </summary>
    public TinyFsmState StateExternalThrowHold(TinyFsmEvent fsmEvent)
    {
        // Held by an enemy: movement and control are locked and the damage trigger is off, while
        // each frame pulls the head toward m_throwPlayerHead and turns the body;
        // BeginExternalThrow ends the hold.
        switch(fsmEvent.Signal)
        {
            case TinyFsmSignal.ENTER:
            {
                m_inputAxis = Vector2.zero;
                m_isExternal = true;
                m_isRun = false;
                m_isCrouch = false;
                // The throw's damage later goes straight through ApplyDamage, which does not check
                // the damage trigger.
                ChangePlayerStatus(EventCommand_ChangePlayerStatus.StatusType.Invincible, true);
                ChangeColliderMode(ColliderMode.STAND);
                _SetGroundMoveState(GroundMoveState.IDLE);

                if(m_flashlightFlag == true)
                {
                    m_flashLightController.BeginEventMode(1.0f, Ease.InOutQuad, new Vector3(0, -1.0f, 0.0f), 4.0f, 90, Vector3.forward + Vector3.up * 2, 4);
                    m_flashLightController.Shake(5.0f, 45, 5, false);
                }

                TemporaryData.Instance.SetControlLock(TemporaryData.ControlLockType.PLAYER);
                TemporaryData.Instance.SetControlLock(TemporaryData.ControlLockType.CAMERA);
                // Near clip at 0.05 so the enemy's head up close is not cut; the throw restores it
                // when it lands.
                TemporaryData.Instance.m_mainCameraControl.GetVirtualCamera().m_Lens.NearClipPlane = 0.05f;

                // Head tweens are stopped so the per-frame pull below is the only thing moving the
                // head.
                m_headTransform.DOKill();

                m_timer = 0.0f;
                m_vibrationTimer = 0.0f;

                // With the hide switch set, the player is placed opposite the enemy's forward from
                // its position and turned to face the same way as the enemy.
                if(PlayerData.Instance.m_switches[HIDE_SWITCH_ID] == true)
                {
                    Vector3 tempHeadPos = m_headTransform.position;

                    // Controller and block collider are off while the position is written, since
                    // an enabled CharacterController would override it.
                    m_controller.enabled = false;
                    m_blockCollider.enabled = false;

                    m_transform.position = TemporaryData.Instance.m_enemyTransform.position - TemporaryData.Instance.m_enemyTransform.forward;
                    Quaternion rot = Quaternion.LookRotation(TemporaryData.Instance.m_enemyTransform.forward);
                    m_transform.rotation = rot;

                    m_controller.enabled = true;
                    m_blockCollider.enabled = true;

                    // The NavMesh agent is warped to the same spot so it agrees with the new
                    // position.
                    GetComponent<NpcUtility>().GetNavMeshAgent().Warp(m_transform.position);

                    // The head keeps its previous world position, so the per-frame pull brings it
                    // in smoothly instead of jumping with the body.
                    m_headTransform.position = tempHeadPos;
                }
                else
                {
                    // Otherwise the camera turns to the enemy's head over one second.
                    TemporaryData.Instance.m_mainCameraControl.SetFocusTarget(m_throwEnemyHead, 1.0f, Ease.OutQuad, 0.0f, 0.0f, true);
                }

                break;
            }

            case TinyFsmSignal.UPDATE:
            {
                float deltaTime = fsmEvent.GetDeltaTime;

                m_timer += deltaTime;
                float rate = MathExtension.Percentile(m_timer, 0.0f, 1.0f);
                if(m_timer < 1.0f)
                {
                    // Pull rate rises from 0 to 32 per second over the first second. Example: at
                    // 0.5 seconds and deltaTime 0.02 the head covers 32% of the remaining
                    // distance; from one second on it is pinned.
                    m_headTransform.position = Vector3.Lerp(m_headTransform.position, m_throwPlayerHead.position, Mathf.Lerp(0, 32.0f, rate) * deltaTime);
                }
                else
                {
                    m_headTransform.position = m_throwPlayerHead.position;
                }

                if(PlayerData.Instance.m_switches[HIDE_SWITCH_ID] == false)
                {
                    // Outside hiding, the body turns toward the reverse of the enemy's facing at 8
                    // per second.
                    Quaternion rot = Quaternion.LookRotation(TemporaryData.Instance.m_enemyTransform.forward * -1);
                    m_transform.rotation = Quaternion.Slerp(m_transform.rotation, rot, 8.0f * deltaTime);
                }

                m_vibrationTimer += deltaTime;
                // First rumble after one second, then every half second because the timer restarts
                // at 0.5.
                if(m_vibrationTimer > 1.0f)
                {
                    m_vibrationTimer = 0.5f;

                    NsInputManager.Instance.PlayVibration(0.2f, 0.1f, NsInputManager.VibrationMotorType.BOTH);
                }

                break;
            }

            case TinyFsmSignal.EXIT:
            {
                break;
            }
        }

        return TinyFsmState.End();
    }

    /// <summary>
    /// 投げ飛ばされている.
    /// </summary>
    public TinyFsmState StateExternalThrow(TinyFsmEvent fsmEvent)
    {
        // Thrown: slides backward while falling, the head hop applies the throw's damage, and
        // unless the throw is instant death the stand-up follows after 1.5 seconds.
        switch(fsmEvent.Signal)
        {
            case TinyFsmSignal.ENTER:
            {
                // Camera yaw snaps to the body's and the enemy focus is released while pitching to
                // -75.
                TemporaryData.Instance.m_mainCameraControl.SetCameraRot(0.0f, m_transform.rotation.eulerAngles.y);
                TemporaryData.Instance.m_mainCameraControl.DeleteFocusTarget(0.75f, Ease.InOutSine, -75, m_transform.rotation.eulerAngles.y);

                if(m_flashlightFlag == true)
                {
                    m_flashLightController.BeginEventMode(0.5f, Ease.OutBack, new Vector3(0, -0.5f, 0.0f), 8.0f, 90, Vector3.forward - Vector3.up * 2, 8);
                }

                NsInputManager.Instance.PlayVibration(0.6f, 0.3f, NsInputManager.VibrationMotorType.BOTH);
                
                StartCoroutine(_PlayDownSound(0.4f));

                m_headTransform.DOKill();
                // On landing: down voice, near clip restored, then the damage.
                m_headTransform.DOLocalJump(new Vector3(0.0f, 0.2f, 0.0f), 0.25f, 1, 0.5f).SetEase(Ease.OutBounce).OnComplete(() =>
                {
                    DataTable.AudioPlayData playData = m_voiceDownPlayData.GetPlayData();
                    AudioManager.Instance.PlayVoice(playData.clip, playData.volume, playData.pitch, null, 4.0f, 32.0f, false, "Minato", AudioManager.AudioSourcePriorityType.Medium, false, false, 5);

                    TemporaryData.Instance.m_mainCameraControl.ResetNearClipPlane();

                    // Instant death applies 1.0 with enableDeath false, and the 1.5 second exit
                    // below never fires, so the player stays in this state.
                    if(m_throwInstantDeath == true)
                    {
                        if(m_flashlightFlag == true)
                        {
                            m_flashLightController.BeginEventMode(0.5f, Ease.OutSine, new Vector3(0.5f, 0.5f, 0), 4.0f, 90, Vector3.forward - Vector3.up * 0.75f - Vector3.right * 0.75f, 4);
                        }
                        ApplyDamage(1.0f, -m_transform.forward, false);
                    }
                    else
                    {
                        // Normal throws apply m_throwDamage with death enabled; a kill here sets
                        // m_isLayDeath because the current state is EXTERNAL_THROW.
                        ApplyDamage(m_throwDamage, -m_transform.forward);
                    }

                    NsInputManager.Instance.PlayVibration(1.0f, 0.5f, NsInputManager.VibrationMotorType.BOTH);

                });

                m_timer = 0.0f;

                break;
            }

            case TinyFsmSignal.UPDATE:
            {
                float deltaTime = fsmEvent.GetDeltaTime;

                m_timer += deltaTime;
                float rate = MathExtension.Percentile(m_timer, 0.0f, 1.0f);
                
                // Signed horizontal angle from the body's forward to the enemy, positive when the
                // cross product's y is non-negative, which in Unity's axes means the enemy is to
                // the right.
                Vector3 vecToEnemy = TemporaryData.Instance.m_enemyTransform.position - m_transform.position;
                Vector3 cross = Vector3.Cross(m_transform.forward, vecToEnemy);
                float angle = Vector3.Angle(m_transform.forward, vecToEnemy) * (cross.y < 0.0f ? -1 : 1);

                // Throw direction is straight back turned by the negative of that angle. Example:
                // an enemy dead ahead gives angle 0 and a throw straight back.
                Vector3 throwVec = m_transform.forward * -1;
                throwVec = Quaternion.AngleAxis(-angle, Vector3.up) * throwVec;

                if(m_controller)
                {
                    if(m_controller.isGrounded == true)
                    {
                        m_gravity = 0.0f;
                    }
                    else
                    {
                        m_gravity -= Physics.gravity.y * deltaTime;
                    }
                    // Speed falls from 10 to 0 over the first second, as in the blow-off slide.
                    m_controller.Move((throwVec * Mathf.Lerp(10.0f, 0.0f, rate) * deltaTime) + (Vector3.down * m_gravity * deltaTime));
                }

                // Non-lethal throws go on to the stand-up after 1.5 seconds.
                if((m_throwInstantDeath == false) && (m_timer >= 1.5f))
                {
                    ChangeState(m_states[(int)EState.EXTERNAL_THROW_STANDUP]);
                }

                break;
            }

            case TinyFsmSignal.EXIT:
            {
                break;
            }
        }

        return TinyFsmState.End();
    }

    /// <summary>
    /// 投げ飛ばされた後の起き上がり.
    /// </summary>
    public TinyFsmState StateExternalThrowStandup(TinyFsmEvent fsmEvent)
    {
        // Stand-up after a throw as numbered sub-steps with timers and tween callbacks, including
        // a short backward scoot in step 3; footsteps are muted throughout and EXIT restores
        // control and starts the grace period.
        switch(fsmEvent.Signal)
        {
            case TinyFsmSignal.ENTER:
            {
                // Muted on ENTER and unmuted on EXIT.
                GetComponent<FootstepPlayer>().SetMute(true);

                m_stateId = 0;

                break;
            }

            case TinyFsmSignal.EXIT:
            {
                GetComponent<FootstepPlayer>().SetMute(false);

                // Same grace period as after a blow-off.
                m_isBlowOffInvincible = true;
                m_blowOffInvincibleTimer = m_standupInvincibleTime;

                m_isExternal = false;

                if(TemporaryData.Instance)
                {
                    TemporaryData.Instance.ResetControlLock(TemporaryData.ControlLockType.PLAYER);
                    TemporaryData.Instance.ResetControlLock(TemporaryData.ControlLockType.CAMERA);
                }
                break;
            }

            case TinyFsmSignal.UPDATE:
            {
                float deltaTime = fsmEvent.GetDeltaTime;

                Vector3 moveMove = Vector3.zero;

                // Sub-steps 5 and 7 have no case; they wait for the tween callbacks set in steps 4
                // and 6.
                switch(m_stateId)
                {
                    case 0:
                    {
                        DataTable.AudioPlayData playData = m_voiceStandupPlayData.GetPlayData();
                        AudioManager.Instance.PlayVoice(playData.clip, playData.volume, playData.pitch, null, 4.0f, 32.0f, false, "Minato", AudioManager.AudioSourcePriorityType.Medium, false, false, 5);

                        playData = m_standupAudioPlayDatas[0].GetPlayData();
                        AudioManager.Instance.PlaySe(playData.clip, playData.volume, playData.pitch);
                        // Tired run gait while first rising.
                        _SetGroundMoveState(GroundMoveState.TIRED_RUN);
                        
                        if(m_flashlightFlag == true)
                        {
                            m_flashLightController.BeginEventMode(1.0f, Ease.OutBack, new Vector3(0, -0.05f, 0.0f), 8.0f, 90, Vector3.forward, 4);
                        }

                        m_headTransform.DOKill();
                        m_headTransform.DOLocalMove(new Vector3(Random.Range(-0.05f, 0.05f), 0.6f, 0.25f), 0.9f).SetEase(Ease.OutBack).OnComplete(() =>
                        {
                            m_headTransform.DOLocalMove(new Vector3(0.0f, 0.7f, 0.0f), 0.75f).SetEase(Ease.OutBack);
                        });

                        TemporaryData.Instance.m_mainCameraControl.TransitCameraRot(1.0f, Ease.OutBack, -15, m_transform.rotation.eulerAngles.y);

                        m_stateId++;
                        m_timer = 0.0f;
                        break;
                    }

                    case 1:
                    {
                        m_timer += deltaTime;
                        if(m_timer >= 0.75f)
                        {
                            m_stateId++;
                        }

                        break;
                    }

                    case 2:
                    {
                        DataTable.AudioPlayData playData = m_standupAudioPlayDatas[1].GetPlayData();
                        AudioManager.Instance.PlaySe(playData.clip, playData.volume, playData.pitch);
                        // Second stand-up sound and run gait before the backward scoot.
                        _SetGroundMoveState(GroundMoveState.RUN);

                        m_stateId++;
                        m_timer = 0.0f;

                        break;
                    }


                    case 3:
                    {
                        // Backward at 1.75 units per second, applied by the shared Move below.
                        moveMove = m_transform.forward * -1.75f;

                        bool isHit = false;
                        if((m_controller.collisionFlags & CollisionFlags.Sides) != 0)
                        {
                            isHit = true;
                        }

                        m_timer += deltaTime;
                        // The scoot lasts 0.8 seconds, or ends after 0.4 seconds if the last Move
                        // touched something at the sides.
                        if((m_timer >= 0.8f) || ((m_timer >= 0.4f) && (isHit == true)))
                        {
                            _SetGroundMoveState(GroundMoveState.IDLE);

                            m_stateId++;
                        }
                        break;
                    }

                    case 4:
                    {
                        DataTable.AudioPlayData playData = m_standupAudioPlayDatas[2].GetPlayData();
                        AudioManager.Instance.PlaySe(playData.clip, playData.volume, playData.pitch);

                        if(m_flashlightFlag == true)
                        {
                            m_flashLightController.BeginEventMode(0.6f, Ease.InOutSine, new Vector3(0.0f, -0.5f, 0.0f), 8, 90, Vector3.forward + Vector3.up, 4);
                        }

                        m_headTransform.DOKill();
                        // Lean forward to 0.4; unlike the blow-off, no sphere cast limits it.
                        m_headTransform.DOLocalMove(new Vector3(Random.Range(-0.05f, 0.05f), 0.6f, 0.4f), 0.6f).SetEase(Ease.OutBack).OnComplete(() =>
                        {
                            m_stateId++;
                        });

                        TemporaryData.Instance.m_mainCameraControl.TransitCameraRot(0.6f, Ease.OutSine, 60, m_transform.rotation.eulerAngles.y);

                        m_stateId++;
                        break;
                    }

                    // Final sound, flashlight leaves event mode, head back to standing height and
                    // camera level.
                    case 6:
                    {
                        DataTable.AudioPlayData playData = m_standupAudioPlayDatas[3].GetPlayData();
                        AudioManager.Instance.PlaySe(playData.clip, playData.volume, playData.pitch);
                        if(m_flashlightFlag == true)
                        {
                            m_flashLightController.EndEventMode(1.0f, Ease.OutBack);
                        }

                        m_headTransform.DOKill();
                        m_headTransform.DOLocalMove(new Vector3(0.0f, m_headHeight, 0.0f), 1.0f).SetEase(Ease.InOutQuad).OnComplete(()=>
                        {
                            m_stateId++;
                        });

                        TemporaryData.Instance.m_mainCameraControl.TransitCameraRot(1.0f, Ease.InOutBack, 0, m_transform.rotation.eulerAngles.y);

                        m_stateId++;
                        break;
                    }

                    case 8:
                    {
                        ChangeState(m_states[(int)EState.GROUNDED]);
                        break;
                    }

                    default:
                    {
                        break;
                    }
                }

                // Gravity and the scoot are applied here for every sub-step; moveMove is zero
                // except in step 3.
                if(m_controller)
                {
                    if(m_controller.isGrounded == true)
                    {
                        m_gravity = 0.0f;
                    }
                    else
                    {
                        m_gravity -= Physics.gravity.y * deltaTime;
                    }
                    m_controller.Move(moveMove * deltaTime + (Vector3.down * m_gravity * deltaTime));
                }

                if(m_stateId >= 0)
                {
                    if((NsInputManager.Instance.GetButtonDown("FlashLight") == true) || (m_reserveTurnFlashLight == true))
                    {
                        if((TemporaryData.Instance.IsCanLightItem() == true) && (PlayerData.Instance.HaveItem(FLASH_LIGHT_ITEM_ID) == true))
                        {
                            if(m_flashLightDestroyFrameCount > 0)
                            {
                                m_reserveTurnFlashLight = true;
                            }
                            else
                            {
                                TurnFlashLight(!m_flashlightFlag, false);
                            }
                        }
                    }
                }

                break;
            }
        }

        return TinyFsmState.End();
    }

    /// <summary>
    /// Free-fly with collisions off: Run cycles three speeds, the stick moves along camera axes,
    /// Space and C move up and down, Q and E roll the camera, R resets roll, the wheel changes the
    /// FOV offset and the middle button resets it.
    /// </summary>
    public TinyFsmState StateDbgNoclip(TinyFsmEvent fsmEvent)
    {
        switch(fsmEvent.Signal)
        {
            case TinyFsmSignal.EXIT:
            {
                // Leaving restores camera roll and the FOV offset.
                if(TemporaryData.Instance && TemporaryData.Instance.m_mainCameraControl)
                {
                    TemporaryData.Instance.m_mainCameraControl.SetCameraDutch(0.0f);
                    TemporaryData.Instance.m_mainCameraControl.SetFovFix(0.0f);
                }

                break;
            }

            case TinyFsmSignal.UPDATE:
            {
                // Cycles 0, 1, 2 and back to 0.
                if(NsInputManager.Instance.GetButtonDown("Run") == true)
                {
                    m_dbgNoClipSpeedId++;
                    if(m_dbgNoClipSpeedId > 2)
                    {
                        m_dbgNoClipSpeedId = 0;
                    }
                }

                float moveSpeed = 0;
                switch(m_dbgNoClipSpeedId)
                {
                    case 0:
                    {
                        moveSpeed = 0.5f;
                        break;
                    }

                    case 1:
                    {
                        moveSpeed = 10;
                        break;
                    }

                    case 2:
                    {
                        moveSpeed = 30;
                        break;
                    }
                }

                Transform cameraTransform = TemporaryData.Instance.m_primaryCamera.transform;

                Vector3 move = Vector3.zero;
                move += cameraTransform.right * NsInputManager.Instance.GetAxis("MoveHorizontal");
                move += cameraTransform.forward * NsInputManager.Instance.GetAxis("MoveVertical");
                if(Input.GetKey(KeyCode.Space) == true)
                {
                    move += cameraTransform.up;
                }
                else if(Input.GetKey(KeyCode.C) == true)
                {
                    move -= cameraTransform.up;
                }
                // Normalized so diagonal and vertical moves go at the same speed; zero input stays
                // zero.
                move.Normalize();

                m_transform.position += move * moveSpeed * fsmEvent.GetDeltaTime;

                if(Input.GetKeyDown(KeyCode.R) == true)
                {
                    TemporaryData.Instance.m_mainCameraControl.SetCameraDutch(0.0f);
                }
                else
                {
                    if(Input.GetKey(KeyCode.Q) == true)
                    {
                        // Rolls 15 degrees per second.
                        TemporaryData.Instance.m_mainCameraControl.AddCameraDutch(15.0f * fsmEvent.GetDeltaTime);
                    }

                    if(Input.GetKey(KeyCode.E) == true)
                    {
                        TemporaryData.Instance.m_mainCameraControl.AddCameraDutch(-15.0f * fsmEvent.GetDeltaTime);
                    }
                }

                if(Input.GetMouseButtonDown(2) == true)
                {
                    TemporaryData.Instance.m_mainCameraControl.SetFovFix(0.0f);
                }
                else
                {
                    // Scroll input times -180 per second is added to the FOV offset.
                    float fovAmount = Input.GetAxis("Mouse ScrollWheel") * -180 * fsmEvent.GetDeltaTime;
                    TemporaryData.Instance.m_mainCameraControl.AddFovFix(fovAmount);
                }

                break;
            }
        }

        return TinyFsmState.End();
    }

    /// <summary>
    /// True only while GROUNDED is the current state.
    /// </summary>
    public bool IsGroundedState()
    {
        if(m_fsmBehavior.GetCurrentState() == m_states[(int)EState.GROUNDED])
        {
            return true;
        }

        return false;
    }

    public GroundMoveState GetGroundMoveState()
    {
        return m_groundMoveState;
    }

    /// <summary>
    /// Ignored while a forced gait is active.
    /// </summary>
    private void _SetGroundMoveState(GroundMoveState state)
    {
        if(m_groundMoveStateForcedFlag == false)
        {
            m_groundMoveState = state;
        }
    }

    /// <summary>
    /// Non-negative values force the GroundMoveState with that number and turn off footstep sound
    /// detection; negative values release it to IDLE and turn detection back on.
    /// </summary>
    public void SetGroundMoveStateForce(int stateId)
    {
        if(stateId >= 0)
        {
            m_groundMoveStateForcedFlag = true;
            m_groundMoveState = (GroundMoveState)stateId;
            GetComponent<FootstepPlayer>().SetSoundDetection(false);
        }
        else
        {
            m_groundMoveStateForcedFlag = false;
            m_groundMoveState = GroundMoveState.IDLE;
            GetComponent<FootstepPlayer>().SetSoundDetection(true);
        }
    }

    /// <summary>
    /// Copies one ColliderParam set onto the controller, damage trigger and physics capsule; values
    /// outside the enum fall back to standing.
    /// </summary>
    public void ChangeColliderMode(ColliderMode mode)
    {
        ColliderParam colParam;
        switch(mode)
        {
            case ColliderMode.STAND:
            {
                colParam = m_standColParam;
                break;
            }
            case ColliderMode.CROUCH:
            {
                colParam = m_crouchColParam;
                break;
            }
            default:
            {
                colParam = m_standColParam;
                break;
            }
        }

        // Centers are vertical offsets only.
        m_controller.center = new Vector3(0.0f, colParam.m_center, 0.0f);
        m_controller.height = colParam.m_height;
        m_controller.stepOffset = colParam.m_stepOffset;
        m_damageTrigger.center = new Vector3(0.0f, colParam.m_damageCenter, 0.0f);
        m_damageTrigger.height = colParam.m_damageHeight;
        m_physicsCollider.center = new Vector3(0.0f, colParam.m_physicsCenter, 0.0f);
        m_physicsCollider.height = colParam.m_physicsHeight;
    }

    /// <summary>
    /// しゃがみ状態から戻れるか.
    /// </summary>
    private bool _IsCanStand()
    {
        // Only a crouching player needs the headroom check.
        if(m_isCrouch == true)
        {
            // Tests the standing capsule at the current position. Example: center 0.9, height 1.8
            // and radius 0.3 put the sphere centers 0.3 and 1.5 above the feet; anything on
            // m_crouchLayerMask overlapping it blocks standing.
            Vector3 capsulePoint1 = m_transform.position + (new Vector3(0.0f, (m_standColParam.m_center - ((m_standColParam.m_height * 0.5f) - m_controller.radius)), 0.0f));
            Vector3 capsulePoint2 = m_transform.position + (new Vector3(0.0f, (m_standColParam.m_center + ((m_standColParam.m_height * 0.5f) - m_controller.radius)), 0.0f));
            if(Physics.CheckCapsule(capsulePoint1, capsulePoint2, m_controller.radius, m_crouchLayerMask) == true)
            {
                return false;
            }
        }

        return true;
    }

    private void _SetCrouch(bool enabled)
    {
        // DOKill stops a running crouch tween without completing it, so standing up before it
        // finishes means the crouch collider callback never runs.
        m_headTransform.DOKill();
        if(enabled == true)
        {
            // The head tweens down first and the collider shrinks only at the end.
            m_headTransform.DOLocalMoveY(m_crouchHeight, m_crouchTime).SetEase(m_crouchEaseType).OnComplete(()
            =>
            {
                ChangeColliderMode(ColliderMode.CROUCH);
            });
        }
        else
        {
            // Standing restores the full collider at once while the head rises.
            m_headTransform.DOLocalMoveY(m_headHeight, m_crouchTime).SetEase(m_crouchEaseType);
            ChangeColliderMode(ColliderMode.STAND);
        }
    }

    public bool IsCrouch()
    {
        return m_isCrouch;
    }

    /// <summary>
    /// 被ダメージ.
    /// </summary>
    public void ApplyDamage(float damage, Vector3 dir, bool enableDeath = true, int uniqueId = 0, bool ignoreLastEndure = false)
    {
        // Zero damage returns early; nothing here checks invincibility, so hits applied through
        // this method land even while the damage trigger is off.
        if((Mathf.Approximately(damage, 0.0f) == true))
        {
            return;
        }

        // Damage of exactly 1.0 skips the difficulty multiplier; the scripted blow-off and
        // instant-death throw hits use this.
        if(!Mathf.Approximately(damage, 1.0f))
        {
            damage *= GameData.Instance.m_difficultyData[(int)PlayerData.Instance.m_difficulty].m_damageFix;
        }

        // At low health damage drops by 1%, and with that switch by another 5%. Example: 20 after
        // the difficulty multiplier becomes 20 x 0.99 x 0.95 = 18.81.
        if(PlayerData.Instance.m_health <= GameData.Instance.m_healthThreshold[0])
        {
            damage *= 0.99f;
        }

        if(PlayerData.Instance.m_switches[EGG_USE_SWITCH_ID] == true)
        {
            damage *= 0.95f;
        }

        // Health before the hit, compared with the first threshold, decides the last-chance rule
        // below.
        bool aboveHeathThreshold = (PlayerData.Instance.m_health >= GameData.Instance.m_healthThreshold[0]);

        PlayerData.Instance.AddHealth(-damage);
        // A hit taken at or above the first threshold that leaves health near zero gives back 1.0,
        // on difficulties ordered at or below HARD, unless ignoreLastEndure is set.
        if((ignoreLastEndure == false) && (Mathf.Approximately(PlayerData.Instance.m_health, 0.0f) == true) && (aboveHeathThreshold == true) && (PlayerData.Instance.m_difficulty <= PlayerData.Difficulty.HARD))
        {
            PlayerData.Instance.AddHealth(1.0f);
        }

		// Any hit cancels regeneration in progress.
		DOTween.Kill("HealthRecovery");

        Transform cameraTransform = TemporaryData.Instance.m_mainCameraControl.transform;
        // Blood within 0.25 of the camera in its plane, yawed about 90 degrees left of the camera,
        // with an effect id from 10 to 16 since the int upper bound is exclusive.
        Vector3 pos = cameraTransform.position + (cameraTransform.up * Random.Range(-0.25f, 0.25f)) + (cameraTransform.right * Random.Range(-0.25f, 0.25f));
        Vector3 rot = new Vector3(0.0f, cameraTransform.eulerAngles.y - 90.0f + Random.Range(-15.0f, 15.0f), 0.0f);
        EffectController effectControl = EffectManager.Instance.PlayEffect(Random.Range(10, 17), pos, Quaternion.Euler(rot), DataTable.TimeType.GameTime);

        effectControl.gameObject.GetComponent<BFX_BloodSettings>().GroundHeight = m_transform.position.y;

        // One random index serves both the sprite and its size.
        int picureNum = Random.Range(0, m_damageOverlayParam.m_damageSprites.Length);
        Vector3 posPicture = new Vector3(Random.Range(-512.0f, 512.0f), Random.Range(-512.0f, 512.0f), 0.0f);
        Vector3 rotPicture = new Vector3(0.0f, 0.0f, Random.Range(-180.0f, 180.0f));
        Vector3 scalePicture = Vector3.one * Random.Range(1.0f, 1.5f);
        // At or below the second threshold the splash darkens with health. Example: threshold 50
        // and health 25 give 0.25 + 0.75 x 0.5 = 0.625.
        float alphaPicture = 1.0f;
        {
            float curHp = PlayerData.Instance.m_health;
            if(curHp <= GameData.Instance.m_healthThreshold[1])
            {
                float rate = curHp / GameData.Instance.m_healthThreshold[1];
                alphaPicture = Mathf.Lerp(0.25f, 1.0f, rate);
            }
        }

        // ダメージピクチャ表示
        UIPicture.Instance.ShowPicture(m_damagePictureId, m_damageOverlayParam.m_damageSprites[picureNum], TextAnchor.MiddleCenter, posPicture, m_damageOverlayParam.m_damageSpriteSize[picureNum], rotPicture, scalePicture, new Color(alphaPicture, alphaPicture, alphaPicture, 0.5f));
        // 薄れるように動かす
        UIPicture.Instance.MovePicture(m_damagePictureId, 5.0f, Ease.InCubic, Vector3.zero, m_damageOverlayParam.m_damageSpriteSize[picureNum], rotPicture, scalePicture, new Color(alphaPicture, alphaPicture, alphaPicture, 0.0f));
        // ピクチャIdカウンタ更新
        m_damagePictureId++;
        // Wraps from 29 back to 25.
        if(m_damagePictureId > 29)
        {
            m_damagePictureId = 25;
        }

        // A killing blow; only reached when the caller allows death.
        if(enableDeath && Mathf.Approximately(PlayerData.Instance.m_health, 0.0f))
        {
            // uniqueId 3 and 10 have a 50% chance of the high damage voice.
            switch(uniqueId)
            {
                case 3: // エリアボス-カワウソ
                {
                    if(Random.value < 0.5f)
                    {
                        DataTable.AudioPlayData playData = m_voiceHighDamagePlayData.GetPlayData();
                        AudioManager.Instance.PlayVoice(playData.clip, playData.volume, playData.pitch, null, 4.0f, 32.0f, false, "Minato", AudioManager.AudioSourcePriorityType.Medium, false, false, 7);
                    }
                    break;
                }
                case 10: // エリアボス-穢狐
                {
                    if(Random.value < 0.5f)
                    {
                        DataTable.AudioPlayData playData = m_voiceHighDamagePlayData.GetPlayData();
                        AudioManager.Instance.PlayVoice(playData.clip, playData.volume, playData.pitch, null, 4.0f, 32.0f, false, "Minato", AudioManager.AudioSourcePriorityType.Medium, false, false, 7);
                    }
                    break;
                }
            }

            // Strong death feedback: full rumble, heavy blur, red flash and the overlay faded out.
            NsInputManager.Instance.PlayVibration(1.0f, 1.0f, NsInputManager.VibrationMotorType.BOTH);
            VolumeController.Instance.SetBlur(16.0f, 10.0f, Ease.Linear, false);
            VolumeController.Instance.OneShotRadialBlur(0.5f, 0.05f, 5.0f, 0.0f, Ease.Linear, Ease.Linear, false);
            VolumeController.Instance.OneShotColorBlend(new Color(1.0f, 0.0f, 0.0f, 0.25f), 0.05f, 2.5f, 0.0f, Ease.Linear, Ease.Linear, false);
            VolumeController.Instance.UpdateOverlay(0.0f, 0.0f, 5.0f, Ease.Linear, false);

            // Item and natural regeneration are stopped so health stays at zero.
            m_itemRecoveryFlag = false;
            m_recoveryTimer = -1.0f;
            m_knockbackDir = dir;
            // DEAD is entered only once; a kill during a throw picks the lying ragdoll.
            if(m_fsmBehavior.GetCurrentState() != m_states[(int)EState.DEAD])
            {
                if(m_fsmBehavior.GetCurrentState() == m_states[(int)EState.EXTERNAL_THROW])
                {
                    m_isLayDeath = true;
                }
                ChangeState(m_states[(int)EState.DEAD]);
            }
        }
        else
        {
            // Survived hit: voice, rumble, blur, red flash, shake and the regeneration delay.
            switch(uniqueId)
            {
                case 1: // ボス-鬼
                case 2: // ボス-カワウソ以外
                {
                    // uniqueId 1 and 2 play the low damage voice only while the voice group's
                    // current priority is below 5, the value used by the down and stand-up voices.
                    if(AudioManager.Instance.GetVoicePriority("Minato") < 5)
                    {
                        DataTable.AudioPlayData playData = m_voiceLowDamagePlayData.GetPlayData();
                        AudioManager.Instance.PlayVoice(playData.clip, playData.volume, playData.pitch, null, 4.0f, 32.0f, false, "Minato", AudioManager.AudioSourcePriorityType.Medium, false, false, 5);
                    }
                    break;
                }
                case 3: // エリアボス-カワウソ
                {
                    if(Random.value < 0.5f)
                    {
                        DataTable.AudioPlayData playData = m_voiceHighDamagePlayData.GetPlayData();
                        AudioManager.Instance.PlayVoice(playData.clip, playData.volume, playData.pitch, null, 4.0f, 32.0f, false, "Minato", AudioManager.AudioSourcePriorityType.Medium, false, false, 7);
                    }
                    break;
                }
                case 10: // エリアボス-穢狐
                {
                    if(Random.value < 0.5f)
                    {
                        DataTable.AudioPlayData playData = m_voiceHighDamagePlayData.GetPlayData();
                        AudioManager.Instance.PlayVoice(playData.clip, playData.volume, playData.pitch, null, 4.0f, 32.0f, false, "Minato", AudioManager.AudioSourcePriorityType.Medium, false, false, 7);
                    }
                    break;
                }
            }

            NsInputManager.Instance.PlayVibration(0.75f, 0.25f, NsInputManager.VibrationMotorType.BOTH);
            VolumeController.Instance.OneShotBlur(4.0f, 0.05f, 1.0f, 0.0f, Ease.Linear, Ease.Linear, false);
            VolumeController.Instance.OneShotRadialBlur(0.2f, 0.05f, 1.0f, 0.0f, Ease.Linear, Ease.Linear, false);
            VolumeController.Instance.OneShotColorBlend(new Color(1.0f, 0.0f, 0.0f, 0.1f), 0.05f, 1.0f, 0.0f, Ease.Linear, Ease.Linear, false);
            // Regeneration starts after this many seconds, scaled by difficulty; each new hit
            // restarts the wait.
            m_recoveryTimer = GameData.Instance.m_healthRecoveryInterval * GameData.Instance.m_difficultyData[(int)PlayerData.Instance.m_difficulty].m_healthRecoveryIntervalFix;

            {
                DataTable.ShakeParam posParam = GameData.Instance.m_damageCameraShakePos;
                DataTable.ShakeParam rotParam = GameData.Instance.m_damageCameraShakeRot;
                TemporaryData.Instance.m_mainCameraControl.ShakeCameraPosition(posParam.duration, posParam.strength, posParam.vibrato, true);
                TemporaryData.Instance.m_mainCameraControl.ShakeCameraRotation(rotParam.duration, rotParam.strength, rotParam.vibrato, true);
            }
        }
    }

    /// <summary>
    /// 使用している回復アイテムを使う.
    /// </summary>
    private void _UseRecoveryItem()
    {
		// Starts using a pill: stops regeneration, spends one pill and shows the pill object under
		// the camera; health only returns once Recovery is called.
		DOTween.Kill("HealthRecovery");

        m_recoveryTimer = -1.0f;

        // A count change of -1 for the pill item.
        PlayerData.Instance.GetItem(PILLS_ITEM_ID, -1);
        // Parented to the main camera's transform, so it follows the view.
        m_pillsObj = Instantiate(m_pillsPrefab, TemporaryData.Instance.m_mainCameraControl.transform);

        AudioManager.Instance.PlaySe(m_pillsSounds[0], 0.75f, 1.0f, m_transform, 1.0f, 2.0f);
    }

    /// <summary>
    /// 回復開始.
    /// </summary>
    public void Recovery()
    {
        // Ignored after death; starts the one-second item recovery that Update runs.
        if(m_fsmBehavior.GetCurrentState() != m_states[(int)EState.DEAD])
        {
            m_itemRecoveryFlag = true;
            m_itemRecoveryTimer = 1.0f;

            AudioManager.Instance.PlaySe(m_pillsSounds[1], 0.25f, 1.0f, m_transform, 1.0f, 2.0f);
        }
    }

    /// <summary>
    /// 回復ステータスを確認する.
    /// </summary>
    public int GetRecoveryStatus()
    {
        // 0 means no pill in use, 1 a pill shown but recovery not started, 2 recovering.
        if(m_pillsObj != null)
        {
            if(m_itemRecoveryFlag == true)
            {
                return 2;
            }
            else
            {
                return 1;
            }
        }

        return 0;
    }

    /// <summary>
    /// 懐中電灯のON/OFF.
    /// </summary>
    public void TurnFlashLight(bool turnOn, bool immediate = false)
    {
        // Saves the state to PlayerData, creates the flashlight on demand, and animates it between
        // the take and stay poses; turning off destroys the object once put away.
        m_flashlightFlag = turnOn;
        // Any direct call consumes a pending reserved toggle.
        m_reserveTurnFlashLight = false;

        PlayerData.Instance.m_switches[FLASH_LIGHT_SWITCH_ID] = turnOn;
        PlayerData.Instance.m_flashlightFlag = turnOn;
        if(turnOn == true)
        {
            bool createFlag = false;
            // A new instance starts at the take pose; an existing one animates from wherever it
            // is, so toggling mid-animation reverses smoothly.
            if(m_flashLightController == null)
            {
                createFlag = true;
                m_flashLightController = Instantiate(m_flashlightPrefab).GetComponent<FlashLightController>();
            }

            Transform rootTransform = m_flashLightController.transform.Find("root");
            rootTransform.DOKill();

            if(createFlag == true)
            {
                rootTransform.localPosition = m_flashlightTakePos;
                rootTransform.localRotation = Quaternion.Euler(m_flashlightTakeRot);
            }

            // Immediate mode snaps to the stay pose; Start uses it to restore the saved state.
            if(immediate == true)
            {
                rootTransform.localPosition = m_flashlightStayPos;
                rootTransform.rotation = Quaternion.Euler(m_flashlightStayRot);
            }
            else
            {
                // Two-second draw with overshoot and its sound.
                rootTransform.DOLocalMove(m_flashlightStayPos, 2.0f).SetEase(Ease.OutBack);
                rootTransform.DOLocalRotate(m_flashlightStayRot, 2.0f).SetEase(Ease.OutBack);
                AudioManager.Instance.PlaySe(m_flashlightSounds[0], 0.35f, 1.0f, m_headTransform, 1.0f, 2.0f);
            }
        }
        else
        {
            if(m_flashLightController != null)
            {
                Transform rootTransform = m_flashLightController.transform.Find("root");
                rootTransform.DOKill();

                // Immediate off destroys at once and returns before EnableLight.
                if(immediate == true)
                {
                    _TurnOffFlashLightEnd();
                    return;
                }
                else
                {
                    // One-second put-away; destruction waits for the rotation tween to complete.
                    rootTransform.DOLocalMove(m_flashlightTakePos, 1.0f).SetEase(Ease.OutBack);
                    rootTransform.DOLocalRotate(m_flashlightTakeRot, 1.0f).SetEase(Ease.OutCubic).OnComplete(() =>
                    {
                        _TurnOffFlashLightEnd();
                    });
                    AudioManager.Instance.PlaySe(m_flashlightSounds[1], 0.35f, 1.0f, m_headTransform, 1.0f, 2.0f);
                }
            }
        }

        // The light switches right away while the model is still animating.
        if(m_flashLightController != null)
        {
            m_flashLightController.EnableLight(turnOn);
        }
    }

    /// <summary>
    /// 懐中電灯をしまいきった.
    /// </summary>
    private void _TurnOffFlashLightEnd()
    {
        // Unity's Destroy finishes after the current frame, so for two frames toggles are deferred
        // instead of reusing an instance that is about to vanish; afterward the reference compares
        // as null and a new one is created.
        m_flashLightDestroyFrameCount = 2;

        Destroy(m_flashLightController.gameObject);
    }

    /// <summary>
    /// 懐中電灯の制御を変更.
    /// </summary>
    public void ChangeFlashLightExternalControl(Transform target, float transitTime)
    {
        // A null target hands control back over transitTime; nothing happens without a flashlight.
        if(m_flashLightController != null)
        {
            if(target != null)
            {
                m_flashLightController.BeginExternalControl(target, transitTime);
            }
            else
            {
                m_flashLightController.EndExternalControl(transitTime);
            }
        }
    }

    /// <summary>
    /// 懐中電灯のコントローラを取得.
    /// </summary>
    public FlashLightController GetFlashLightController()
    {
        return m_flashLightController;
    }

    /// <summary>
    /// 画面効果の更新.
    /// </summary>
    private void _UpdateScreenEffect()
    {
        // Drives every health and stamina effect each frame: damage overlay, heartbeat pulses,
        // tired effect, reverb, grayscale and motion blur; while dead only the tired fade and
        // reverb decay run before grayscale and motion blur.
        float curHp = PlayerData.Instance.m_health;

        if(m_fsmBehavior.GetCurrentState() != m_states[(int)EState.DEAD])
        {
            // The overlay appears on the first frame below full health and is cleared at full
            // health.
            if(PlayerData.Instance.IsFullHealth() == true)
            {
                if(VolumeController.Instance.IsEnabledOverlay() == true)
                {
                    VolumeController.Instance.ResetOverlay();
                }
            }
            else
            {
                if(VolumeController.Instance.IsEnabledOverlay() == false)
                {
                    VolumeController.Instance.SetOverlay(m_damageOverlayParam.m_damageOverlayTexture, IE.RichFX.Overlay.BlendMode.Normal, 0.0f, Color.white, m_damageOverlayParam.m_damageMaskTexture, 0.5f, 0.05f);
                }

                // Fraction of health missing. Example: max 100 and health 40 give 0.6.
                float ratioHp = Mathf.Clamp01(1.0f - (curHp / GameData.Instance.m_maxHealth));

                // Blink speed grows across the blink range.
                float ratioBlink = Mathf.Clamp01((ratioHp - m_damageOverlayParam.m_damageOverlayBlinkRange.x) / (m_damageOverlayParam.m_damageOverlayBlinkRange.y - m_damageOverlayParam.m_damageOverlayBlinkRange.x));
                m_damageOverlayTimer += Time.deltaTime  * Mathf.Lerp(m_damageOverlayParam.m_damageOverlayBlinkSpeedRange.x, m_damageOverlayParam.m_damageOverlayBlinkSpeedRange.y, ratioBlink);

                // Base opacity mapped through the opacity range, capped at 0.3, then a slow sine
                // adds up to 0.1 either way. Example: range 0.2 to 1.0 and 0.6 missing give 0.5,
                // times 0.3 is 0.15 before the sine.
                float opacity = (ratioHp - m_damageOverlayParam.m_damageOverlayOpacityRange.x) / (m_damageOverlayParam.m_damageOverlayOpacityRange.y - m_damageOverlayParam.m_damageOverlayOpacityRange.x);
                opacity = Mathf.Clamp01(opacity);
                opacity *= 0.3f;
                opacity = Mathf.Clamp01(opacity + (Mathf.Sin(m_damageOverlayTimer * 0.5f) * 0.1f));

                // The mask threshold is mapped the same way, capped at 0.975, with a faster sine
                // of 0.025.
                float threshold = (ratioHp - m_damageOverlayParam.m_damageOverlayThresholdRange.x) / (m_damageOverlayParam.m_damageOverlayThresholdRange.y - m_damageOverlayParam.m_damageOverlayThresholdRange.x);
                threshold = Mathf.Clamp01(threshold);
                threshold *= 0.975f;
                threshold = Mathf.Clamp01(threshold + (Mathf.Sin(m_damageOverlayTimer) * 0.025f));

                VolumeController.Instance.UpdateOverlayImm(opacity, Color.white, threshold);
            }

            // Below the first threshold the heartbeat spacing, blur strength and duration and
            // pitch interpolate by how far health has fallen under it.
            if(curHp < GameData.Instance.m_healthThreshold[0])
            {
                m_heartBeatTimer -= Time.deltaTime;
                if(m_heartBeatTimer < 0.0f)
                {
                    NsInputManager.Instance.PlayVibration(0.4f, 0.2f, NsInputManager.VibrationMotorType.BOTH);

                    // Example: threshold 30 and health 15 give 0.5, halfway along each range.
                    float ratioHp2 = (1.0f - (curHp / GameData.Instance.m_healthThreshold[0]));
                    m_heartBeatTimer = Mathf.Lerp(m_heartBeatParam.m_heartBeatIntervalRange.x, m_heartBeatParam.m_heartBeatIntervalRange.y, ratioHp2);

                    VolumeController.Instance.OneShotRadialBlur(Mathf.Lerp(m_heartBeatParam.m_heartBeatIntensityRange.x, m_heartBeatParam.m_heartBeatIntensityRange.y, ratioHp2), 0.25f, Mathf.Lerp(m_heartBeatParam.m_heartBeatDurationRange.x, m_heartBeatParam.m_heartBeatDurationRange.y, ratioHp2), 0.0f, Ease.Linear, Ease.Linear);
                    AudioManager.Instance.PlaySe(m_heartBeatParam.m_heartBeatSound, 0.75f, Mathf.Lerp(m_heartBeatParam.m_heartBeatPitchRange.x, m_heartBeatParam.m_heartBeatPitchRange.y, ratioHp2));
                }
            }
            else if((m_isExhausted == false) && (TemporaryData.Instance.m_isEvent == false) && (PlayerData.Instance.m_stamina < (GameData.Instance.m_staminaThreshold * 0.375f)))
            {
                // Low stamina without exhaustion, outside events: a heartbeat once a second below
                // 37.5% of m_staminaThreshold.
                m_heartBeatTimer -= Time.deltaTime;
                if(m_heartBeatTimer < 0.0f)
                {
                    NsInputManager.Instance.PlayVibration(0.4f, 0.2f, NsInputManager.VibrationMotorType.BOTH);

                    m_heartBeatTimer = 1.0f;

                    VolumeController.Instance.OneShotRadialBlur(0.1f, 0.25f, 0.5f, 0.0f, Ease.Linear, Ease.Linear);
                    AudioManager.Instance.PlaySe(m_heartBeatParam.m_heartBeatSound, 0.75f, 1.25f);
                }
            }
            else if(m_isExhausted == true)
            {
                // Exhausted: short random blurs every half second.
                m_heartBeatTimer -= Time.deltaTime;
                if(m_heartBeatTimer < 0.0f)
                {
                    m_heartBeatTimer = 0.5f;

                    VolumeController.Instance.OneShotBlur(Random.Range(1.0f, 2.0f), 0.25f, 0.25f, 0.0f, Ease.Linear, Ease.Linear);
                }
            }
            else
            {
                // Otherwise the next pulse is held at half a second.
                m_heartBeatTimer = 0.5f;
            }

            // A disabled effect is shown as full stamina; exhaustion fades the effect out.
            if(m_disableTiredScreenEffect == true)
            {
                VolumeController.Instance.UpdateTired(GameData.Instance.m_maxStamina);
            }
            else if(m_isExhausted == true)
            {
                VolumeController.Instance.FadeOutTired();
            }
            else
            {
                VolumeController.Instance.UpdateTired(PlayerData.Instance.m_stamina);
            }

            // リバーブフィルター
            if(m_disableAudioFilter == false)
            {
                // Reverb tracks low health smoothly through MoveTowards and switches off once back
                // at zero.
                if(curHp < GameData.Instance.m_healthThreshold[0])
                {
                    float ratioHp3 = 1.0f - (curHp / GameData.Instance.m_healthThreshold[0]);
                    if(m_reverbFilter.enabled == false)
                    {
                        m_reverbFilter.enabled = true;
                    }
                    m_reverbFilter.reverbLevel = Mathf.MoveTowards(m_reverbFilter.reverbLevel, Mathf.Lerp(0.0f, m_reverbLevel, ratioHp3), m_reverbTransitSpeed * Time.deltaTime);
                }
                else
                {
                    if(m_reverbFilter.enabled == true)
                    {
                        m_reverbFilter.reverbLevel = Mathf.MoveTowards(m_reverbFilter.reverbLevel, 0.0f, m_reverbTransitSpeed * Time.deltaTime);
                        if(Mathf.Approximately(m_reverbFilter.reverbLevel, 0.0f) == true)
                        {
                            m_reverbFilter.enabled = false;
                        }
                    }
                }
            }
            else
            {
                // With filters disabled any remaining reverb fades at a tenth of the speed.
                if(m_reverbFilter.enabled == true)
                {
                    m_reverbFilter.reverbLevel = Mathf.MoveTowards(m_reverbFilter.reverbLevel, 0.0f, m_reverbTransitSpeed * 0.1f * Time.deltaTime);
                    if(Mathf.Approximately(m_reverbFilter.reverbLevel, 0.0f) == true)
                    {
                        m_reverbFilter.enabled = false;
                    }
                }
            }
        }
        else
        {
            // Dead: the tired effect fades and reverb decays slowly; once the level reaches zero,
            // room is lowered toward -10000 at 5000 per second, two seconds when starting from 0.
            VolumeController.Instance.FadeOutTired();
            // リバーブフィルター
            if(m_reverbFilter.enabled == true)
            {
                m_reverbFilter.reverbLevel = Mathf.MoveTowards(m_reverbFilter.reverbLevel, 0.0f, m_reverbTransitSpeed * 0.1f * Time.deltaTime);
                if(Mathf.Approximately(m_reverbFilter.reverbLevel, 0.0f) == true)
                {
                    m_reverbFilter.room = Mathf.MoveTowards(m_reverbFilter.room, -10000.0f, 5000.0f * Time.deltaTime);
                }
            }
        }

        // Grayscale runs from 0 at the second threshold to 1 at zero health.
        if(curHp <= GameData.Instance.m_healthThreshold[1])
        {
            float ratioHp4 = curHp / GameData.Instance.m_healthThreshold[1];
            VolumeController.Instance.SetGrayScaleImm(Mathf.Clamp01(1.0f - ratioHp4));
        }
        else
        {
            VolumeController.Instance.SetGrayScaleImm(0.0f);
        }

        // Motion blur runs from 0 at the first threshold to 30 at zero health.
        if(curHp <= GameData.Instance.m_healthThreshold[0])
        {
            float ratioHp5 = curHp / GameData.Instance.m_healthThreshold[0];
            VolumeController.Instance.SetMotionBlurImm(30.0f * Mathf.Clamp01(1.0f - ratioHp5));
        }
        else
        {
            VolumeController.Instance.SetMotionBlurImm(0.0f);
        }
    }

    /// <summary>
    /// 落とし穴から拾い上げる.
    /// </summary>
    private void _RecoveryPosition()
    {
        // Returns the player to m_recoveryPos, snapped to the nearest NavMesh point within 5 units
        // when one exists.
        Vector3 recoveryPos = m_recoveryPos;

        NavMeshHit navMeshHit;
        if(NavMesh.SamplePosition(m_recoveryPos, out navMeshHit, 5.0f, NavMesh.AllAreas) == true)
        {
            recoveryPos = navMeshHit.position;
        }

        // The controller is off while the position is written so it sticks, and is re-enabled only
        // if it was on before.
        bool controllerEnabled = m_controller.enabled;
        m_controller.enabled = false;

        m_transform.position = recoveryPos;

        if(controllerEnabled == true)
        {
            m_controller.enabled = true;
        }

        // NavMeshAgentも更新
        NavMeshAgent agent = GetComponent<NavMeshAgent>();
        // The agent is warped too so it agrees with the new position.
        if(agent)
        {
            agent.Warp(recoveryPos);
        }
    }

    /// <summary>
    /// ぶつかると敵を蹴飛ばす.
    /// </summary>
    private void OnControllerColliderHit(ControllerColliderHit hit)
    {
        // Running into objects with this tag in front of the player sends them a kick message
        // carrying the player's position.
        if(m_groundMoveState == GroundMoveState.RUN || m_groundMoveState == GroundMoveState.TIRED_RUN)
        {
            if(hit.gameObject.CompareTag("Chicken"))
            {
                Vector3 dirVecToEnemy = hit.transform.position - m_transform.position;
                // Dot with the unnormalized offset is the distance ahead along forward, so only
                // objects in front within one unit along that axis receive it.
                float dot = Vector3.Dot(m_transform.forward, dirVecToEnemy);
                if(0.0f < dot && dot <= 1.0f)
                {
                    hit.gameObject.SendMessage("MesKick", m_transform.position, SendMessageOptions.DontRequireReceiver);
                }
            }
        }
    }

    /// <summary>
    /// プレイヤー状態の変更.
    /// </summary>
    public void ChangePlayerStatus(EventCommand_ChangePlayerStatus.StatusType type, bool enabled)
    {
        // Status switches set by event commands; each is undone by the same call with false.
        switch(type)
        {
            case EventCommand_ChangePlayerStatus.StatusType.Invincible:
            {
                // Any explicit invincibility change cancels the post-stand-up grace timer.
                m_isBlowOffInvincible = false;
                m_damageTrigger.enabled = !enabled;
                break;
            }

            case EventCommand_ChangePlayerStatus.StatusType.Unrecognised:
            {
                // Turns off the insight collider, the flashlight's light collider and footstep
                // sound detection together.
                m_insightCollider.enabled = !enabled;
                if(m_flashLightController)
                {
                    m_flashLightController.SetEnableLightCollider(!enabled);
                }
                GetComponent<FootstepPlayer>().SetSoundDetection(!enabled);
                break;
            }

            case EventCommand_ChangePlayerStatus.StatusType.ForceCrouch:
            {
                m_isCrouchForce = enabled;
                break;
            }

            case EventCommand_ChangePlayerStatus.StatusType.CharacterController:
            {
                // Controller and block collider always change together.
                m_controller.enabled = enabled;
                m_blockCollider.enabled = enabled;
                break;
            }

            case EventCommand_ChangePlayerStatus.StatusType.LightItemControlOnly:
            {
                m_isLightItemControlOnly = enabled;
                break;
            }
        }
    }

    /// <summary>
    /// プレイヤー状態の取得.
    /// </summary>
    public bool GetPlayerStatus(EventCommand_ChangePlayerStatus.StatusType type)
    {
        // Reads back the flags ChangePlayerStatus sets; types not listed return false.
        switch(type)
        {
            case EventCommand_ChangePlayerStatus.StatusType.Invincible:
            {
                return !m_damageTrigger.enabled;
            }

            case EventCommand_ChangePlayerStatus.StatusType.Unrecognised:
            {
                return !m_insightCollider.enabled;
            }

            case EventCommand_ChangePlayerStatus.StatusType.ForceCrouch:
            {
                return m_isCrouchForce;
            }

            case EventCommand_ChangePlayerStatus.StatusType.CharacterController:
            {
                return m_controller.enabled;
            }

            case EventCommand_ChangePlayerStatus.StatusType.LightItemControlOnly:
            {
                return m_isLightItemControlOnly;
            }
        }

        return false;
    }

    /// <summary>
    /// 吹き飛ばされ開始.
    /// </summary>
    public void BeginBlowOff()
    {
        // Starts the knockdown in StateBlowOff, which reads TemporaryData.m_enemyTransform.
        ChangeState(m_states[(int)EState.BLOW_OFF]);
    }

    /// <summary>
    /// 投げ飛ばされに捕まえられた開始.
    /// </summary>
    public void BeginExternalThrowHold(Transform playerHeadTransform, Transform enemyHeadTransform, bool playVoice = false)
    {
        // Grab entry point: optional pain voice, then the head transforms the hold state needs,
        // then the hold; BeginExternalThrow must follow to leave it.
        if(playVoice == true)
        {
            DataTable.AudioPlayData playData = m_voiceLowDamagePlayData.GetPlayData();
            AudioManager.Instance.PlayVoice(playData.clip, playData.volume, playData.pitch, null, 4.0f, 32.0f, false, "Minato", AudioManager.AudioSourcePriorityType.Medium, false, false, 5);
        }

        m_throwPlayerHead = playerHeadTransform;
        m_throwEnemyHead = enemyHeadTransform;

        ChangeState(m_states[(int)EState.EXTERNAL_THROW_HOLD]);
    }

    /// <summary>
    /// 投げ飛ばされ開始( 捕まえられた後 ).
    /// </summary>
    public void BeginExternalThrow(bool instantDeath, float damage)
    {
        // Stored before the state change so ENTER and the landing callback see them.
        m_throwInstantDeath = instantDeath;
        m_throwDamage = damage;
        ChangeState(m_states[(int)EState.EXTERNAL_THROW]);
    }

    /// <summary>
    /// 捕まった時のボイスを再生
    /// </summary>
    public void PlayHoldVoice()
    {
        DataTable.AudioPlayData playData = m_voiceHoldPlayData.GetPlayData();
        AudioManager.Instance.PlayVoice(playData.clip, playData.volume, playData.pitch, null, 4.0f, 32.0f, false, "Minato", AudioManager.AudioSourcePriorityType.Medium, false, false, 5);
    }

    public void BeginExternalSetLookAtTarget()
    {
        // Focuses the camera on the enemy head stored by BeginExternalThrowHold.
        TemporaryData.Instance.m_mainCameraControl.SetFocusTarget(m_throwEnemyHead, 1.0f, Ease.OutQuad, 0.0f, 0.0f, true);
    }

    /// <summary>
    /// ハイド効果の開始.
    /// </summary>
    public void BeginHideEffect(float transitTime)
    {
        // The BGM low-pass is applied only during a chase; EndHideEffect always removes it.
        VolumeController.Instance.BeginHide(transitTime);

        if(PlayerData.Instance.m_switches[CHASE_SWITCH_ID] == true)
        {
            AudioManager.Instance.SetEnableBgmLowPassFilter(true, 1.0f, 750.0f);
        }
    }

    /// <summary>
    /// ハイド効果の終了.
    /// </summary>
    public void EndHideEffect(float transitTime)
    {
        VolumeController.Instance.EndHide(transitTime);
        AudioManager.Instance.SetEnableBgmLowPassFilter(false, 2.0f, 22000.0f);
    }

    /// <summary>
    /// 死亡状態の確認.
    /// </summary>
    public bool IsDead()
    {
        return m_fsmBehavior.GetCurrentState() == m_states[(int)EState.DEAD];
    }

    /// <summary>
    /// 無敵フラグの取得.
    /// </summary>
    public bool IsInvincible()
    {
        return !m_damageTrigger.enabled;
    }

    /// <summary>
    /// アイテム回復フラグの取得.
    /// </summary>
    public bool IsItemRecovery()
    {
        // True from pill use until the pill object is gone, including before Recovery starts.
        return m_pillsObj != null;
    }

    /// <summary>
    /// 懐中電灯の保持位置を取得.
    /// </summary>
    public Vector3 GetFlashLightStayPos()
    {
        return m_flashlightStayPos;
    }

    /// <summary>
    /// 懐中電灯の保持回転を取得.
    /// </summary>
    public Vector3 GetFlashLightStayRot()
    {
        return m_flashlightStayRot;
    }
    
    /// <summary>
    /// ダウンSE.
    /// </summary>
    private IEnumerator _PlayDownSound(float delayTime)
    {
        // WaitForSeconds uses scaled time, so the delay stretches if the game slows.
        yield return new WaitForSeconds(delayTime);

        DataTable.AudioPlayData playData = m_downAudioPlayData.GetPlayData();
        AudioManager.Instance.PlaySe(playData.clip, playData.volume, playData.pitch);
    }

    public Vector3 GetGroundNormal()
    {
        // Straight up while airborne.
        if(m_controller.isGrounded)
        {
            return m_groundNormal;
        }
        else
        {
            return Vector3.up;
        }
    }

    public void ShakeCameraOfuda()
    {
        DataTable.ShakeParam posParam = GameData.Instance.m_ofudaCameraShakePos;
        DataTable.ShakeParam rotParam = GameData.Instance.m_ofudaCameraShakeRot;
        TemporaryData.Instance.m_mainCameraControl.ShakeCameraPosition(posParam.duration, posParam.strength, posParam.vibrato, true);
        TemporaryData.Instance.m_mainCameraControl.ShakeCameraRotation(rotParam.duration, rotParam.strength, rotParam.vibrato, true);
    }

    public void ShakeFlashLight(int id)
    {
        // Ids 0 and 1 pick shake presets; other ids, or a stowed flashlight, do nothing.
        if(m_flashlightFlag == true)
        {
            switch(id)
            {
                case 0:
                {
                    m_flashLightController.Shake(2.0f, 30, 3, true);
                    break;
                }

                case 1:
                {
                    m_flashLightController.Shake(5.0f, 45, 5, false);
                    break;
                }
            }
        }
    }

    /// <summary>
    /// 息遣い非アクティブ状態の設定.
    /// </summary>
    public void SetBreathInactiveTime(float time)
    {
        // Suppresses breathing for this many seconds; Update counts it down.
        m_breathInactiveTimer = time;
    }

    /// <summary>
    /// HP&フォーカス回復(マテリアル)
    /// </summary>
    public void MesRecoveryFullStatus()
    {
		// A full refill also cancels regeneration and item recovery so neither runs on afterward.
		DOTween.Kill("HealthRecovery");
        m_recoveryTimer = -1.0f;

        m_itemRecoveryFlag = false;

        PlayerData.Instance.AddHealth(GameData.Instance.m_maxHealth);
        PlayerData.Instance.AddStamina(GameData.Instance.m_maxStamina);
    }

	/// <summary>
	/// フォーカス回復
	/// </summary>
	public void MesRecoveryStamina()
	{
        // Update refills at a full bar per second until full.
        m_eventStaminaRecoveryFlag = true;
	}

    /// <summary>
    /// ゲームオーバー(Flowchart用)
    /// </summary>
    public void MesGameOver()
    {
        // The same game-over screen and control lock as death, without changing state.
        UIGameOver.Instance.Show();
        TemporaryData.Instance.SetControlLock(TemporaryData.ControlLockType.PLAYER);
        TemporaryData.Instance.SetControlLock(TemporaryData.ControlLockType.CAMERA);
    }

    /// <summary>
    /// オーディオフィルタ無効化(マテリアル)
    /// </summary>
    public void MesDisableAudioReverbFilter()
    {
        // Reverb goes off now and stays off.
        m_disableAudioFilter = true;
        m_reverbFilter.enabled = false;
    }

    /// <summary>
    /// デバック.
    /// </summary>
    public bool IsNoclip()
    {
        return m_fsmBehavior.GetCurrentState() == m_states[(int)EState.DBG_NOCLIP];
    }

    /// <summary>
    /// デバック.
    /// </summary>
    public void SetNoclip(bool enabled)
    {
        // Noclip turns off collisions and makes the player invincible and unrecognised; leaving
        // goes through FALL so gravity resumes.
        m_controller.enabled = !enabled;
        m_blockCollider.enabled = !enabled;
        ChangePlayerStatus(EventCommand_ChangePlayerStatus.StatusType.Invincible, enabled);
        ChangePlayerStatus(EventCommand_ChangePlayerStatus.StatusType.Unrecognised, enabled);

        if(enabled == true)
        {
            ChangeState(m_states[(int)EState.DBG_NOCLIP]);
        }
        else
        {
            ChangeState(m_states[(int)EState.FALL]);
        }
    }

    /// <summary>
    /// 視認された時にSEを鳴らす.
    /// </summary>
    public void PlayDetectSound()
    {
        // Heartbeat sound at the player's position, audible up to 100 units.
        AudioManager.Instance.PlaySe(m_heartBeatParam.m_heartBeatSound, 1.0f, 1.0f, m_transform, 4.0f, 100.0f, false, "", AudioManager.AudioSourcePriorityType.Medium, true);
    }

    /// <summary>
    /// ドアで視認された時にSEを鳴らす.
    /// </summary>
    public void PlayDetectDoorSound(GameObject obj)
    {
        StartCoroutine(PlayDetectDoorSoundCoroutine(obj));
    }

    /// <summary>
    /// ドアで視認された時にSEを鳴らす.
    /// </summary>
    private IEnumerator PlayDetectDoorSoundCoroutine(GameObject obj)
    {
        // Half-second delay before the sound.
        yield return new WaitForSeconds(0.5f);

        AudioManager.Instance.PlaySe(m_heartBeatParam.m_heartBeatSound, 0.0f, 1.0f, m_transform, 3.0f, 3.0f, false, "", AudioManager.AudioSourcePriorityType.Medium, true);
    }

    /// <summary>
    /// 疲れた!画面効果を無効化.
    /// </summary>
    public void SetDisableTiredScreenEffect(bool disabled)
    {
        // Read every frame by _UpdateScreenEffect.
        m_disableTiredScreenEffect = disabled;
    }
}
