/*
 * Plays or stops BGM or BGS through the audio manager singleton, choosing the call from two flags,
 * and returns in the same frame without waiting for any fade or delay to finish.
 */
using UnityEngine;

public class EventCommand_PlayBGM : EventCommand
{
    public bool m_bgmBgsFlag; //0:BGM, 1:BGS
    public bool m_playStopFlag; //0:PLAY, 1:STOP
    public AudioClip m_clip;
    public AudioClip m_introClip;
    public float m_volume;
    public float m_pitch;
    public float m_fadeInTime;
    public float m_fadeOutTime;
    public float m_delayTime; //後に続くBGM再生遅延時間
    public bool m_fadeBlend; //ブレンド開始タイミング 0:フェードアウト完了後開始 1:フェードアウト中に開始

    //***************************************************************************
    //*
    //***************************************************************************
    public override System.Collections.IEnumerator ExecuteEventCommand()
    {
        if(m_playStopFlag == false)
        {
            // PlayBgm and PlayBgs take identical arguments, so this flag only picks which of them
            // is called.
            if(m_bgmBgsFlag == false)
            {
                SingletonMonoBehaviour<AudioManager>.Instance.PlayBgm(m_clip, m_volume, m_pitch, m_fadeInTime, m_fadeOutTime, m_delayTime, m_fadeBlend, m_introClip);
            }
            else
            {
                SingletonMonoBehaviour<AudioManager>.Instance.PlayBgs(m_clip, m_volume, m_pitch, m_fadeInTime, m_fadeOutTime, m_delayTime, m_fadeBlend, m_introClip);
            }
        }
        else
        {
            if(m_bgmBgsFlag == false)
            {
                // Stopping BGM with an intro clip set calls StopBgmOutro with that clip, volume
                // and pitch instead, so the fade-out and delay times go unused; stopping BGS has
                // no such branch.
                if(m_introClip != null)
                {
                    SingletonMonoBehaviour<AudioManager>.Instance.StopBgmOutro(m_introClip, m_volume, m_pitch);
                }
                else
                {
                    SingletonMonoBehaviour<AudioManager>.Instance.StopBgm(m_fadeOutTime, m_delayTime);
                }
            }
            else
            {
                SingletonMonoBehaviour<AudioManager>.Instance.StopBgs(m_fadeOutTime, m_delayTime);
            }
        }

        yield break;
    }
}
