/*
 * Sets one switch, or an inclusive range of switches, to one state in either the system switch
 * array or the player switch array. After any system switch change, a flag in TemporaryData marks
 * system data as updated.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// イベントコマンド：スイッチの変更
/// </summary>
public class EventCommand_ControlSwitches : EventCommand
{
    /// <summary>
    /// false sets only switchId; true sets every switch between minSwitchId and maxSwitchId.
    /// </summary>
    public bool controlType;            // 単一/一括の制御方法
    public int switchId;                // スイッチのID
    public int minSwitchId;             // スイッチの開始IDを指定
    public int maxSwitchId;             // スイッチの終了IDを指定
    public bool switchState;            // スイッチのオン/オフを指定
    public bool isSystemSwitch;         // システムスイッチを操作するかプレイヤースイッチを操作するか

    // イベントコマンドの実行内容
    public override IEnumerator ExecuteEventCommand()
    {
        if (controlType == false)
        {
            if(isSystemSwitch) {
                SingletonMonoBehaviour<SystemData>.Instance.m_switches[switchId] = switchState;
            } else {
                SingletonMonoBehaviour<PlayerData>.Instance.m_switches[switchId] = switchState;
            }
        }
        else
        {
            // 開始IDの方が小さい時はこのまま
            if (minSwitchId <= maxSwitchId)
            {
                // Both ends are included, so min 2 and max 4 set three switches.
                for (int i = minSwitchId; i <= maxSwitchId; i++)
                {
                    if(isSystemSwitch) {
                        SingletonMonoBehaviour<SystemData>.Instance.m_switches[i] = switchState;
                    } else {
                        SingletonMonoBehaviour<PlayerData>.Instance.m_switches[i] = switchState;
                    }
                }
            }
            // 逆転している場合は終了IDから開始IDまで操作する
            else
            {
                // Swapped bounds are walked from the smaller value. For example, min 7 and max 4
                // set switches 4, 5, 6 and 7.
                for (int i = maxSwitchId; i <= minSwitchId; i++)
                {
                    if(isSystemSwitch) {
                        SingletonMonoBehaviour<SystemData>.Instance.m_switches[i] = switchState;
                    } else {
                        SingletonMonoBehaviour<PlayerData>.Instance.m_switches[i] = switchState;
                    }
                }
            }
        }

        // Raised for single and range changes alike, since both paths reach this point.
        if(isSystemSwitch) {
            SingletonMonoBehaviour<TemporaryData>.Instance.m_isUpdateSystemData = true;
        }

        yield break;
    }
}
