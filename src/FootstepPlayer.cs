/*
 * Plays a randomly chosen footstep sound through AudioManager at a chosen transform. The clip list
 * is picked by movement mode and footstep id, and the id is set from outside, for example by
 * FootstepTrigger. Every play call respects mute, skips ids past the end of that mode's list and
 * lists with no entries, and scales volume by the volume rate. PlayFootsteps uses the current
 * mode, can widen the far range per id, and passes sound detection for walk and run. The per-mode
 * variants always pass false for detection and use the raw ranges. The VolumeFix variants multiply
 * in one more factor.
 */
using System.Collections.Generic;
using UnityEngine;

public class FootstepPlayer : MonoBehaviour
{
    [Header("足音再生位置")]
    [SerializeField] private Transform m_playTransform;
    [Header("足音の聞こえる範囲(歩き)")]
    [SerializeField] private Vector2 m_footstepRangeWalk = new Vector2(1.0f, 4.0f);
    [Header("足音の聞こえる範囲(走り)")]
    [SerializeField] private Vector2 m_footstepRangeRun = new Vector2(1.0f, 12.0f);
    [Header("足音の聞こえる範囲(しゃがみ歩き)")]
    [SerializeField] private Vector2 m_footstepRangeCrouch = new Vector2(1.0f, 2.0f);

    [Header("足音リスト(歩き)")]
    [SerializeField] private FootstepData[] m_footstepsWalk;
    [Header("足音リスト(走り)")]
    [SerializeField] private FootstepData[] m_footstepsRun;
    [Header("足音リスト(しゃがみ歩き)")]
    [SerializeField] private FootstepData[] m_footstepsCrouch;

    [Header("音検出")]
    [SerializeField] private bool m_soundDetectionFlag;
    [Header("音遮蔽")]
    [SerializeField] private bool m_lowPassFilterFlag;
    [Header("ID毎に検知距離倍率を設定")]
    [SerializeField] private bool m_enableSoundDetectionLengthFix;
    [Header("ID毎の検知距離倍率の一覧")]
    [SerializeField] private float[] m_soundDetectionLengthFixList;

    [Header("【以下 デバッグ用】")]
    [SerializeField] private int m_footstepId;

    /// <summary>
    /// 足音再生時のモードの種類
    /// </summary>
    public enum FootstepMode
    {
        Walk,
        Run,
        Crouch
    }

    /// <summary>
    /// 足音再生時のモード
    /// </summary>
    private FootstepMode m_mode;
    /// <summary>
    /// 音量倍率
    /// </summary>
    private float m_volumeRate = 1.0f;
    /// <summary>
    /// トランスフォームのキャッシュ
    /// </summary>
    private Transform m_transform;
    /// <summary>
    /// ミュート
    /// </summary>
    private bool m_isMuted;

    /// <summary>
    /// 足音の再生位置の設定
    /// </summary>
    private void Start()
    {
        // Falls back to this object's own transform when no play position is assigned.
        if (m_playTransform)
        {
            m_transform = m_playTransform;
        }
        else
        {
            m_transform = transform;
        }
    }

    /// <summary>
    /// 足音IDを取得する
    /// </summary>
    public int GetFootstepId()
    {
        return m_footstepId;
    }

    /// <summary>
    /// IDを番号指定で設定する
    /// </summary>
    public void SetFootstepId(int id)
    {
        m_footstepId = id;
    }

    /// <summary>
    /// モードを取得する
    /// </summary>
    public FootstepMode GetMode()
    {
        return m_mode;
    }

    /// <summary>
    /// モードを変更する
    /// </summary>
    public void SetMode(FootstepMode mode)
    {
        m_mode = mode;
    }

    /// <summary>
    /// 音をミュートする
    /// </summary>
    public void SetMute(bool mute)
    {
        m_isMuted = mute;
    }

