/*
 * Blurs a 2D float grid, indexed [x, y], with a GaussianKernel. The work runs either on the
 * calling thread or split into a grid of rectangular tiles queued on a thread pool. Each tile is a
 * GaussianBlurJob that hands the whole source grid to the kernel but writes only its own rectangle
 * of one shared destination array, so no two jobs write the same cell. The kernel's Dimension
 * picks a fixed-size path for 3, 5 and 7 and a general path for any other size.
 */
using System.Threading;

namespace IXNOREN.Utils
{
    public sealed class GaussianBlur
    {
        private GaussianKernel Kernel;

        public GaussianBlur(GaussianKernel kernel)
        {
            Kernel = kernel;
        }

        /// <summary>
        /// Runs a single job covering the whole grid on the calling thread.
        /// </summary>
        public float[,] Process(float[,] data)
        {
            int width = data.GetLength(0);
            int height = data.GetLength(1);
            float[,] blurArray = new float[width, height];

            var job = new GaussianBlurJob();
            job.Kernel = Kernel;
            job.Width = width;
            job.Height = height;
            job.SliceX = width;
            job.SliceY = height;
            job.StartX = 0;
            job.StartY = 0;
            job.Source = data;
            job.Destination = blurArray;
            job.Execute(CancellationToken.None);

            return blurArray;
        }

        /// <summary>
        /// Queues subdivisions × subdivisions jobs, so 4 subdivisions gives 16 tiles.
        /// </summary>
        public float[,] Process(float[,] data, int subdivisions, ThreadPool threadPool)
        {
            int width = data.GetLength(0);
            int height = data.GetLength(1);
            float[,] blurArray = new float[width, height];

            // Integer division: when width or height is not a multiple of subdivisions, the last
            // tile in each row and column also covers the remaining rows and columns.
            // Subdivisions must be at least 1.
            int sliceX = width / subdivisions;
            int sliceY = height / subdivisions;

            for (int y = 0; y < subdivisions; ++y)
            {
                for (int x = 0; x < subdivisions; ++x)
                {
                    var job = new GaussianBlurJob();
                    job.Kernel = Kernel;
                    job.Width = width;
                    job.Height = height;
                    // With width 10 and 3 subdivisions, sliceX is 3 and tiles start at 0, 3 and 6.
                    // The last tile gets 10 - 3*2 = 4 columns, so column 9 is still covered.
                    job.SliceX = (x == subdivisions - 1) ? width - sliceX * x : sliceX;
                    job.SliceY = (y == subdivisions - 1) ? height - sliceY * y : sliceY;
                    job.StartX = sliceX * x;
                    job.StartY = sliceY * y;
                    job.Source = data;
                    job.Destination = blurArray;
                    threadPool.EnqueueJob(job);
                }
            }

            // The jobs fill blurArray in place, so it is complete only once every queued job has
            // run. Sync is called here before the array is handed back.
            threadPool.Sync();

            return blurArray;
        }

        /// <summary>
        /// Width and Height are always the full grid size and are passed to the kernel with every
        /// cell. StartX, StartY, SliceX and SliceY only bound the rectangle this job writes.
        /// </summary>
        private sealed class GaussianBlurJob : JobBase
        {
            public GaussianKernel Kernel;
            public int Width;
            public int Height;
            public int SliceX;
            public int SliceY;
            public int StartX;
            public int StartY;
            public float[,] Source;
            public float[,] Destination;

            public override void Execute(CancellationToken cancellationToken)
            {
                // The 3, 5 and 7 cases call dedicated kernel methods. Any other Dimension goes
                // through the general Apply.
                switch (Kernel.Dimension)
                {
                    case 3: Blur3x3(); break;
                    case 5: Blur5x5(); break;
                    case 7: Blur7x7(); break;
                    default: BlurNxN(); break;
                }
            }

            private void BlurNxN()
            {
                for (int y = StartY; y < StartY + SliceY; ++y)
                {
                    for (int x = StartX; x < StartX + SliceX; ++x)
                    {
                        Destination[x, y] = Kernel.Apply(Source, x, y, Width, Height);
                    }
                }
            }

            private void Blur3x3()
            {
                for (int y = StartY; y < StartY + SliceY; ++y)
                {
                    for (int x = StartX; x < StartX + SliceX; ++x)
                    {
                        Destination[x, y] = Kernel.Apply3x3(Source, x, y, Width, Height);
                    }
                }
            }

            private void Blur5x5()
            {
                for (int y = StartY; y < StartY + SliceY; ++y)
                {
                    for (int x = StartX; x < StartX + SliceX; ++x)
                    {
                        Destination[x, y] = Kernel.Apply5x5(Source, x, y, Width, Height);
                    }
                }
            }

            private void Blur7x7()
            {
                for (int y = StartY; y < StartY + SliceY; ++y)
                {
                    for (int x = StartX; x < StartX + SliceX; ++x)
                    {
                        Destination[x, y] = Kernel.Apply7x7(Source, x, y, Width, Height);
                    }
                }
            }
        }
    }
}
