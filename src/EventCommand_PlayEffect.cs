/*
 * Plays an effect at a position and rotation through the effect manager singleton, or stops
 * effects by ID, parent transform or tag, and finishes at once.
 */
using UnityEngine;
using System.Collections;

public class EventCommand_PlayEffect : EventCommand
{
    public enum EffectStopType
    {
        ID,
        Parent,
        Tag
    }

    public bool controlType; //0:PLAY, 1:STOP
    public EffectStopType stopType; //for STOP only

    //for PLAY only
    public int effectId;
    public Vector3 position;
    public Vector3 rotation;
    public bool timeType; //0:game time, 1:real time
    public Transform parent;
    public string tagName;

    //***************************************************************************
    //*
    //***************************************************************************
    public override System.Collections.IEnumerator ExecuteEventCommand()
    {
        if(controlType == false) //PLAY
        {
            // The Euler angles become a quaternion, for example (0,90,0) for a quarter turn about
            // Y, and the bool timeType maps to DataTable.TimeType GameTime or RealTime.
            SingletonMonoBehaviour<EffectManager>.Instance.PlayEffect(effectId, position, Quaternion.Euler(rotation), timeType ? DataTable.TimeType.RealTime : DataTable.TimeType.GameTime, parent, tagName);
        }
        else //STOP
        {
            // Only the field matching stopType is read; effectId, parent and tagName are used by
            // both PLAY and STOP.
            switch(stopType)
            {
            case EffectStopType.ID:
                {
                    SingletonMonoBehaviour<EffectManager>.Instance.StopEffectById(effectId);
                }
                break;
            case EffectStopType.Parent:
                {
                    SingletonMonoBehaviour<EffectManager>.Instance.StopEffectByParent(parent);
                }
                break;
            case EffectStopType.Tag:
                {
                    SingletonMonoBehaviour<EffectManager>.Instance.StopEffectByTag(tagName);
                }
                break;
            }
        }

        yield break;
    }
}
