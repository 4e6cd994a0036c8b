/*
 * Drives a companion chick that, depending on a chick-state value kept in PlayerData, stays hidden
 * while an egg hatches, stays hidden until used, or appears at the player and follows them. A
 * TinyFsmBehavior added in Awake calls one handler per EState, and Start caches the components
 * those handlers use. While visible, Update plays call sounds, counts how long the chick has stood
 * still to dispatch SLEEP, and may remove the chick when it stays far from the player. Walk and
 * Run path toward the player through NpcUtility and fall back to Jump, which moves with the
 * CharacterController directly.
 */
using UnityEngine;
using DataTable;
using DG.Tweening;

public class AIChick : MonoBehaviour
{
	private const int EGG_ITEM_ID = 4;
	private const int CHICK_ITEM_ID = 3;
	/// <summary>
	/// Checked in Update: while this switch is on, the far-away countdown never removes the chick,
	/// and it is refilled whenever the chick is back within range.
	/// </summary>
	private const int INSIGHT_SWITCH_ID = 536;
	/// <summary>
	/// Index into PlayerData.m_variables_int holding the CMN.CHICK_VAR value that StateInit
	/// branches on and that hatching, Appear and the removal in Update write.
	/// </summary>
	private const int CHICK_STATE_VARIABLE_ID = 6;
	/// <summary>
	/// Index into PlayerData.m_variables_float for the hatch countdown, which StateWaitHatch lowers
	/// only while the egg item is held.
	/// </summary>
	private const int HATCH_TIME_VARIABLE_ID = 21;
	/// <summary>
	/// Seconds between repath calls to MoveNpc in Walk and Run; each successful repath also rolls
	/// the 10% jump.
	/// </summary>
	private const float CHASE_SET_DESTINATION_INTERVAL = 0.25f;

	[System.Serializable]
	public class MoveParam
	{
		public float m_beginSqrDist;
		public float m_endSqrDist;
		public float m_speed;
		public float m_rotateSpeed;
		public float m_acceleration;
	}

	/// <summary>
	/// Values double as indexes into m_states, so this order and the array built in Awake must
	/// match.
	/// </summary>
	public enum EState
	{
		INIT = 0,
		WAIT_HATCH,
		WAIT_USE,
		IDLE,
		TURN,
		JUMP,
		WALK,
		RUN,
		SLEEP,
	}

	// ユーザーイベント(ステートマシンのシグナルと重ならないよう100から)
	public enum UserEvent
	{
		SLEEP = 100,
		// 以下は送られない
		CATCH,
		THROW,
		HIT,
	}

	public TinyFsmBehavior m_fsmBehavior { get; private set; }
	public TinyFsmState[] m_states { get; private set; }

	[Header("グラフィック")]
	[SerializeField] private GameObject m_graphicObj = null;
	[Header("待機時間範囲")]
	[SerializeField] private Vector2 m_idleTime;
	[Header("睡眠時間範囲")]
	[SerializeField] private Vector2 m_sleepTime;
	[Header("歩き設定")]
	[SerializeField] private MoveParam m_walkParam = null;
	[Header("走り設定")]
	[SerializeField] private MoveParam m_runParam = null;
	[Header("眠るまでの停止時間")]
	[SerializeField] private float m_sleepInterval;
	[Header("鳴き声SE")]
	[SerializeField] private AudioRandomPlayDataRange m_callAudios = null;
	[Header("鳴き声間隔")]
	[SerializeField] private Vector2 m_callInterval;
	[Header("孵化SE")]
	[SerializeField] private AudioPlayData[] m_hatchAudios = null;
	[Header("敵の肩に乗るまでの時間")]
	[SerializeField] private float m_enemyRideTime;
	[Header("敵の肩に乗る確率")]
	[SerializeField] private float m_enemyRideProbability;
	[Header("敵の肩に乗るタイマーをカウントするSqr距離")]
	[SerializeField] private float m_enemyRideSqrDistance;

