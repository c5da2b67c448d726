using System;
using System.IO;

namespace IXNOREN.Logging
{
    /// <summary>
    /// A LoggerListener to write log information to a file
    /// </summary>
    public sealed class FileLoggerListener : LoggerListener
    {
        public static readonly string Destination = "Debug/IXNOREN.log";

        private object Lock = new object();

        /// <summary>
        /// Construct a new FileLoggerListener. Clears and start new log file
        /// </summary>
        public FileLoggerListener()
        {
            // Ensure the directory exists
            Directory.CreateDirectory("Debug");

            // Clear the original file
            if (File.Exists(Destination))
                File.Delete(Destination);

            var now = DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss.fff");
            File.WriteAllText(Destination, $"{now} | Starting log ...\n");
        }

        /// <summary>
        /// Write a message to the log
        /// </summary>
        /// <param name="severity">The severity of the event being logged</param>
        /// <param name="message">The message</param>
        public override void Log(Logger.Severity severity, string message)
        {
            var now = DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss.fff");
            var line = $"{now} | [{severity}]\t{message}\n";

            // The lock serialises appends from this instance; the file is reopened for every line.
            lock (Lock)
            {
                File.AppendAllText(Destination, line);
            }
        }
    }
}
