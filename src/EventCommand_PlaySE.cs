/*
 * Plays or stops a sound through the audio manager singleton as a voice, a BgmSe or an ordinary
 * SE, checked in that order. For voices whose tagName matches the tag checked below, and while a
 * player control exists, the player's breath-inactive time is also set: playing sets it to the
 * clip length plus one second, and stopping resets it to one second. A tagged object found at
 * Start can replace targetTransform.
 */
using UnityEngine;
using System.Collections;

public class EventCommand_PlaySE : EventCommand
{
	public bool      operation;		//0:STOP, 1:PLAY
	public bool      isVoice;
    public bool      isBgm;
	public AudioClip audioClip;
	public AudioManager.AudioSourcePriorityType priorityType;
	public float     volume;
	public float     pitch;
	public Transform targetTransform;
	public float     minDistance;
	public float     maxDistance;
	public bool      isLoop;
    public string    tagName;
	public float     stopTime;
    public bool      enableDetection;
    public bool      enableLowPassFilter;
    public bool      useTargetTag;
    public string    targetTagName;
    public int       priority;

    //***************************************************************************
    //*
    //***************************************************************************
    private void Start()
    {
        // The tag is resolved once at Start; if no object has the tag, the assigned
        // targetTransform stays.
        if(useTargetTag == true)
        {
            GameObject targetObject = GameObject.FindWithTag(targetTagName);
            if(targetObject != null)
            {
                targetTransform = targetObject.transform;
            }
        }
    }

    //***************************************************************************
    //*
    //***************************************************************************
    public override System.Collections.IEnumerator ExecuteEventCommand()
	{
		// Every path finishes in the same frame, and the coroutine never waits for the sound.
		if(operation == true) //PLAY
		{
            // isVoice is checked before isBgm, so setting both plays a voice.
            if(isVoice == true)
            {
                //play breath
                if(tagName == "Minato" && priority >= 10 && SingletonMonoBehaviour<TemporaryData>.Instance.m_playerControl != null)
                {
                    // This is reached only for voices with that tag and a priority of 10 or more;
                    // for example, a 3.5-second clip sets the breath-inactive time to 4.5 seconds.
                    TemporaryData temporaryData = SingletonMonoBehaviour<TemporaryData>.Instance;

                    temporaryData.m_playerControl.SetBreathInactiveTime(audioClip.length + 1f);

                    //break if player is dead
                    if(temporaryData.m_playerControl.IsDead() == true)
                    {
                        // When the player is dead the voice is not played at all, though the
                        // breath time has already been set.
                        yield break;
                    }
                }

                // Only voices pass priority, and PlayBgmSe takes no detection or low-pass flags.
                SingletonMonoBehaviour<AudioManager>.Instance.PlayVoice(audioClip, volume, pitch, targetTransform, minDistance, maxDistance, isLoop, tagName, priorityType, enableDetection, enableLowPassFilter, priority, stopTime);
            }
            else if(isBgm == true)
            {
                SingletonMonoBehaviour<AudioManager>.Instance.PlayBgmSe(audioClip, volume, pitch, targetTransform, minDistance, maxDistance, isLoop, tagName, priorityType, stopTime);
            }
            else
            {
                SingletonMonoBehaviour<AudioManager>.Instance.PlaySe(audioClip, volume, pitch, targetTransform, minDistance, maxDistance, isLoop, tagName, priorityType, enableDetection, enableLowPassFilter, stopTime, false);
            }
		}
		else //STOP
		{
            if(isVoice == true)
            {
                //reset breath time
                if(tagName == "Minato" && SingletonMonoBehaviour<TemporaryData>.Instance.m_playerControl != null)
                {
                    TemporaryData temporaryData = SingletonMonoBehaviour<TemporaryData>.Instance;

                    // Stopping resets the breath time to one second whatever the priority.
                    temporaryData.m_playerControl.SetBreathInactiveTime(1f);
                }

                SingletonMonoBehaviour<AudioManager>.Instance.StopVoice(audioClip, targetTransform, tagName, stopTime);
            }
            else if(isBgm == true)
            {
                SingletonMonoBehaviour<AudioManager>.Instance.StopBgmSe(audioClip, targetTransform, tagName, stopTime);
            }
            else
            {
                SingletonMonoBehaviour<AudioManager>.Instance.StopSe(audioClip, targetTransform, tagName, stopTime);
            }
		}
	}
}
