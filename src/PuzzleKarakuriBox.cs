/*
 * Runs a box-rolling puzzle. The box moves over a grid of positions, and its grid index, saved
 * rotation and a progress count are kept in PlayerData variables. Update reads input according to
 * m_state. A roll tweens the parent transform, then _EndRotate moves that rotation into the child,
 * saves it and runs _CheckClear, which advances the count when the faces come up in order. Look
 * mode moves the box to a pivot so the player can spin it freely. _ResetBox drops the box back at
 * grid index 6. InitializeBox restores the saved layout, BeginPuzzle enables Update, and
 * _EndPuzzle sets the clear or cancel switch and disables the component.
 */
using UnityEngine;
using DG.Tweening;

/// <summary>
///  箱形謎解きギミック処理クラス
/// </summary>
public class PuzzleKarakuriBox : MonoBehaviour
{
	/// <summary>
	///  クリア用スイッチID
	/// </summary>
	private const int CLEAR_SWITCH_ID = 444;

	/// <summary>
	///  キャンセル用スイッチID
	/// </summary>
	private const int CANCEL_SWITCH_ID = 445;

	/// <summary>
	///  箱の現在のポジションID記録用変数ID
	/// </summary>
	private const int POSITION_VARIABLE_ID = 71;

	/// <summary>
	///  箱の各面の回転値記録用変数ID
	/// </summary>
	private const int ROTATE_VARIABLE_ID_BEGIN = 4;

	/// <summary>
	///  箱の各面の回転値の正解数記録用変数ID
	/// </summary>
	private const int CORRECT_COUNT_VARIABLE_ID = 73;

	/// <summary>
	///  箱の親トランスフォーム
	/// </summary>
	[Header("箱の親トランスフォーム")]
	[SerializeField]
	private Transform m_boxParentTransform = null;

	/// <summary>
	///  箱の元トランスフォーム
	/// </summary>
	[Header("箱の元トランスフォーム")]
	[SerializeField]
	private Transform m_boxOriginalTransform = null;

    /// <summary>
    ///  クリア用ピボットトランスフォーム
    /// </summary>
    [Header("クリア用ピボット")]
    [SerializeField]
    private Transform m_clearPivotTransform = null;

    /// <summary>
    ///  蓋トランスフォーム
    /// </summary>
    [Header("蓋トランスフォーム")]
    [SerializeField]
    private Transform m_lidTransform = null;

	/// <summary>
	///  箱注視用ピボットトランスフォーム
	/// </summary>
	[Header("箱注視トランスフォーム")]
	[SerializeField]
	private Transform m_lookPivotTransform = null;

	/// <summary>
	///  サブカメラのトランスフォーム
	/// </summary>
	[Header("サブカメラトランスフォーム")]
	[SerializeField]
	private Transform m_cameraTransform = null;

	/// <summary>
	///  ID毎の箱の位置トランスフォーム
	/// </summary>
	[Header("ID毎の箱の位置")]
	[SerializeField]
	private Transform[] m_boxPosList = null;

	/// <summary>
	///  転がしモーション時の高さ補正値
	/// </summary>
	[Header("転がす時の高さ補正")]
	[SerializeField]
	private float m_rotateHeightFix = 0.0f;

	/// <summary>
	///  転がしモーションの時間
	/// </summary>
	[Header("転がす時の時間")]
	[SerializeField]
	private float m_rotateTime = 0.0f;

	/// <summary>
	///  移動の遷移タイプ
	/// </summary>
	[Header("移動の遷移タイプ")]
	[SerializeField]
	private Ease m_moveEaseType = Ease.Unset;

	/// <summary>
	///  回転の遷移タイプ
	/// </summary>
	[Header("回転の遷移タイプ")]
	[SerializeField]
	private Ease m_rotateEaseType = Ease.Unset;

	/// <summary>
	///  方向判別用トランスフォーム
	/// </summary>
	[Header("方向判別用トランスフォーム")]
	[SerializeField]
	private Transform[] m_dirTransforms = null;

	/// <summary>
	///  リセットSE
	/// </summary>
	[Header("リセットSE")]
	[SerializeField]
	private DataTable.AudioPlayData[] m_resetAudios = null;

	/// <summary>
	///  転がしSE
	/// </summary>
	[Header("転がしSE")]
	[SerializeField]
	private DataTable.AudioPlayDataRange m_rotateAudio = null;

