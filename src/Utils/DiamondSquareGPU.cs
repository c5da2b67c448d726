using System;
using System.Threading;

namespace IXNOREN.Utils
{
    /// <summary>
    /// DiamondSquare computed the way a GPU would: every pass is one data-parallel dispatch over
    /// independent points, with a barrier between passes. The project carries no shader for it,
    /// so each dispatch runs as thread-pool jobs (bands of rows) and Sync is the barrier. Its
    /// values equal DiamondSquare's for the same settings. Without a thread pool the passes run
    /// on the calling thread.
    /// </summary>
    public sealed class DiamondSquareGPU : DiamondSquare
    {
        private const int MaxJobsPerPass = 16;

        /// <summary>
        /// The generated value at grid point (x, z), with no bounds check; Generate must have
        /// succeeded.
        /// </summary>
        public float GetValueUnsafe(int x, int z)
        {
            return Heights[x, z];
        }

        protected override void RunRows(int rowCount, Action<int> row, ThreadPool threadPool)
        {
            if (threadPool == null)
            {
                base.RunRows(rowCount, row, threadPool);
                return;
            }

            int jobCount = Math.Min(MaxJobsPerPass, rowCount);
            int rowsPerJob = (rowCount + jobCount - 1) / jobCount;

            for (int start = 0; start < rowCount; start += rowsPerJob)
            {
                threadPool.EnqueueJob(new RowsJob
                {
                    Row = row,
                    Start = start,
                    End = Math.Min(start + rowsPerJob, rowCount)
                });
            }

            threadPool.Sync();
        }

        /// <summary>
        /// Runs rows [Start, End) of one pass.
        /// </summary>
        private sealed class RowsJob : JobBase
        {
            public Action<int> Row;
            public int Start;
            public int End;

            public override void Execute(CancellationToken cancellationToken)
            {
                for (int i = Start; i < End; i++)
                {
                    Row(i);
                }
            }
        }
    }
}
