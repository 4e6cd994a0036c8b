/// <summary>
/// Opens the load/save window singleton in save or load mode at posX and finishes at once, without
/// waiting for the window to close.
/// </summary>
public class EventCommand_LoadSaveWindow : EventCommand
{
    public bool isSave;
    public float posX;

    //***************************************************************************
    //*
    //***************************************************************************
    public override System.Collections.IEnumerator ExecuteEventCommand()
    {
        UILoadSave uiLoadSave = SingletonMonoBehaviour<UILoadSave>.Instance;

        uiLoadSave.Show(isSave, posX, true);
        yield break;
    }
}