	private Transform m_transform;
	private CharacterController m_controller;
	private Animator m_animator;
	private NpcUtility m_npcUtil;
	private Transform m_playerTransform;
	/// <summary>
	/// Sub-step inside StateSleep: 0 while sleeping, 1 once SleepEnd has been started.
	/// </summary>
	private int m_stateId;
	/// <summary>
	/// Countdown shared by Idle, Walk, Run and Sleep; Idle and Sleep set it on ENTER, Walk and Run
	/// on each successful MoveNpc.
	/// </summary>
	private float m_stateTimer;
	private float m_callTimer;
	/// <summary>
	/// Seconds the position has stayed unchanged; drives the SLEEP dispatch and, above 0.1 s, the
	/// stuck check in Walk and Run.
	/// </summary>
	private float m_sleepTimer;
	private float m_enemyRideTimer;
	/// <summary>
	/// Set in Walk or Run ENTER when MoveNpc fails, so the switch to Jump happens on that state's
	/// first UPDATE.
	/// </summary>
	private bool m_navMeshStuckFlag;
	/// <summary>
	/// Position at the end of the previous visible Update, used to detect a stationary chick.
	/// </summary>
	private Vector3 m_prevPosition;

	private void Awake()
	{
		// Order must follow EState because every lookup uses m_states[(int)EState.X].
		m_states = new[]
		{
			new TinyFsmState(StateInit),
			new TinyFsmState(StateWaitHatch),
			new TinyFsmState(StateWaitUse),
			new TinyFsmState(StateIdle),
			new TinyFsmState(StateTurn),
			new TinyFsmState(StateJump),
			new TinyFsmState(StateWalk),
			new TinyFsmState(StateRun),
			new TinyFsmState(StateSleep),
		};
		// The machine starts in INIT; StateInit then reads the saved chick state on its first
		// UPDATE.
		m_fsmBehavior = gameObject.AddComponent(typeof(TinyFsmBehavior)) as TinyFsmBehavior;

		if (m_fsmBehavior != null)
		{
			TinyFsmBehavior.Description desc = new TinyFsmBehavior.Description(this);
			desc.m_initState = m_states[(int)EState.INIT];
			m_fsmBehavior.SetUp(desc);
		}
	}

	private void Start()
	{
		m_transform = transform;
		m_controller = GetComponent<CharacterController>();
		// The Animator sits on a child named Graphic, and a GameObject tagged Player must exist,
		// or these lookups throw.
		m_animator = m_transform.Find("Graphic").GetComponent<Animator>();
		m_npcUtil = GetComponent<NpcUtility>();
		m_playerTransform = GameObject.FindWithTag("Player").transform;
		m_callTimer = Random.Range(m_callInterval.x, m_callInterval.y);
		// The removal countdown starts full, so removal happens at the earliest m_enemyRideTime
		// seconds after the chick is far from the player.
		m_enemyRideTimer = m_enemyRideTime;
	}

