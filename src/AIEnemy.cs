/*
 * Drives one enemy character through a 56-entry finite state machine and wires it into the scene.
 * Awake builds the state table, with each entry wrapping one state method, and attaches a
 * TinyFsmBehavior component that starts in the INIT entry. Start caches the character's own
 * components and finds the player by tag. It then sets the sight sensor from the current
 * difficulty, registers the enemy for sound detection, reads blur overrides from two
 * post-processing volumes and publishes the enemy through the TemporaryData singleton. OnDestroy
 * shuts the state machine down.
 */
using DataTable;
using DG.Tweening;
using IE.RichFX;
using SensorToolkit;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Rendering;
using UnityEngine.Rendering.HighDefinition;
using UnityEngine.UI;

public partial class AIEnemy : MonoBehaviour
{
	private const int FACIAL_LAYER_ID = 2;

	private const int FACIAL_BREATH_LAYER_ID = 3;

	private const int FACIAL_BLINK_LAYER_ID = 4;

	private const int LOWER_BODY_LAYER_ID = 5;

	private const int CHASE_SWITCH_ID = 1;

	private const int APPEAR_PERMIT_SWITCH_ID = 9;

	private const int EXIST_SWITCH_ID = 15;

	private const int APPEAR_TIMER_VARIABLE_ID = 1;

	private const int PLAYER_HIDE_SWITCH_ID = 17;

	private const int PLAYER_CHASE_HIDE_SWITCH_ID = 18;

	private const int DENY_JUMP_ATTACK_SWITCH_ID = 240;

	private const int PLAYER_BLOW_OFF_SWITCH_ID = 525;

	private const int EVENT_MODE_VARIABLE_ID = 21;

	private const int CHICK_STATE_VARIABLE_ID = 6;

	private const int SQR_DISTANCE_VARIABLE_ID = 22;

	private const int HEIGHT_DIFFERENCE_VARIABLE_ID = 23;

	private const int SOUND_DETECT_SWITCH_ID = 274;

	private const int VOICE_SYSTEM_VARIABLE_ID = 24;

	private const int HIDE_FOUND_SURPRISE_SWITCH_ID_CLOSET = 19;

	private const int HIDE_FOUND_ONCE_SWITCH_ID_CLOSET = 554;

	private const int HIDE_FOUND_SURPRISE_SWITCH_ID_CABINET = 561;

	private const int HIDE_FOUND_ONCE_SWITCH_ID_CABINET = 562;

	private const int ESCAPE_SUCCESS_ONCE_SWITCH_ID = 556;

	private const int PLAYER_INSIDE_SECRET_ROOM_SWITCH_ID = 545;

	private const int TENSION_BGM_COUNT_VARIABLE_ID = 38;

	private const int TENSION_BGM_DENY_COUNT_VARIABLE_ID = 40;

	private const float STUCK_CHECK_INTERVAL = 5f;

	private const float STUCK_CHECK_DISTANCE = 0.05f;

	private const float EXIT_IGNORE_INSIGHT_TIME = 0.5f;

	private const float EXIT_TURN_GENERATE_PATH_WAIT_TIME = 0.5f;

	private const float RECOVERY_HEIGHT = -200f;

	private const float ATTACK_HEIGHT = 1f;

	private const float HIDE_AFTER_ACTION_LIMIT_TIME = 20f;

	private const int STEP_LADDER_SWITCH_ID = 302;

	/// <summary>
	/// Fields marked SerializeField stay private to the class but are filled from the Unity
	/// inspector, so their values come from the scene or prefab rather than from code. Each Header
	/// string only labels its group in the inspector.
	/// </summary>
	[Header("レンダラー")]
	[SerializeField]
	private Renderer[] m_renderers;

	[Header("視界センサー")]
	[SerializeField]
	private TriggerSensor m_sightSensor;

	[Header("視界センサー注視点")]
	[SerializeField]
	private Transform m_sightSensorTarget;

	[Header("視界センサー注視点2")]
	[SerializeField]
	private Transform m_sightSensorTarget2;

	[Header("範囲センサー(通常時)")]
	[SerializeField]
	private RangeSensor m_rangeSensor;

	[Header("範囲センサー(発見時)")]
	[SerializeField]
	private RangeSensor m_chaseRangeSensor;

