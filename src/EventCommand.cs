/*
 * Base of the event command tree: each command runs its children in order as one coroutine. A
 * force-end request stops the remaining siblings and is passed up through each parent in turn.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// イベントコマンド基底クラス
/// </summary>
public class EventCommand : MonoBehaviour
{
    public EventCommand parentCommand;          // 親コマンドへの参照
    public EventCommand[] childCommands;        // 子コマンドへの参照

    protected bool isForceEnd;                  // 強制的に終了するか？

    // 強制的に処理を終了する
    public void ForceEnd()
    {
        isForceEnd = true;
    }

    // イベントコマンドの実行内容
    public virtual IEnumerator ExecuteEventCommand()
    {
        // 子コマンドが呼ばれた時の処理
        if(childCommands.Length > 0)
        {
            for(int i = 0; i < childCommands.Length; i++)
            {
                // Stepping the child's enumerator by hand and re-yielding each Current makes the
                // child's waits the caller's own, so children run strictly one after another.
                IEnumerator eventCoroutine = childCommands[i].ExecuteEventCommand();
                while(eventCoroutine.MoveNext())
                {
                    yield return eventCoroutine.Current;
                }

                // The flag is only checked after a child finishes. It is cleared before breaking
                // so that the next run of this command starts normally.
                if(isForceEnd) // 強制的に終了する場合は全部終了
                {
                    // 親コマンドがある場合は親にも終了命令を送信
                    if (parentCommand)
                    {
                        parentCommand.ForceEnd();
                    }

                    isForceEnd = false;
                    break;
                }
            }
        }
    }
}
