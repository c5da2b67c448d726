using System.Threading;
using UnityEngine;

namespace IXNOREN.Utils
{
    /// <summary>
    /// Sobel edge detection over a height field indexed as [x, y]: each cell of the result is the
    /// length of the 3x3 Sobel gradient around it, 0 on flat ground and larger across steep
    /// edges. Samples past the field's edge repeat the edge value. Writes to a new array, so the
    /// source is never changed while it is being read.
    /// </summary>
    public sealed class SobelOutline
    {
        /// <summary>
        /// Splits the field into subdivisions x subdivisions tiles, one job each, and waits for
        /// them. As in GaussianBlur, the last tile in each row and column also covers the rows and
        /// columns left over by the integer division.
        /// </summary>
        public float[,] Process(float[,] data, int subdivisions, ThreadPool threadPool)
        {
            int width = data.GetLength(0);
            int height = data.GetLength(1);
            float[,] edges = new float[width, height];

            int sliceX = width / subdivisions;
            int sliceY = height / subdivisions;

            for (int y = 0; y < subdivisions; ++y)
            {
                for (int x = 0; x < subdivisions; ++x)
                {
                    threadPool.EnqueueJob(new SobelJob
                    {
                        Width = width,
                        Height = height,
                        StartX = sliceX * x,
                        StartY = sliceY * y,
                        SliceX = (x == subdivisions - 1) ? width - sliceX * x : sliceX,
                        SliceY = (y == subdivisions - 1) ? height - sliceY * y : sliceY,
                        Source = data,
                        Destination = edges
                    });
                }
            }

            threadPool.Sync();

            return edges;
        }

        /// <summary>
        /// Fills one tile of the shared result; tiles do not overlap.
        /// </summary>
        private sealed class SobelJob : JobBase
        {
            public int Width;
            public int Height;
            public int StartX;
            public int StartY;
            public int SliceX;
            public int SliceY;
            public float[,] Source;
            public float[,] Destination;

            public override void Execute(CancellationToken cancellationToken)
            {
                for (int y = StartY; y < StartY + SliceY; ++y)
                {
                    for (int x = StartX; x < StartX + SliceX; ++x)
                    {
                        float topLeft = Sample(x - 1, y + 1);
                        float top = Sample(x, y + 1);
                        float topRight = Sample(x + 1, y + 1);
                        float left = Sample(x - 1, y);
                        float right = Sample(x + 1, y);
                        float bottomLeft = Sample(x - 1, y - 1);
                        float bottom = Sample(x, y - 1);
                        float bottomRight = Sample(x + 1, y - 1);

                        float gx = (topRight + 2f * right + bottomRight) - (topLeft + 2f * left + bottomLeft);
                        float gy = (topLeft + 2f * top + topRight) - (bottomLeft + 2f * bottom + bottomRight);

                        Destination[x, y] = Mathf.Sqrt(gx * gx + gy * gy);
                    }
                }
            }

            private float Sample(int x, int y)
            {
                x = Mathf.Clamp(x, 0, Width - 1);
                y = Mathf.Clamp(y, 0, Height - 1);
                return Source[x, y];
            }
        }
    }
}