    /// <summary>
    ///  位置在りなしの進捗初期化SE
    /// </summary>
    [Header("進捗初期化SE")]
    [SerializeField]
    private DataTable.AudioPlayData m_progressInitAudio = null;

    /// <summary>
    ///  注視モード遷移時間
    /// </summary>
    [Header("注視モード遷移時間")]
    [SerializeField]
	private float m_lookModeTransitTime = 0.0f;

	/// <summary>
	///  注視モード遷移タイプ
	/// </summary>
	[Header("注視モード遷移タイプ")]
	[SerializeField]
	private Ease m_lookModeEaseType = Ease.Unset;

	/// <summary>
	///  注視モードの回転速度
	/// </summary>
	[Header("注視モードの回転速度")]
	[SerializeField]
	private float m_lookRotateSpeed = 0.0f;

	/// <summary>
	///  注視モードの回転速度(マウスドラッグ用)
	/// </summary>
	[Header("注視モードの回転速度(マウスドラッグ)")]
	[SerializeField]
	private float m_lookRotateSpeedMouseDrag = 0.0f;

	/// <summary>
	///  各面のオブジェクト字幕のラベル
	/// </summary>
	[Header("各面のオブジェクト字幕のラベル")]
	[SerializeField]
	private string[] m_objectCaptionLabels;

	/// <summary>
	///  サブイベント
	/// </summary>
	[Header("サブイベント")]
	[SerializeField]
	private NS_Event m_subEvent = null;

	/// <summary>
	///  謎解き状態フラグ
	/// </summary>
	private bool m_nowPuzzle = false;

	/// <summary>
	///  状態
	/// </summary>
	private State m_state = State.Put;

	/// <summary>
	///  状態
	/// </summary>
	private enum State
	{
		/// <summary>
		/// Put is the only state that reads rolling, look, reset and cancel input. Every roll that
		/// does not clear returns here.
		/// </summary>
		Put,	// 配置中(移動回転可能状態)
		Look,	// 注視中(回転のみ可能状態)
		/// <summary>
		/// Wait lasts for the whole of a roll or a look-mode transition, so input cannot start a
		/// second tween on the same transform.
		/// </summary>
		Wait,	// 待機(入力不可状態)
		/// <summary>
		/// Clear is set by _EndRotate and handled on the next Update, which ends the puzzle.
		/// </summary>
		Clear,	// クリア(クリア演出用状態)
		/// <summary>
		/// Reset has no case in Update, so all input is ignored until the reset sequence's callback
		/// sets Put.
		/// </summary>
		Reset,	// リセット中(リセット演出用状態)
	}

	/// <summary>
	///  数字が上を向いている面のID
	/// </summary>
	private int m_upFaceId = -1;

	/// <summary>
	///  現在の字幕対象のIDの記録用
	/// </summary>
	private int m_captionId = -1;

	/// <summary>
	///  起動時処理
	/// </summary>
	private void Start()
	{
		// Keeps Update from running until BeginPuzzle enables the component. _EndPuzzle disables
		// it again.
		enabled = false;
	}