	[Header("有効切り替えオブジェクト")]
	[SerializeField]
	private GameObject[] m_activeSwitchObjs;

	[Header("遠いとみなすSqr距離")]
	[SerializeField]
	private float m_farSqrDist;

	[Header("近くでも速歩きをする確率")]
	[SerializeField]
	private float m_fastWalkProbability;

	[Header("徘徊設定")]
	[SerializeField]
	private PatrolGroup[] m_patrolGroups;

	[Header("入退場ポイント")]
	[SerializeField]
	private EntranceParam[] m_entrancePoints;

	[Header("攻撃判定")]
	[SerializeField]
	private AttackTrigger[] m_attackTriggers;

	[Header("待機時間")]
	[SerializeField]
	private Vector2 m_idleTime;

	[Header("待機発生間隔")]
	[SerializeField]
	private Vector2 m_idleInterval;

	[Header("振り返り間隔")]
	[SerializeField]
	private Vector2 m_lookBackInterval;

	[Header("嘔吐発生間隔")]
	[SerializeField]
	private Vector2 m_vomitInterval;

	[Header("歩き移動設定")]
	[SerializeField]
	private MoveParam m_walkParam;

	[Header("走り移動設定")]
	[SerializeField]
	private MoveParam m_runParam;

	[Header("対峙歩き(前)移動設定")]
	[SerializeField]
	private MoveParam m_walkFrontParam;

	[Header("対峙歩き時間")]
	[SerializeField]
	private Vector2 m_walkTime;

	[Header("対峙走り時間")]
	[SerializeField]
	private Vector2 m_runTime;

	[Header("退場歩き時間")]
	[SerializeField]
	private Vector2 m_exitWalkTime;

	[Header("検知歩き時間")]
	[SerializeField]
	private Vector2 m_detectWalkTime;

	[Header("検知走りが有効になるパスの距離")]
	[SerializeField]
	private float m_detectRunPathLength;

	[Header("追跡精度の低下時間範囲")]
	[SerializeField]
	private Vector2 m_chaseAccuracyLossTimeRange;

	[Header("追跡時の移動地点距離ズレ")]
	[SerializeField]
	private Vector2 m_chasePositionErrorDistance;

	[Header("追跡時の移動地点設定間隔")]
	[SerializeField]
	private Vector2 m_updateChasePositionInterval;

	[Header("ダッシュジャンプの移動速度")]
	[SerializeField]
	private float m_dashJumpSpeed;

	[Header("ダッシュジャンプの旋回速度")]
	[SerializeField]
	private float m_dashJumpRotateSpeed;

	[Header("ダッシュジャンプ派生攻撃を発動するSqr距離")]
	[SerializeField]
	private float m_dashJumpAttackSqrDist;

	[Header("ひっかき攻撃を発動する距離")]
	[SerializeField]
	private float m_attackDist;

	[Header("ひっかき攻撃の旋回速度")]
	[SerializeField]
	private float m_attackRotateSpeed;

	[Header("攻撃データ(ひっかき)")]
	[SerializeField]
	private AttackData m_attackDataClaw;

	[Header("飛びつきひっかき攻撃を発動する距離")]
	[SerializeField]
	private float m_jumpAttackDist;

	[Header("飛びつきひっかき攻撃を発動する角度")]
	[SerializeField]
	private float m_jumpAttackAngle;

	[Header("飛びつきひっかき攻撃の移動速度")]
	[SerializeField]
	private float m_jumpAttackSpeed;

	[Header("飛びつきひっかき攻撃の旋回速度")]
	[SerializeField]
	private float m_jumpAttackRotateSpeed;

	[Header("攻撃データ(飛びつきひっかき)")]
	[SerializeField]
	private AttackData m_attackDataJumpClaw;

	[Header("投げ攻撃の旋回速度")]
	[SerializeField]
	private float m_throwAttackRotateSpeed;

	[Header("攻撃データ(投げ)")]
	[SerializeField]
	private AttackData m_attackDataThrow;

	[Header("投げの叩きつけダメージ")]
	[SerializeField]
	private float m_throwAttackDamage;

	[Header("投げのとどめダメージ")]
	[SerializeField]
	private float m_throwFinishDamage;

