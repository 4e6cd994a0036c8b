/*
 * Plays a sound from a configured set on this object's AudioSource at random intervals. A sound is
 * skipped rather than queued if the previous one is still playing.
 */
using UnityEngine;

// SE再生オブジェクトにアタッチ
public class RandomIntervalPlayAudio : MonoBehaviour
{

    [Header("SEリスト")]
    [SerializeField]
    DataTable.AudioRandomPlayDataRange m_playDatas;

    [Header("再生間隔")]
    [SerializeField]
    Vector2 m_interval;


    //--------------------

    AudioSource m_audioSource;

    float m_timer;


    //--------------------

    void Start()
    {
        m_audioSource = this.GetComponent<AudioSource>();
        // The first sound waits a random time between interval.x and interval.y.
        m_timer = Random.Range(m_interval.x, m_interval.y);
    }

    void Update()
    {

        m_timer -= Time.deltaTime;

        if (m_timer < 0)
        {
            // The next wait is drawn before the playing check, so a busy source just loses this
            // slot.
            m_timer = Random.Range(m_interval.x, m_interval.y);

            if (m_audioSource.isPlaying == false)
            {
                // Clip, volume and pitch all come from the same returned entry and are applied
                // before Play.
                var playData = m_playDatas.GetPlayData();
                m_audioSource.clip = playData.clip;
                m_audioSource.volume = playData.volume;
                m_audioSource.pitch = playData.pitch;
                m_audioSource.Play();
            }
        }
    }

}
