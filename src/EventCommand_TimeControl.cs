/*
 * Forwards one of three time-scale operations to the shared TimeController, chosen by controlType,
 * and can hold the event until the controller finishes. Each case reads only the fields it passes:
 * Pause uses only duration, and only the one-shot change uses outTransitTime.
 */
using UnityEngine;
using System.Collections;

public class EventCommand_TimeControl : EventCommand
{
    public enum TimeControlType
    {
        ChangeTimeScale,
        ChangeTimeScaleOneShot,
        Pause,
    }

    public TimeControlType controlType = TimeControlType.ChangeTimeScale;
    public float timeScale;
    public float inTransitTime;
    public float outTransitTime;
    public float duration;
    public bool waitComplete;


    override public IEnumerator ExecuteEventCommand()
    {
        switch (controlType)
        {
            case TimeControlType.ChangeTimeScale: SingletonMonoBehaviour<TimeController>.Instance.ChangeTimeScale(timeScale, inTransitTime); break;
            case TimeControlType.ChangeTimeScaleOneShot: SingletonMonoBehaviour<TimeController>.Instance.ChangeTimeScaleOneShot(timeScale, duration, inTransitTime, outTransitTime); break;
            case TimeControlType.Pause: SingletonMonoBehaviour<TimeController>.Instance.Pause(duration); break;
        }

        if (waitComplete)
        {
            // Polls once per frame and resumes only after both the scale transition and the
            // controller's wait have ended. With waitComplete off, the command returns at once.
            while (SingletonMonoBehaviour<TimeController>.Instance.IsTransitTimeScale ||
                    SingletonMonoBehaviour<TimeController>.Instance.IsWaiting)
            {
                yield return null;
            }
        }
    }
}
