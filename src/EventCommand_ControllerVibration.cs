/// <summary>
/// Starts a controller vibration through the input manager singleton with the configured power,
/// duration and motor, then finishes in the same frame without waiting for the vibration to end.
/// </summary>
public class EventCommand_ControllerVibration : EventCommand
{
    public NsInputManager.VibrationMotorType motorType;
    public float power;
    public float duration;

    //***************************************************************************
    //*
    //***************************************************************************
    public override System.Collections.IEnumerator ExecuteEventCommand()
    {
        NsInputManager inputManager = SingletonMonoBehaviour<NsInputManager>.Instance;

        inputManager.PlayVibration(power, duration, motorType);

        yield break;
    }
}