	private void Update()
	{
		TinyFsmState current = m_fsmBehavior.GetCurrentState();

		// Hidden and initialising states skip sounds, sleep detection and removal entirely.
		if (current == m_states[(int)EState.INIT] ||
			current == m_states[(int)EState.WAIT_HATCH] ||
			current == m_states[(int)EState.WAIT_USE])
		{
			return;
		}

		float deltaTime = Time.deltaTime;

		if(current != m_states[(int)EState.SLEEP])
		{
			//通常鳴き声
			m_callTimer -= deltaTime;
			// While another Chick sound is still playing the timer is not refilled, so the call is
			// retried every frame until none is playing.
			if(m_callTimer < 0)
			{
				if(!SingletonMonoBehaviour<AudioManager>.Instance.IsPlaySe(null, null, "Chick"))
				{
					m_callTimer = Random.Range(m_callInterval.x, m_callInterval.y);

					AudioPlayData data = m_callAudios.GetPlayData();
					SingletonMonoBehaviour<AudioManager>.Instance.PlaySe(data.clip, data.volume, data.pitch,
																		m_transform, 0.5f, 8.0f, false, "Chick",
																		AudioManager.AudioSourcePriorityType.Medium, false, false, 0, false);
				}
			}

			// Stillness is judged against last frame's position; after m_sleepInterval seconds
			// still, SLEEP is dispatched every frame until a state accepts it, and only Idle does.
			if (Vector3Extension.IsEqual(m_transform.position, m_prevPosition))
			{
				m_sleepTimer += deltaTime;
				if (m_sleepTimer >= m_sleepInterval)
				{
					m_fsmBehavior.Dispatch(TinyFsmEvent.CreateUserEvent((int)UserEvent.SLEEP));
				}
			}
			else
			{
				m_sleepTimer = 0;
			}
		}

		//敵の肩に乗る判定
		if (Vector3Extension.SqrDistance(m_transform.position, m_playerTransform.position) >= m_enemyRideSqrDistance)
		{
			m_enemyRideTimer -= deltaTime;
			if(m_enemyRideTimer < 0)
			{
				//原生種がいない場合のみカウント
				if (!SingletonMonoBehaviour<PlayerData>.Instance.m_switches[INSIGHT_SWITCH_ID])
				{
					if (Random.value <= m_enemyRideProbability)
					{
						//イメチェン用にデータベースに情報を記録
						SingletonMonoBehaviour<PlayerData>.Instance.m_variables_int[CHICK_STATE_VARIABLE_ID] = (int)CMN.CHICK_VAR.CHILD_ON_ENEMY;

						//見た目を消して自身を破棄
						m_graphicObj.SetActive(false);
						// Destroy only takes effect at the end of the frame, so the component is
						// disabled and the method returns at once, skipping the rest of Update.
						enabled = false;
						Destroy(gameObject);
						return;
					}
					else
					{
						//失敗したらタイマー再設定
						m_enemyRideTimer = m_enemyRideTime;
					}
				}
			}
		}
		else
		{
			// Near the player the countdown is only refilled while the switch is on; with it off,
			// time already counted down is kept.
			if (SingletonMonoBehaviour<PlayerData>.Instance.m_switches[INSIGHT_SWITCH_ID])
			{
				m_enemyRideTimer = m_enemyRideTime;
			}
		}

		m_prevPosition = m_transform.position;
	}

	private void OnDestroy()
	{
		// After shutdown the reference is cleared, so ChangeState does nothing from then on.
		if (m_fsmBehavior != null)
		{
			m_fsmBehavior.ShutDown();
			m_fsmBehavior = null;
		}
	}

	public void ChangeState(TinyFsmState nextState)
	{
		if (m_fsmBehavior != null)
		{
			m_fsmBehavior.ChangeState(nextState);
		}
	}

	public TinyFsmState StateInit(TinyFsmEvent fsmEvent)
	{
		switch (fsmEvent.Signal)
		{
			case TinyFsmSignal.UPDATE:
				{
					//持ち主の状態で処理を分岐
					switch(SingletonMonoBehaviour<PlayerData>.Instance.m_variables_int[CHICK_STATE_VARIABLE_ID])
					{
						case (int)CMN.CHICK_VAR.EGG_USE:
							{
								//孵化待機
								ChangeState(m_states[(int)EState.WAIT_HATCH]);
							}
							break;
						case (int)CMN.CHICK_VAR.CHICK_UNUSE:
							{
								//使用待機
								ChangeState(m_states[(int)EState.WAIT_USE]);
							}
							break;
						case (int)CMN.CHICK_VAR.CHICK_USE:
							{
								//画面遷移で隠している時は移動しない
								if (!SingletonMonoBehaviour<TemporaryData>.Instance.m_isChangeSceneBlackOut)
								{
									//プレイヤーの頭の上に出現
									Appear();
								}
							}
							break;
						case (int)CMN.CHICK_VAR.CHILD_ON_ENEMY:
							{
								//敵の肩に乗っている場合は表示しない
								Destroy(gameObject);
							}
							break;
					}
				}
				break;
			case TinyFsmSignal.ENTER:
				break;
			case TinyFsmSignal.EXIT:
				break;
			case (int)UserEvent.CATCH:
				break;
			case (int)UserEvent.THROW:
				break;
		}

		return TinyFsmState.End();
	}

