/*
 * Evaluates one condition and, only when it holds, runs the child commands through the base class.
 * The static IsMatched covers every condition kind: it reads switches, variables, items and files
 * from PlayerData and SystemData, UI visibility from the UI singletons, and angles from the player
 * or the main camera. The NS_Event page conditions call it as well. Start caches the player
 * transform or the owning event only for the condition kinds that need them, and two
 * CheckComparison overloads apply the chosen operator to int or float values.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// イベントコマンド：条件分岐
/// </summary>
public class EventCommand_ConditionalBranches : EventCommand
{
    public Conditions condition;        // 条件

    /// <summary>
    /// Set only for PlayerRotation conditions; otherwise it stays null.
    /// </summary>
    private Transform playerTransform;  // プレイヤーキャラクターの位置
    /// <summary>
    /// Set only for TempSwitch conditions, from the parent object's NS_Event.
    /// </summary>
    private NS_Event ownerEvent;        // イベントオブジェクトの参照

    // 起動時に呼ばれる処理
    private void Start()
    {
        if(condition.type == ConditionType.PlayerRotation)
        {
            // Requires an object tagged Player to exist at Start.
            playerTransform = GameObject.FindWithTag("Player").transform;
        }

        if(condition.type == ConditionType.TempSwitch)
        {
            // The event is expected on the direct parent of this command's object.
            ownerEvent = transform.parent.GetComponent<NS_Event>();
        }
    }

    // イベントコマンドの実行内容
    public override IEnumerator ExecuteEventCommand()
    {
        // 条件を満たしていれば以下のコマンドを実行する
        if (IsMatched(condition, playerTransform, ownerEvent))
        {
            // Reusing the base coroutine gives the children the same ordering and force-end
            // handling as any other command.
            IEnumerator eventCoroutine = base.ExecuteEventCommand();
            while (eventCoroutine.MoveNext())
            {
                yield return eventCoroutine.Current;
            }
        }
    }

    // 条件を満たしているかどうか（NS_Eventのページ条件でも使用）
    public static bool IsMatched(Conditions condition, Transform playerTransform, NS_Event ownerEvent)
    {
        // Starts false, so a condition type with no case, or a case whose guard fails, never
        // matches.
        bool isMatched = false;     // 条件を満たしているかどうか

        // 条件をチェックする
        switch(condition.type)
        {
            // スイッチ判定
            case ConditionType.Switch:
                // Matches when the stored switch equals the wanted state, so boolValue false tests
                // for a switch that is off.
                if (SingletonMonoBehaviour<PlayerData>.Instance.m_switches[condition.dataId] == condition.boolValue)
                {
                    isMatched = true;
                }
                break;
            // int型変数判定
            case ConditionType.VariableInt:
                // idFlag false compares against the constant intValue; true compares against the
                // int variable at index idValue. For example, dataId 2, idValue 4 and GreaterThan
                // match when variable 2 exceeds variable 4.
                if (condition.idFlag == false)
                {
                    if (CheckComparison(SingletonMonoBehaviour<PlayerData>.Instance.m_variables_int[condition.dataId], condition.intValue, condition.comparisonType))
                    {
                        isMatched = true;
                    }
                }
                else
                {
                    if (CheckComparison(SingletonMonoBehaviour<PlayerData>.Instance.m_variables_int[condition.dataId], SingletonMonoBehaviour<PlayerData>.Instance.m_variables_int[condition.idValue], condition.comparisonType))
                    {
                        isMatched = true;
                    }
                }
                break;
            // float型変数判定
            case ConditionType.VariableFloat:
                if (condition.idFlag == false)
                {
                    if (CheckComparison(SingletonMonoBehaviour<PlayerData>.Instance.m_variables_float[condition.dataId], condition.floatValue, condition.comparisonType))
                    {
                        isMatched = true;
                    }
                }
                else
                {
                    if (CheckComparison(SingletonMonoBehaviour<PlayerData>.Instance.m_variables_float[condition.dataId], SingletonMonoBehaviour<PlayerData>.Instance.m_variables_float[condition.idValue], condition.comparisonType))
                    {
                        isMatched = true;
                    }
                }
                break;
            // アイテム所持数判定
            case ConditionType.HaveItem:
                // boolValue true means the player holds at least intValue of the item. boolValue
                // false means the player holds none, and intValue is ignored.
                if(condition.boolValue == true)
                {
                    if (SingletonMonoBehaviour<PlayerData>.Instance.GetItemNum(condition.dataId) >= condition.intValue)
                    {
                        isMatched = true;
                    }
                }
                else
                {
                    if(SingletonMonoBehaviour<PlayerData>.Instance.GetItemNum(condition.dataId) == 0)
                    {
                        isMatched = true;
                    }
                }
                break;
            // ファイル所持判定
            case ConditionType.HaveFile:
                if (condition.boolValue == true)
                {
                    if (SingletonMonoBehaviour<PlayerData>.Instance.HaveFile(condition.dataId))
                    {
                        isMatched = true;
                    }
                }
                else
                {
                    if (SingletonMonoBehaviour<PlayerData>.Instance.HaveFile(condition.dataId) == false)
                    {
                        isMatched = true;
                    }
                }
                break;
            // プレイヤーの向き判定
            case ConditionType.PlayerRotation:
                // 通常比較
                if(condition.minFloatValue < condition.maxFloatValue)
                {
                    // A plain range, inclusive at both ends: min 30 and max 120 match a local yaw
                    // from 30 through 120.
                    if(playerTransform.localEulerAngles.y >= condition.minFloatValue && playerTransform.localEulerAngles.y <= condition.maxFloatValue)
                    {
                        isMatched = true;
                    }
                }
                // 逆転比較
                else
                {
                    // A range that wraps through 0 degrees: min 300 and max 60 match yaw 300 to
                    // 360 or 0 to 60. When min equals max this branch is taken and every angle
                    // matches.
                    if (playerTransform.localEulerAngles.y >= condition.minFloatValue && playerTransform.localEulerAngles.y <= 360 || playerTransform.localEulerAngles.y >= 0 && playerTransform.localEulerAngles.y <= condition.maxFloatValue)
                    {
                        isMatched = true;
                    }
                }
                break;
            // 一時スイッチ判定
            case ConditionType.TempSwitch:
                // Needs ownerEvent, which Start fills only for TempSwitch conditions.
                if (ownerEvent.GetTempSwitch(condition.dataId) == condition.boolValue)
                {
                    isMatched = true;
                }
                break;
            // イベントコライダーの参照先が含まれているか
            case ConditionType.EventCollider:
                // With no collider assigned, the result stays false whatever boolValue is.
                // Otherwise boolValue false inverts the check, so it matches when nothing fitting
                // is inside.
                if(condition.eventCollider) {
                    isMatched = (condition.boolValue == condition.eventCollider.IsInsideObject(condition.tagName));
                }
                break;
            // キャプション表示判定
            case ConditionType.Caption:
                if (condition.boolValue == SingletonMonoBehaviour<UICaptionAndChoices>.Instance.IsShowingCaption)
                {
                    isMatched = true;
                }
                break;
            // システムスイッチ判定
            case ConditionType.SystemSwitch:
                if (SingletonMonoBehaviour<SystemData>.Instance.m_switches[condition.dataId] == condition.boolValue)
                {
                    isMatched = true;
                }
                break;
            // システム変数判定
            case ConditionType.SystemVariable:
                if (condition.idFlag == false)
                {
                    if (CheckComparison(SingletonMonoBehaviour<SystemData>.Instance.m_variables[condition.dataId], condition.intValue, condition.comparisonType))
                    {
                        isMatched = true;
                    }
                }
                else
                {
                    // In the id form the comparison value comes from the player's int variables,
                    // not from the system variables.
                    if (CheckComparison(SingletonMonoBehaviour<SystemData>.Instance.m_variables[condition.dataId], SingletonMonoBehaviour<PlayerData>.Instance.m_variables_int[condition.idValue], condition.comparisonType))
                    {
                        isMatched = true;
                    }
                }
                break;
            // サイトトリガー判定
            case ConditionType.SightTrigger:
                // Without a camera status or a target object, the condition fails for both
                // boolValue settings.
                if(SingletonMonoBehaviour<TemporaryData>.Instance.m_mainCameraStatus && condition.gameObjectValue)
                {
                    if (condition.boolValue == true)
                    {
                        // In-sight and out-of-sight are separate queries on the camera status, so
                        // boolValue false calls IsOutsight rather than negating IsInsight.
                        if (SingletonMonoBehaviour<TemporaryData>.Instance.m_mainCameraStatus.IsInsight(condition.gameObjectValue))
                        {
                            isMatched = true;
                        }
                    }
                    else
                    {
                        if (SingletonMonoBehaviour<TemporaryData>.Instance.m_mainCameraStatus.IsOutsight(condition.gameObjectValue))
                        {
                            isMatched = true;
                        }
                    }
                }
                break;
            // ポップアップ操作テロップ表示判定
            case ConditionType.TutorialSimple:
                if (condition.boolValue == SingletonMonoBehaviour<UITutorialSimple>.Instance.IsShowing)
                {
                    isMatched = true;
                }
                break;
            // 体力判定
            case ConditionType.Health:
                // The health ratio is compared as a float, so EqualTo uses approximate equality.
                if(CheckComparison(SingletonMonoBehaviour<PlayerData>.Instance.GetHealthRatio(), condition.floatValue, condition.comparisonType))
                {
                    isMatched = true;
                }
                break;
            // イベント中かどうか判定
            case ConditionType.Eventing:
                if (condition.boolValue == SingletonMonoBehaviour<TemporaryData>.Instance.m_isEvent)
                {
                    isMatched = true;
                }
                break;
            // メインカメラの向き判定
            case ConditionType.MainCameraRotation:
                // 通常比較
                if(condition.minFloatValue < condition.maxFloatValue)
                {
                    // Uses the same inclusive and wrapping rules as the player check, applied to
                    // the main camera's local yaw.
                    if(Camera.main.transform.localEulerAngles.y >= condition.minFloatValue && Camera.main.transform.localEulerAngles.y <= condition.maxFloatValue)
                    {
                        isMatched = true;
                    }
                }
                // 逆転比較
                else
                {
                    if (Camera.main.transform.localEulerAngles.y >= condition.minFloatValue && Camera.main.transform.localEulerAngles.y <= 360 || Camera.main.transform.localEulerAngles.y >= 0 && Camera.main.transform.localEulerAngles.y <= condition.maxFloatValue)
                    {
                        isMatched = true;
                    }
                }
                break;
        }

        return isMatched;
    }

    // 数値比較
    private static bool CheckComparison(int num1, int num2, ComparisonType type)
    {
        // Any comparison type not listed falls through to false.
        switch(type)
        {
            case ComparisonType.EqualTo:// ==
                if(num1 == num2)
                {
                    return true;
                }
                break;
            case ComparisonType.GreaterThanEqualTo: // >=
                if (num1 >= num2)
                {
                    return true;
                }
                break;
            case ComparisonType.LessThanEqualTo:    // <=
                if (num1 <= num2)
                {
                    return true;
                }
                break;
            case ComparisonType.GreaterThan:    // >
                if (num1 > num2)
                {
                    return true;
                }
                break;
            case ComparisonType.LessThan:   // <
                if (num1 < num2)
                {
                    return true;
                }
                break;
            case ComparisonType.NotEqualTo: // !=
                if(num1 != num2)
                {
                    return true;
                }
                break;
        }

        return false;
    }

    // 数値比較（float）
    private static bool CheckComparison(float num1, float num2, ComparisonType type)
    {
        switch (type)
        {
            case ComparisonType.EqualTo:// ==
                // Equality and inequality use Mathf.Approximately, so values that differ only by
                // rounding count as equal. The ordered comparisons are exact.
                if (Mathf.Approximately(num1, num2))
                {
                    return true;
                }
                break;
            case ComparisonType.GreaterThanEqualTo: // >=
                if (num1 >= num2)
                {
                    return true;
                }
                break;
            case ComparisonType.LessThanEqualTo:    // <=
                if (num1 <= num2)
                {
                    return true;
                }
                break;
            case ComparisonType.GreaterThan:    // >
                if (num1 > num2)
                {
                    return true;
                }
                break;
            case ComparisonType.LessThan:   // <
                if (num1 < num2)
                {
                    return true;
                }
                break;
            case ComparisonType.NotEqualTo: // !=
                if (!Mathf.Approximately(num1, num2))
                {
                    return true;
                }
                break;
        }

        return false;
    }
}
