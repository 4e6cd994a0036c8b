/*
 * Runs a rotary-dial phone minigame: once BeginPhone is called, Update moves a highlight across
 * the ten dial holes, and a submit input makes _TurnDial spin the dial out and back with a DOTween
 * sequence. When the dial returns, _TurnDialEnd adds the digit and checks the number. The outcome
 * goes into a shared PlayerData integer variable: the index of the matched number, -2 on cancel,
 * or -3 after seven digits with no match. The m_nowPhone and m_nowTurnDial flags gate input, and
 * the component's enabled state keeps Update idle outside a call.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine.Rendering;

public class RetroPhone : MonoBehaviour
{
    [Header("ダイヤル親トランスフォーム")]
    [SerializeField]
    private Transform m_dialParentTransform;
    [Header("ダイヤル穴オブジェクト")]
    [SerializeField]
    private GameObject[] m_dialHoles;
    [Header("各ダイヤルの回転値")]
    [SerializeField]
    private float[] m_dialAngles;
    [Header("有効な電話番号")]
    [SerializeField]
    private PhoneNumber[] m_activePhoneNumbers;
    [Header("操作インターバル")]
    [SerializeField]
    private float m_intervalTime;
    [Header("ダイヤル時間(行)")]
    [SerializeField]
    private float[] m_dialTimeIn;
    [Header("ダイヤル時間(帰)")]
    [SerializeField]
    private float[] m_dialTimeOut;
    [Header("ダイヤル遷移タイプ(行)")]
    [SerializeField]
    private Ease m_dialEaseTypeIn;
    [Header("ダイヤル遷移タイプ(帰)")]
    [SerializeField]
    private Ease m_dialEaseTypeOut;
    [Header("ダイヤルが帰る前のディレイ")]
    [SerializeField]
    private float m_dialOutDelay;
    [Header("オーディオリスト")]
    [SerializeField]
    private DataTable.AudioPlayData[] m_audios;
    [Header("メリーさんボリューム")]
    [SerializeField]
    private Volume m_maryVolume;

    /// <summary>
    /// Slot in PlayerData.Instance.m_variables_int that receives the call outcome written by Update
    /// and _CheckActivePhoneNumber.
    /// </summary>
    private const int PHONE_RESULT_VARIABLE_ID = 18;
    /// <summary>
    /// Maps a hole index to its printed digit, so the tenth hole (id 9) dials 0.
    /// </summary>
    private readonly int[] DIAL_ID_TO_NUM = new int[]{1, 2, 3, 4, 5, 6, 7, 8, 9, 0};

    /// <summary>
    /// Selected hole index, kept between digits so the highlight returns to the same hole after
    /// each turn.
    /// </summary>
    private int m_dialId = -1;
    private bool m_nowPhone = false;
    private bool m_nowTurnDial = false;
    private float m_timer = 0;
    private List<int> m_inputPhoneNumber;
    private Sequence m_dialSequence = null;

    [Serializable]
    public class PhoneNumber
    {
        public int[] m_number;
    }

    // Start is called before the first frame update
    void Start()
    {
        m_inputPhoneNumber = new List<int>();

        // Update stays off until BeginPhone turns the component on.
        enabled = false;
    }

    // Update is called once per frame
    void Update()
    {
        if(m_nowPhone)
        {
            if(!m_nowTurnDial)
            {
                // Input is ignored while the timer is positive.
                if(m_timer > 0)
                {
                    m_timer -= Time.unscaledDeltaTime;
                    return;
                }
                // The negative direction moves toward higher ids, clamped at 9, and the positive
                // direction moves toward 0.
                if(NsInputManager.Instance.GetNegativeButtonDown("UIHorizontal")
                || NsInputManager.Instance.GetNegativeButtonDown("UIVertical"))
                {
                    if(m_dialId < 9)
                    {
                        ++m_dialId;
                        _SelectDialHole(m_dialId);
                    }
                }
                else if(NsInputManager.Instance.GetButtonDown("UIHorizontal")
                || NsInputManager.Instance.GetButtonDown("UIVertical"))
                {
                    if(m_dialId > 0)
                    {
                        --m_dialId;
                        _SelectDialHole(m_dialId);
                    }
                }
                else if(NsInputManager.Instance.GetButtonDown("UICancel"))
                {
                    // Cancelling writes -2 and ends the call without turning the dial.
                    PlayerData.Instance.m_variables_int[PHONE_RESULT_VARIABLE_ID] = -2;
                    _EndPhone();
                }
                else if(NsInputManager.Instance.GetButtonDown("UISubmit")
                || NsInputManager.Instance.GetButtonDown("UIClick")
                || NsInputManager.Instance.GetButtonDown("Action"))
                {
                    _TurnDial(m_dialId);
                }
            }
        }
    }

    public void BeginPhone()
    {
        m_dialId = 0;
        _SelectDialHole(m_dialId);
        m_nowPhone = true;
        enabled = true;
        m_inputPhoneNumber.Clear();
    }

    private void _EndPhone()
    {
        for(int i = 0; i < m_dialHoles.Length; ++i)
        {
            m_dialHoles[i].SetActive(false);
            m_dialHoles[i].GetComponent<HighlightObject>().SetHighlighted(false);
        }
        m_nowPhone = false;
        enabled = false;
        m_inputPhoneNumber.Clear();
    }

    private void _SelectDialHole(int id)
    {
        for(int i = 0; i < m_dialHoles.Length; ++i)
        {
            if(i == id)
            {
                m_dialHoles[i].SetActive(true);
                m_dialHoles[i].GetComponent<HighlightObject>().SetHighlighted(true);
            }
            else
            {
                m_dialHoles[i].SetActive(false);
                m_dialHoles[i].GetComponent<HighlightObject>().SetHighlighted(false);
            }
        }
    }

    private void _TurnDial(int id)
    {
        // Blocks all input in Update until _TurnDialEnd clears this flag.
        m_nowTurnDial = true;
        for(int i = 0; i < m_dialHoles.Length; ++i)
        {
            m_dialHoles[i].SetActive(false);
            m_dialHoles[i].GetComponent<HighlightObject>().SetHighlighted(false);
        }

        // Se
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySe(
            m_audios[0].clip,
            m_audios[0].volume, m_audios[0].pitch,
            transform, 2, 8, true, "BlackPhoneDialIn");

        // Kills any earlier sequence before building a new one, so two rotations never drive the
        // dial at once.
        m_dialSequence.Kill(false);
        m_dialSequence = DOTween.Sequence();
        // m_dialAngles, m_dialTimeIn and m_dialTimeOut are indexed by hole id, so each needs an
        // entry for every selectable id (0 to 9).
        m_dialSequence.Append(
            m_dialParentTransform.DOLocalRotate(new Vector3(0, m_dialAngles[id], 0), m_dialTimeIn[id], RotateMode.FastBeyond360)
            .SetEase(m_dialEaseTypeIn)
            .OnComplete(() =>
            {
                // Se
                SingletonMonoBehaviour<AudioManager>.Instance.StopSe(
                    name: "BlackPhoneDialIn");
                // At the end of the outward turn, the looping dial-in sound stops, a one-shot
                // plays from m_audios[1], and the return loop from m_audios[2] starts. m_audios
                // therefore needs at least four entries.
                SingletonMonoBehaviour<AudioManager>.Instance.PlaySe(
                    m_audios[1].clip,
                    m_audios[1].volume, m_audios[1].pitch,
                    transform, 2, 8, false);
                SingletonMonoBehaviour<AudioManager>.Instance.PlaySe(
                    m_audios[2].clip,
                    m_audios[2].volume, m_audios[2].pitch,
                    transform, 2, 8, true, "BlackPhoneDialOut");
            })
        );
        // After m_dialOutDelay, the dial swings back to zero rotation. Its completion callback is
        // what re-enables input.
        m_dialSequence.Append(
            m_dialParentTransform.DOLocalRotate(new Vector3(0, 0, 0), m_dialTimeOut[id], RotateMode.FastBeyond360)
            .SetDelay(m_dialOutDelay)
            .SetEase(m_dialEaseTypeOut)
            .OnComplete(_TurnDialEnd)
        );
    }

    // ダイヤル回転終了
    private void _TurnDialEnd()
    {
        // Se
        SingletonMonoBehaviour<AudioManager>.Instance.StopSe(
            name: "BlackPhoneDialOut");
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySe(
            m_audios[3].clip,
            m_audios[3].volume, m_audios[3].pitch,
            transform, 2, 8, false);
        
        m_nowTurnDial = false;
        if(_CheckActivePhoneNumber())
        {
            // A finished call (match or too many digits) closes the phone; otherwise the same hole
            // is shown again for the next digit.
            _EndPhone();
        }
        else
        {
            _SelectDialHole(m_dialId);
        }
    }

    /// <summary>
    /// Appends the dialed digit, then returns true and writes the result when a number is complete.
    /// A number matches when every one of its digits equals the input at the same position, and the
    /// first match in array order wins. Example: with {1,1,0} registered, input 1,1 fails because
    /// Count 2 &lt;= j 2; dialing 0 next matches and writes that number's index.
    /// </summary>
    private bool _CheckActivePhoneNumber()
    {
        m_inputPhoneNumber.Add(DIAL_ID_TO_NUM[m_dialId]);
        for(int i = 0; i < m_activePhoneNumbers.Length; ++i)
        {
            bool judgement = true;
            for(int j = 0; j < m_activePhoneNumbers[i].m_number.Length; ++j)
            {
                if(m_inputPhoneNumber.Count <= j
                || m_activePhoneNumbers[i].m_number[j] != m_inputPhoneNumber[j])
                    judgement = false;
            }
            if(judgement)
            {
                PlayerData.Instance.m_variables_int[PHONE_RESULT_VARIABLE_ID] = i;
                return true;
            }
        }
        // Seven digits with no match end the call with -3.
        if(m_inputPhoneNumber.Count >= 7)
        {
            PlayerData.Instance.m_variables_int[PHONE_RESULT_VARIABLE_ID] = -3;
            return true;
        }
        return false;
    }

    // メリーボリューム有効化
    public void MesActivateMaryVolume(float fadeTime)
    {
        if(m_maryVolume)
        {
            // Resets the weight before enabling the volume, so the fade always starts from zero
            // and rises to 1 over fadeTime.
            m_maryVolume.weight = 0;
            m_maryVolume.gameObject.SetActive(true);
            DOTween.To(() => m_maryVolume.weight, x => m_maryVolume.weight = x, 1, fadeTime);
        }
    }
}
