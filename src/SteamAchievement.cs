/*
 * Unlocks Steam achievements by label and, when the debug flag is set, resets all stats and
 * achievements at startup and asks Steam for fresh ones.
 */
using UnityEngine;
using Steamworks;

public class SteamAchievement : MonoBehaviour
{
    // アチーブメントをリセットしたい場合
    [Header("実績をリセット (デバッグ用)")]
    public bool m_reset = false;

    // スタート時
    void Start()
    {
        // アチーブメントをリセットする場合
        if (m_reset)
        {
            Debug.Log("Steamの統計と実績をリセットしました.");

            SteamUserStats.ResetAllStats(true);
            SteamUserStats.RequestCurrentStats();
        }
    }

    // 実績の解除
    public void UnlockAchievement(string label)
    {
        // オブジェクト有効 かつ Steamの初期化済み
        if (gameObject.activeInHierarchy && SteamManager.Initialized)
        {
            // SetAchievement only changes the local state, and StoreStats then uploads it to
            // Steam.
            SteamUserStats.SetAchievement(label);
            SteamUserStats.StoreStats();
        }
    }
}
