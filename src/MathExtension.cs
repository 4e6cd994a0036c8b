using UnityEngine;

/// <summary>
/// 数値計算の拡張
/// </summary>
public static class MathExtension
{
    /// <summary>
    /// 値が min～max のどの割合にあるか(0～1に制限). min > max も可
    /// </summary>
    public static float Percentile(this float value, float min, float max)
    {
        // Equal bounds would divide by zero, so the result becomes a step: 0 below min, else 1.
        if (Mathf.Approximately(min, max))
        {
            return value < min ? 0.0f : 1.0f;
        }
        // e.g. value 2, min 10, max 0 gives (2-10)/(0-10) = 0.8; reversed bounds invert the ratio.
        return Mathf.Clamp01((value - min) / (max - min));
    }
}
