/// <summary>
/// Stops the enclosing command by calling ForceEnd on its parent, if there is one; with no parent
/// it does nothing and finishes at once.
/// </summary>
public class EventCommand_EndEvent : EventCommand
{
    //***************************************************************************
    //*
    //***************************************************************************
    public override System.Collections.IEnumerator ExecuteEventCommand()
    {
        if(parentCommand != null)
        {
            parentCommand.ForceEnd();
        }

        yield break;
    }
}
