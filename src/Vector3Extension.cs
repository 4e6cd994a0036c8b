/*
 * Adds Vector3 helpers: a squared distance that avoids the square root, and a per-axis approximate
 * equality.
 */
using UnityEngine;

/// <summary>
/// Vector3の拡張
/// </summary>
public static class Vector3Extension
{
    /// <summary>
    /// 2点間の距離の2乗
    /// </summary>
    public static float SqrDistance(this Vector3 a, Vector3 b)
    {
        return (a - b).sqrMagnitude;
    }

    /// <summary>
    /// ほぼ同じ位置か
    /// </summary>
    public static bool IsEqual(this Vector3 a, Vector3 b)
    {
        // Each axis is compared separately, so there is no overall distance tolerance.
        return Mathf.Approximately(a.x, b.x) && Mathf.Approximately(a.y, b.y) && Mathf.Approximately(a.z, b.z);
    }
}
