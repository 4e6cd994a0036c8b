/*
 * Fisher–Yates shuffle in place: walks from the last index down, swapping each slot with a random
 * slot at or before it.
 */
using System.Collections.Generic;

/// <summary>
/// Listの拡張
/// </summary>
public static class ListExtension
{
    /// <summary>
    /// 要素をランダムに並び替える(UnityEngine.Random使用)
    /// </summary>
    public static void Shuffle<T>(this IList<T> list)
    {
        for (int i = list.Count - 1; i > 0; i--)
        {
            // Range excludes i + 1, so j is in 0..i; i = 0 is skipped since it could only swap
            // with itself.
            int j = UnityEngine.Random.Range(0, i + 1);
            T tmp = list[i];
            list[i] = list[j];
            list[j] = tmp;
        }
    }
}
