using System.Threading;

namespace IXNOREN.Utils {

    /// <summary>
    /// Runs one job at a time on the thread that calls Run; a job can be set only while none is
    /// held.
    /// </summary>
    public sealed class ThreadWorker
    {
        public readonly object MonitorLock = new object();

        public JobBase Job { get; private set; }

        private CancellationToken Cancellation;

        public ThreadWorker (CancellationToken cancellationToken) => Cancellation = cancellationToken;

        public void Run (System.Action onWorkComplete) {

            while (!Cancellation.IsCancellationRequested) {

                lock (MonitorLock) {
                    
                    // There is no job
                    while (Job == null && !Cancellation.IsCancellationRequested) {
                        // Wait releases MonitorLock and blocks until another thread pulses it; the
                        // loop then re-checks for a job or cancellation.
                        Monitor.Wait (MonitorLock);
                    }
                }

                // We found job (or cancellation)

                if (Job != null) {

                    var isSuccessFull = false;
                    try {
                        Job.Execute (Cancellation); // This CAN throw exceptions. 
                        // Stays false on an exception as well, so the callback can tell a finished
                        // job from an aborted one.
                        isSuccessFull = !Cancellation.IsCancellationRequested; // If it finished is because it wasn't cancelled

                    } catch (System.Exception ex) {
                        Logger.Catch (ex);
                    }

                    // Notify the job's completion callback, if any
                    Job.OnJobComplete?.Invoke (Job, isSuccessFull);

                    // Setting to null to wait again in the outter loop
                    Job = null;

                    // Tell the JobPool this work is finished
                    onWorkComplete ();
                }
            }

        }

        /// <summary>
        /// Returns false while a job is held, including while its completion callback runs, since
        /// Job is cleared only after it. Setting a job here does not pulse MonitorLock.
        /// </summary>
        public bool SetJob (JobBase job) {

            // There is already a job allocated
            if (Job != null) {
                return false;
            }

            Job = job;

            return true;
        }

    }
}
