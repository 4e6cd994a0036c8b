/*
 * Changes one layer of a camera's culling mask, using a camera that is either assigned or looked
 * up by tag at Start. Adding a layer also re-enables the player's tired screen effect, and
 * removing one disables it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// イベントコマンド：カメラ設定
/// </summary>
public class EventCommand_CameraSettings : EventCommand
{
    // カリングマスク調整タイプ
    public enum CullingMaskControlType
    {
        Set, Add, Sub
    };

    public bool useTag;
    public string tagName;
    public Camera targetCamera;
    public bool changeCullingMask;
    public CullingMaskControlType cullingMaskControlType;
    /// <summary>
    /// Holds a layer index rather than a mask; it is shifted into a single bit below.
    /// </summary>
    public int cullingMask;

    // 起動時に呼ばれる処理
    private void Start()
    {
        if(useTag) {
            GameObject obj = GameObject.FindWithTag(tagName);
            // The assigned camera is kept when no object has the tag.
            if (obj) {
                targetCamera = obj.GetComponent<Camera>();
            }
        }
    }

    // イベントコマンドの実行内容
    public override IEnumerator ExecuteEventCommand()
    {
        if(targetCamera && changeCullingMask)
        {
            switch (cullingMaskControlType)
            {
                case CullingMaskControlType.Set:
                    // Set replaces the whole mask. For example, cullingMask 5 gives 1 << 5 = 32,
                    // so only layer 5 is drawn.
                    targetCamera.cullingMask = (1 << cullingMask);
                    break;
                case CullingMaskControlType.Add:
                    if(SingletonMonoBehaviour<TemporaryData>.Instance && SingletonMonoBehaviour<TemporaryData>.Instance.m_playerControl)
                    {
                        SingletonMonoBehaviour<TemporaryData>.Instance.m_playerControl.SetDisableTiredScreenEffect(false);
                    }
                    // Or-ing keeps the other layers, so mask 1 with layer 5 becomes 33.
                    targetCamera.cullingMask |= (1 << cullingMask);
                    break;
                case CullingMaskControlType.Sub:
                    if (SingletonMonoBehaviour<TemporaryData>.Instance && SingletonMonoBehaviour<TemporaryData>.Instance.m_playerControl)
                    {
                        SingletonMonoBehaviour<TemporaryData>.Instance.m_playerControl.SetDisableTiredScreenEffect(true);
                    }
                    // And-ing with the inverted bit removes just that layer, so 33 with layer 5
                    // becomes 1.
                    targetCamera.cullingMask &= ~(1 << cullingMask);
                    break;
            }
        }

        yield break;
    }
}