	public TinyFsmState StateWaitHatch(TinyFsmEvent fsmEvent)
	{
		switch (fsmEvent.Signal)
		{
			case TinyFsmSignal.ENTER:
				//見た目を不可視化
				m_graphicObj.SetActive(false);
				break;
			case TinyFsmSignal.UPDATE:
				//卵を持っていたら
				if (SingletonMonoBehaviour<PlayerData>.Instance.HaveItem(EGG_ITEM_ID))
				{
					SingletonMonoBehaviour<PlayerData>.Instance.m_variables_float[HATCH_TIME_VARIABLE_ID] -= fsmEvent.GetDeltaTime;
					
					//孵化カウントが0以下になったら孵化
					if (!SingletonMonoBehaviour<TemporaryData>.Instance.m_isEvent &&
						SingletonMonoBehaviour<PlayerData>.Instance.m_variables_float[HATCH_TIME_VARIABLE_ID] < 0)
					{
						//コントローラー振動
						SingletonMonoBehaviour<NsInputManager>.Instance.PlayVibration(0.4f, 0.5f,
							NsInputManager.VibrationMotorType.BOTH);

						//SEを再生
						foreach (AudioPlayData data in m_hatchAudios)
						{
							SingletonMonoBehaviour<AudioManager>.Instance.PlaySe(data.clip, data.volume, data.pitch,
								null, 4.0f, 32.0f, false, "", AudioManager.AudioSourcePriorityType.Medium, false, false, 0, false);
						}

						//インベントリから卵を無くす
						SingletonMonoBehaviour<PlayerData>.Instance.GetItem(EGG_ITEM_ID, -1);

						//ひよこを再取得
						SingletonMonoBehaviour<PlayerData>.Instance.GetItem(CHICK_ITEM_ID, 1);

						//ひよこ使用可能に処理遷移
						SingletonMonoBehaviour<PlayerData>.Instance.m_variables_int[CHICK_STATE_VARIABLE_ID] = (int)CMN.CHICK_VAR.CHICK_UNUSE;

						ChangeState(m_states[(int)EState.WAIT_USE]);
					}
				}
				break;
			case TinyFsmSignal.EXIT:
				break;
		}
		return TinyFsmState.End();
	}

	/// <summary>
	/// The chick stays hidden and this handler never changes state; Appear is the shown way out.
	/// </summary>
	public TinyFsmState StateWaitUse(TinyFsmEvent fsmEvent)
	{
		switch (fsmEvent.Signal)
		{
			case TinyFsmSignal.ENTER:
				//見た目を不可視化
				m_graphicObj.SetActive(false);

				break;
			case TinyFsmSignal.UPDATE:
			case (int)UserEvent.CATCH:
			case (int)UserEvent.THROW:
			case (int)UserEvent.HIT:
			case TinyFsmSignal.EXIT:
				break;
		}
		return TinyFsmState.End();
	}

