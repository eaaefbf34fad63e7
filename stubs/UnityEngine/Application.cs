// Stand-in for Unity's Application, Cursor, CursorLockMode and Screen (UnityEngine): plain state,
// Quit sets Engine.QuitRequested.
using System;

namespace UnityEngine
{
    /// <summary>Play-mode facts, quitting and the log event.</summary>
    public static class Application
    {
        /// <summary>Receives each log message.</summary>
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;

        public static bool isPlaying => true;

        public static void Quit() => Engine.QuitRequested = true;

        internal static void RaiseLog(string condition, string stackTrace, LogType type)
        {
            if (logMessageReceived == null)
            {
                return;
            }
            foreach (LogCallback handler in logMessageReceived.GetInvocationList())
            {
                try
                {
                    handler(condition, stackTrace, type);
                }
                catch (Exception e)
                {
                    Console.Out.WriteLine($"[Exception] in a log handler: {e.Message}");
                }
            }
        }
    }

    /// <summary>How the mouse cursor is held.</summary>
    public enum CursorLockMode
    {
        None,
        Locked
    }

    /// <summary>Cursor state (nothing is shown).</summary>
    public static class Cursor
    {
        public static CursorLockMode lockState { get; set; }
        public static bool visible { get; set; } = true;
    }

    /// <summary>Screen state (nothing is shown).</summary>
    public static class Screen
    {
        public static bool fullScreen { get; set; } = true;
    }
}
