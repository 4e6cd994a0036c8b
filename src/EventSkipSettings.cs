using UnityEngine;
using UnityEngine.Playables;

/// <summary>
/// イベントスキップ設定
/// 有効な間、ポーズメニューにイベントスキップを表示させる
/// </summary>
public class EventSkipSettings : MonoBehaviour
{
    public enum EventSkipType
    {
        ChangeScene,    // シーンを切り替える
        SkipTimeline,   // タイムラインを最後まで飛ばす
    }

    [Header("スキップの種類")]
    public EventSkipType m_eventSkipType;

    [Header("シーン切り替え設定")]
    public string m_sceneName;
    public bool m_showIndicator;
    public bool m_stopBgm;
    public Vector3 m_playerPos;
    public float m_playerRot;
    public Vector2 m_cameraRot;

    [Header("タイムライン")]
    public PlayableDirector m_playableDirector;

    // 有効時に呼ばれる処理
    private void OnEnable()
    {
        if (SingletonMonoBehaviour<UIPause>.Instance)
        {
            SingletonMonoBehaviour<UIPause>.Instance.SetEventSkipSettings(this);
        }
    }
}