    /// <summary>
    /// 足音を再生する
    /// </summary>
    public void PlayFootsteps()
    {
        if (m_isMuted)
        {
            return;
        }
        switch (m_mode)
        {
            case FootstepMode.Walk:
                // Ids at or past the walk list length play nothing, so each mode's list can have
                // its own number of entries.
                if (m_footstepId < m_footstepsWalk.Length)
                {
                    if (m_footstepsWalk[m_footstepId].m_audioPlayData.Count == 0)
                    {
                        return;
                    }
                    // Random.Range with int arguments excludes the upper bound, so any entry from
                    // 0 to Count-1 can be chosen. GetPlayData yields the clip, volume and pitch
                    // used below.
                    DataTable.AudioPlayData playData = m_footstepsWalk[m_footstepId].m_audioPlayData[Random.Range(
                        0, m_footstepsWalk[m_footstepId].m_audioPlayData.Count)].
                        GetPlayData();

                    float soundDetectionFixValue = 1.0f;
                    if (m_enableSoundDetectionLengthFix)
                    {
                        soundDetectionFixValue = m_soundDetectionLengthFixList[m_footstepId];
                    }
                    // The far range is max(x, y * multiplier), so a small multiplier can't pull it
                    // below the near range. For walk range (1, 4), a multiplier of 0.1 gives
                    // max(1, 0.4) = 1, and a multiplier of 1.5 gives 6.
                    AudioManager.Instance.PlaySe(playData.clip, playData.volume * m_volumeRate, playData.pitch,
                    m_transform, m_footstepRangeWalk.x, Mathf.Max(m_footstepRangeWalk.x, m_footstepRangeWalk.y * soundDetectionFixValue),
                    false, "", AudioManager.AudioSourcePriorityType.Medium, m_soundDetectionFlag, m_lowPassFilterFlag);
                }
                break;
            case FootstepMode.Run:
                if (m_footstepId < m_footstepsRun.Length)
                {
                    if (m_footstepsRun[m_footstepId].m_audioPlayData.Count == 0)
                    {
                        return;
                    }
                    DataTable.AudioPlayData playData = m_footstepsRun[m_footstepId].m_audioPlayData[Random.Range(
                        0, m_footstepsRun[m_footstepId].m_audioPlayData.Count)].
                        GetPlayData();

                    float soundDetectionFixValue = 1.0f;
                    if (m_enableSoundDetectionLengthFix)
                    {
                        soundDetectionFixValue = m_soundDetectionLengthFixList[m_footstepId];
                    }
                    // Run follows the same scheme with its own range; the default (1, 12) with a
                    // multiplier of 1.5 gives a far range of 18.
                    AudioManager.Instance.PlaySe(playData.clip, playData.volume * m_volumeRate, playData.pitch,
                    m_transform, m_footstepRangeRun.x, Mathf.Max(m_footstepRangeRun.x, m_footstepRangeRun.y * soundDetectionFixValue),
                    false, "", AudioManager.AudioSourcePriorityType.Medium, m_soundDetectionFlag, m_lowPassFilterFlag);
                }
                break;
            case FootstepMode.Crouch:
                if (m_footstepId < m_footstepsCrouch.Length)
                {
                    if (m_footstepsCrouch[m_footstepId].m_audioPlayData.Count == 0)
                    {
                        return;
                    }
                    DataTable.AudioPlayData playData = m_footstepsCrouch[m_footstepId].m_audioPlayData[Random.Range(
                        0, m_footstepsCrouch[m_footstepId].m_audioPlayData.Count)].
                        GetPlayData();

                    float soundDetectionFixValue = 1.0f;
                    if (m_enableSoundDetectionLengthFix)
                    {
                        soundDetectionFixValue = m_soundDetectionLengthFixList[m_footstepId];
                    }
                    // Unlike walk and run, crouch passes false for sound detection whatever
                    // m_soundDetectionFlag holds.
                    AudioManager.Instance.PlaySe(playData.clip, playData.volume * m_volumeRate, playData.pitch,
                    m_transform, m_footstepRangeCrouch.x, Mathf.Max(m_footstepRangeCrouch.x, m_footstepRangeCrouch.y * soundDetectionFixValue),
                    false, "", AudioManager.AudioSourcePriorityType.Medium, false, m_lowPassFilterFlag);
                }
                break;
            default: break;
        }
    }

    /// <summary>
    /// 歩きの足音を再生する
    /// </summary>
    public void PlayWalkFootsteps()
    {
        if (m_isMuted)
        {
            return;
        }
        // Ignores the current mode and the per-id multiplier, and always uses the walk list and
        // walk range.
        if (m_footstepId < m_footstepsWalk.Length)
        {
            if (m_footstepsWalk[m_footstepId].m_audioPlayData.Count == 0)
            {
                return;
            }
            DataTable.AudioPlayData playData = m_footstepsWalk[m_footstepId].m_audioPlayData[Random.Range(
                0, m_footstepsWalk[m_footstepId].m_audioPlayData.Count)].
                GetPlayData();
            // Sound detection is passed as false here regardless of the flag, as in every per-mode
            // variant.
            AudioManager.Instance.PlaySe(playData.clip, playData.volume * m_volumeRate, playData.pitch,
            m_transform, m_footstepRangeWalk.x, m_footstepRangeWalk.y,
            false, "", AudioManager.AudioSourcePriorityType.Medium, false, m_lowPassFilterFlag);
        }
    }

    /// <summary>
    /// 走りの足音を再生する
    /// </summary>
    public void PlayRunFootsteps()
    {
        if (m_isMuted)
        {
            return;
        }
        if (m_footstepId < m_footstepsRun.Length)
        {
            if (m_footstepsRun[m_footstepId].m_audioPlayData.Count == 0)
            {
                return;
            }
            DataTable.AudioPlayData playData = m_footstepsRun[m_footstepId].m_audioPlayData[Random.Range(
                0, m_footstepsRun[m_footstepId].m_audioPlayData.Count)].
                GetPlayData();
            // Same as the walk variant but with the run list and run range, default (1, 12).
            AudioManager.Instance.PlaySe(playData.clip, playData.volume * m_volumeRate, playData.pitch,
            m_transform, m_footstepRangeRun.x, m_footstepRangeRun.y,
            false, "", AudioManager.AudioSourcePriorityType.Medium, false, m_lowPassFilterFlag);
        }
    }

