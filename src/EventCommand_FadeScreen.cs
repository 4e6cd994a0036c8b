/*
 * Starts a screen fade in or out through the fade controller singleton and, if asked, holds the
 * event for the fade time on either the scaled or the unscaled clock.
 */
using UnityEngine;
using DG.Tweening;

public class EventCommand_FadeScreen : EventCommand
{
    private const string FADE_OBJECT_NAME = "SYS_Fade";

    public bool fadeType; //0:Fade in, 1:Fade out
    public Ease easeType;
    public bool waitComplete;

    //for single only
    public bool timeType; //0:game time, 1:real time
    public float fadeTime;
    public Color fadeColor;

    //***************************************************************************
    //*
    //***************************************************************************
    public override System.Collections.IEnumerator ExecuteEventCommand()
    {
        if(fadeType == true) //Fade out
        {
            SingletonMonoBehaviour<FadeController>.Instance.FadeOut(easeType, timeType, fadeTime, fadeColor);
        }
        else //Fade in
        {
            SingletonMonoBehaviour<FadeController>.Instance.FadeIn(easeType, timeType, fadeTime, fadeColor);
        }

        if(waitComplete == true)
        {
            // The wait also follows timeType. WaitForSeconds is scaled by Time.timeScale, so at a
            // time scale of 0.5 a 1-second fade holds about 2 real seconds, while
            // WaitForSecondsRealtime ignores the scale.
            if(timeType == false)
            {
                yield return new WaitForSeconds(fadeTime);
            }
            else
            {
                yield return new WaitForSecondsRealtime(fadeTime);
            }
        }
    }
}
