using System;
using System.Collections.Concurrent;
using System.Threading;

namespace IXNOREN.Utils
{
    /// <summary>
    /// A fixed set of ThreadWorkers, each on its own background thread, fed from one queue of jobs.
    /// A job's OnJobComplete runs on the worker thread that ran it. Sync blocks the caller until
    /// every job enqueued so far has finished; IsEmpty reports the same without waiting.
    /// </summary>
    public sealed class ThreadPool
    {
        private readonly int WorkerCount;
        private readonly ConcurrentQueue<JobBase> Jobs = new ConcurrentQueue<JobBase>();
        private readonly object SyncLock = new object();
        private readonly CancellationTokenSource Cancellation = new CancellationTokenSource();

        private ThreadWorker[] Workers;

        /// <summary>
        /// Jobs enqueued and not yet finished, queued and running alike.
        /// </summary>
        private int PendingJobs;

        public ThreadPool(int workerCount)
        {
            WorkerCount = workerCount;
        }

        private bool IsBuilt => Workers != null;

        /// <summary>
        /// Starts the worker threads. A pool that is already built is left as it is.
        /// </summary>
        public void Build()
        {
            if (IsBuilt)
            {
                return;
            }

            if (WorkerCount <= 0)
            {
                throw new ArgumentOutOfRangeException(nameof(WorkerCount), WorkerCount, "A thread pool needs at least one worker.");
            }

            ThreadWorker[] workers = new ThreadWorker[WorkerCount];

            for (int i = 0; i < WorkerCount; i++)
            {
                ThreadWorker worker = new ThreadWorker(Cancellation.Token);
                workers[i] = worker;

                Thread thread = new Thread(() => worker.Run(OnWorkComplete))
                {
                    IsBackground = true,
                    Name = $"IXNOREN Worker {i}"
                };
                thread.Start();
            }

            Workers = workers;

            // Jobs enqueued before the workers existed are handed out now.
            Dispatch();
        }

        /// <summary>
        /// Build that logs a failure and reports it instead of throwing.
        /// </summary>
        public bool TryBuild()
        {
            try
            {
                Build();
                return true;
            }
            catch (Exception ex)
            {
                Logger.Catch(ex);
                return false;
            }
        }

        public void EnqueueJob(JobBase job)
        {
            if (job == null)
            {
                return;
            }

            Interlocked.Increment(ref PendingJobs);
            Jobs.Enqueue(job);
            Dispatch();
        }

        /// <summary>
        /// True when no job is queued or running.
        /// </summary>
        public bool IsEmpty()
        {
            return Volatile.Read(ref PendingJobs) == 0;
        }

        /// <summary>
        /// Blocks until every job enqueued so far has finished, then returns true. Returns false at
        /// once when jobs are waiting on a pool that was never built, since none of them can run.
        /// </summary>
        public bool Sync()
        {
            if (!IsBuilt && !IsEmpty())
            {
                Logger.Error($"Cannot sync a thread pool that was never built ({Volatile.Read(ref PendingJobs)} jobs waiting).");
                return false;
            }

            lock (SyncLock)
            {
                while (!IsEmpty())
                {
                    Monitor.Wait(SyncLock);
                }
            }

            return true;
        }

        /// <summary>
        /// Hands queued jobs to idle workers. A worker's Job is set only here, under its
        /// MonitorLock, and cleared only by the worker, so a worker seen idle under the lock takes
        /// the job.
        /// </summary>
        private void Dispatch()
        {
            ThreadWorker[] workers = Workers;

            if (workers == null)
            {
                return;
            }

            foreach (ThreadWorker worker in workers)
            {
                if (Jobs.IsEmpty)
                {
                    return;
                }

                lock (worker.MonitorLock)
                {
                    if (worker.Job != null || !Jobs.TryDequeue(out JobBase job))
                    {
                        continue;
                    }

                    worker.SetJob(job);
                    Monitor.Pulse(worker.MonitorLock);
                }
            }
        }

        /// <summary>
        /// Called on a worker thread after its job and the job's completion callback ran.
        /// </summary>
        private void OnWorkComplete()
        {
            if (Interlocked.Decrement(ref PendingJobs) == 0)
            {
                lock (SyncLock)
                {
                    Monitor.PulseAll(SyncLock);
                }
            }

            Dispatch();
        }
    }
}