	/// <summary>
	///  毎フレーム更新処理
	/// </summary>
	private void Update()
	{
		if (!m_nowPuzzle)
		{
			return;
		}

		switch (m_state)
		{
			case State.Wait:
				break;
			case State.Put:		// 配置中状態の処理
				// 向いている各面のオブジェクト字幕表示処理
				for (int i = 0; i < 6; i++)
				{
					// A face counts as up when the vector from the box centre to its direction
					// marker is within 1 degree of world up. The loop breaks on the first match.
					if (Vector3.Angle(m_dirTransforms[i].position - m_boxOriginalTransform.position, Vector3.up) <= 1)
					{
						// Comparing with m_captionId shows the caption once per change of up face
						// rather than every frame. Code that hides the caption sets the ID to -1,
						// so the next match shows it again.
						if (m_captionId != i)
						{
							m_captionId = i;
							SingletonMonoBehaviour<UICaptionAndChoices>.Instance.ShowObjectCaption(m_objectCaptionLabels[i], false);
						}
						break;
					}
				}
				// The else-if chain handles at most one input per frame, in this priority order.
				if (SingletonMonoBehaviour<NsInputManager>.Instance.GetButtonDown("UIDefault"))	// 移動初期化
				{
					_ResetBox(false);
				}
				else if (SingletonMonoBehaviour<NsInputManager>.Instance.GetButtonDown("UIApply"))	// 注視モード遷移
				{
					_SetLookMode(true);
				}
				else if (SingletonMonoBehaviour<NsInputManager>.Instance.GetButtonDown("UIHorizontal"))	// 右転がし
				{
					// _RotateBox ignores a roll past the grid edge, and the state then stays Put.
					_RotateBox(0);
				}
				else if (SingletonMonoBehaviour<NsInputManager>.Instance.GetNegativeButtonDown("UIHorizontal"))		// 左転がし
				{
					_RotateBox(1);
				}
				else if (SingletonMonoBehaviour<NsInputManager>.Instance.GetButtonDown("UIVertical"))	// 前方転がし
				{
					_RotateBox(2);
				}
				else if (SingletonMonoBehaviour<NsInputManager>.Instance.GetNegativeButtonDown("UIVertical"))		// 後方転がし
				{
					_RotateBox(3);
				}
				else if (SingletonMonoBehaviour<NsInputManager>.Instance.GetButtonDown("UICancel"))	// 謎解き終了
				{
					_EndPuzzle(false);
				}
				break;
			case State.Look:	// 注視中状態の処理
				// 一番うえを各面でチェック
				if (m_upFaceId >= 1 && Vector3.Angle(m_dirTransforms[m_upFaceId].position - m_boxOriginalTransform.position, -m_cameraTransform.forward) >= 100)
				{
					m_subEvent.ExecuteEventFromDirect(0);
					// 進捗初期化SE鳴らす
					SingletonMonoBehaviour<AudioManager>.Instance.PlaySe(m_progressInitAudio.clip, m_progressInitAudio.volume, m_progressInitAudio.pitch);

					// These are the same values _ResetBox writes: index 6, count 1 and rotation
					// (0, 0, 90). The box is not moved here; leaving look mode later moves it to
					// index 6 because that is now the saved index.
					SingletonMonoBehaviour<PlayerData>.Instance.m_variables_int[POSITION_VARIABLE_ID] = 6;
					SingletonMonoBehaviour<PlayerData>.Instance.m_variables_int[CORRECT_COUNT_VARIABLE_ID] = 1;
					SingletonMonoBehaviour<PlayerData>.Instance.m_variables_float[ROTATE_VARIABLE_ID_BEGIN + 0] = 0;
					SingletonMonoBehaviour<PlayerData>.Instance.m_variables_float[ROTATE_VARIABLE_ID_BEGIN + 1] = 0;
					SingletonMonoBehaviour<PlayerData>.Instance.m_variables_float[ROTATE_VARIABLE_ID_BEGIN + 2] = 90;
					// A value of -1 makes this check fire only once per look session. It also
					// makes the exit branch below rotate the box to (0, 0, 90) to match the saved
					// rotation.
					m_upFaceId = -1;
				}
				else
				{
					// 向いている各面のオブジェクト字幕表示処理
					for (int i = 0; i < 6; i++)
					{
						bool otherFace = true;
						// Uses a 30-degree cone toward the camera, which is looser than the
						// 1-degree test used for the up face.
						if (Vector3.Angle(m_dirTransforms[i].position - m_boxOriginalTransform.position, -m_cameraTransform.forward) < 30)
						{
							otherFace = false;
							if (m_captionId != i)
							{
								m_captionId = i;
								SingletonMonoBehaviour<UICaptionAndChoices>.Instance.ShowObjectCaption(m_objectCaptionLabels[i], false);
							}
							break;
						}
						// Reached only after face 5 has also failed, meaning no face points at the
						// camera, so the caption is hidden.
						if (otherFace && i == 5)
						{
							m_captionId = -1;
							SingletonMonoBehaviour<UICaptionAndChoices>.Instance.HideObjectCaption();
						}
					}
				}
				// The click-drag path scales rotation by m_lookRotateSpeedMouseDrag alone. The
				// stick/key path below also multiplies by Time.deltaTime.
				if (SingletonMonoBehaviour<NsInputManager>.Instance.GetButton("UIClick"))	// クリックでの回転
				{
					Vector2 inputAxis = SingletonMonoBehaviour<NsInputManager>.Instance.GetAxis2D("CameraHorizontal", "CameraVertical");
					if (!Mathf.Approximately(inputAxis.sqrMagnitude, 0))
					{
						Vector3 rotateAxis = m_cameraTransform.up * inputAxis.y + m_cameraTransform.right * inputAxis.x;
						// Turns the input direction 90 degrees about the camera forward, so the
						// axis is perpendicular to the input. For example, input (1, 0) gives
						// camera.right, which becomes camera.up, so sideways input spins the box
						// about the screen's vertical axis.
						rotateAxis = Quaternion.AngleAxis(90, m_cameraTransform.forward) * rotateAxis;

						// Rotating around the parent's own position spins the box in place. The
						// angle grows with input magnitude.
						m_boxParentTransform.RotateAround(m_boxParentTransform.position, rotateAxis,
								-inputAxis.magnitude * m_lookRotateSpeedMouseDrag);
					}
				}
				else
				{
					Vector2 inputAxis = SingletonMonoBehaviour<NsInputManager>.Instance.GetAxis2D("UIHorizontal", "UIVertical");
					if (!Mathf.Approximately(inputAxis.sqrMagnitude, 0))
					{
						Vector3 rotateAxis = m_cameraTransform.up * inputAxis.y + m_cameraTransform.right * inputAxis.x;
						rotateAxis = Quaternion.AngleAxis(90, m_cameraTransform.forward) * rotateAxis;

						m_boxParentTransform.RotateAround(m_boxParentTransform.position, rotateAxis,
								-inputAxis.magnitude * m_lookRotateSpeed * Time.deltaTime);
					}
				}
				if (SingletonMonoBehaviour<NsInputManager>.Instance.GetButtonDown("UIDefault"))		// 移動初期化
				{
					// The caption is cleared here because _ResetBox(true) runs from the Look
					// state.
					m_captionId = -1;
					SingletonMonoBehaviour<UICaptionAndChoices>.Instance.HideObjectCaption();
					_ResetBox(true);
				}
				else if (SingletonMonoBehaviour<NsInputManager>.Instance.GetButtonDown("UIApply") || SingletonMonoBehaviour<NsInputManager>.Instance.GetButtonDown("UICancel"))	// 配置モードに遷移
				{
					// After a progress reset in Look, the visible rotation is eased to (0, 0, 90)
					// so it matches the saved variables.
					if (m_upFaceId < 0)
					{
						m_boxOriginalTransform.DOLocalRotate(new Vector3(0, 0, 90), m_lookModeTransitTime, RotateMode.FastBeyond360).SetEase(m_lookModeEaseType);
					}
					_SetLookMode(false);
				}
				break;
			case State.Clear:	// クリア時の状態
					// Puts the clear pivot under the box parent and the box under the pivot's
					// grandchild. Animating that hierarchy then carries the box. InitializeBox
					// builds the same chain when the clear switch is already set.
					m_clearPivotTransform.parent = m_boxParentTransform;
					m_boxOriginalTransform.parent = m_clearPivotTransform.GetChild(0).GetChild(0);
					_EndPuzzle(true);
				break;
		}

	}

