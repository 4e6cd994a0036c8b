/*
 * Runs a rotation puzzle over twelve emblem objects whose slot ids (0–11) are stored in PlayerData
 * integer variables 59–70, one per emblem. Start scrambles the layout once and disables the
 * component; BeginPuzzle re-enables it, and Update then reads input to move a four-way cursor or
 * turn the selected base. A turn (_Rotate) tilts the affected emblems and makes them follow attach
 * transforms of that base. When the base tween completes, _EndRotate shifts their slot ids around
 * the base's four-slot cycle and snaps them to their resting points. _EndPuzzle sets the clear
 * switch once emblems 0–3 sit on their target slots, or the cancel switch on cancel.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 桑紋パズル
/// </summary>
public class PuzzleEmblem : MonoBehaviour
{
    /// <summary>
    /// 初期化スイッチID
    /// </summary>
    private const int INITIALIZE_SWITCH_ID = 324;
    /// <summary>
    /// クリアスイッチID
    /// </summary>
    private const int CLEAR_SWITCH_ID = 325;
    /// <summary>
    /// キャンセルスイッチID
    /// </summary>
    private const int CANCEL_SWITCH_ID = 326;
    /// <summary>
    /// 桑紋の現在の位置IDを扱う変数の先頭のID
    /// </summary>
    private const int POSITION_VARIABLE_ID_BEGIN = 59;

    /// <summary>
    /// Wraps an array so that a per-base list of transforms can be edited in the Inspector as one
    /// element of m_rotateParents.
    /// </summary>
    [System.Serializable]
    public class RotateTransforms
    {
        /// <summary>
        /// Attach points for one base; in _Rotate an emblem follows whichever of these lies within
        /// 0.01 units of it.
        /// </summary>
        public Transform[] positions;
    }

    /// <summary>
    /// Indexed by cursor id 0–3; _SelectCursor turns on the HighlightObject of the element matching
    /// the cursor and turns off the rest.
    /// </summary>
    [Header("土台オブジェクト")]
    [SerializeField] private GameObject[] m_baseObjs;
    /// <summary>
    /// Also indexed by cursor id; each element's first child carries the HighlightObject, and the
    /// object itself is tweened 90 degrees per turn.
    /// </summary>
    [Header("回転台オブジェクト")]
    [SerializeField] private GameObject[] m_rotateObjs;
    /// <summary>
    /// Element i is the emblem whose slot id is stored in variable 59 + i; twelve are expected,
    /// since the loops index up to 11.
    /// </summary>
    [Header("桑紋オブジェクト")]
    [SerializeField] private GameObject[] m_emblemObjs;
    /// <summary>
    /// Indexed by slot id; _EndRotate snaps each emblem onto the entry for its new slot.
    /// </summary>
    [Header("静止位置")]
    [SerializeField] private Transform[] m_stablePositions;
    [Header("回転位置")]
    [SerializeField] private RotateTransforms[] m_rotateParents;
    /// <summary>
    /// Delay applied after each cursor move; Update counts it down with unscaled time before
    /// reading input again.
    /// </summary>
    [Header("操作インターバル")]
    [SerializeField] private float m_intervalTime;
    [Header("土台回転時間")]
    [SerializeField] private float m_baseRotateTime;
    [Header("土台回転遷移タイプ")]
    [SerializeField] private Ease m_baseRotateEaseType;
    [Header("桑紋回転タイプ(開始)")]
    [SerializeField] private Ease m_emblemRotateEaseTypeBegin;
    /// <summary>
    /// x and y are the min and max passed to Random.Range for the tilt duration; the other Vector2
    /// ranges below follow the same layout.
    /// </summary>
    [Header("桑紋回転時間(開始)")]
    [SerializeField] private Vector2 m_emblemRotateTimeRangeBegin;
    [Header("桑紋回転タイプ(終了)")]
    [SerializeField] private Ease m_emblemRotateEaseTypeEnd;
    [Header("桑紋回転時間(終了)")]
    [SerializeField] private Vector2 m_emblemRotateTimeRangeEnd;
    /// <summary>
    /// Tilt angle range in degrees around local Z; the drawn value is negated for right turns.
    /// </summary>
    [Header("桑紋回転範囲")]
    [SerializeField] private Vector2 m_emblemRotateRange;
    [Header("回転SE")]
    [SerializeField] private DataTable.AudioPlayData[] m_rotateAudioPlayDatas;
    [Header("回転終了SE")]
    [SerializeField] private DataTable.AudioPlayData[] m_rotateEndAudioPlayDatas;

    /// <summary>
    /// True between BeginPuzzle and _EndPuzzle; Update does nothing otherwise.
    /// </summary>
    private bool m_nowPuzzle = false;
    /// <summary>
    /// Set by _Rotate and cleared by _EndRotate, so no input is read while a base is turning.
    /// </summary>
    private bool m_isRotating = false;
    /// <summary>
    /// 正解の桑紋位置ID
    /// </summary>
    private readonly int[] CORRECT_POSITION_ID = { 6, 8, 3, 5 };
    /// <summary>
    /// 回転の際に回る桑紋の位置ID
    /// </summary>
    private readonly int[,] ROTATE_POSITION_TABLE = new int[,]{{ 0, 2, 5, 3 },
                                                               { 1, 3, 6, 4 },
                                                               { 5, 7, 10, 8 },
                                                               { 6, 8, 11, 9 }};
    /// <summary>
    /// Cursor id 0–3: 0 and 1 are the upper pair, 2 and 3 the lower pair, matching the vertical
    /// moves in Update.
    /// </summary>
    private int m_cursorId = 0;
    private float m_timer = 0.0f;

    private void Start()
    {
        // パズルの初期化
        if (!PlayerData.Instance.m_switches[INITIALIZE_SWITCH_ID])
        {
            // Setting the switch before scrambling means later Start calls see it set and keep the
            // stored layout.
            PlayerData.Instance.m_switches[INITIALIZE_SWITCH_ID] = true;
            _InitializePuzzle();
        }
        // Update stays off until BeginPuzzle turns the component on.
        enabled = false;
    }
    private void Update()
    {
        if (m_nowPuzzle)
        {
            // Returning here also skips the clear check, so that check only reads slot ids after
            // _EndRotate has written them.
            if(m_isRotating) { return; }

            // クリア判定
            if(_CheckClear())
            {
                _EndPuzzle(true);
                return;
            }

            // Only cursor moves restart this timer; turns are gated by m_isRotating instead.
            if(m_timer > 0.0f) {
                // Unscaled time keeps the countdown running even when Time.timeScale is zero.
                m_timer -= Time.unscaledDeltaTime;
                return;
            }

            // 回転（左）
            if (NsInputManager.Instance.GetButtonDown("UIPrevTab") || NsInputManager.Instance.GetControllerKind() != NsInputManager.ControllerKind.MOUSE_KEYBOARD && NsInputManager.Instance.GetButtonDown("UIApply"))
            {
                // && binds tighter than ||, so UIApply turns left only on non-mouse/keyboard
                // controllers, while UIPrevTab works on any; the right turn below follows the same
                // pattern.
                _Rotate(true);
            }
            // 回転（右）
            else if (NsInputManager.Instance.GetButtonDown("UINextTab") || NsInputManager.Instance.GetControllerKind() != NsInputManager.ControllerKind.MOUSE_KEYBOARD && NsInputManager.Instance.GetButtonDown("UISubmit"))
            {
                _Rotate(false);
            }
            // カーソル移動（上下）
            else if (NsInputManager.Instance.GetButtonDown("UIVertical"))
            {
                // A positive vertical press moves from the lower pair up (2→0, 3→1); from 0 or 1
                // nothing happens.
                if (m_cursorId == 2 || m_cursorId == 3)
                {
                    m_cursorId -= 2;
                    _SelectCursor(m_cursorId);
                }
            }
            else if (NsInputManager.Instance.GetNegativeButtonDown("UIVertical"))
            {
                if (m_cursorId == 0 || m_cursorId == 1)
                {
                    m_cursorId += 2;
                    _SelectCursor(m_cursorId);
                }
            }
            // カーソル移動（左右）
            else if (NsInputManager.Instance.GetButtonDown("UIHorizontal"))
            {
                // A positive horizontal press moves right (0→1, 2→3); from the right column
                // nothing happens.
                if (m_cursorId == 0 || m_cursorId == 2)
                {
                    m_cursorId += 1;
                    _SelectCursor(m_cursorId);
                }
            }
            else if (NsInputManager.Instance.GetNegativeButtonDown("UIHorizontal"))
            {
                if (m_cursorId == 1 || m_cursorId == 3)
                {
                    m_cursorId -= 1;
                    _SelectCursor(m_cursorId);
                }
            }
            // キャンセル
            else if (NsInputManager.Instance.GetButtonDown("UICancel"))
            {
                _EndPuzzle(false);
            }
        }
    }

    /// <summary>
    /// パズルを開始
    /// </summary>
    public void BeginPuzzle()
    {
        // Every session starts on base 0, and _SelectCursor also arms the input interval.
        m_cursorId = 0;
        _SelectCursor(0);
        // NS_Event on each emblem is switched off for the session and switched back on in
        // _EndPuzzle.
        foreach (var emblemObj in m_emblemObjs)
        {
            emblemObj.GetComponent<NS_Event>().enabled = false;
        }
        m_nowPuzzle = true;
        enabled = true;
    }

    /// <summary>
    /// パズルを終了
    /// </summary>
    private void _EndPuzzle(bool cleared)
    {
        // Clears the highlight from every base and rotator, whatever the cursor was on.
        for (int i = 0; i < m_baseObjs.Length; i++)
        {
            m_baseObjs[i].GetComponent<HighlightObject>().SetHighlighted(false);
        }
        for (int i = 0; i < m_rotateObjs.Length; i++)
        {
            m_rotateObjs[i].transform.GetChild(0).GetComponent<HighlightObject>().SetHighlighted(false);
        }
        // Exactly one of the two result switches is set per call; neither is reset here.
        if (cleared)
        {
            PlayerData.Instance.m_switches[CLEAR_SWITCH_ID] = true;
        }
        else
        {
            PlayerData.Instance.m_switches[CANCEL_SWITCH_ID] = true;
        }
        foreach(var emblemObj in m_emblemObjs)
        {
            emblemObj.GetComponent<NS_Event>().enabled = true;
        }
        m_nowPuzzle = false;
        enabled = false;
    }

    /// <summary>
    /// カーソルの選択
    /// </summary>
    private void _SelectCursor(int id)
    {
        // 土台選択
        for(int i = 0; i < m_baseObjs.Length; i++)
        {
            if (i == id)
            {
                m_baseObjs[i].GetComponent<HighlightObject>().SetHighlighted(true);
            }
            else
            {
                m_baseObjs[i].GetComponent<HighlightObject>().SetHighlighted(false);
            }
        }
        // 回転台選択
        for (int i = 0; i < m_rotateObjs.Length; i++)
        {
            if (i == id)
            {
                m_rotateObjs[i].transform.GetChild(0).GetComponent<HighlightObject>().SetHighlighted(true);
            }
            else
            {
                m_rotateObjs[i].transform.GetChild(0).GetComponent<HighlightObject>().SetHighlighted(false);
            }
        }
        // Restarting the interval here makes Update wait m_intervalTime before the next input is
        // read.
        m_timer = m_intervalTime;
    }

    /// <summary>
    /// パズルの配置初期化
    /// </summary>
    private void _InitializePuzzle()
    {
        List<int> posIdList = new List<int>();
        List<int> correctPosIdList = new List<int>(CORRECT_POSITION_ID);
        int correctCount = 0;

        posIdList.Clear();
        // Slot ids 0–11, one per emblem.
        for (int i = 0; i < 12; i++)
        {
            posIdList.Add(i);
        }
        // Reshuffle until at most two of emblems 0–3 land anywhere in the target set {6, 8, 3, 5};
        // for example, a first four of [6, 1, 3, 8] counts 3 and is redrawn. Since _CheckClear
        // needs all four on their exact slots, the puzzle cannot start solved.
        do
        {
            posIdList.Shuffle();

            correctCount = 0;
            for(int j = 0; j < 4; j++)
            {
                if(correctPosIdList.Contains(posIdList[j]))
                {
                    correctCount++;
                }
            }
        } while (correctCount > 2);

        for(int i = 0; i < 12; i++)
        {
            // Emblem i receives the i-th shuffled slot id, stored at variable 59 + i.
            PlayerData.Instance.m_variables_int[POSITION_VARIABLE_ID_BEGIN + i] = posIdList[i];
        }
        posIdList.Clear();
        correctPosIdList.Clear();
    }

    /// <summary>
    /// 回転
    /// </summary>
    private void _Rotate(bool isLeft)
    {
        // Blocks Update until the base tween's OnComplete reaches _EndRotate.
        m_isRotating = true;
        // SE
        foreach (var se in m_rotateAudioPlayDatas)
        {
            SingletonMonoBehaviour<AudioManager>.Instance.PlaySe(se.clip, se.volume, se.pitch, null, 4.0f, 32.0f, false, "", AudioManager.AudioSourcePriorityType.Medium, false, false, 0.0f, false);
        }

        // 回転前に事前準備
        for (int i = 0; i < 12; i++)
        {
            // Each row of ROTATE_POSITION_TABLE lists the four slots one base carries, in cyclic
            // order; an emblem turns only if its slot appears in the cursor's row.
            for (int j = 0; j < 4; j++)
            {
                if(PlayerData.Instance.m_variables_int[POSITION_VARIABLE_ID_BEGIN + i] == ROTATE_POSITION_TABLE[m_cursorId, j])
                {
                    // 回転する桑紋を固定化
                    float emblemRotateZ = Random.Range(m_emblemRotateRange.x, m_emblemRotateRange.y);
                    float rotateTimeBegin = Random.Range(m_emblemRotateTimeRangeBegin.x, m_emblemRotateTimeRangeBegin.y);
                    float rotateTimeEnd = Random.Range(m_emblemRotateTimeRangeEnd.x, m_emblemRotateTimeRangeEnd.y);
                    if(!isLeft) { emblemRotateZ *= (-1.0f); }
                    // Tilts to the random angle, then eases back to zero, using separate random
                    // durations; this only affects the emblem's own local rotation.
                    DOTween.Sequence()
                        .Append(m_emblemObjs[i].transform.DOLocalRotate(new Vector3(0.0f, 0.0f, emblemRotateZ), rotateTimeBegin).SetEase(m_emblemRotateEaseTypeBegin))
                        .Append(m_emblemObjs[i].transform.DOLocalRotate(new Vector3(0.0f, 0.0f, 0.0f), rotateTimeEnd).SetEase(m_emblemRotateEaseTypeEnd));
                    // 桑紋の親子関係を設定
                    foreach(var rotateParent in m_rotateParents[m_cursorId].positions)
                    {
                        // The attach point is matched by world position: a squared distance of
                        // 0.0001 is 0.01 units. If no attach point is that close, no follower is
                        // set for this emblem.
                        if (m_emblemObjs[i].transform.position.SqrDistance(rotateParent.position) <= 0.0001f)
                        {
                            var smoothFollower = m_emblemObjs[i].GetComponent<SmoothFollower>();
                            smoothFollower.SetTarget(rotateParent);
                            smoothFollower.enabled = true;
                            break;
                        }
                    }
                    // Slots within a row are distinct, so after one match the remaining columns
                    // cannot match.
                    break;
                }
            }
        }

        // 土台回転
        if (isLeft)
        {
            // A left turn adds -90 degrees to the base's current local Z and a right turn adds
            // +90; OnComplete passes the direction on to _EndRotate.
            m_rotateObjs[m_cursorId].transform.DOLocalRotate(m_rotateObjs[m_cursorId].transform.localEulerAngles + new Vector3(0.0f, 0.0f, -90.0f), m_baseRotateTime).SetEase(m_baseRotateEaseType).OnComplete(()=>_EndRotate(true));
        }
        else
        {
            m_rotateObjs[m_cursorId].transform.DOLocalRotate(m_rotateObjs[m_cursorId].transform.localEulerAngles + new Vector3(0.0f, 0.0f, +90.0f), m_baseRotateTime).SetEase(m_baseRotateEaseType).OnComplete(() => _EndRotate(false));
        }
    }

    /// <summary>
    /// 回転終了
    /// </summary>
    private void _EndRotate(bool isLeft)
    {
        m_isRotating = false;
        // SE
        foreach (var se in m_rotateEndAudioPlayDatas)
        {
            SingletonMonoBehaviour<AudioManager>.Instance.PlaySe(se.clip, se.volume, se.pitch, null, 4.0f, 32.0f, false, "", AudioManager.AudioSourcePriorityType.Medium, false, false, 0.0f, false);
        }
        // 親子関係を戻しつつ、回転先を反映、桑紋の位置を最終調整
        foreach (var emblemObj in m_emblemObjs)
        {
            // All followers are stopped, not only the moved ones, so none keeps tracking a base.
            var smoothFollower = emblemObj.GetComponent<SmoothFollower>();
            smoothFollower.enabled = false;
            smoothFollower.SetTarget(null);
        }
        for (int i = 0; i < 12; i++)
        {
            for (int j = 0; j < 4; j++)
            {
                // A left turn moves a slot one column forward in the row, and a right turn one
                // column back, wrapping at the ends. For cursor 0 (row 0, 2, 5, 3), a left turn
                // sends 5 to 3 and 3 back to 0; a right turn sends 0 to 3.
                if (PlayerData.Instance.m_variables_int[POSITION_VARIABLE_ID_BEGIN + i] == ROTATE_POSITION_TABLE[m_cursorId, j])
                {
                    if (isLeft)
                    {
                        if (j >= (4 - 1))
                        {
                            PlayerData.Instance.m_variables_int[POSITION_VARIABLE_ID_BEGIN + i] = ROTATE_POSITION_TABLE[m_cursorId, 0];
                        }
                        else
                        {
                            PlayerData.Instance.m_variables_int[POSITION_VARIABLE_ID_BEGIN + i] = ROTATE_POSITION_TABLE[m_cursorId, j + 1];
                        }
                        // The break matters: after a left turn the emblem from slot 0 now holds 2,
                        // and without the break column 1 would match again and push it on to 5.
                        break;
                    }
                    else
                    {
                        if (j <= 0)
                        {
                            PlayerData.Instance.m_variables_int[POSITION_VARIABLE_ID_BEGIN + i] = ROTATE_POSITION_TABLE[m_cursorId, 4 - 1];
                        }
                        else
                        {
                            PlayerData.Instance.m_variables_int[POSITION_VARIABLE_ID_BEGIN + i] = ROTATE_POSITION_TABLE[m_cursorId, j - 1];
                        }
                        break;
                    }
                }
            }
        }
        for (int i = 0; i < 12; i++)
        {
            // Snapping to the stable point removes any offset left by the follower and tween, so
            // each transform matches its stored slot id.
            m_emblemObjs[i].transform.position = m_stablePositions[PlayerData.Instance.m_variables_int[POSITION_VARIABLE_ID_BEGIN + i]].position;
        }
    }

    /// <summary>
    /// クリア判定
    /// </summary>
    private bool _CheckClear()
    {
        // Only emblems 0–3 count; they must sit on slots 6, 8, 3 and 5 respectively, while the
        // other eight emblems can be anywhere.
        int correctCount = 0;
        for(int  i = 0; i < 4; i++)
        {
            if (PlayerData.Instance.m_variables_int[POSITION_VARIABLE_ID_BEGIN + i] == CORRECT_POSITION_ID[i])
            {
                correctCount++;
            }
        }
        if(correctCount >= 4)
        {
            return true;
        }
        return false;
    }
}
