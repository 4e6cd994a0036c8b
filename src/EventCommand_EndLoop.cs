/*
 * Ends the nearest enclosing loop: Start walks up the parent chain to find it, and execution tells
 * that loop to stop once this command returns.
 */
using UnityEngine;
using System.Collections;

public class EventCommand_EndLoop : EventCommand
{
    private EventCommand_Loop parentLoop;

    //***************************************************************************
    //*
    //***************************************************************************
    void Start()
    {
        EventCommand ec = parentCommand;

        while(ec != null)
        {
            // Compares the exact type name, and the first match is the innermost loop.
            if(ec.GetType().ToString() == "EventCommand_Loop")
            {
                  parentLoop = (EventCommand_Loop)ec;
                  break;
            }

            ec = ec.parentCommand;
        }
    }

    public override System.Collections.IEnumerator ExecuteEventCommand()
    {
        if(parentLoop != null)
        {
            parentLoop.LoopEnd();
        }

        yield break;
    }
}