	/// <summary>
	///  謎解き開始処理
	/// </summary>
	public void BeginPuzzle()
	{
		// Starts every session in Put with no caption shown. Call InitializeBox first if the box
		// must match the saved variables.
		m_captionId = -1;
		SingletonMonoBehaviour<UICaptionAndChoices>.Instance.HideObjectCaption();
		m_nowPuzzle = true;
		m_state = State.Put;
		enabled = true;
	}

	/// <summary>
	///  謎解き終了処理
	/// </summary>
	private void _EndPuzzle(bool cleared)
	{
		m_captionId = -1;
		SingletonMonoBehaviour<UICaptionAndChoices>.Instance.HideObjectCaption();
		// Exactly one of the two switches is set per ending. This class sets them only to true and
		// never clears them.
		if (cleared)
		{
			SingletonMonoBehaviour<PlayerData>.Instance.m_switches[CLEAR_SWITCH_ID] = true;
		}
		else
		{
			SingletonMonoBehaviour<PlayerData>.Instance.m_switches[CANCEL_SWITCH_ID] = true;
		}
		// With m_nowPuzzle false and the component disabled, Update stops until the next
		// BeginPuzzle.
		m_nowPuzzle = false;
		enabled = false;
	}

	/// <summary>
	///  箱配置初期化処理
	/// </summary>
	public void InitializeBox()
	{
		// The tweens are killed without completing, so pending OnComplete callbacks such as
		// _EndRotate or state changes do not fire.
		m_boxParentTransform.DOKill(false);
		m_boxOriginalTransform.DOKill(false);
		// The saved grid index selects the target in m_boxPosList, so it must be a valid index
		// into that array.
		m_boxParentTransform.position = m_boxPosList[SingletonMonoBehaviour<PlayerData>.Instance.m_variables_int[POSITION_VARIABLE_ID]].position;
		m_boxParentTransform.localRotation = Quaternion.identity;
		// Three consecutive float variables, starting at ROTATE_VARIABLE_ID_BEGIN, hold the Euler
		// x, y and z angles.
		m_boxOriginalTransform.localRotation = Quaternion.Euler(SingletonMonoBehaviour<PlayerData>.Instance.m_variables_float[ROTATE_VARIABLE_ID_BEGIN + 0],
																SingletonMonoBehaviour<PlayerData>.Instance.m_variables_float[ROTATE_VARIABLE_ID_BEGIN + 1],
																SingletonMonoBehaviour<PlayerData>.Instance.m_variables_float[ROTATE_VARIABLE_ID_BEGIN + 2]);
        // When the puzzle is already cleared, the cleared layout is rebuilt with fixed local
        // rotation and offsets.
        if (SingletonMonoBehaviour<PlayerData>.Instance.m_switches[CLEAR_SWITCH_ID])
        {
            m_clearPivotTransform.parent = m_boxParentTransform.parent;
            m_boxOriginalTransform.parent = m_boxOriginalTransform.parent = m_clearPivotTransform.GetChild(0).GetChild(0);
            m_clearPivotTransform.GetChild(0).localRotation = Quaternion.Euler(0, 5, 0);
            m_clearPivotTransform.GetChild(0).GetChild(0).localPosition = new Vector3(0, 0, -0.015f);
            m_lidTransform.localPosition = new Vector3(0, 0, 0.075f);
        }
    }

