/*
 * Sets one temporary switch on the owning NS_Event, which is the assigned event or, when none is
 * assigned, the NS_Event on this object's parent.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// イベントコマンド：一時スイッチの変更
/// </summary>
public class EventCommand_ControlTempSwitches : EventCommand
{
    public int switchId;                // スイッチのID
    public bool switchState;            // スイッチのオン/オフを指定
    public NS_Event ownerEvent;         // 親イベント

    // 起動時に呼ばれる処理
    private void Start()
    {
        if(ownerEvent == null)
        {
            ownerEvent = transform.parent.GetComponent<NS_Event>();
        }
    }

    // イベントコマンドの実行内容
    public override IEnumerator ExecuteEventCommand()
    {
        // Needs ownerEvent to have been resolved by Start.
        ownerEvent.SetTempSwitch(switchId, switchState);

        yield break;
    }
}