	public TinyFsmState StateIdle(TinyFsmEvent fsmEvent)
	{
		switch (fsmEvent.Signal)
		{
			case TinyFsmSignal.ENTER:
				{
					m_npcUtil.StopNpc();
					m_npcUtil.SetLookAtTarget(Camera.main.transform, 0.5f);

					m_stateTimer = Random.Range(m_idleTime.x, m_idleTime.y);

					// Skips the cross-fade when an Idle-tagged clip is already playing, so
					// arriving from Sleep, which waits for such a clip, does not restart it.
					if (!m_animator.GetCurrentAnimatorStateInfo(0).IsTag("Idle"))
					{
						m_animator.CrossFadeInFixedTime("Idle", 0.2f);
					}
				}
				break;
			case TinyFsmSignal.UPDATE:
				{
					float deltaTime = fsmEvent.GetDeltaTime;

					// Gravity is applied as a constant downward speed: with gravity.y -9.81 and a
					// 0.02 s frame the chick moves 0.196 units down.
					m_controller.Move(Vector3.down * -Physics.gravity.y * deltaTime);

					// Timer and distance checks only run while the clip named Idle plays, so
					// variations and transitions hold the chick where it is.
					if (m_animator.GetCurrentAnimatorStateInfo(0).IsName("Idle"))
					{
						m_stateTimer -= deltaTime;
						if (m_stateTimer < 0)
						{
							m_stateTimer = Random.Range(m_idleTime.x, m_idleTime.y);

							//抽選判定	50%でプレイヤーの方を向く
							int flag = _IsNeedTurn(45, m_playerTransform.position);
							if (Random.value < 0.5f && flag >= 0)
							{
								ChangeState(m_states[(int)EState.TURN]);
								break;
							}
							else
							{
								// Integer Random.Range excludes the upper bound, so this picks
								// IdleVariation1 to IdleVariation4.
								m_animator.CrossFadeInFixedTime("IdleVariation" + Random.Range(1, 5).ToString(), 0.2f);
							}
						}

						float sqrDist = Vector3Extension.SqrDistance(m_transform.position, m_playerTransform.position);

						// Run is tested first so the larger threshold wins; with run begin 25 and
						// walk begin 9, a squared distance of 16 walks and 30 runs.
						if (sqrDist >= m_runParam.m_beginSqrDist)
						{
							ChangeState(m_states[(int)EState.RUN]);
						}
						else if (sqrDist >= m_walkParam.m_beginSqrDist)
						{
							ChangeState(m_states[(int)EState.WALK]);
						}
					}
				}
				break;
			case (int)UserEvent.SLEEP:
				// SLEEP is dropped while a variation or transition plays; Update keeps sending it
				// each frame, so it is taken once the Idle clip settles.
				if (m_animator.GetCurrentAnimatorStateInfo(0).IsName("Idle") &&
					!m_animator.IsInTransition(0))
				{
					ChangeState(m_states[(int)EState.SLEEP]);
				}
				break;
			case (int)UserEvent.CATCH:
			case (int)UserEvent.THROW:
			case (int)UserEvent.HIT:
			case TinyFsmSignal.EXIT:
				break;
		}
		return TinyFsmState.End();
	}

	public TinyFsmState StateTurn(TinyFsmEvent fsmEvent)
	{
		switch (fsmEvent.Signal)
		{
			case TinyFsmSignal.ENTER:
				{
					m_npcUtil.StopNpc();
					//プレイヤーが居る方を向く
					m_npcUtil.TurnToPointByTime(m_playerTransform.position, 1.0f, Ease.OutSine, false);
					// Turn reuses the Jump clip without moving; the one-second rotation and the
					// clip run together, and Idle returns when the clip reaches normalizedTime 1.
					m_animator.CrossFadeInFixedTime("Jump", 0.05f);
				}
				break;
			case TinyFsmSignal.UPDATE:
				{
					AnimatorStateInfo info = m_animator.GetCurrentAnimatorStateInfo(0);
					if (!m_animator.IsInTransition(0) &&
						 info.IsName("Jump"))
					{
						if (info.normalizedTime >= 1)
						{
							ChangeState(m_states[(int)EState.IDLE]);
						}
					}
				}
				break;
			case (int)UserEvent.CATCH:
			case (int)UserEvent.THROW:
			case (int)UserEvent.HIT:
			case TinyFsmSignal.EXIT:
				break;
		}
		return TinyFsmState.End();
	}