	[Header("投げとどめの速度")]
	[SerializeField]
	private float m_throwFinishSpeed;

	[Header("投げとどめの旋回速度")]
	[SerializeField]
	private float m_throwFinishRotateSpeed;

	[Header("投げとどめの距離")]
	[SerializeField]
	private float m_throwFinishDistance;

	[Header("投げ用トランスフォーム(プレイヤー頭)")]
	[SerializeField]
	private Transform m_throwPlayerHeadTransform;

	[Header("投げ用トランスフォーム(エネミー頭)")]
	[SerializeField]
	private Transform m_throwEnemyHeadTransform;

	[Header("バックステップの旋回速度")]
	[SerializeField]
	private float m_backStepRotateSpeed;

	[Header("バックステップ時の注視点")]
	[SerializeField]
	private Transform m_backStepLookAtTarget;

	[Header("お札嫌がり後退時間")]
	[SerializeField]
	private float m_avoidLightDuration;

	[Header("お札嫌がり速度")]
	[SerializeField]
	private float m_avoidLightSpeed;

	[Header("お札嫌がり旋回速度")]
	[SerializeField]
	private float m_avoidLightRotateSpeed;

	[Header("攻撃データ(退出タックル)")]
	[SerializeField]
	private AttackData m_attackDataExitCharge;

	[Header("入退場ジャンプの距離")]
	[SerializeField]
	private float m_jumpDist;

	[Header("入退場ジャンプの高さ")]
	[SerializeField]
	private float m_jumpHeight;

	[Header("入退場ジャンプの滞空時間")]
	[SerializeField]
	private float m_jumpDuration;

	[Header("入場間隔")]
	[SerializeField]
	private Vector2 m_enterInterval;

	[Header("ドア開け用のレイヤーマスク")]
	[SerializeField]
	private LayerMask m_doorOpenLayerMask;

	[Header("入場時にリセットするスイッチID")]
	[SerializeField]
	private int[] m_enterResetSwitches;

	[Header("叫び演出用ボリューム")]
	[SerializeField]
	private Volume m_shoutVolume;

	[Header("叫び草木インタラクション")]
	[SerializeField]
	private GameObject m_shoutGrassInteraction;

	[Header("掴み演出用ボリューム")]
	[SerializeField]
	private Volume m_throwHoldVolume;

	[Header("掴み成功SE")]
	[SerializeField]
	private AudioPlayData m_grabAudioPlayData;

	[Header("掴み締め上げSE")]
	[SerializeField]
	private AudioPlayData[] m_strangleAudioPlayDatas;

	[Header("掴み締め上げSEの再生間隔")]
	[SerializeField]
	private float m_strangleAudioInterval;

	[Header("隠れ掴み締め上げSE")]
	[SerializeField]
	private AudioPlayData m_strangleAudioPlayDataHide;

	[Header("ボイス再生トランスフォーム")]
	[SerializeField]
	private Transform m_voiceTransform;

	[Header("見回しボイス")]
	[SerializeField]
	private AudioRandomPlayData[] m_voiceLookAroundPlayDataList;

	[Header("音検知ボイス")]
	[SerializeField]
	private AudioRandomPlayData[] m_voiceDetectPlayDataList;

	[Header("叫びボイス")]
	[SerializeField]
	private AudioPlayData[] m_contactVoiceDataList;

	[Header("威嚇ボイス")]
	[SerializeField]
	private AudioRandomPlayData[] m_roarVoiceDataList;

	[Header("小攻撃ボイス")]
	[SerializeField]
	private AudioRandomPlayData[] m_lowAttackVoicePlayDataList;

	[Header("大攻撃ボイス")]
	[SerializeField]
	private AudioRandomPlayData[] m_highAttackVoicePlayDataList;

	[Header("ステップボイス")]
	[SerializeField]
	private AudioRandomPlayData[] m_stepVoicePlayDataList;

	[Header("息遣い(通常)")]
	[SerializeField]
	private AudioRandomPlayDataRange[] m_voiceBreathIdlePlayDataList;

	[Header("息遣い(通常)の再生間隔")]
	[SerializeField]
	private Vector2 m_voiceBreathIdleInterval;

	[Header("呼びかけボイス")]
	[SerializeField]
	private AudioRandomPlayData[] m_voiceCallPlayDataList;

