/*
 * Reconfigures an NPC's look-at behaviour through its NpcUtility. It sets or clears the look
 * target, then optionally changes the tracking speed and the weights. The changeLookAtTime flag
 * decides whether lookAtTime is passed as a duration to the target and weight calls.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// イベントコマンド：注視制御の変更
/// </summary>
public class EventCommand_ChangeLookAtIK : EventCommand
{
    public NpcUtility owner;
    /// <summary>
    /// With no target, the command clears the look target instead of setting one.
    /// </summary>
    public Transform target;
    public bool changeLookAtTime;
    public float lookAtTime;
    public bool changeLookAtSpeed;
    public float lookAtSpeed;
    public bool changeLookAtWeights;
    public float bodyWeight;
    public float headWeight;
    public float eyeWeight;
    public float clampWeight;
    public float clampWeightHead;
    public float clampWeightEye;

    public bool isTag;
    public string tagName;

    // イベントコマンドの実行内容
    public override IEnumerator ExecuteEventCommand()
    {
        if(owner)
        {
            // 追跡するターゲットを設定
            if(target)
            {
                if(changeLookAtTime)
                {
                    // lookAtTime is passed only when changeLookAtTime is set; otherwise the
                    // overloads without it are used.
                    owner.SetLookAtTarget(target, lookAtTime);
                }
                else
                {
                    owner.SetLookAtTarget(target);
                }
            }
            // 追跡するターゲットを削除
            else
            {
                if (changeLookAtTime)
                {
                    owner.DeleteLookAtTarget(lookAtTime);
                }
                else
                {
                    owner.DeleteLookAtTarget();
                }
            }

            // 追跡の速さを変更
            if (changeLookAtSpeed)
            {
                owner.SetLookAtSpeed(lookAtSpeed);
            }

            // ウェイトを変更
            if (changeLookAtWeights)
            {
                // The same time flag applies here, so a target change and a weight change in one
                // command share one duration.
                if (changeLookAtTime)
                {
                    owner.SetLookAtWeights(bodyWeight, headWeight, eyeWeight, clampWeight, clampWeightHead, clampWeightEye, lookAtTime);
                }
                else
                {
                    owner.SetLookAtWeights(bodyWeight, headWeight, eyeWeight, clampWeight, clampWeightHead, clampWeightEye);
                }
            }
        }

        yield break;
    }

    /// <summary>
    /// A tag lookup here replaces the assigned target before the command executes. When no object
    /// has the tag, the assigned target stays.
    /// </summary>
    private void Start()
    {
        if (isTag)
        {
            GameObject obj = GameObject.FindWithTag(tagName);
            if (obj)
            {
                target = obj.transform;
            }
        }
    }
}
