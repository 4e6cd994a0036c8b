/*
 * Keeps a VideoPlayer's playback speed tied to Time.timeScale times a correction factor, so video
 * slows or pauses along with game time.
 */
using UnityEngine;
using UnityEngine.Video;

public class VideoPlayerSyncTimeScale : MonoBehaviour
{
    [Header("タイムスケール補正")]
    [SerializeField]
    private float m_timeScaleFix = 1f;

    //--------------------

    VideoPlayer m_videoPlayer;

    void Start()
    {
        m_videoPlayer = GetComponent<VideoPlayer>();
    }

    // Update is called once per frame
    void Update()
    {
        if (m_videoPlayer && m_videoPlayer.isPlaying)
        {
            // For example, timeScale 0.5 with fix 2 gives normal speed 1. The speed is only
            // updated while the video is playing.
            m_videoPlayer.playbackSpeed = Time.timeScale * m_timeScaleFix;
        }
    }

    /// <summary>
    /// タイムスケール補正値を設定
    /// </summary>
    /// <param name="fix"></param>
    public void SetTimeScaleFix(float fix)
    {
        m_timeScaleFix = fix;
    }
}