	/// <summary>
	///  箱の転がし処理
	/// </summary>
	/// <param name="rotateId">回転方向ID(0:右,1:左,2:上,3:下)</param>
	private void _RotateBox(int rotateId)
	{
		m_captionId = -1;
		SingletonMonoBehaviour<UICaptionAndChoices>.Instance.HideObjectCaption();
		// Each move's grid rule comes from the index arithmetic, with five indices per row.
		// Rolling right adds 1, left subtracts 1, forward subtracts 5 and backward adds 5.
		switch (rotateId)
		{
			case 0:
				// Right is blocked when index % 5 == 4. For example, 9 cannot move right, but 7
				// moves to 8.
				if (SingletonMonoBehaviour<PlayerData>.Instance.m_variables_int[POSITION_VARIABLE_ID] % 5 != 4)
				{
					DataTable.AudioPlayData rotateAudioPlayData = m_rotateAudio.GetPlayData();
					SingletonMonoBehaviour<AudioManager>.Instance.PlaySe(rotateAudioPlayData.clip,
							rotateAudioPlayData.volume, rotateAudioPlayData.pitch);

					SingletonMonoBehaviour<PlayerData>.Instance.m_variables_int[POSITION_VARIABLE_ID]++;
					// Wait blocks input while the tweens run. _EndRotate picks the next state.
					m_state = State.Wait;
					m_boxParentTransform.DOKill(false);
					// The index is incremented before this line, so the jump targets the new cell.
					// One arc of height m_rotateHeightFix lifts the box over the move.
					m_boxParentTransform.DOJump(m_boxPosList[SingletonMonoBehaviour<PlayerData>.Instance.m_variables_int[POSITION_VARIABLE_ID]].position, m_rotateHeightFix, 1, m_rotateTime, false).SetEase(m_moveEaseType);
					// Both tweens use m_rotateTime, so the 90-degree turn and the jump end
					// together. Only the rotation's OnComplete calls _EndRotate.
					m_boxParentTransform.DOLocalRotate(new Vector3(0, 0, 90), m_rotateTime, RotateMode.Fast).SetEase(m_rotateEaseType).OnComplete(_EndRotate);
				}
				break;
			case 1:
				// Left is blocked at index % 5 == 0. For example, 5 cannot move left, but 6 moves
				// to 5.
				if (SingletonMonoBehaviour<PlayerData>.Instance.m_variables_int[POSITION_VARIABLE_ID] % 5 != 0)
				{
					DataTable.AudioPlayData rotateAudioPlayData = m_rotateAudio.GetPlayData();
					SingletonMonoBehaviour<AudioManager>.Instance.PlaySe(rotateAudioPlayData.clip,
							rotateAudioPlayData.volume, rotateAudioPlayData.pitch);

					SingletonMonoBehaviour<PlayerData>.Instance.m_variables_int[POSITION_VARIABLE_ID]--;
					m_state = State.Wait;
					m_boxParentTransform.DOKill(false);
					m_boxParentTransform.DOJump(m_boxPosList[SingletonMonoBehaviour<PlayerData>.Instance.m_variables_int[POSITION_VARIABLE_ID]].position, m_rotateHeightFix, 1, m_rotateTime, false).SetEase(m_moveEaseType);
					m_boxParentTransform.DOLocalRotate(new Vector3(0, 0, -90), m_rotateTime, RotateMode.Fast).SetEase(m_rotateEaseType).OnComplete(_EndRotate);
				}
				break;
			case 2:
				// Forward needs index 5 or more. For example, 7 moves to 2, while 3 is blocked.
				if (SingletonMonoBehaviour<PlayerData>.Instance.m_variables_int[POSITION_VARIABLE_ID] >= 5)
				{
					DataTable.AudioPlayData rotateAudioPlayData = m_rotateAudio.GetPlayData();
					SingletonMonoBehaviour<AudioManager>.Instance.PlaySe(rotateAudioPlayData.clip,
							rotateAudioPlayData.volume, rotateAudioPlayData.pitch);

					SingletonMonoBehaviour<PlayerData>.Instance.m_variables_int[POSITION_VARIABLE_ID] -= 5;
					m_state = State.Wait;
					m_boxParentTransform.DOKill(false);
					m_boxParentTransform.DOJump(m_boxPosList[SingletonMonoBehaviour<PlayerData>.Instance.m_variables_int[POSITION_VARIABLE_ID]].position, m_rotateHeightFix, 1, m_rotateTime, false).SetEase(m_moveEaseType);
					m_boxParentTransform.DOLocalRotate(new Vector3(-90, 0, 0), m_rotateTime, RotateMode.Fast).SetEase(m_rotateEaseType).OnComplete(_EndRotate);
				}
				break;
			case 3:
				// Backward needs index 19 or less. For example, 19 moves to 24, while 20 is
				// blocked, so indices stay in 0–24.
				if (SingletonMonoBehaviour<PlayerData>.Instance.m_variables_int[POSITION_VARIABLE_ID] <= 19)
				{
					DataTable.AudioPlayData rotateAudioPlayData = m_rotateAudio.GetPlayData();
					SingletonMonoBehaviour<AudioManager>.Instance.PlaySe(rotateAudioPlayData.clip,
							rotateAudioPlayData.volume, rotateAudioPlayData.pitch);

					SingletonMonoBehaviour<PlayerData>.Instance.m_variables_int[POSITION_VARIABLE_ID] += 5;
					m_state = State.Wait;
					m_boxParentTransform.DOKill(false);
					m_boxParentTransform.DOJump(m_boxPosList[SingletonMonoBehaviour<PlayerData>.Instance.m_variables_int[POSITION_VARIABLE_ID]].position, m_rotateHeightFix, 1, m_rotateTime, false).SetEase(m_moveEaseType);
					m_boxParentTransform.DOLocalRotate(new Vector3(90, 0, 0), m_rotateTime, RotateMode.Fast).SetEase(m_rotateEaseType).OnComplete(_EndRotate);
				}
				break;
		}
	}

