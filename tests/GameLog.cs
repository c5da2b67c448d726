using System.Collections.Generic;

namespace IXNOREN.Tests
{
    /// <summary>
    /// Collects what the game logs through Logger, for the tests to read.
    /// </summary>
    public sealed class GameLog : LoggerListener
    {
        public List<string> Messages { get; } = new List<string>();

        public override void Log(Logger.Severity severity, string message)
        {
            lock (Messages)
            {
                Messages.Add($"{severity}: {message}");
            }
        }
    }
}
