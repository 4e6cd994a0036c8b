/*
 * Adjusts the player's flashlight in up to three independent steps, each enabled by its own flag
 * and run in a fixed order. The steps turn the light on or off, hand its aim to an external
 * transform, and start or end an event mode on the FlashLightController. All calls go through the
 * player control in TemporaryData, and the command does not wait for any transition.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// イベントコマンド：ライトアイテム制御の変更
/// </summary>
public class EventCommand_ControlLightItem : EventCommand
{
    public bool m_useTurnOn;        // 点灯・消灯を使用するか
    public bool m_turnOnFlag;       // 点灯を設定するか、消灯を設定するか
    public bool m_turnOnImmediate;  // 即座に点灯・消灯をするか

    public bool m_useExternalControl;       // 外部コントロールを使用するかどうか
    public Transform m_externalTransform;   // 外部コントロール先の参照
    public float m_externalTransitTime;     // 外部コントロールに遷移する時間（0～）

    public bool m_useEventMode;             // イベントモードを使用するか
    public bool m_eventModeFlag;            // イベントモードを開始するか、終了するか
    public float m_eventModeTransitTime;    // イベントモードの遷移にかかる時間
    public Ease m_eventModeTransitEaseType; // 遷移のイージングタイプ
    public Vector3 m_eventModeOffset;       // イベントモードのオフセット調整
    public float m_eventModeSmoothness;     // 回転の滑らかさ（値が低いほどゆったり対象を見るようになる）
    public float m_eventModeMaxAngle;       // 正面方向からのずれの最大値（値以上のずれでは回転しない）
    public Vector3 m_eventModeTargetOffset; // 見る先のオフセット
    public float m_eventModeTargetSmoothness;   // 見る先の移動の滑らかさ（値が低いほど遅れて追従する）

    // イベントコマンドの実行内容
    public override IEnumerator ExecuteEventCommand()
    {
        if(m_useTurnOn == true)
        {
            // 明かりを灯す処理
            SingletonMonoBehaviour<TemporaryData>.Instance.m_playerControl.TurnFlashLight(m_turnOnFlag, m_turnOnImmediate);
        }

        // Runs after the on/off step, so one command can change both.
        if (m_useExternalControl == true)
        {
            // 外部コントロールの開始・終了
            SingletonMonoBehaviour<TemporaryData>.Instance.m_playerControl.ChangeFlashLightExternalControl(m_externalTransform, m_externalTransitTime);
        }

        if (m_useEventMode == true)
        {
            FlashLightController flashController = SingletonMonoBehaviour<TemporaryData>.Instance.m_playerControl.GetFlashLightController();
            // The event-mode step is skipped when the player control returns no flashlight
            // controller.
            if (flashController != null)
            {
                // Ending event mode uses only the transit time and easing. The offset, smoothness
                // and angle fields apply only when starting it.
                if (m_eventModeFlag == true)
                {
                    // 追従を行うイベントモードを開始
                    flashController.BeginEventMode(
                        m_eventModeTransitTime,
                        m_eventModeTransitEaseType,
                        m_eventModeOffset,
                        m_eventModeSmoothness,
                        m_eventModeMaxAngle,
                        m_eventModeTargetOffset,
                        m_eventModeTargetSmoothness
                    );
                }
                else
                {
                    // 通常モードへ移行する
                    flashController.EndEventMode(
                        m_eventModeTransitTime,
                        m_eventModeTransitEaseType
                    );
                }
            }
        }

        yield break;
    }
}
