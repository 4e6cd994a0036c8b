/*
 * Turns a GameObject on or off, or enables or disables a single Behaviour, depending on
 * isComponent, and finishes in the same frame.
 */
using UnityEngine;

public class EventCommand_SetActive : EventCommand
{
    public bool isComponent; //0:GameObject, 1:Component
    public GameObject targetObject;
    public Behaviour targetComponent;
    public bool active;

    //***************************************************************************
    //*
    //***************************************************************************
    public override System.Collections.IEnumerator ExecuteEventCommand()
    {
        if(isComponent == true) //component
        {
            if(targetComponent != null)
            {
                // Only the chosen target is used, and a null one is skipped; Behaviour.enabled
                // leaves the GameObject's active state untouched.
                targetComponent.enabled = active;
            }
        }
        else //gameobject
        {
            if(targetObject != null)
            {
                targetObject.SetActive(active);
            }
        }

        yield break;
    }
}
