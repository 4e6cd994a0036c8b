/*
 * Starts a scene change. Enemy state is first saved into PlayerData; then the target scene, fade,
 * sounds, loading indicator, BGM stop and the player's arrival position and rotations go to the
 * SceneChanger singleton in one call.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.SceneManagement;

/// <summary>
/// イベントコマンド：シーン切り替え
/// </summary>
public class EventCommand_ChangeScene : EventCommand
{
    public string sceneName;                    // 読込先のシーン名
    public float fadeTime;                      // フェード時間
    public Color fadeColor;                     // フェードの色
    public Ease easeType;                       // イージングタイプ
    public AudioClip startSound;                // フェード開始時のSE
    public float startSoundVol;                 // フェード開始時のSE音量
    public float startSoundPit;                 // フェード開始時のSEピッチ
    public AudioClip endSound;                  // フェード終了時のSE
    public float endSoundVol;                   // フェード終了時のSE音量
    public float endSoundPit;                   // フェード終了時のSEピッチ
    public bool showIndicator;                  // ローディング中インジケータを表示するか？
    public bool stopBgm;                        // BGMを停止するか？
    /// <summary>
    /// The position, yaw and camera angles at which the player is placed in the new scene.
    /// </summary>
    public Vector3 playerPos;                   // プレイヤーの座標
    public float playerRot;                     // プレイヤーの回転
    public Vector2 cameraRot;                   // カメラの回転

    // イベントコマンドの実行内容
    public override IEnumerator ExecuteEventCommand()
    {
        // 敵の状態を保存しておく
        SingletonMonoBehaviour<PlayerData>.Instance.UpdateEnemyInformation();

        // シーンを変更する
        SingletonMonoBehaviour<SceneChanger>.Instance.ChangeScene(
            sceneName, easeType, fadeTime, fadeColor, startSound, startSoundVol, startSoundPit, 
            endSound, endSoundVol, endSoundPit, showIndicator, stopBgm, playerPos, playerRot, cameraRot
        );

        // The command ends at once and does not wait for the fade or the load to finish.
        yield break;
    }
}
