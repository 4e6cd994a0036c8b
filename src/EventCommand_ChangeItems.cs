/*
 * Adds or removes a count of one item, taken either from a constant or from an int player
 * variable. When the get screen is enabled, a first-time item opens the full item screen and the
 * command waits until it closes before the count changes. An item already owned only shows the
 * small popup with the count.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// イベントコマンド：アイテム増減
/// </summary>
public class EventCommand_ChangeItems : EventCommand
{
    public int itemId;                              // アイテムID
    public bool operationType;                      // 増加/減少を指定
    public bool operandType;                        // 変数/定数を指定
    public int constantValue;                       // 定数値：0以上を指定する
    public int variableId;                          // 変数ID
    public bool showGetScreen;                      // 入手画面を表示するか？

    private const int TUTORIAL_INVENTRY_SWITCH_ID = 5;          // チュートリアル用インベントリ案内スイッチのID
    private const int TUTORIAL_INVENTRY_SYSTEMSWITCH_ID = 7;    // インベントリ案内用オプションスイッチ

    // イベントコマンドの実行内容
    public override IEnumerator ExecuteEventCommand()
    {
        int value = 0;

        // 定数ならそのまま
        if (operandType == false)
        {
            value = constantValue;
        }
        // 変数なら参照
        else
        {
            value = SingletonMonoBehaviour<PlayerData>.Instance.m_variables_int[variableId];
        }

        // 減少の場合は負の数にする
        if (operationType == true)
        {
            // operationType true means removal, so a constant of 3 becomes -3 before GetItem.
            value = value * -1;
        }

        // 入手画面を表示する場合
        if (showGetScreen)
        {
            // すでにアイテムを入手していれば個数を表示
            if(SingletonMonoBehaviour<PlayerData>.Instance.IsAlreadyGetItem(itemId))
            {
                SingletonMonoBehaviour<UIItemSimple>.Instance.Show(itemId, value);
            }
            // 未入手なら入手画面を表示
            else
            {
                // The loop below yields one frame at a time until the item screen reports that it
                // has closed.
                SingletonMonoBehaviour<UIItem>.Instance.ShowItem(itemId);
                while (SingletonMonoBehaviour<UIItem>.Instance.IsShowing) yield return null;
            }

            // インベントリ案内用スイッチがオフになっていれば起動
            if (!SingletonMonoBehaviour<SystemData>.Instance.m_switches[TUTORIAL_INVENTRY_SYSTEMSWITCH_ID])
            {
                // Reached only while the system-level option switch is off; the player-level
                // tutorial switch is then turned on.
                SingletonMonoBehaviour<PlayerData>.Instance.m_switches[TUTORIAL_INVENTRY_SWITCH_ID] = true;
            }
        }

        // Applied after any screens, so IsAlreadyGetItem above still sees the count from before
        // this change.
        SingletonMonoBehaviour<PlayerData>.Instance.GetItem(itemId, value);
    }
}
