using UnityEngine;

namespace IXNOREN.Logging
{
    /// <summary>
    /// A LoggerListener to write log information to the Unity console
    /// </summary>
    public sealed class UnityLoggerListener : LoggerListener
    {
        /// <summary>
        /// Default constructor
        /// </summary>
        public UnityLoggerListener()
        {
        }

        /// <summary>
        /// Log a message to the Unity Debug console
        /// </summary>
        /// <param name="severity">The message severity</param>
        /// <param name="message">The message</param>
        public override void Log(Logger.Severity severity, string message)
        {
            // Fatal has no separate Unity channel and is reported as an error; every other
            // severity goes to the plain log.
            switch (severity)
            {
                case Logger.Severity.Warning:
                    Debug.LogWarning(message);
                    break;
                case Logger.Severity.Error:
                case Logger.Severity.Fatal:
                    Debug.LogError(message);
                    break;
                default:
                    Debug.Log(message);
                    break;
            }
        }
    }
}
