/*
 * Opens the item-use UI, waits for the answer in TemporaryData, then runs the matching child
 * command. childCommands holds one entry per useItems element in the same order, plus one at index
 * useItems.Count for no selection.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EventCommand_UseItem : EventCommand
{
    public string captionKey;
    // 使用するアイテムIDのリスト
    public List<int> useItems;


    override public IEnumerator ExecuteEventCommand()
    {
        SingletonMonoBehaviour<UIUseItem>.Instance.ShowUseItem(captionKey, useItems);

        // -1 means no answer yet, zero or more is a chosen item ID, and any other negative value
        // means nothing was chosen.
        while (SingletonMonoBehaviour<TemporaryData>.Instance.m_useItemIndex == -1)
        {
            yield return null;
        }

        if (SingletonMonoBehaviour<TemporaryData>.Instance.m_useItemIndex >= 0)
        {
            // アイテムが選択された
            int commandIndex = 0; // 使うアイテムID表示の順番に対応したイベントコマンドを実行する
            // The stored value is an item ID, so its position is looked up in useItems. For
            // example, useItems {5, 9} with 9 chosen gives commandIndex 1, and with no match the
            // index stays 0.
            for (int i = 0; i < useItems.Count; ++i)
            {
                if (useItems[i] == SingletonMonoBehaviour<TemporaryData>.Instance.m_useItemIndex)
                {
                    commandIndex = i;
                    break;
                }
            }

            IEnumerator eventCoroutine = childCommands[commandIndex].ExecuteEventCommand();
            while (eventCoroutine.MoveNext())
            {
                yield return eventCoroutine.Current;
            }

            // A forced end raised inside the child is forwarded to the parent, and then the flag
            // is cleared.
            if(isForceEnd)
            {
                if (parentCommand)
                {
                    parentCommand.ForceEnd();
                }

                isForceEnd = false;
            }
        }
        else
        {
            // アイテムが選択されなかった場合
            IEnumerator eventCoroutine = childCommands[useItems.Count].ExecuteEventCommand();
            while (eventCoroutine.MoveNext())
            {
                yield return eventCoroutine.Current;
            }

            if (isForceEnd)
            {
                if (parentCommand)
                {
                    parentCommand.ForceEnd();
                }

                isForceEnd = false;
            }
        }
    }
}
