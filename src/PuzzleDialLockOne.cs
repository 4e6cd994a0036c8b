/*
 * Turns one dial mesh to match one decimal digit of the shared lock number in PlayerData variable
 * 2. Start snaps the dial to its angle. Update polls the digit every frame and, when it changes,
 * tweens the local Y rotation there with an update that ignores the time scale.
 */
using UnityEngine;
using DG.Tweening;

public class PuzzleDialLockOne : MonoBehaviour
{
    //----- 定数 -----
    private const int DIAL_NUM_VARIABLE_ID = 2;

    //----- 変数 -----
    [Header("桁ID")]
    [SerializeField] private int m_digit;

    [Header("切り替わり時間")]
    [SerializeField] private float m_rotateTime;
    [Header("切り替わり遷移タイプ")]
    [SerializeField] private Ease m_easeType;

    private Transform m_transform;
    private int m_num = -1;

    //----- メソッド -----
    void Start()
    {
        m_transform = transform;

        // No tween at start, so the dial shows the stored value at once.
        m_num = _GetDialNum(m_digit);
        m_transform.SetLocalEulerAnglesY(_GetAngle(m_num));
    }

    void Update()
    {
        int num = _GetDialNum(m_digit);

        if(m_num != num)
        {
            m_num = num;
            m_transform.DOLocalRotate(new Vector3(0f, _GetAngle(m_num), 0f), m_rotateTime).SetUpdate(true).SetEase(m_easeType);
        }
    }

    //現在のダイヤルの値を取得
    private int _GetDialNum(int digit)
    {
        int num = PlayerData.Instance.m_variables_int[DIAL_NUM_VARIABLE_ID];

        // Digit 0 is the ones place and 3 the thousands; for example, 4709 gives 9, 0, 7 and 4.
        // Any other digit id reads as 0.
        switch(digit)
        {
            case 0:
                num %= 10;
                return num;
            case 1:
                num %= 100;
                num /= 10;
                return num;
            case 2:
                num %= 1000;
                num /= 100;
                return num;
            case 3:
                num /= 1000;
                return num;
            default:
                return 0;
        }
    }

    //数値から角度を計算する
    private float _GetAngle(int num)
    {
        // Each value sits 36 degrees past the one before. 9 sits at 0, the same as 360, one step
        // past 8's 324.
        switch(num)
        {
            case 0:
                return 36f;
            case 1:
                return 72f;
            case 2:
                return 108f;
            case 3:
                return 144f;
            case 4:
                return 180f;
            case 5:
                return 216f;
            case 6:
                return 252f;
            case 7:
                return 288f;
            case 8:
                return 324f;
            case 9:
                return 0;
            default:
                return 0;
        }
    }
}
