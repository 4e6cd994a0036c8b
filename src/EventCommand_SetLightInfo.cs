using System.Collections;
using UnityEngine;
using DG.Tweening;

/// <summary>
/// ライトを制御するイベントコマンド
/// </summary>
public class EventCommand_SetLightInfo : EventCommand
{
    public Light targetLight;                       // 対象の照明
    public bool active;                             // 明かりの有効化フラグ
    public float changeTime;                        // 変化させるのにかかる時間
    public Ease easeType;                           // イージング
    public bool waitComplete;                       // 完了するまで次に移らないか
    public bool timeType;                           // アニメーション時間に対する時間操作の影響を受けるかどうか
    public bool changeIntensity;                    // 光源の強さを変化させるかどうか
    public float intensity;                         // 光源の明るさ
    public bool changeRange;                        // 光源の光の届く範囲を変化させるかどうか (点光源かスポットライトの場合のみ)
    public float range;
    public bool changeSpotAngle;                    // 光源の光の範囲の角度を変化させるかどうか (スポットライトの場合のみ)
    public float spotAngle;
    public bool changeColor;                        // 色を変化させるかどうか
    public Color color;                             // 色
    
    /// <summary>
    /// イベントコマンドを実行
    /// </summary>
    public override IEnumerator ExecuteEventCommand()
    {
        if (targetLight.enabled != active)
        {
            targetLight.enabled = active;
        }
        
        if (changeIntensity)
        {
            DOTween.Kill(targetLight, "intensity");
            targetLight.DOIntensity(intensity, changeTime)
                .SetId("intensity")
                .SetEase(easeType)
                .SetUpdate(timeType);
        }

        if (changeRange)
        {
            DOTween.Kill(targetLight, "range");
            DOTween.To(() => targetLight.range, num => targetLight.range = num, range, changeTime)
                .SetTarget(targetLight)
                .SetId("range")
                .SetEase(easeType)
                .SetUpdate(timeType);
        }

        if (changeSpotAngle)
        {
            DOTween.Kill(targetLight, "spotAngle");
            DOTween.To(() => targetLight.spotAngle, num => targetLight.spotAngle = num, spotAngle, changeTime)
                .SetTarget(targetLight)
                .SetId("spotAngle")
                .SetEase(easeType)
                .SetUpdate(timeType);
        }

        if (changeColor)
        {
            DOTween.Kill(targetLight, "color");
            targetLight.DOColor(color, changeTime)
                .SetId("color")
                .SetEase(easeType)
                .SetUpdate(timeType);
        }

        if (waitComplete)
        {
            if (!timeType)
            {
                yield return new WaitForSeconds(changeTime);
            }
            else
            {
                yield return new WaitForSecondsRealtime(changeTime);
            }
        }
    }
}
