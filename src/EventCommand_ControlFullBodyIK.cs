/*
 * Describes one full-body IK change for an NPC: which part or the base settings, the target, the
 * weight transition, and the chain and mapping settings. The whole command is handed to the
 * owner's NpcUtility, which reads these public fields. The owner and the target can each be found
 * by tag at Start instead of being assigned.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

/// <summary>
/// イベントコマンド：全身IK制御の変更
/// </summary>
public class EventCommand_ControlFullBodyIK : EventCommand
{
    // 全身IK制御の種類
    public enum FullBodyIkControlType
    {
        Base,           // 全身IKの有効化など基本制御
        Body,           // 体幹部の制御
        LeftArm,        // 左腕部の制御
        RightArm,       // 右腕部の制御
        LeftLeg,        // 左足部の制御
        RightLeg        // 右足部の制御
    };

    public NpcUtility owner;                                // 全身IKを制御するオーナー

    public bool isTagOwner;                                 // オーナーの参照先にタグを使用するか？
    public string tagNameOwner;                             // タグを使用する際のタグ名称

    /// <summary>
    /// Selects which body part, or the base settings, the owner applies this command to.
    /// </summary>
    public FullBodyIkControlType type;                      // 全身IK制御の種類

    public Transform target;                                // ターゲット
    public bool isTag;                                      // ターゲットの参照先にタグを使用するか？
    public string tagName;                                  // タグを使用する際のタグ名称
    public bool changeWeight;                               // ウェイトの変更有無
    public float weightTransitTime;                         // ウェイトの変更にかかる時間
    public Ease weightEaseType;                             // ウェイトの変更のイージングタイプ
    public float weight;                                    // 影響度
    public float rotationWeight;                            // 回転ウェイト
    public float maintainRelativePos;                       // 相対位置の維持
    public bool changeChain;                                // 追従設定の変更有無
    public float spineStiffness;                            // 脊椎の硬さ：値が大きいほど硬く、値が小さいほど柔らかい）
    public float pullBodyVertical;                          // 胴体を垂直方向に引く距離
    public float pullBodyHorizontal;                        // 胴体を水平方向に引く距離
    public float pull;                                      // 引く距離
    public float reach;                                     // 伸ばし幅
    public float push;                                      // 現在位置を基点にしてプッシュ移動する距離
    public float pushParent;                                // 現在位置を基点にしてプッシュ移動する距離
    public bool changeMapping;                              // 追従オフセットの変更有無
    public float spineTwistWeight;                          // 脊椎の捩じれの重みの分散 　0 は胸部の下に重みを置き、1 はターゲットボーンの骨盤が回転する際の均等な分散
    public float mappingWeight;                             // オフセット変更時のウェイト（1の時はIKによる追従、0はオフセットによる追従）
    public float maintainHeadRot;                           // 頭の向きを維持する度合い：初期姿勢に基づいた頭の向きの維持、１に近いほど維持する
    public float maintainHandRot;                           // 手の向きを維持する度合い：初期姿勢に基づいた手の向きの維持
    public float maintainFootRot;                           // 足の向きを維持する度合い：初期姿勢に基づいた足の向きの維持

    // イベントコマンドの実行内容
    public override IEnumerator ExecuteEventCommand()
    {
        if(owner)
        {
            // The command passes itself, so the owner reads the current field values, including
            // any owner or target found at Start.
            owner.ExecControlIKEventCommand(this);
        }

        // The command finishes in the same frame and does not wait for any weight transition.
        yield break;
    }

    // 起動時に呼ばれる処理
    private void Start()
    {
        // A tag lookup replaces the assigned owner only when an object with that tag exists. If
        // that object has no NpcUtility, GetComponent returns null and the command then does
        // nothing.
        if(isTagOwner)
        {
            GameObject obj = GameObject.FindWithTag(tagNameOwner);
            if(obj)
            {
                owner = obj.GetComponent<NpcUtility>();
            }
        }

        // The target follows the same rule: the assigned target is kept when no tagged object is
        // found.
        if(isTag)
        {
            GameObject obj = GameObject.FindWithTag(tagName);
            if (obj)
            {
                target = obj.transform;
            }
        }
    }
}
