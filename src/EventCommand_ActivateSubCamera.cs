/*
 * Swaps which camera renders. It disables the camera recorded as primary in TemporaryData, then
 * records and enables either the given sub camera or, when none is set, the camera on the main
 * camera brain. It completes in the frame it starts.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// イベントコマンド：サブカメラ切り替え
/// </summary>
public class EventCommand_ActivateSubCamera : EventCommand
{
    public Camera subCamera;

    // イベントコマンドの実行内容
    public override IEnumerator ExecuteEventCommand()
    {
        if(subCamera)
        {
            // サブカメラに切り替える
            SingletonMonoBehaviour<TemporaryData>.Instance.m_primaryCamera.enabled = false;
            // Recording the new camera lets the next switch disable it.
            SingletonMonoBehaviour<TemporaryData>.Instance.m_primaryCamera = subCamera;
            subCamera.enabled = true;
        }
        else
        {
            // 基本カメラに戻す
            SingletonMonoBehaviour<TemporaryData>.Instance.m_primaryCamera.enabled = false;
            SingletonMonoBehaviour<TemporaryData>.Instance.m_primaryCamera = SingletonMonoBehaviour<TemporaryData>.Instance.m_mainCameraBrain.GetComponent<Camera>();   // 無効のカメラはCamera.mainで取れない
            SingletonMonoBehaviour<TemporaryData>.Instance.m_primaryCamera.enabled = true;
        }

        yield break;
    }
}
