/*
 * Drives an Animator either by starting a state directly or by setting one parameter, and the
 * fields change meaning with the mode. In play mode stringValue is the state name, intValue the
 * layer and floatValue the fade duration. In parameter mode they are the parameter name and its
 * value.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// イベントコマンド：アニメーション変更
/// </summary>
public class EventCommand_ChangeAnimation : EventCommand
{
    // アニメータパラメータタイプ
    public enum AnimatorParameterType
    {
        Bool, Int, Float, Trigger
    };

    public Animator target;
    public bool controlType;
    public AnimatorParameterType paramType;
    public string stringValue;
    public bool boolValue;
    public int intValue;
    public float floatValue;
    public float offsetFloatValue;

    // イベントコマンドの実行内容
    public override IEnumerator ExecuteEventCommand()
    {
        if(target)
        {
            // false selects play mode and true selects parameter mode.
            if(controlType == false)
            {
                // 開始位置を指定してアニメーションを再生
                if(Mathf.Approximately(floatValue, 0f))
                {
                    // A fade of about zero plays the state at once, starting from the normalized
                    // time offsetFloatValue. For example, 0.5 starts halfway through the state.
                    target.Play(stringValue, intValue, offsetFloatValue);
                }
                // フェードの時間を指定してアニメーションを再生
                else
                {
                    // CrossFadeInFixedTime takes both the fade duration and the offset in seconds
                    // rather than in normalized time.
                    target.CrossFadeInFixedTime(stringValue, floatValue, intValue, offsetFloatValue);
                }
            }
            else
            {
                switch (paramType)
                {
                    case AnimatorParameterType.Bool:
                        target.SetBool(stringValue, boolValue);
                        break;
                    case AnimatorParameterType.Int:
                        target.SetInteger(stringValue, intValue);
                        break;
                    case AnimatorParameterType.Float:
                        target.SetFloat(stringValue, floatValue);
                        break;
                    case AnimatorParameterType.Trigger:
                        target.SetTrigger(stringValue);
                        break;
                }
            }
        }

        yield break;
    }
}
