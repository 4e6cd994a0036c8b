/*
 * Starts the Steam API on Awake and shuts it down on destroy, keeping the result in a static flag
 * that other scripts, such as the achievement unlocker, check before calling Steamworks.
 */
using UnityEngine;
using Steamworks;

/// <summary>
/// SteamAPIの初期化と終了(SteamWorksオブジェクトに付ける)
/// </summary>
public class SteamManager : MonoBehaviour
{
    // SteamAPIの初期化済み
    public static bool Initialized { get; private set; }

    void Awake()
    {
        Initialized = SteamAPI.Init();
    }

    void OnDestroy()
    {
        if (Initialized)
        {
            SteamAPI.Shutdown();
            // Cleared so later Initialized checks stop further Steamworks calls after shutdown.
            Initialized = false;
        }
    }

    // Steam Deckで起動しているか
    public static bool IsSteamRunningOnSteamDeck()
    {
        return SteamUtils.IsSteamRunningOnSteamDeck();
    }

    // Steamで設定されているゲームの言語("japanese"、"english"など)
    public static string GetSteamLanguage()
    {
        return SteamApps.GetCurrentGameLanguage();
    }
}
