/*
 * Moves, turns or stops an NPC toward a point worked out from one of five target modes, then
 * optionally waits each frame until the NPC reports that the move or turn has finished. A tag
 * target is looked up once at Start and stored in targetTransform, which the Transform and
 * TagTransform modes then share. Without an owner nothing happens.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;

public class EventCommand_MoveNpc : EventCommand
{
    public enum MoveMode
    {
        Move,
        Turn,
        StopMove
    }

    public enum TargetType
    {
        Transform,
        World,
        Relative,
        Local,
        TagTransform
    }

    public NpcUtility owner;
    public MoveMode moveMode;
    public TargetType targetType;
    public Transform targetTransform;
    public Vector3 targetPosition;
    public string targetTagName;
    public bool useGravity;
    public float moveSpeed;
    public float rotateSpeed;
    public float acceleration;
    public bool useBrake;
    public float brakeDistance;
    public bool useSpeed;
    public float turnTime;
    public Ease turnEaseType;
    public float turnSpeed;
    public bool updateAnimator;
    public bool waitComplete;

    //***************************************************************************
    //*
    //***************************************************************************
    private void Start()
    {
        // If no object has the tag, an inspector-assigned targetTransform stays.
        if(targetType == TargetType.TagTransform)
        {
            GameObject targetObject = GameObject.FindWithTag(targetTagName);
            if(targetObject != null)
            {
                targetTransform = targetObject.transform;
            }
        }
    }

    public override System.Collections.IEnumerator ExecuteEventCommand()
    {
        if(owner != null)
        {
            Vector3 relativePosition;

            //get target position
            relativePosition = owner.transform.position;
            // The NPC's own position is the starting value, and it is also the result for the
            // Transform modes when there is no transform.
            switch(targetType)
            {
            case TargetType.Transform:
            case TargetType.TagTransform:
                if(targetTransform != null)
                {
                    relativePosition = targetTransform.position;
                }
                break;
            case TargetType.World:
                relativePosition = targetPosition;
                break;
            case TargetType.Relative:
                // Relative is a world-space offset; for example, an NPC at (5,0,5) plus (1,0,-2)
                // gives (6,0,3).
                relativePosition += targetPosition;
                break;
            case TargetType.Local:
                // Local is an offset along the NPC's own axes. When it faces +X (turned 90° about
                // Y), forward is (1,0,0) and right is (0,0,-1), so targetPosition (1,0,2) from the
                // origin gives (2,0,-1).
                relativePosition += (owner.transform.forward * targetPosition.z); //front vector of npc
                relativePosition += (owner.transform.right * targetPosition.x); //right vector of npc
                relativePosition += (owner.transform.up * targetPosition.y); //up vector of npc
                break;
            }

            //process
            switch(moveMode)
            {
            case MoveMode.Move:
                owner.MoveNpc(relativePosition, moveSpeed, rotateSpeed, acceleration, useBrake, brakeDistance, useGravity, updateAnimator, false, 0f);
                break;
            case MoveMode.Turn:
                // useSpeed picks a turn at turnSpeed; otherwise the turn takes turnTime with
                // turnEaseType.
                if(useSpeed == true)
                {
                    owner.TurnToPointBySpeed(relativePosition, turnSpeed, updateAnimator);
                }
                else
                {
                    owner.TurnToPointByTime(relativePosition, turnTime, turnEaseType, updateAnimator);
                }
                break;
            case MoveMode.StopMove:
                owner.StopNpc();
                break;
            }

            //wait until event ends
            if(waitComplete == true)
            {
                // StopMove never waits. The loop yields before each check, so the wait lasts at
                // least one frame and ends on the first frame where IsMoving (for Move) or
                // IsTurning (for Turn) is false.
                if(moveMode == MoveMode.Move || moveMode == MoveMode.Turn)
                {
                    while(true)
                    {
                        yield return null;

                        if(moveMode == MoveMode.Move)
                        {
                            if(owner.IsMoving() == false)
                            {
                                break;
                            }
                        }
                        else
                        {
                            if(owner.IsTurning() == false)
                            {
                                break;
                            }
                        }
                    }
                }
            }
        }
    }
}
