// Stand-in for Unity's UnityEngine.Debug and ILogger: messages go to the console only while Debug.unityLogger.logEnabled
// (Log/LogWarning to stdout, LogError/LogException/failed Assert to stderr); DrawLine/DrawRay draw nothing.
using System;

namespace UnityEngine
{
    public interface ILogger
    {
        bool logEnabled { get; set; }
        void Log(object message);
        void Log(string tag, object message);
        void LogWarning(string tag, object message);
        void LogError(string tag, object message);
        void LogException(Exception exception);
    }

    internal sealed class StandInLogger : ILogger
    {
        public bool logEnabled { get; set; } = true;
        public void Log(object message) { if (logEnabled) Console.Out.WriteLine(Str(message)); }
        public void Log(string tag, object message) { if (logEnabled) Console.Out.WriteLine(tag + ": " + Str(message)); }
        public void LogWarning(string tag, object message) { if (logEnabled) Console.Out.WriteLine("[Warning] " + tag + ": " + Str(message)); }
        public void LogError(string tag, object message) { if (logEnabled) Console.Error.WriteLine("[Error] " + tag + ": " + Str(message)); }
        public void LogException(Exception exception) { if (logEnabled) Console.Error.WriteLine("[Exception] " + exception); }
        internal void Warning(object message) { if (logEnabled) Console.Out.WriteLine("[Warning] " + Str(message)); }
        internal void Error(object message) { if (logEnabled) Console.Error.WriteLine("[Error] " + Str(message)); }
        static string Str(object o) => o == null ? "Null" : o.ToString();
    }

    public static class Debug
    {
        static readonly StandInLogger s_Logger = new StandInLogger();

        public static ILogger unityLogger => s_Logger;
        public static bool isDebugBuild => false;

        public static void Log(object message) => s_Logger.Log(message);
        public static void Log(object message, Object context) => s_Logger.Log(message);
        public static void LogFormat(string format, params object[] args) => s_Logger.Log(string.Format(format, args));
        public static void LogWarning(object message) => s_Logger.Warning(message);
        public static void LogWarning(object message, Object context) => s_Logger.Warning(message);
        public static void LogWarningFormat(string format, params object[] args) => s_Logger.Warning(string.Format(format, args));
        public static void LogError(object message) => s_Logger.Error(message);
        public static void LogError(object message, Object context) => s_Logger.Error(message);
        public static void LogErrorFormat(string format, params object[] args) => s_Logger.Error(string.Format(format, args));
        public static void LogException(Exception exception) => s_Logger.LogException(exception);
        public static void LogException(Exception exception, Object context) => s_Logger.LogException(exception);

        public static void Assert(bool condition) { if (!condition) s_Logger.Error("Assertion failed"); }
        public static void Assert(bool condition, object message) { if (!condition) s_Logger.Error(message); }
        public static void Assert(bool condition, string message) { if (!condition) s_Logger.Error(message); }

        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration, bool depthTest) { }
        public static void DrawRay(Vector3 start, Vector3 dir) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration, bool depthTest) { }

        internal static void ResetAll() { s_Logger.logEnabled = true; }
    }
}
