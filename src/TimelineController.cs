/*
 * Pauses the PlayableDirector on the same object while Time.timeScale is zero, and resumes it from
 * the time where it stopped. It removes itself a few frames after playback stops.
 */
using UnityEngine;
using UnityEngine.Playables;

public class TimelineController : MonoBehaviour
{
    //! PlayableDirectorキャッシュ.
    private PlayableDirector    m_playableDirector;

    //! Pause状態.
    private bool                m_isPause;

    //! 再生完了待機カウンタ.
    private int                 m_frameCounter;

    //! 再開時刻.
    private double              m_resumeTime;


    /*
     * 初期化.
     */
    private void Awake()
    {
        m_playableDirector = GetComponent<PlayableDirector>();

        m_isPause = false;
        m_frameCounter = 0;
        m_resumeTime = 0.0;
    }

    /*
     * Pause状態を監視する.
     */
    private void LateUpdate()
    {
        if(m_playableDirector.state != PlayState.Playing)
        {
            // 再生完了後すぐには破棄できないため、数フレーム待機する.
            m_frameCounter++;
            // The count resets whenever the director plays, so removal needs three non-playing
            // frames in a row.
            if(m_frameCounter > 2)
            {
                Destroy(this);
                return;
            }
        }
        else
        {
            m_frameCounter = 0;

            // Pause状態を検知する.
            if(Mathf.Approximately(Time.timeScale, 0f))
            {
                if(!m_isPause)
                {
                    m_isPause = true;
                    // Saving the time here and restoring it on resume undoes any drift of the
                    // director's clock during the pause.
                    m_resumeTime = m_playableDirector.time;
                    // Sets the speed of root playable 0 rather than calling Pause, so the director
                    // stays in the Playing state and the check above keeps running.
                    m_playableDirector.playableGraph.GetRootPlayable(0).SetSpeed(0.0);
                }
            }
            else
            {
                if(m_isPause)
                {
                    m_isPause = false;
                    m_playableDirector.time = m_resumeTime;
                    m_playableDirector.playableGraph.GetRootPlayable(0).SetSpeed(1.0);
                }
            }
        }
    }
}
