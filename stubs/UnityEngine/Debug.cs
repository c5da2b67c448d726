// Stand-in for UnityEngine's Debug: log messages to the console (warnings, errors and exceptions
// to the error stream).
using System;

namespace UnityEngine
{
    /// <summary>
    /// Logging to the console.
    /// </summary>
    public static class Debug
    {
        private static readonly object Gate = new object();

        public static void Log(object message)
        {
            Write(Console.Out, null, message);
        }

        public static void LogWarning(object message)
        {
            Write(Console.Error, "Warning: ", message);
        }

        public static void LogError(object message)
        {
            Write(Console.Error, "Error: ", message);
        }

        public static void LogException(Exception exception)
        {
            Write(Console.Error, "Exception: ", exception);
        }

        private static void Write(System.IO.TextWriter writer, string prefix, object message)
        {
            string text = message is Object obj && obj == null ? "Null" : message?.ToString() ?? "Null";
            lock (Gate)
            {
                writer.WriteLine(prefix + text);
            }
        }
    }
}