	[Header("呼びかけの再生間隔")]
	[SerializeField]
	private Vector2 m_voiceCallInterval;

	[Header("吐血予兆ボイス")]
	[SerializeField]
	private AudioRandomPlayData[] m_voiceVomitReadyPlayDataList;

	[Header("吐血ボイス")]
	[SerializeField]
	private AudioRandomPlayData[] m_voiceVomitPlayDataList;

	[Header("ひるみボイス")]
	[SerializeField]
	private AudioRandomPlayData[] m_voiceDamagePlayDataList;

	[Header("まばたきの間隔")]
	[SerializeField]
	private Vector2 m_blinkInterval;

	[Header("視認判定オブジェクト")]
	[SerializeField]
	private GameObject m_insightObj;

	[Header("肩乗りひよこオブジェクト")]
	[SerializeField]
	private GameObject m_chickObj;

	[Header("ボーナスコンテンツ管理")]
	[SerializeField]
	private EnemyBonusContentsManager m_bonusContentsManager;

	[Header("見失い退出確率")]
	[SerializeField]
	private float[] m_lostExitProbability;

	[Header("隠れ成功退出確率")]
	[SerializeField]
	private float[] m_hideExitProbability;

	[Header("オーディオプレーヤー")]
	[SerializeField]
	private AudioPlayer m_audioPlayer;

	[Header("足音プレーヤー")]
	[SerializeField]
	private FootstepPlayer[] m_footstepPlayers;

	[Header("音量補正高さ")]
	[SerializeField]
	private Vector2 m_volumeFixHeight;

	[Header("音量補正値")]
	[SerializeField]
	private Vector2 m_volumeFixRate;

	[Header("デバッグ用追跡点表示オブジェクト")]
	[SerializeField]
	private GameObject m_dbgChasePosObj;

	/// <summary>
	/// Awake sets this to the INIT entry, but only when the state machine component was created;
	/// otherwise it keeps its default null.
	/// </summary>
	private TinyFsmState m_prevState;

	private Transform m_transform;

	private CharacterController m_controller;

	private Animator m_animator;

	private NpcUtility m_npcUtil;

	private Transform m_playerTransform;

	private bool m_patrolReverseFlag;

	private int m_entranceId;

	private int m_stateId;

	private int m_hideObjType;

	private float m_chaseDuration;

	private float m_updateChasePosPeriod;

	private float m_timer;

	private float m_lookBackTimer;

	private float m_stuckTimer;

	private float m_outSightTimer;

	private float m_chaseTimer;

	private float m_vomitTimer;

	private float m_hideEndTimer;

	private float m_detectSightTimer;

	private float m_moveSpeedFix;

	private Vector3 m_stuckPos;

	private Vector3 m_soundDetectPos;

	private Transform m_soundDetectTransform;

	private Vector3 m_chasePos;

	private Vector3 m_recoveryPos;

	private GameObject m_avoidLightEventObj;

	private GameObject m_hideEventObj;

	private Transform m_hideThrowObj;

	private bool m_navMeshStuckFlag;

	private bool m_enterFlag;

	private bool m_avoidLightReserveFlag;

	private bool m_detectPathLengthFlag;

	private Collider[] m_doorOpenColliders;

	private Vector3 m_jumpPos;

	private Transform m_throughHoleTrans;

	private NavMeshHit m_hit;

	private NavMeshPath m_path;

	/// <summary>
	/// Fetched from the sight sensor's object in Start, where its length and angle are then
	/// replaced by the difficulty values.
	/// </summary>
	private FOVCollider m_fovCollider;

	private RadialBlur m_radialBlur;

	private MotionBlur m_motionBlur;

	/// <summary>
	/// Comes from the throw-hold volume, while m_radialBlur comes from the shout volume. They are
	/// distinct override objects unless both volumes share one profile.
	/// </summary>
	private RadialBlur m_throwHoldRadialBlur;

	private bool m_isShouting;

	private float m_shoutTimer;

	private float m_blinkTimer;

	private float m_breathTimer;

	private float m_callTimer;

	private bool m_isFreeze;

	private bool m_isPause;

	private Vector3 m_prevPosition;

	private Quaternion m_prevRotation;

