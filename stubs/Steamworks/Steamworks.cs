// Stand-in for Steamworks.NET (the Steam client): SteamAPI.Init succeeds, SteamUserStats keeps the achievements that
// were set (in memory), SteamUtils says this is no Steam Deck, SteamApps gives the game language "english".
// Everything is cleared by FrameDriver.Resetting.
using System.Collections.Generic;
using UnityEngine;

namespace Steamworks
{
    public static class SteamAPI
    {
        internal static bool s_initialized;

        static SteamAPI() { Hook(); }

        internal static void Hook()
        {
            FrameDriver.Resetting -= Reset;
            FrameDriver.Resetting += Reset;
        }

        public static bool Init()
        {
            Hook();
            s_initialized = true;
            return true;
        }

        public static void Shutdown() { s_initialized = false; }

        static void Reset()
        {
            s_initialized = false;
            SteamUserStats.s_achieved.Clear();
        }
    }

    public static class SteamUserStats
    {
        internal static readonly HashSet<string> s_achieved = new HashSet<string>();
        static SteamUserStats() { SteamAPI.Hook(); }

        public static bool RequestCurrentStats() => SteamAPI.s_initialized;

        public static bool SetAchievement(string pchName)
        {
            // Once initialized, any non-empty name is accepted, whereas Steam fails for a name the
            // app does not define or before the current stats have been received.
            if (!SteamAPI.s_initialized || string.IsNullOrEmpty(pchName)) return false;
            s_achieved.Add(pchName);
            return true;
        }

        public static bool GetAchievement(string pchName, out bool pbAchieved)
        {
            pbAchieved = pchName != null && s_achieved.Contains(pchName);
            return SteamAPI.s_initialized;
        }

        public static bool StoreStats() => SteamAPI.s_initialized;

        public static bool ResetAllStats(bool bAchievementsToo)
        {
            if (!SteamAPI.s_initialized) return false;
            if (bAchievementsToo) s_achieved.Clear();
            return true;
        }
    }

    public static class SteamUtils
    {
        public static bool IsSteamRunningOnSteamDeck() => false;
    }

    public static class SteamApps
    {
        public static string GetCurrentGameLanguage() => "english";
    }
}
