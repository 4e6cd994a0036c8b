/*
 * Starts or ends the TimeController's rigidbody simulation when the event runs. It can first
 * gather every active Rigidbody in the scene into the list it hands over.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class EventCommand_SimulateRigidbody : EventCommand
{
    public bool simulateFlag;
    public bool allRigidbodyFlag;
    public List<Rigidbody> rigidbodys;


    private void Start()
    {
        if (allRigidbodyFlag)
        {
            // This replaces the inspector list instead of adding to it, so only the Rigidbodies
            // found here are passed on.
            Rigidbody[] allRigidbodys = FindObjectsOfType<Rigidbody>();
            rigidbodys.Clear();
            rigidbodys.AddRange(allRigidbodys);
        }
    }

    override public IEnumerator ExecuteEventCommand()
    {
        if (simulateFlag)
        {
            // The list is passed by ref, so the TimeController may reassign this field.
            SingletonMonoBehaviour<TimeController>.Instance.BeginRigidbodySimulate(ref rigidbodys);
        }
        else
        {
            SingletonMonoBehaviour<TimeController>.Instance.EndRigidbodySimulate();
        }

        yield break;
    }
}
