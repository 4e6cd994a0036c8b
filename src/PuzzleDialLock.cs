/*
 * Runs a four-digit dial lock: the current number is in PlayerData integer variable 2 and the
 * answer in variable 1. BeginPuzzle enables the component. Update then moves a highlighted cursor
 * over the dials with vertical input and changes the selected digit with horizontal input, and
 * submit compares the two variables. A match sets the clear switch and cancel sets the cancel
 * switch; either ends the puzzle and disables the component again. A cooldown timer blocks input
 * after each move.
 */
using UnityEngine;
using DataTable;

public class PuzzleDialLock : MonoBehaviour
{
    //----- 定数 -----
    private const int DIAL_CORRECT_VARIABLE_ID = 1;
    /// <summary>
    /// PuzzleDialLockOne reads the same variable 2 to turn each dial.
    /// </summary>
    private const int DIAL_NUM_VARIABLE_ID = 2;
    private const int CLEAR_SWITCH_ID = 211;
    private const int CANCEL_SWITCH_ID = 212;

    //----- 変数 -----
    [Header("ダイヤルオブジェクト")]
    [SerializeField] private GameObject[] m_dialObjs;

    [Header("操作インターバル")]
    [SerializeField] private float m_intervalTime;

    [Header("ダイヤルSE")]
    [SerializeField] private AudioPlayData m_dialSound;

    [Header("不正解用サブイベント")]
    [SerializeField] private NS_Event m_incorrectEvent;
    [Header("不正解サブイベントのページID")]
    [SerializeField] private int m_incorrectEventPageId;

    private bool m_nowPuzzle;
    private int m_cursorId;
    private float m_timer;

    //----- メソッド -----
    void Start()
    {
        // Stays disabled until BeginPuzzle, so Update does not poll input before the puzzle
        // starts.
        this.enabled = false;
    }

    void Update()
    {
        if (m_nowPuzzle)
        {
            // Counts down in unscaled time, so the lock still responds when the time scale is
            // zero. While the timer runs, every input in that frame is dropped.
            if (m_timer > 0f)
            {
                m_timer -= Time.unscaledDeltaTime;
                return;
            }

            //上
            if (NsInputManager.Instance.GetButtonDown("UIVertical"))
            {
                // The cursor wraps: up from dial 0 goes to the last dial, and down from the last
                // returns to 0.
                --m_cursorId;
                if(m_cursorId < 0)
                {
                    m_cursorId = m_dialObjs.Length - 1;
                }
                _SelectDial(m_cursorId);
            }
            //下
            else if (NsInputManager.Instance.GetNegativeButtonDown("UIVertical"))
            {
                ++m_cursorId;
                if (m_cursorId >= m_dialObjs.Length)
                {
                    m_cursorId = 0;
                }
                _SelectDial(m_cursorId);
            }
            //右
            else if (NsInputManager.Instance.GetButtonDown("UIHorizontal"))
            {
                AudioManager.Instance.PlaySe(m_dialSound.clip, m_dialSound.volume, m_dialSound.pitch);
                _SlideDial(true);
            }
            //左
            else if (NsInputManager.Instance.GetNegativeButtonDown("UIHorizontal"))
            {
                AudioManager.Instance.PlaySe(m_dialSound.clip, m_dialSound.volume, m_dialSound.pitch);
                _SlideDial(false);
            }
            //決定
            else if (NsInputManager.Instance.GetButtonDown("UISubmit") || NsInputManager.Instance.GetButtonDown("UIClick"))
            {
                //一致
                if(PlayerData.Instance.m_variables_int[DIAL_NUM_VARIABLE_ID] == PlayerData.Instance.m_variables_int[DIAL_CORRECT_VARIABLE_ID])
                {
                    _EndPuzzle(true);
                }
                //不一致
                else
                {
                    m_incorrectEvent.ExecuteEventFromDirect(m_incorrectEventPageId);
                    // A wrong answer runs the sub-event page and blocks input for half a second;
                    // the puzzle stays active.
                    m_timer = 0.5f;
                }
            }
            //キャンセル
            else if (NsInputManager.Instance.GetButtonDown("UICancel"))
            {
                _EndPuzzle(false);
            }
        }
    }

    //パズル開始
    public void BeginPuzzle()
    {
        // Highlighting dial 0 also starts the interval timer, so input is ignored for
        // m_intervalTime right after opening.
        m_cursorId = 0;
        _SelectDial(0);

        m_nowPuzzle = true;
        this.enabled = true;
    }

    //終了処理
    private void _EndPuzzle(bool cleared)
    {
        // Clears every highlight, whether the puzzle was solved or cancelled.
        for (int i = 0; i < m_dialObjs.Length; ++i)
        {
            m_dialObjs[i].GetComponent<HighlightObject>().SetHighlighted(false);
        }

        if (cleared)
        {
            PlayerData.Instance.m_switches[CLEAR_SWITCH_ID] = true;
        }
        else
        {
            PlayerData.Instance.m_switches[CANCEL_SWITCH_ID] = true;
        }

        m_nowPuzzle = false;
        this.enabled = false;
    }

    //選択
    private void _SelectDial(int id)
    {
        for(int i = 0;i < m_dialObjs.Length;++i)
        {
            if(i == id)
            {
                m_dialObjs[i].GetComponent<HighlightObject>().SetHighlighted(true);
            }
            else
            {
                m_dialObjs[i].GetComponent<HighlightObject>().SetHighlighted(false);
            }
        }

        m_timer = m_intervalTime;
    }

    //数値変更
    private void _SlideDial(bool up)
    {
        // Splits the number into four digits and changes only the one under the cursor. That digit
        // wraps within 0 to 9, with no carry into its neighbour. Cursor 0 is the thousands digit,
        // while PuzzleDialLockOne's digit 0 is the ones.
        int num = PlayerData.Instance.m_variables_int[DIAL_NUM_VARIABLE_ID];

        int _1000 = num / 1000;
        int _100 = num % 1000 / 100;
        int _10 = num % 100 / 10;
        int _1 = num % 10;

        int value = 0;

        if (up)
        {
            value = 1;
        }
        else
        {
            value = -1;
        }

        switch (m_cursorId)
        {
            case 0:
                _1000 += value;
                break;
            case 1:
                _100 += value;
                break;
            case 2:
                _10 += value;
                break;
            case 3:
                _1 += value;
                break;
        }

        // Example: 4709 with cursor 2 and left input takes tens to -1, wraps it to 9 and stores
        // 4799. Right input on cursor 3 turns the ones 9 into 10, which wraps to 0, giving 4700.
        if (_1000 < 0)
        {
            _1000 = 9;
        }
        if (_100 < 0)
        {
            _100 = 9;
        }
        if (_10 < 0)
        {
            _10 = 9;
        }
        if (_1 < 0)
        {
            _1 = 9;
        }


        if (_1000 >= 10)
        {
            _1000 = 0;
        }
        if (_100 >= 10)
        {
            _100 = 0;
        }
        if (_10 >= 10)
        {
            _10 = 0;
        }
        if (_1 >= 10)
        {
            _1 = 0;
        }

        PlayerData.Instance.m_variables_int[DIAL_NUM_VARIABLE_ID] = _1000 * 1000 + _100 * 100 + _10 * 10 + _1;

        m_timer = m_intervalTime;
    }
}