    /// <summary>
    /// 忍び歩きの足音を再生する
    /// </summary>
    public void PlayCrouchFootsteps()
    {
        if (m_isMuted)
        {
            return;
        }
        if (m_footstepId < m_footstepsCrouch.Length)
        {
            if (m_footstepsCrouch[m_footstepId].m_audioPlayData.Count == 0)
            {
                return;
            }
            DataTable.AudioPlayData playData = m_footstepsCrouch[m_footstepId].m_audioPlayData[Random.Range(
                0, m_footstepsCrouch[m_footstepId].m_audioPlayData.Count)].
                GetPlayData();
            // Crouch uses the narrowest default range, (1, 2).
            AudioManager.Instance.PlaySe(playData.clip, playData.volume * m_volumeRate, playData.pitch,
                m_transform, m_footstepRangeCrouch.x, m_footstepRangeCrouch.y,
                false, "", AudioManager.AudioSourcePriorityType.Medium, false, m_lowPassFilterFlag);
        }
    }

    /// <summary>
    /// 歩きの足音を再生する（音量補正付き）
    /// </summary>
    public void PlayWalkFootstepsVolumeFix(float volumeFix)
    {
        if (m_isMuted)
        {
            return;
        }
        if (m_footstepId < m_footstepsWalk.Length)
        {
            if (m_footstepsWalk[m_footstepId].m_audioPlayData.Count == 0)
            {
                return;
            }
            DataTable.AudioPlayData playData = m_footstepsWalk[m_footstepId].m_audioPlayData[Random.Range(
                0, m_footstepsWalk[m_footstepId].m_audioPlayData.Count)].
                GetPlayData();
            // volumeFix multiplies onto both other factors; a clip volume of 0.8 with rate 0.5 and
            // fix 0.5 plays at 0.2.
            AudioManager.Instance.PlaySe(playData.clip, playData.volume * m_volumeRate * volumeFix, playData.pitch,
            m_transform, m_footstepRangeWalk.x, m_footstepRangeWalk.y,
            false, "", AudioManager.AudioSourcePriorityType.Medium, false, m_lowPassFilterFlag);
        }
    }

    /// <summary>
    /// 走りの足音を再生する（音量補正付き）
    /// </summary>
    public void PlayRunFootstepsVolumeFix(float volumeFix)
    {
        if (m_isMuted)
        {
            return;
        }
        if (m_footstepId < m_footstepsRun.Length)
        {
            if (m_footstepsRun[m_footstepId].m_audioPlayData.Count == 0)
            {
                return;
            }
            DataTable.AudioPlayData playData = m_footstepsRun[m_footstepId].m_audioPlayData[Random.Range(
                0, m_footstepsRun[m_footstepId].m_audioPlayData.Count)].
                GetPlayData();
            // Same scaling as the walk variant, applied to the run list and range.
            AudioManager.Instance.PlaySe(playData.clip, playData.volume * m_volumeRate * volumeFix, playData.pitch,
            m_transform, m_footstepRangeRun.x, m_footstepRangeRun.y,
            false, "", AudioManager.AudioSourcePriorityType.Medium, false, m_lowPassFilterFlag);
        }
    }

    /// <summary>
    /// 忍び歩きの足音を再生する（音量補正付き）
    /// </summary>
    public void PlayCrouchFootstepsVolumeFix(float volumeFix)
    {
        if (m_isMuted)
        {
            return;
        }
        if (m_footstepId < m_footstepsCrouch.Length)
        {
            if (m_footstepsCrouch[m_footstepId].m_audioPlayData.Count == 0)
            {
                return;
            }
            DataTable.AudioPlayData playData = m_footstepsCrouch[m_footstepId].m_audioPlayData[Random.Range(
                0, m_footstepsCrouch[m_footstepId].m_audioPlayData.Count)].
                GetPlayData();
            // Same scaling as the walk variant, applied to the crouch list and range.
            AudioManager.Instance.PlaySe(playData.clip, playData.volume * m_volumeRate * volumeFix, playData.pitch,
                m_transform, m_footstepRangeCrouch.x, m_footstepRangeCrouch.y,
                false, "", AudioManager.AudioSourcePriorityType.Medium, false, m_lowPassFilterFlag);
        }
    }

    /// <summary>
    /// 音検出機能を変更する
    /// </summary>
    public void SetSoundDetection(bool enabled)
    {
        // Only PlayFootsteps reads this flag, and only in walk and run mode.
        m_soundDetectionFlag = enabled;
    }

    /// <summary>
    /// 足音の音量を変更する
    /// </summary>
    public void SetVolumeRate(float volumeRate)
    {
        // Multiplies the clip volume in every play method, including the VolumeFix ones.
        m_volumeRate = volumeRate;
    }

    [System.Serializable]
    public class FootstepData
    {
        /// <summary>
        /// Candidate sounds for one footstep id; one is picked at random on each step.
        /// </summary>
        public List<DataTable.AudioPlayDataRange> m_audioPlayData;
    }
}