	public TinyFsmState StateJump(TinyFsmEvent fsmEvent)
	{
		switch (fsmEvent.Signal)
		{
			case TinyFsmSignal.ENTER:
				{
					m_npcUtil.StopNpc();
					//プレイヤーが居る方を向く
					m_npcUtil.TurnToPointByTime(m_playerTransform.position, 1.0f, Ease.OutSine, false);
					m_animator.CrossFadeInFixedTime("Jump", 0.05f);
				}
				break;
			case TinyFsmSignal.UPDATE:
				{
					float deltaTime = fsmEvent.GetDeltaTime;

					// Jump moves straight through the CharacterController at run speed plus
					// gravity instead of along the NavMesh, which is how it serves as the fallback
					// when pathing fails.
					Vector3 vec = m_transform.forward * m_runParam.m_speed;
					vec += Vector3.down * -Physics.gravity.y;
					m_controller.Move(vec * deltaTime);

					AnimatorStateInfo info = m_animator.GetCurrentAnimatorStateInfo(0);
					if (!m_animator.IsInTransition(0) &&
						 info.IsName("Jump"))
					{
						float sqrDist = Vector3Extension.SqrDistance(m_transform.position, m_playerTransform.position);
						// Exits are checked in order: still beyond the run end threshold leaves
						// for Run at 80% of the clip, beyond the walk end threshold for Walk at
						// 90%, otherwise Idle at the end.
						if (sqrDist >= m_runParam.m_endSqrDist && info.normalizedTime >= 0.8f)
						{
							ChangeState(m_states[(int)EState.RUN]);
						}
						else if (sqrDist >= m_walkParam.m_endSqrDist && info.normalizedTime >= 0.9f)
						{
							ChangeState(m_states[(int)EState.WALK]);
						}
						else if (info.normalizedTime >= 1)
						{
							ChangeState(m_states[(int)EState.IDLE]);
						}
					}
				}
				break;
			case (int)UserEvent.CATCH:
			case (int)UserEvent.THROW:
			case (int)UserEvent.HIT:
			case TinyFsmSignal.EXIT:
				break;
		}
		return TinyFsmState.End();
	}

	public TinyFsmState StateWalk(TinyFsmEvent fsmEvent)
	{
		switch (fsmEvent.Signal)
		{
			case TinyFsmSignal.ENTER:
				{
					m_npcUtil.StopNpc();

					// A false return from MoveNpc is treated as the chick not being on the
					// NavMesh.
					if (m_npcUtil.MoveNpc(m_playerTransform.position,
						m_walkParam.m_speed, m_walkParam.m_rotateSpeed, m_walkParam.m_acceleration,
						true, 0.1f, true, false, false))
					{
						m_stateTimer = CHASE_SET_DESTINATION_INTERVAL;
						m_animator.CrossFadeInFixedTime("Walk", 0.2f);
					}
					else
					{
						//ナビメッシュに乗っていなかったら、ジャンプステートに遷移
						m_navMeshStuckFlag = true;
					}
				}
				break;
			case TinyFsmSignal.UPDATE:
				{
					//ナビメッシュに乗れなかったらジャンプ
					if (m_navMeshStuckFlag)
					{
						m_navMeshStuckFlag = false;
						ChangeState(m_states[(int)EState.JUMP]);
					}
					else if (m_npcUtil.IsMoving())
					{
						// Moving yet unchanged in position for over 0.1 s counts as stuck and
						// triggers a jump.
						if(m_sleepTimer > 0.1f)
						{
							ChangeState(m_states[(int)EState.JUMP]);
						}
						else
						{
							m_stateTimer -= fsmEvent.GetDeltaTime;
							if (m_stateTimer < 0)
							{
								// Repaths every CHASE_SET_DESTINATION_INTERVAL seconds; at 0.25 s
								// the 10% roll gives about 0.4 jumps per second of walking.
								if (m_npcUtil.MoveNpc(m_playerTransform.position,
									m_walkParam.m_speed, m_walkParam.m_rotateSpeed, m_walkParam.m_acceleration,
									true, 0.1f, true, false, false))
								{
									m_stateTimer = CHASE_SET_DESTINATION_INTERVAL;

									//10％でジャンプ
									if (Random.value < 0.1f)
									{
										ChangeState(m_states[(int)EState.JUMP]);
										// This break leaves the outer switch, skipping the
										// distance checks below after the state change.
										break;
									}
								}
								else
								{
									ChangeState(m_states[(int)EState.JUMP]);
									break;
								}
							}

							float sqrDist = Vector3Extension.SqrDistance(m_transform.position, m_playerTransform.position);
							// Walk hands off to Run beyond the run begin threshold and stops at
							// the walk end threshold; between the two it keeps walking.
							if (sqrDist >= m_runParam.m_beginSqrDist)
							{
								ChangeState(m_states[(int)EState.RUN]);
							}
							else if (sqrDist <= m_walkParam.m_endSqrDist)
							{
								ChangeState(m_states[(int)EState.IDLE]);
							}
						}
					}
					else
					{
						//ナビメッシュに乗っていなかったら、ジャンプステートに遷移
						ChangeState(m_states[(int)EState.JUMP]);
					}
				}
				break;
			case (int)UserEvent.CATCH:
			case (int)UserEvent.THROW:
			case (int)UserEvent.HIT:
			case TinyFsmSignal.EXIT:
				break;
		}
		return TinyFsmState.End();
	}

