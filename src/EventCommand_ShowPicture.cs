/*
 * Forwards show, move and hide requests for an on-screen picture to the UIPicture singleton, which
 * holds the pictures by integer id. Show and Hide complete in the same step. Move can hold the
 * event for the move's duration in real time, without checking whether the move has finished.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

/// <summary>
/// 画像を表示するイベントコマンド
/// </summary>
public class EventCommand_ShowPicture : EventCommand
{
    public enum OperationType
    {
        Show,       // 画像の表示
        Move,       // 画像を移動
        Hide,       // 画像の非表示
    }

    public OperationType operation;       // 操作の種類
    /// <summary>
    /// Key shared across commands: a Move or Hide with the same id acts on the picture an earlier
    /// Show created.
    /// </summary>
    public int id;                 // 画像を識別するID
    public Sprite sprite;                   // 描画する画像
    public TextAnchor anchor;               // 描画する際の起点
    [PriorityAtributes.Draggable("Show")]
    public Vector3 pos;             // 描画する座標
    [PriorityAtributes.Draggable("Show")]
    public Vector2 size;            // 描画する際の大きさ
    [PriorityAtributes.Draggable("Show")]
    public Vector3 rotate;          // 描画する際の回転率
    [PriorityAtributes.Draggable("Show")]
    public Vector3 scale;           // 描画する際の拡大率
    [PriorityAtributes.Draggable("Show")]
    public Color color;             // 描画カラー

    /// <summary>
    /// Passed to MovePicture and also used as the wait length when waitComplete is set.
    /// </summary>
    public float time;              // 移動にかける時間
    public Ease easeType;           // 移動時のイージング
    public bool waitComplete;       // 移動が終わるまで次に進まないかどうか

    /// <summary>
    /// イベントコマンドを実行
    /// </summary>
    public override IEnumerator ExecuteEventCommand()
    {
        // Only the Move branch can yield, so the other operations finish without a frame of delay.
        switch (operation)
        {
            // 表示の場合
            case (OperationType.Show):
                // 画像を表示
                SingletonMonoBehaviour<UIPicture>.Instance.ShowPicture(
                    id, 
                    sprite, 
                    anchor, 
                    pos, 
                    size, 
                    rotate, 
                    scale,
                    color);
                break;

            // 移動の場合
            case (OperationType.Move):
                // 画像を移動
                SingletonMonoBehaviour<UIPicture>.Instance.MovePicture(
                    id,
                    time, 
                    easeType, 
                    pos, 
                    size, 
                    rotate, 
                    scale,
                    color);
                
                // 移動完了を待つ場合
                if (waitComplete)
                {
                    // Waits exactly time seconds of unscaled time; for example time 1.5 holds the
                    // event for 1.5 real seconds even while Time.timeScale is 0.
                    yield return new WaitForSecondsRealtime(time);
                }
                
                break;

            // 非表示の場合
            case (OperationType.Hide):
                // 画像を非表示
                SingletonMonoBehaviour<UIPicture>.Instance.HidePicture(id);
                // Only the id is needed; the other fields are ignored for Hide.
                break;
        }
    }
}
