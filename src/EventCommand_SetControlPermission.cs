/*
 * Turns an inspector choice into calls that set or clear input locks on the shared TemporaryData
 * singleton. The command does nothing else and finishes in the same step it starts, without
 * waiting a frame. Each choice maps to one TemporaryData.ControlLockType, except PlayerAndCamera,
 * which sets or clears both PLAYER and CAMERA. m_permission picks the direction: true lifts the
 * lock, false applies it.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 操作権限のロックを設定・解除するイベントコマンド
/// </summary>
public class EventCommand_SetControlPermission : EventCommand
{
    /// <summary>
    /// Inspector-facing choice of which lock to change; every member except PlayerAndCamera maps
    /// one-to-one onto a TemporaryData.ControlLockType with a matching name.
    /// </summary>
    public enum ControlPermissionType
    {
        PlayerAndCamera,
        Player,
        Camera,
        [InspectorTooltip("走る/走らない")]
        Run,
        [InspectorTooltip("しゃがむ/しゃがまない")]
        Crouch,
        [InspectorTooltip("歩く/歩かない")]
        Move,
        LightItem,
        PauseMenu,
    }
    
    public ControlPermissionType m_controlType;   // コントロール権限の種類
    /// <summary>
    /// True calls ResetControlLock to grant the control back; false calls SetControlLock to take it
    /// away.
    /// </summary>
    public bool m_permission; // 権限を与えるか
    
    /// <summary>
    /// イベントコマンドを実行
    /// </summary>
    public override IEnumerator ExecuteEventCommand()
    {
        // There is no default branch, so an enum value with no case changes no lock and the
        // command still completes normally.
        switch (m_controlType)
        {
            // The two calls in each branch are independent, so this choice has the same effect as
            // running a Player command and then a Camera command with the same m_permission.
            case (ControlPermissionType.PlayerAndCamera):
                if (m_permission)
                {
                    SingletonMonoBehaviour<TemporaryData>.Instance.ResetControlLock(TemporaryData.ControlLockType.PLAYER);
                    SingletonMonoBehaviour<TemporaryData>.Instance.ResetControlLock(TemporaryData.ControlLockType.CAMERA);
                }
                else
                {
                    SingletonMonoBehaviour<TemporaryData>.Instance.SetControlLock(TemporaryData.ControlLockType.PLAYER);
                    SingletonMonoBehaviour<TemporaryData>.Instance.SetControlLock(TemporaryData.ControlLockType.CAMERA);
                }
                break;
            
            case (ControlPermissionType.Player):
                if (m_permission)
                {
                    SingletonMonoBehaviour<TemporaryData>.Instance.ResetControlLock(TemporaryData.ControlLockType.PLAYER);
                }
                else
                {
                    SingletonMonoBehaviour<TemporaryData>.Instance.SetControlLock(TemporaryData.ControlLockType.PLAYER);
                }
                break;
            
            case (ControlPermissionType.Camera):
                if (m_permission)
                {
                    SingletonMonoBehaviour<TemporaryData>.Instance.ResetControlLock(TemporaryData.ControlLockType.CAMERA);
                }
                else
                {
                    SingletonMonoBehaviour<TemporaryData>.Instance.SetControlLock(TemporaryData.ControlLockType.CAMERA);
                }
                break;

            case (ControlPermissionType.Run):
                if (m_permission)
                {
                    SingletonMonoBehaviour<TemporaryData>.Instance.ResetControlLock(TemporaryData.ControlLockType.RUN);
                }
                else
                {
                    SingletonMonoBehaviour<TemporaryData>.Instance.SetControlLock(TemporaryData.ControlLockType.RUN);
                }
                break;

            case (ControlPermissionType.Crouch):
                if (m_permission)
                {
                    SingletonMonoBehaviour<TemporaryData>.Instance.ResetControlLock(TemporaryData.ControlLockType.CROUCH);
                }
                else
                {
                    SingletonMonoBehaviour<TemporaryData>.Instance.SetControlLock(TemporaryData.ControlLockType.CROUCH);
                }
                break;

            case (ControlPermissionType.Move):
                if (m_permission)
                {
                    SingletonMonoBehaviour<TemporaryData>.Instance.ResetControlLock(TemporaryData.ControlLockType.MOVE);
                }
                else
                {
                    SingletonMonoBehaviour<TemporaryData>.Instance.SetControlLock(TemporaryData.ControlLockType.MOVE);
                }
                break;

            case (ControlPermissionType.LightItem):
                if (m_permission)
                {
                    SingletonMonoBehaviour<TemporaryData>.Instance.ResetControlLock(TemporaryData.ControlLockType.LIGHT_ITEM);
                }
                else
                {
                    SingletonMonoBehaviour<TemporaryData>.Instance.SetControlLock(TemporaryData.ControlLockType.LIGHT_ITEM);
                }
                break;

            case (ControlPermissionType.PauseMenu):
                if (m_permission)
                {
                    SingletonMonoBehaviour<TemporaryData>.Instance.ResetControlLock(TemporaryData.ControlLockType.PAUSE_MENU);
                }
                else
                {
                    SingletonMonoBehaviour<TemporaryData>.Instance.SetControlLock(TemporaryData.ControlLockType.PAUSE_MENU);
                }
                break;
        }
        
        // Ends the coroutine at once, so the event runner moves on in the same step with no frame
        // of delay.
        yield break;
    }
}
