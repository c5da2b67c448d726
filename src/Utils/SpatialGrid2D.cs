using System;
using System.Collections.Generic;

namespace IXNOREN.Utils
{
    /// <summary>
    /// Buckets items by their (x, z) position into square cells of cellSize over a square area of
    /// dimensions, so circle queries only look at nearby cells. Positions outside the area go to
    /// the nearest edge cell. Queries only read the grid, so several threads can query it at once
    /// once it is filled.
    /// </summary>
    public sealed class SpatialGrid2D<T>
    {
        private readonly int CellSize;
        private readonly int CellsPerDimension;
        private readonly List<(T Item, float X, float Z)>[,] Cells;

        public SpatialGrid2D(int dimensions, int cellSize)
        {
            CellSize = cellSize;
            CellsPerDimension = Math.Max(1, (dimensions + cellSize - 1) / cellSize);
            Cells = new List<(T, float, float)>[CellsPerDimension, CellsPerDimension];
        }

        public void Add(T item, float x, float z)
        {
            int cellX = GetCell(x);
            int cellZ = GetCell(z);
            List<(T, float, float)> cell = Cells[cellX, cellZ] ??= new List<(T, float, float)>();
            cell.Add((item, x, z));
        }

        /// <summary>
        /// The items at most radius away from (x, z), in a new list.
        /// </summary>
        public List<T> GetIntersections(float x, float z, float radius)
        {
            List<T> result = new List<T>();
            float radiusSq = radius * radius;

            int minX = GetCell(x - radius);
            int maxX = GetCell(x + radius);
            int minZ = GetCell(z - radius);
            int maxZ = GetCell(z + radius);

            for (int cellZ = minZ; cellZ <= maxZ; cellZ++)
            {
                for (int cellX = minX; cellX <= maxX; cellX++)
                {
                    List<(T Item, float X, float Z)> cell = Cells[cellX, cellZ];

                    if (cell == null)
                    {
                        continue;
                    }

                    foreach ((T item, float itemX, float itemZ) in cell)
                    {
                        if (MathUtils.DistanceSq(x, z, itemX, itemZ) <= radiusSq)
                        {
                            result.Add(item);
                        }
                    }
                }
            }

            return result;
        }

        private int GetCell(float position)
        {
            return MathUtils.GetCell(position, CellSize, CellsPerDimension);
        }
    }
}