	/// <summary>
	/// Any class can read this, but only this class can assign it. Awake sets it and OnDestroy
	/// clears it to null, so outside code that reads it after destruction gets null.
	/// </summary>
	public TinyFsmBehavior m_fsmBehavior { get; private set; }

	/// <summary>
	/// Other classes can read the table but cannot swap in a new array. The array's elements can
	/// still be written through the returned reference.
	/// </summary>
	public TinyFsmState[] m_states { get; private set; }

	/// <summary>
	/// Unity runs Awake before Start, so the state table and state machine component already exist
	/// before Start caches components and difficulty settings.
	/// </summary>
	private void Awake()
	{
		// Entries are looked up by casting EState values to int, as INIT is below, so each entry's
		// position has to match its EState member. Adding or reordering a state means changing
		// both together. The size 56 must equal the number of initializers, or the array creation
		// does not compile.
		m_states = new TinyFsmState[56]
		{
			new TinyFsmState(StateInit),
			new TinyFsmState(StateInactive),
			new TinyFsmState(StateHide),
			new TinyFsmState(StateIdle),
			new TinyFsmState(StateLookAround),
			new TinyFsmState(StatePatrol),
			new TinyFsmState(StatePatrolTurnLeft),
			new TinyFsmState(StatePatrolTurnRight),
			new TinyFsmState(StatePatrolLookBack),
			new TinyFsmState(StateSightDetect),
			new TinyFsmState(StateSoundDetect),
			new TinyFsmState(StateSoundResearchWalk),
			new TinyFsmState(StateSoundResearchRun),
			new TinyFsmState(StateContact),
			new TinyFsmState(StateContactShort),
			new TinyFsmState(StateChaseRun),
			new TinyFsmState(StateChaseJump),
			new TinyFsmState(StateDashJump),
			new TinyFsmState(StateAttack),
			new TinyFsmState(StateJumpAttack),
			new TinyFsmState(StateThrowAttack),
			new TinyFsmState(StateThrowHold),
			new TinyFsmState(StateThrow),
			new TinyFsmState(StateThrowRoar),
			new TinyFsmState(StateThrowFinish),
			new TinyFsmState(StateTurnLeft),
			new TinyFsmState(StateTurnRight),
			new TinyFsmState(StateWalkFront),
			new TinyFsmState(StateBackStep),
			new TinyFsmState(StateRoar),
			new TinyFsmState(StateVomit),
			new TinyFsmState(StateAvoidLightWait),
			new TinyFsmState(StateAvoidLight),
			new TinyFsmState(StateHideResearch),
			new TinyFsmState(StateHideDetect),
			new TinyFsmState(StateHideFound),
			new TinyFsmState(StateHideFoundSurpriseCloset),
			new TinyFsmState(StateHideFoundSurpriseCabinet),
			new TinyFsmState(StateHideHold),
			new TinyFsmState(StateEnter),
			new TinyFsmState(StateExit),
			new TinyFsmState(StateExitRun),
			new TinyFsmState(StateExitTurn),
			new TinyFsmState(StateExitJump),
			new TinyFsmState(StateJumpToGameObject),
			new TinyFsmState(StateThroughHole),
			new TinyFsmState(StateThroughGlass),
			new TinyFsmState(StatePeekReady),
			new TinyFsmState(StatePeek),
			new TinyFsmState(StatePeekDown),
			new TinyFsmState(StateKuraEnterReady),
			new TinyFsmState(StateKuraEnterJump),
			new TinyFsmState(StateEventIdle),
			new TinyFsmState(StateEventIdleCanNotice),
			new TinyFsmState(StateEventIdleNoSave),
			new TinyFsmState(StateEventIdleBattleNoSave)
		};
		// AddComponent attaches a fresh TinyFsmBehavior to this GameObject each time Awake runs.
		// The as cast yields null instead of throwing if the result is not that type, and the
		// check below handles that.
		m_fsmBehavior = base.gameObject.AddComponent(typeof(TinyFsmBehavior)) as TinyFsmBehavior;
		// Without the component, setup is skipped entirely and both m_fsmBehavior and m_prevState
		// stay null.
		if (m_fsmBehavior != null)
		{
			// The description carries this enemy as its owner. Its initial state is taken from the
			// table built just above, so the table must exist before this point.
			TinyFsmBehavior.Description description = new TinyFsmBehavior.Description(this);
			description.m_initState = m_states[(int)EState.INIT];
			m_fsmBehavior.SetUp(description);
			// m_prevState starts at the same INIT entry the machine starts in, so it begins equal
			// to the initial state rather than null.
			m_prevState = m_states[(int)EState.INIT];
		}
	}

