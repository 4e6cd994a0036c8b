/// <summary>
/// Saves or restores one NPC's animation on an animator layer or its look-at target, so a restore
/// command can follow a remember command for the same NPC; restores take restoreTime.
/// </summary>
public class EventCommand_RememberAndRestore : EventCommand
{
    public enum OperationType
    {
        Animation,
        LookAtTarget
    }

    public OperationType type; //0:animation, 1:look at target

    public bool isRestore;
    public NpcUtility targetNpc;
    public float restoreTime;
    public int animatorLayer; //for type 0

    //***************************************************************************
    //*
    //***************************************************************************
    public override System.Collections.IEnumerator ExecuteEventCommand()
    {
        switch(type)
        {
        case OperationType.Animation:
            // A missing targetNpc makes the command do nothing for either type.
            if(targetNpc != null)
            {
                if(isRestore == false)
                {
                    // animatorLayer is read only for the Animation type; the look-at calls take no
                    // layer.
                    targetNpc.RememberAnimation(animatorLayer);
                }
                else
                {
                    targetNpc.RestoreAnimation(animatorLayer, restoreTime);
                }
            }
            break;
        case OperationType.LookAtTarget:
            if(targetNpc != null)
            {
                if(isRestore == false)
                {
                    targetNpc.RememberLookAtTarget();
                }
                else
                {
                    targetNpc.RestoreLookAtTarget(restoreTime);
                }
            }
            break;
        }

        yield break;
    }
}
