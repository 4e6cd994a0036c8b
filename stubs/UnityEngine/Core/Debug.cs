// Stand-in for Unity's UnityEngine.Debug and ILogger: messages go to the console only while Debug.unityLogger.logEnabled
// (Log/LogWarning to stdout, LogError to stderr).
using System;

namespace UnityEngine
{
    /// <summary>
    /// Declares only logEnabled, unlike Unity's ILogger, which also carries the Log methods and a
    /// log type filter.
    /// </summary>
    public interface ILogger
    {
        bool logEnabled { get; set; }
    }

    internal sealed class StandInLogger : ILogger
    {
        public bool logEnabled { get; set; } = true;
        public void Log(object message) { if (logEnabled) Console.Out.WriteLine(Str(message)); }
        internal void Warning(object message) { if (logEnabled) Console.Out.WriteLine("[Warning] " + Str(message)); }
        internal void Error(object message) { if (logEnabled) Console.Error.WriteLine("[Error] " + Str(message)); }
        static string Str(object o) => o == null ? "Null" : o.ToString();
    }

    public static class Debug
    {
        static readonly StandInLogger s_Logger = new StandInLogger();

        public static ILogger unityLogger => s_Logger;

        public static void Log(object message) => s_Logger.Log(message);
        public static void LogWarning(object message) => s_Logger.Warning(message);
        public static void LogError(object message) => s_Logger.Error(message);

        internal static void ResetAll() { s_Logger.logEnabled = true; }
    }
}
