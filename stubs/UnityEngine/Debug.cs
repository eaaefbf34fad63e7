// Stand-in for Unity's Debug and LogType (UnityEngine): one line per message on standard output,
// also raised as Application.logMessageReceived.
using System;

namespace UnityEngine
{
    /// <summary>Kind of a log message.</summary>
    public enum LogType
    {
        Error,
        Warning,
        Log,
        Exception
    }

    /// <summary>Writes log lines ("[Warning] ", "[Error] ", "[Exception] " prefixes) and raises the log event.</summary>
    public static class Debug
    {
        public static void Log(object message) => Write(LogType.Log, message, string.Empty);

        public static void LogWarning(object message) => Write(LogType.Warning, message, string.Empty);

        public static void LogError(object message) => Write(LogType.Error, message, string.Empty);

        public static void LogException(Exception exception) =>
            Write(LogType.Exception, $"{exception.GetType().Name}: {exception.Message}", exception.ToString());

        private static void Write(LogType type, object message, string stackTrace)
        {
            string text = message?.ToString() ?? "Null";
            string prefix = type switch
            {
                LogType.Warning => "[Warning] ",
                LogType.Error => "[Error] ",
                LogType.Exception => "[Exception] ",
                _ => string.Empty
            };
            Console.Out.WriteLine(prefix + text);
            Application.RaiseLog(text, stackTrace, type);
        }
    }
}
