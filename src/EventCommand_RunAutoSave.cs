/// <summary>
/// Saves player data through the PlayerData singleton, passing -1, and finishes in the same frame.
/// </summary>
public class EventCommand_RunAutoSave : EventCommand
{
    //***************************************************************************
    //*
    //***************************************************************************
    public override System.Collections.IEnumerator ExecuteEventCommand()
    {
        SingletonMonoBehaviour<PlayerData>.Instance.SavePlayerData(-1);

        yield break;
    }
}