	/// <summary>
	/// The code below dereferences the Player-tagged object, the sight sensor's FOVCollider and
	/// both volume profiles directly. Each must exist when Start runs, or a NullReferenceException
	/// stops the rest of Start, including the registration and publishing steps at its end.
	/// </summary>
	private void Start()
	{
		m_transform = base.transform;
		m_controller = GetComponent<CharacterController>();
		m_animator = GetComponent<Animator>();
		m_npcUtil = GetComponent<NpcUtility>();
		// FindWithTag returns null when no active object carries the Player tag, and reading
		// transform on that null throws.
		m_playerTransform = GameObject.FindWithTag("Player").transform;
		// Allocated once with ten slots, so anything that fills it can hold at most ten colliders
		// at a time.
		m_doorOpenColliders = new Collider[10];
		// Each time Start runs, it creates a new, unparented scene object named EnemySoundDetect,
		// separate from the enemy's own hierarchy.
		m_soundDetectTransform = new GameObject("EnemySoundDetect").transform;
		m_path = new NavMeshPath();
		// The three lines that follow overwrite the FOVCollider's length and angle and the
		// sensor's minimum visibility with values from the difficulty entry. Whatever the
		// inspector held for them is replaced.
		m_fovCollider = m_sightSensor.GetComponent<FOVCollider>();
		// The PlayerData difficulty is cast to int and used as an index into GameData's difficulty
		// list, so every difficulty value needs an entry there. For example, a difficulty whose
		// value is 2 reads the third entry.
		m_fovCollider.Length = SingletonMonoBehaviour<GameData>.Instance.m_difficultyData[(int)SingletonMonoBehaviour<PlayerData>.Instance.m_difficulty].m_enemySightLength;
		m_fovCollider.FOVAngle = SingletonMonoBehaviour<GameData>.Instance.m_difficultyData[(int)SingletonMonoBehaviour<PlayerData>.Instance.m_difficulty].m_enemySightFov;
		m_sightSensor.MinimumVisibility = SingletonMonoBehaviour<GameData>.Instance.m_difficultyData[(int)SingletonMonoBehaviour<PlayerData>.Instance.m_difficulty].m_enemySightAccurate;
		// The enemy registers with the audio manager using that difficulty entry's sound detection
		// factor, read through the same index as the sight values above.
		SingletonMonoBehaviour<AudioManager>.Instance.AddSoundDetectionObj(base.gameObject, SingletonMonoBehaviour<GameData>.Instance.m_difficultyData[(int)SingletonMonoBehaviour<PlayerData>.Instance.m_difficulty].m_soundDetectFix, 0.05f);
		// TryGet returns false and leaves the out field null when the profile has no override of
		// that type. So m_radialBlur, m_motionBlur or m_throwHoldRadialBlur can be null if a
		// volume lacks the effect.
		m_shoutVolume.profile.TryGet<RadialBlur>(out m_radialBlur);
		m_shoutVolume.profile.TryGet<MotionBlur>(out m_motionBlur);
		m_throwHoldVolume.profile.TryGet<RadialBlur>(out m_throwHoldRadialBlur);
		// Publishing the transform and this instance through TemporaryData lets other code reach
		// the enemy. Because this happens at the end of Start, anything reading those fields
		// earlier still sees their previous values.
		SingletonMonoBehaviour<TemporaryData>.Instance.m_enemyTransform = m_transform;
		SingletonMonoBehaviour<TemporaryData>.Instance.m_aiEnemy = this;
	}

	/// <summary>
	/// Shutting the state machine down here ties its lifetime to this enemy.
	/// </summary>
	private void OnDestroy()
	{
		// Guards the case where Awake could not attach the component.
		if (m_fsmBehavior != null)
		{
			m_fsmBehavior.ShutDown();
			// Clearing the reference leaves the public property null, so code still holding this
			// enemy cannot reach the shut-down machine through it.
			m_fsmBehavior = null;
		}
	}
}
