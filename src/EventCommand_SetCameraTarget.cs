/*
 * Points the main camera control at a target transform or removes its focus target, passing the
 * transition time, easing and rotation values, and can wait for transitTime on scaled game time.
 * The target may come from a tag lookup done at Start.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;

public class EventCommand_SetCameraTarget : EventCommand
{
    public bool isSetFlag;
    public bool useTag;
    public string tagName;
    public GameObject targetObject;
    public float transitTime;
    public Ease easeType;
    public float rotX;
    public float rotY;

    public bool rotYOffsetFlag;
	public bool keepRotFlag;
    public bool waitComplete;

    //***************************************************************************
    //*
    //***************************************************************************
    private void Start()
    {
        //in target must be set in start because targetObject is set in awake at title to game transition.
        if(isSetFlag == true && useTag == true)
        {
            // The result replaces targetObject even when no object has the tag.
            targetObject = GameObject.FindWithTag(tagName);
        }
    }

    //***************************************************************************
    //*
    //***************************************************************************
    public override System.Collections.IEnumerator ExecuteEventCommand()
    {
        if(isSetFlag == true)
        {
            SingletonMonoBehaviour<TemporaryData>.Instance.m_mainCameraControl.SetFocusTarget(targetObject.transform, transitTime, easeType, rotX, rotY, rotYOffsetFlag);
        }
        else
        {
            // Removing the focus also passes keepRotFlag, which setting a target does not use.
            SingletonMonoBehaviour<TemporaryData>.Instance.m_mainCameraControl.DeleteFocusTarget(transitTime, easeType, rotX, rotY, rotYOffsetFlag, keepRotFlag);
        }

        if(waitComplete == true)
        {
            // WaitForSeconds follows Time.timeScale, and there is no realtime option here.
            yield return new WaitForSeconds(transitTime);
        }
    }
}
