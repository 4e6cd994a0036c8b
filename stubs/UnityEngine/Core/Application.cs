// Stand-in for Unity's UnityEngine.Application: paths (persistentDataPath settable by the host/tests), Quit (sets HasQuit and
// calls OnApplicationQuit on the scripts), targetFrameRate, systemLanguage.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        static string s_PersistentDataPath = Path.Combine(AppContext.BaseDirectory, "PersistentData");
        static SystemLanguage s_SystemLanguage = SystemLanguage.English;

        public static string persistentDataPath
        {
            get
            {
                try { Directory.CreateDirectory(s_PersistentDataPath); } catch (IOException) { }
                return s_PersistentDataPath;
            }
        }
        public static int targetFrameRate { get; set; } = -1;
        /// <summary>
        /// Always English here, unlike Unity, which reports the operating system's language.
        /// </summary>
        public static SystemLanguage systemLanguage => s_SystemLanguage;

        /// <summary>Stand-in only: true once Application.Quit() was called (cleared by FrameDriver.Reset).</summary>
        public static bool HasQuit { get; private set; }

        /// <summary>Stand-in only: sets persistentDataPath (created if missing).</summary>
        public static void SetPersistentDataPath(string path)
        {
            s_PersistentDataPath = Path.GetFullPath(path);
            Directory.CreateDirectory(s_PersistentDataPath);
        }

        public static void Quit() => Quit(0);

        /// <summary>
        /// exitCode is ignored and the process keeps running; Unity's Quit ends a built player with
        /// that exit code.
        /// </summary>
        public static void Quit(int exitCode)
        {
            if (HasQuit) return;
            HasQuit = true;
            FrameDriver.RequestQuit();
        }

        internal static void ResetAll()
        {
            HasQuit = false;
            targetFrameRate = -1;
        }
    }

    public enum SystemLanguage
    {
        Afrikaans = 0, Arabic = 1, Basque = 2, Belarusian = 3, Bulgarian = 4, Catalan = 5, Chinese = 6, Czech = 7, Danish = 8,
        Dutch = 9, English = 10, Estonian = 11, Faroese = 12, Finnish = 13, French = 14, German = 15, Greek = 16, Hebrew = 17,
        Hungarian = 18, Icelandic = 19, Indonesian = 20, Italian = 21, Japanese = 22, Korean = 23, Latvian = 24, Lithuanian = 25,
        Norwegian = 26, Polish = 27, Portuguese = 28, Romanian = 29, Russian = 30, SerboCroatian = 31, Slovak = 32, Slovenian = 33,
        Spanish = 34, Swedish = 35, Thai = 36, Turkish = 37, Ukrainian = 38, Vietnamese = 39, ChineseSimplified = 40,
        ChineseTraditional = 41, Unknown = 42
    }
}
