/*
 * Runs a page of another event from inside this one, optionally finding the target by tag at Start
 * and optionally waiting until that event stops running.
 */
using UnityEngine;

public class EventCommand_ExecuteSubEvent : EventCommand
{
    public bool useTag;
    public string tagName;
    public NS_Event targetEvent;
    public int pageId;
    public bool waitComplete;

    //***************************************************************************
    //*
    //***************************************************************************
    private void Start()
    {
        // The tag is resolved once at Start; if no object has the tag, the assigned targetEvent
        // stays.
        if(useTag == true)
        {
            GameObject targetObject = GameObject.FindWithTag(tagName);
            if(targetObject != null)
            {
                targetEvent = targetObject.GetComponent<NS_Event>();
            }
        }
    }

    //***************************************************************************
    //*
    //***************************************************************************
    public override System.Collections.IEnumerator ExecuteEventCommand()
    {
        if(targetEvent != null)
        {
            targetEvent.ExecuteEventFromDirect(pageId);

            //wait until event ends
            if(waitComplete == true)
            {
                // The do-while yields one frame before the first IsEventing check, so the wait
                // lasts at least a frame even if the sub-event ends at once.
                do
                {
                    yield return null;
                }while(targetEvent.IsEventing() == true);
            }
        }

        yield break;
    }
}