	/// <summary>
	///  回転終了時処理
	/// </summary>
	private void _EndRotate()
	{
		m_boxParentTransform.DOKill(false);
		// Detaching the box, zeroing the parent and re-attaching moves the roll's rotation into
		// the child's local rotation. The parent then starts each roll unrotated, so the fixed
		// roll axes act in its base frame.
		m_boxOriginalTransform.parent = m_boxParentTransform.parent;
		m_boxParentTransform.localRotation = Quaternion.identity;
		m_boxOriginalTransform.parent = m_boxParentTransform;
		m_boxOriginalTransform.localRotation = Quaternion.Euler(m_boxOriginalTransform.localRotation.eulerAngles.x % 360,
																m_boxOriginalTransform.localRotation.eulerAngles.y % 360,
																m_boxOriginalTransform.localRotation.eulerAngles.z % 360);
		// Saves the new orientation so InitializeBox and later sessions restore it.
		SingletonMonoBehaviour<PlayerData>.Instance.m_variables_float[ROTATE_VARIABLE_ID_BEGIN + 0] = m_boxOriginalTransform.localRotation.eulerAngles.x;
		SingletonMonoBehaviour<PlayerData>.Instance.m_variables_float[ROTATE_VARIABLE_ID_BEGIN + 1] = m_boxOriginalTransform.localRotation.eulerAngles.y;
		SingletonMonoBehaviour<PlayerData>.Instance.m_variables_float[ROTATE_VARIABLE_ID_BEGIN + 2] = m_boxOriginalTransform.localRotation.eulerAngles.z;

		// The clear check runs after saving, on the box's settled orientation.
		if (_CheckClear())
		{
			m_state = State.Clear;
		}
		else
		{
			m_state = State.Put;
			// InitializeBox snaps the parent to the exact cell and rotation from the values just
			// saved, which removes any small drift left by the tween.
			InitializeBox();
		}
	}