	public TinyFsmState StateRun(TinyFsmEvent fsmEvent)
	{
		switch (fsmEvent.Signal)
		{
			case TinyFsmSignal.ENTER:
				{
					m_npcUtil.StopNpc();

					if (m_npcUtil.MoveNpc(m_playerTransform.position,
						m_runParam.m_speed, m_runParam.m_rotateSpeed, m_runParam.m_acceleration,
						true, CHASE_SET_DESTINATION_INTERVAL, true, false, false))
					{
						m_stateTimer = CHASE_SET_DESTINATION_INTERVAL;
						m_animator.CrossFadeInFixedTime("Run", 0.2f);
					}
					else
					{
						//ナビメッシュに乗っていなかったら、ジャンプステートに遷移
						m_navMeshStuckFlag = true;
					}
				}
				break;
			case TinyFsmSignal.UPDATE:
				{
					//ナビメッシュに乗れなかったらジャンプ
					if (m_navMeshStuckFlag)
					{
						m_navMeshStuckFlag = false;
						ChangeState(m_states[(int)EState.JUMP]);
					}
					else if (m_npcUtil.IsMoving())
					{
						if(m_sleepTimer > 0.1f)
						{
							ChangeState(m_states[(int)EState.JUMP]);
						}
						else
						{
							m_stateTimer -= fsmEvent.GetDeltaTime;
							if (m_stateTimer < 0)
							{
								if (m_npcUtil.MoveNpc(m_playerTransform.position,
									m_runParam.m_speed, m_runParam.m_rotateSpeed, m_runParam.m_acceleration,
									true, CHASE_SET_DESTINATION_INTERVAL, true, false, false))
								{
									m_stateTimer = CHASE_SET_DESTINATION_INTERVAL;

									//10％でジャンプ
									if (Random.value < 0.1f)
									{
										ChangeState(m_states[(int)EState.JUMP]);
										break;
									}
								}
								else
								{
									ChangeState(m_states[(int)EState.JUMP]);
									break;
								}
							}

							float sqrDist = Vector3Extension.SqrDistance(m_transform.position, m_playerTransform.position);
							// Run has no Walk fallback: it keeps running until inside the run end
							// threshold, then goes straight to Idle.
							if (sqrDist <= m_runParam.m_endSqrDist)
							{
								ChangeState(m_states[(int)EState.IDLE]);
							}
						}
					}
					else
					{
						//ナビメッシュに乗っていなかったら、ジャンプステートに遷移
						ChangeState(m_states[(int)EState.JUMP]);
					}
				}
				break;
			case (int)UserEvent.CATCH:
			case (int)UserEvent.THROW:
			case (int)UserEvent.HIT:
			case TinyFsmSignal.EXIT:
				break;
		}
		return TinyFsmState.End();
	}

