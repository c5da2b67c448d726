namespace IXNOREN
{
    // A base class for everything that wants to listen to logging events
    public abstract class LoggerListener
    {
        /// <summary>
        /// Called synchronously from Logger.Log for every message of every severity. No filtering
        /// happens beforehand.
        /// </summary>
        public abstract void Log(Logger.Severity severity, string message);
    }
}
