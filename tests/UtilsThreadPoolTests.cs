/*
 * Checks the game's thread pool through its public calls: jobs are queued with EnqueueJob, workers
 * start with Build or TryBuild, and Sync waits until the queue drains, returning whether it could
 * wait at all. The tests check that every job and its OnJobComplete callback finish before Sync
 * returns, that a throwing job is logged and reported as failed while later jobs still run, and
 * that jobs queued before building wait for it. Counters are shared with worker threads, so they
 * change only through Interlocked.
 */
using System;
using System.Threading;
using IXNOREN.Utils;
using Xunit;
using ThreadPool = IXNOREN.Utils.ThreadPool;

namespace IXNOREN.Tests
{
    /// <summary>
    /// The game's thread pool (GameManager.Threads), which the noise, erosion, texture and database
    /// code feed with jobs and then wait on with Sync.
    /// </summary>
    public sealed class UtilsThreadPoolTests : EngineTest
    {
        [Fact]
        public void GameThreadPoolRunsEveryJobAndItsCallbackBeforeSyncReturns()
        {
            ThreadPool threads = StartGame().Threads;
            int ran = 0;
            int succeeded = 0;

            for (int i = 0; i < 500; i++)
            {
                threads.EnqueueJob(new ActionJob
                {
                    Action = () =>
                    {
                        // SpinWait gives each job some work, so several workers are busy at the
                        // same time.
                        Thread.SpinWait(2000);
                        Interlocked.Increment(ref ran);
                    },
                    OnJobComplete = (job, success) =>
                    {
                        // Only successes are counted, so 500 here shows that no job was reported
                        // as failed.
                        if (success)
                        {
                            Interlocked.Increment(ref succeeded);
                        }
                    }
                });
            }

            Assert.True(threads.Sync());
            Assert.Equal(500, ran);
            Assert.Equal(500, succeeded);
            // Sync returning true must also leave nothing queued.
            Assert.True(threads.IsEmpty());
        }

        [Fact]
        public void FailingJobIsLoggedAndReportedUnsuccessfulWithoutStoppingThePool()
        {
            var threads = new ThreadPool(2);
            Assert.True(threads.TryBuild());
            bool? reported = null;
            int after = 0;

            threads.EnqueueJob(new ActionJob
            {
                Action = () => throw new InvalidOperationException("boom"),
                OnJobComplete = (job, success) => reported = success
            });
            // This job is queued after the throwing one, so after reaching 1 shows the pool kept
            // working after the exception.
            threads.EnqueueJob(new ActionJob { Action = () => Interlocked.Increment(ref after) });

            Assert.True(threads.Sync());
            // reported is nullable, so null would mean the callback never ran, and false means it
            // ran with success false.
            Assert.False(reported);
            Assert.Equal(1, after);
            Assert.Contains("Error: Caught exception: boom", Log.Messages);
        }

        [Fact]
        public void JobsEnqueuedBeforeBuildWaitForItAndSyncRefusesAnUnbuiltPool()
        {
            var threads = new ThreadPool(3);
            int ran = 0;

            for (int i = 0; i < 20; i++)
            {
                threads.EnqueueJob(new ActionJob { Action = () => Interlocked.Increment(ref ran) });
            }

            Assert.False(threads.IsEmpty());
            // With no workers the 20 jobs could never drain, so Sync returns false and logs the
            // count instead of blocking.
            Assert.False(threads.Sync());
            Assert.Contains(Log.Messages, m => m.StartsWith("Error: Cannot sync a thread pool that was never built (20 jobs waiting)"));
            Assert.Equal(0, ran);

            threads.Build();
            // A second Build must not throw or add workers that run jobs again: ran is 20, not 40.
            threads.Build();
            Assert.True(threads.Sync());
            Assert.Equal(20, ran);
            Assert.True(threads.IsEmpty());

            // An empty pool has nothing to wait for, built or not.
            Assert.True(new ThreadPool(1).Sync());

            // A pool without workers can't be built; TryBuild logs that instead of throwing.
            Assert.Throws<ArgumentOutOfRangeException>(() => new ThreadPool(0).Build());
            // The log is cleared so that Assert.Single sees only the message from TryBuild.
            Log.Messages.Clear();
            Assert.False(new ThreadPool(0).TryBuild());
            Assert.Single(Log.Messages, m => m.StartsWith("Error: Caught exception: A thread pool needs at least one worker."));
        }
    }
}
