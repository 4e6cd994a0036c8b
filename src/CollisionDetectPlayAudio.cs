/*
 * Plays a sound effect through AudioManager when this object's collider is hit by something on the
 * chosen layer. A once-only mode plus a peer group lets a set of these components share one play:
 * the first to fire blocks the rest. Positional playback passes this transform and m_range, while
 * non-positional playback passes no transform and fixed range values.
 */
using UnityEngine;

public class CollisionDetectPlayAudio : MonoBehaviour
{
    [Header("接触レイヤーID")]
    [SerializeField]
    private int m_layer;

    [Header("再生SE")]
    [SerializeField]
    private DataTable.AudioPlayDataRange m_audioData;

    [Header("3Dサウンド")]
    [SerializeField]
    private bool m_is3D;

    [Header("音の範囲(3Dサウンド時)")]
    [SerializeField]
    private Vector2 m_range;

    [Header("1回のみ")]
    [SerializeField]
    private bool m_onceFlag;

    [Header("グループ指定(1回のみ時)")]
    [SerializeField]
    private CollisionDetectPlayAudio[] m_group;

    private bool m_isFinished = false;

    private void OnCollisionEnter(Collision collision)
    {
        if (collision.gameObject.layer != m_layer)
        {
            return;
        }

        if (m_onceFlag)
        {
            // Checked on every matching contact before playing, so a peer that fired earlier
            // blocks this one permanently.
            foreach (var i in m_group)
            {
                if (i.IsFinished())
                {
                    m_isFinished = true;
                    break;
                }
            }
        }

        if (!m_isFinished)
        {
            // New play data is taken on each contact, so every hit gets its own clip, volume and
            // pitch.
            var audioPlayData = m_audioData.GetPlayData();

            if (m_is3D)
            {
                SingletonMonoBehaviour<AudioManager>.Instance.PlaySe(
                    audioPlayData.clip, audioPlayData.volume, audioPlayData.pitch, transform, m_range.x, m_range.y, false, "");
            }
            else
            {
                // The non-positional call passes a null transform and fixed 4 and 32 in place of
                // m_range.
                SingletonMonoBehaviour<AudioManager>.Instance.PlaySe(
                    audioPlayData.clip, audioPlayData.volume, audioPlayData.pitch, null, 4.0f, 32.0f, false, "");
            }
            
            if (m_onceFlag)
            {
                m_isFinished = true;
            }
        }
    }

    public bool IsFinished()
    {
        return m_isFinished;
    }
}
