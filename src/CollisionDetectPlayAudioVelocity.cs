/*
 * Plays a collision sound chosen by impact strength when something on the chosen layer hits this
 * object. Contacts whose squared relative speed is below m_ignoreSqrMagnitude are dropped. The
 * first entry in m_playDataVelocitys whose threshold is met and whose cooldown has expired plays,
 * and that entry's cooldown then restarts. Update counts each entry's cooldown timer down once per
 * frame.
 */
using System;
using UnityEngine;

public class CollisionDetectPlayAudioVelocity : MonoBehaviour
{
    [Serializable]
    public class PlayDataVelocity
    {
        /// <summary>
        /// Compared with the squared relative speed, so 25 means a relative speed of 5 or more.
        /// </summary>
        public float velocity;
        public DataTable.AudioRandomPlayDataRange playData;
        /// <summary>
        /// Cooldown in seconds copied into timer after this entry plays.
        /// </summary>
        public float ignoreTime;

        [HideInInspector]
        public float timer;
    }

    [Header("接触レイヤーID")]
    [SerializeField]
    private int m_layer;

    [Header("3Dサウンド")]
    [SerializeField]
    private bool m_is3D;

    [Header("音の範囲(3Dサウンド時)")]
    [SerializeField]
    private Vector2 m_range;

    [Header("音をカットするSqr速度")]
    [SerializeField]
    private float m_ignoreSqrMagnitude;

    [Header("衝突音一覧")]
    [SerializeField]
    private PlayDataVelocity[] m_playDataVelocitys;

    private DataTable.AudioPlayData m_audioPlayData;

    private void Update()
    {
        float deltaTime = Time.deltaTime;
        for (int i = 0; i < m_playDataVelocitys.Length; i++)
        {
            // Counting stops as soon as the timer goes negative, so an idle entry stays just below
            // zero.
            if (m_playDataVelocitys[i].timer >= 0.0f)
            {
                m_playDataVelocitys[i].timer -= deltaTime;
            }
        }
    }

    private void OnCollisionEnter(Collision collision)
    {
        if (collision.gameObject.layer != m_layer)
        {
            return;
        }

        float sqrMagnitude = collision.relativeVelocity.sqrMagnitude;
        // Global cut-off applied before any entry is checked.
        if (sqrMagnitude < m_ignoreSqrMagnitude)
        {
            return;
        }

        // Array order decides which entry plays; an entry that qualifies but is cooling down is
        // skipped and the search moves on to later entries.
        for (int i = 0; i < m_playDataVelocitys.Length; i++)
        {
            if (sqrMagnitude >= m_playDataVelocitys[i].velocity && m_playDataVelocitys[i].timer < 0.0f)
            {
                m_playDataVelocitys[i].timer = m_playDataVelocitys[i].ignoreTime;
                m_audioPlayData = m_playDataVelocitys[i].playData.GetPlayData();

                if (m_is3D)
                {
                    SingletonMonoBehaviour<AudioManager>.Instance.PlaySe(
                        m_audioPlayData.clip, m_audioPlayData.volume, m_audioPlayData.pitch, transform, m_range.x, m_range.y, false, "");
                }
                else
                {
                    SingletonMonoBehaviour<AudioManager>.Instance.PlaySe(
                        m_audioPlayData.clip, m_audioPlayData.volume, m_audioPlayData.pitch, null, 4.0f, 32.0f, false, "");
                }

                // Only one sound plays per contact.
                break;
            }
        }
    }
}
