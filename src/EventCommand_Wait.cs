/*
 * Pauses an event sequence either for a count of frames or for a fixed or random number of
 * seconds.
 */
using UnityEngine;
using System.Collections;

public class EventCommand_Wait : EventCommand
{
    public bool isFrame;
    public bool timeType;
    public int waitFrame;
    public float waitTime;
    public bool isRandom;
    public float waitTimeMin;
    public float waitTimeMax;


    override public IEnumerator ExecuteEventCommand()
    {
        if (isFrame)
        {
            // Each null yield is one frame, so waitFrame 3 resumes on the fourth frame, and zero
            // or a negative count waits no frames.
            for (int i = 0; i < waitFrame; ++i)
            {
                yield return null;
            }
        }
        else
        {
            if (isRandom)
            {
                // Float Random.Range includes both ends, so a range of 1 to 2 gives any value from
                // 1.0 to 2.0.
                float time = Random.Range(waitTimeMin, waitTimeMax);

                // With timeType false the wait uses scaled time, so a slowed or zero
                // Time.timeScale stretches or stalls it. With true it uses unscaled real time.
                if (!timeType)
                {
                    yield return new WaitForSeconds(time);
                }
                else
                {
                    yield return new WaitForSecondsRealtime(time);
                }
            }
            else
            {
                if (!timeType)
                {
                    yield return new WaitForSeconds(waitTime);
                }
                else
                {
                    yield return new WaitForSecondsRealtime(waitTime);
                }
            }
        }

        yield break;
    }
}
