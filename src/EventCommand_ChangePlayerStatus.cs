/*
 * Turns one player status, such as invincibility or forced crouching, on or off. It passes the
 * chosen type and flag to the player control held in TemporaryData and finishes in the same frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// イベントコマンド：プレイヤーの状態変更
/// </summary>
public class EventCommand_ChangePlayerStatus : EventCommand
{
    // プレイヤーの状態の種類
    public enum StatusType
    {
        Invincible,             // 無敵
        Unrecognised,           // 未発見
        ForceCrouch,            // しゃがみ強制
        CharacterController,    // キャラクターコントローラー
        LightItemControlOnly,   // ライトアイテムの挙動制御のみ（振りによる移動など）
    }

    public StatusType statusType;   // 状態の種類
    public bool isEnabled;          // 有効にするか？

    // イベントコマンドの実行内容
    public override IEnumerator ExecuteEventCommand()
    {
        // Relies on TemporaryData already holding the player control.
        SingletonMonoBehaviour<TemporaryData>.Instance.m_playerControl.ChangePlayerStatus(statusType, isEnabled);

        yield break;
    }
}