	/// <summary>
	///  注視モード設定処理
	/// </summary>
	private void _SetLookMode(bool active)
	{
		// Wait holds off input until the move tween's callback sets Look or Put.
		m_state = State.Wait;
		m_boxParentTransform.DOKill(false);
		m_captionId = -1;
		SingletonMonoBehaviour<UICaptionAndChoices>.Instance.HideObjectCaption();

		if (active)
		{
			for (int i = 0; i < 6; i++)
			{
				// Records which face is up on entering look mode, using the same 1-degree test as
				// Put. The Look state's progress check relies on this value.
				if (Vector3.Angle(m_dirTransforms[i].position - m_boxOriginalTransform.position, Vector3.up) <= 1)
				{
					m_upFaceId = i;
					break;
				}
			}
			SingletonMonoBehaviour<UIControlGuide>.Instance.Show(UIControlGuide.ControlGuideType.GimmickBoxLook);
			// The box only moves to the pivot and keeps its rotation. Look is entered once the
			// move completes.
			m_boxParentTransform.DOMove(m_lookPivotTransform.position, m_lookModeTransitTime).SetEase(m_lookModeEaseType).OnComplete(
				new TweenCallback(
				delegate ()
				{
					m_state = State.Look;
				}
			));
		}
		else
		{
			SingletonMonoBehaviour<UIControlGuide>.Instance.Show(UIControlGuide.ControlGuideType.GimmickBoxPut);
			// Undoes any free rotation made in look mode while the box moves back to its saved
			// cell.
			m_boxParentTransform.DOLocalRotate(Vector3.zero, m_lookModeTransitTime, RotateMode.Fast).SetEase(m_lookModeEaseType);
			m_boxParentTransform.DOMove(m_boxPosList[SingletonMonoBehaviour<PlayerData>.Instance.m_variables_int[POSITION_VARIABLE_ID]].position, m_lookModeTransitTime).SetEase(m_lookModeEaseType).OnComplete(
				new TweenCallback(
				delegate ()
				{
					m_state = State.Put;
				}
			));
		}
	}

