/*
 * Repeats its children in order, wrapping back to the first, until LoopEnd or a force end; a force
 * end is also passed on to the parent.
 */
using UnityEngine;
using System.Collections;

public class EventCommand_Loop : EventCommand
{
    private bool isLoopEnd;

    //***************************************************************************
    //*
    //***************************************************************************
    public void LoopEnd()
    {
        isLoopEnd = true;
    }

    public override System.Collections.IEnumerator ExecuteEventCommand()
    {
        // With no children the loop finishes immediately instead of spinning forever.
        if(childCommands.Length != 0)
        {
            int eventIndex = 0;
            while(true)
            {
                System.Collections.IEnumerator eventCoroutine;
                eventCoroutine = childCommands[eventIndex].ExecuteEventCommand();

                // Each child is stepped by hand and its yields are passed up, so a child's waits
                // hold the loop.
                while(eventCoroutine.MoveNext() == true)
                {
                    yield return eventCoroutine.Current;
                }

                // One frame passes per child, so a loop of instant commands never runs without
                // yielding.
                yield return null;

                if(isForceEnd == true)
                {
                    if(parentCommand != null)
                    {
                        parentCommand.ForceEnd();
                    }

                    // Both flags are cleared before leaving so a later run of this loop starts
                    // fresh.
                    isForceEnd = false;
                    break;
                }

                if(isLoopEnd == true)
                {
                    isLoopEnd = false;
                    break;
                }

                eventIndex++;
                if(eventIndex >= childCommands.Length)
                {
                    eventIndex = 0;
                }
            }
        }
    }
}
