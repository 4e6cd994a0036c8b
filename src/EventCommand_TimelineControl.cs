/*
 * Drives the PlayableDirector on a chosen object: Start caches the director, and each run plays,
 * stops, pauses or resumes it. Play also attaches a TimelineController component to the director's
 * object. Only Play and Resume can wait. When they do, the command ends once the director has been
 * out of the Playing state for several frames in a row.
 */
using UnityEngine;
using System.Collections;

public class EventCommand_TimelineControl : EventCommand
{
    public enum TimelineControlType
    {
        Play,
        Stop,
        Pause,
        Resume,
    }

    public GameObject playableDirectorObj;
    public TimelineControlType controlType = TimelineControlType.Play;
    public bool waitComplete;
    private UnityEngine.Playables.PlayableDirector playableDirector;
    private int frameCounter;


    private void Start()
    {
        playableDirector = playableDirectorObj.GetComponent<UnityEngine.Playables.PlayableDirector>();
        frameCounter = 0;
    }

    override public IEnumerator ExecuteEventCommand()
    {
        switch (controlType)
        {
            case TimelineControlType.Play:
                playableDirector.Play();
                playableDirector.gameObject.AddComponent<TimelineController>();
                break;
            case TimelineControlType.Stop:
                playableDirector.Stop();
                break;
            case TimelineControlType.Pause:
                playableDirector.Pause();
                break;
            case TimelineControlType.Resume:
                playableDirector.Resume();
                break;
        }

        if (controlType == TimelineControlType.Play || controlType == TimelineControlType.Resume)
        {
            if (waitComplete)
            {
                // One non-playing frame does not end the wait, because the counter must pass 2.
                // Three consecutive frames outside Playing are needed, and any Playing frame
                // resets the count to zero.
                while (true)
                {
                    yield return null;

                    if (playableDirector.state != UnityEngine.Playables.PlayState.Playing)
                    {
                        ++frameCounter;
                        if (frameCounter > 2) break;
                    }
                    else
                    {
                        frameCounter = 0;
                    }
                }
            }
        }
    }
}