	/// <summary>
	///  クリア判定処理
	/// </summary>
	private bool _CheckClear()
	{
		for (int i = 0; i < 6; i++)
		{
			if (Vector3.Angle(m_dirTransforms[i].position - m_boxOriginalTransform.position, Vector3.up) <= 1)
			{
				// For example, with count 1 and face 1 up, the count becomes 2, and face 5 up at
				// count 5 gives 6. Face 0 up when the count is not 0 restarts at 1. Any other face
				// resets to 0. If no face is within 1 degree, the count is unchanged.
				if (i == SingletonMonoBehaviour<PlayerData>.Instance.m_variables_int[CORRECT_COUNT_VARIABLE_ID])
				{
					SingletonMonoBehaviour<PlayerData>.Instance.m_variables_int[CORRECT_COUNT_VARIABLE_ID]++;
					break;
				} else if (i == 0)
				{
					SingletonMonoBehaviour<PlayerData>.Instance.m_variables_int[CORRECT_COUNT_VARIABLE_ID] = 1;
					break;
				}
				else
				{
					SingletonMonoBehaviour<PlayerData>.Instance.m_variables_int[CORRECT_COUNT_VARIABLE_ID] = 0;
					break;
				}
			}
		}
		// Six faces in order, 0 through 5, give a count of 6, which clears the puzzle.
		if (SingletonMonoBehaviour<PlayerData>.Instance.m_variables_int[CORRECT_COUNT_VARIABLE_ID] >= 6)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	///  箱の配置と投下の初期化
	/// </summary>
	private void _ResetBox(bool isLook)
	{
		m_captionId = -1;
		SingletonMonoBehaviour<UICaptionAndChoices>.Instance.HideObjectCaption();
		// From look mode, the free rotation is undone and the reset sound always plays.
		if (isLook)
		{
			SingletonMonoBehaviour<AudioManager>.Instance.PlaySe(m_resetAudios[0].clip,
				m_resetAudios[0].volume, m_resetAudios[0].pitch);
			m_boxParentTransform.DOLocalRotate(Vector3.zero, 1.0f, RotateMode.Fast).SetEase(Ease.OutBack);
		}
		else if (SingletonMonoBehaviour<PlayerData>.Instance.m_variables_int[POSITION_VARIABLE_ID] != 6 || SingletonMonoBehaviour<PlayerData>.Instance.m_variables_int[CORRECT_COUNT_VARIABLE_ID] != 1)
		{
			SingletonMonoBehaviour<AudioManager>.Instance.PlaySe(m_resetAudios[0].clip,
				m_resetAudios[0].volume, m_resetAudios[0].pitch);
		}
		// The rotation tween runs alongside the sequence below. FastBeyond360 lets it take the
		// full path rather than the shortest one.
		m_boxOriginalTransform.DOLocalRotate(new Vector3(0, 0, 90), 1.0f, RotateMode.FastBeyond360).SetEase(Ease.OutBack);
		Sequence sequence = DOTween.Sequence();
		// The box rises 0.2 above cell 6 over 0.75 s, then drops onto it over 0.25 s.
		sequence.Append(m_boxParentTransform.DOMove(m_boxPosList[6].position + Vector3.up * 0.2f,
			0.75f, false).SetEase(Ease.OutSine)).Append(m_boxParentTransform.DOMove(m_boxPosList[6].position,
			0.25f, false).SetEase(Ease.InSine)).OnComplete(new TweenCallback(
			delegate ()
			{
				SingletonMonoBehaviour<AudioManager>.Instance.PlaySe(m_resetAudios[1].clip,
				m_resetAudios[1].volume, m_resetAudios[1].pitch);
				// The rotation is snapped exactly so the saved Euler angles match what the tween
				// aimed for.
				m_boxOriginalTransform.localRotation = Quaternion.Euler(0, 0, 90);
				SingletonMonoBehaviour<PlayerData>.Instance.m_variables_int[POSITION_VARIABLE_ID] = 6;
				SingletonMonoBehaviour<PlayerData>.Instance.m_variables_int[CORRECT_COUNT_VARIABLE_ID] = 1;
				SingletonMonoBehaviour<PlayerData>.Instance.m_variables_float[ROTATE_VARIABLE_ID_BEGIN + 0] = m_boxOriginalTransform.localRotation.eulerAngles.x;
				SingletonMonoBehaviour<PlayerData>.Instance.m_variables_float[ROTATE_VARIABLE_ID_BEGIN + 1] = m_boxOriginalTransform.localRotation.eulerAngles.y;
				SingletonMonoBehaviour<PlayerData>.Instance.m_variables_float[ROTATE_VARIABLE_ID_BEGIN + 2] = m_boxOriginalTransform.localRotation.eulerAngles.z;
				m_state = State.Put;
			}
		));
		// Set after the tweens are created. Reset stays in effect until the callback above sets
		// Put.
		m_state = State.Reset;
	}
}