	public TinyFsmState StateSleep(TinyFsmEvent fsmEvent)
	{
		switch (fsmEvent.Signal)
		{
			case TinyFsmSignal.ENTER:
				{
					m_npcUtil.StopNpc();
					//プレイヤーを見つめるのを解除
					m_npcUtil.DeleteLookAtTarget(2.0f);
					// Resets the sub-step so each sleep starts with the countdown.
					m_stateId = 0;
					m_stateTimer = Random.Range(m_sleepTime.x, m_sleepTime.y);
					m_animator.CrossFadeInFixedTime("SleepBegin", 0.2f);
				}
				break;
			case TinyFsmSignal.EXIT:
				//睡眠サインを出した後に再度更新を始めるため、時間を０にして更新を始める
				m_sleepTimer = 0;
				break;
			case TinyFsmSignal.UPDATE:
				{
					switch (m_stateId)
					{
						case 0:
							m_stateTimer -= fsmEvent.GetDeltaTime;
							if (m_stateTimer < 0)
							{
								m_animator.CrossFadeInFixedTime("SleepEnd", 0.2f);
								m_stateId++;
							}
							break;
						case 1:
							// Waits for SleepEnd to hand over to an Idle-tagged clip before
							// entering Idle, whose ENTER then skips its own cross-fade.
							if (m_animator.GetCurrentAnimatorStateInfo(0).IsTag("Idle"))
							{
								ChangeState(m_states[(int)EState.IDLE]);
							}
							break;
					}
				}
				break;
			case (int)UserEvent.CATCH:
			case (int)UserEvent.THROW:
			case (int)UserEvent.HIT:
				break;
		}
		return TinyFsmState.End();
	}

	/// <summary>
	/// Returns the side to turn toward when pos lies at least needAngle degrees from forward, else
	/// -1. The signed angle is scaled to -1..1: with needAngle 45 the limit is 0.25, a target 90
	/// degrees away with cross.y below zero gives -0.5, which is LEFT, and one 30 degrees away
	/// gives about 0.17 and -1.
	/// </summary>
	private int _IsNeedTurn(float needAngle, Vector3 pos)
	{
		float needAngleRate = needAngle / 180;
		Vector3 cross = Vector3.Cross(m_transform.forward, pos - m_transform.position);
		float angRate = Vector3.Angle(m_transform.forward, pos - m_transform.position) * (cross.y < 0 ? -1 : 1) / 180;

		if (angRate <= -needAngleRate)
		{
			//左
			return (int)CMN.TARGET_DIR.LEFT;
		}
		else if (needAngleRate <= angRate)
		{
			//右
			return (int)CMN.TARGET_DIR.RIGHT;
		}

		//必要な角度外だった
		return -1;
	}

	/// <summary>
	/// Writing CHICK_USE first means StateInit calls Appear again whenever the chick is reloaded;
	/// the chick is then placed at the player's position with a random heading, its movement
	/// components and graphic enabled, and Idle entered.
	/// </summary>
	public void Appear()
	{
		SingletonMonoBehaviour<PlayerData>.Instance.m_variables_int[CHICK_STATE_VARIABLE_ID] = (int)CMN.CHICK_VAR.CHICK_USE;
		m_transform.position = m_playerTransform.position;
		m_transform.rotation = Quaternion.Euler(0, Random.Range(0f, 360f), 0);
		m_controller.enabled = true;
		m_npcUtil.GetNavMeshAgent().enabled = true;
		m_graphicObj.SetActive(true);
		ChangeState(m_states[(int)EState.IDLE]);
	}

	/// <summary>
	/// The CharacterController is disabled around the position write because an enabled controller
	/// can overwrite a direct transform move; the NavMeshAgent is warped separately so its own
	/// position matches. The current state is left unchanged.
	/// </summary>
	public void WarpToPlayer()
	{
		m_controller.enabled = false;
		m_transform.position = m_playerTransform.position;
		m_transform.rotation = m_playerTransform.rotation;
		m_controller.enabled = true;
		m_npcUtil.GetNavMeshAgent().Warp(m_playerTransform.position);
	}
}
