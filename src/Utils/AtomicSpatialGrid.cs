/*
 * Buckets GUIDs with their X/Z positions into a square grid of cells, so range queries scan only
 * the cells a region touches. Every mapping from a position to a cell goes through GetCellIndex.
 * The grid keeps no lookup from GUID to cell, so callers hold the cell indices that Update returns
 * and pass them back on the next call. OverlapCircle trims the square result of OverlapBox down to
 * the circle.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace IXNOREN.Utils
{
    public sealed class AtomicSpatialGrid : IAtomicSpatialGrid
    {
        private sealed class GridEntry
        {
            public Guid Guid;
            public float X = 0;
            public float Z = 0;
        }

        private sealed class GridCell
        {
            /// <summary>
            /// Unordered: a removal swaps the last entry into the gap.
            /// </summary>
            public List<GridEntry> Entries = new List<GridEntry>();

            /// <summary>
            /// There is no duplicate check, so tracking a GUID twice leaves two entries, and one
            /// Remove clears only the first of them.
            /// </summary>
            public void Add(Guid guid, float x, float z)
            {
                Entries.Add(new GridEntry { Guid = guid, X = x, Z = z });
            }

            public int Find(Guid guid)
            {
                for (var i = 0; i < Entries.Count; ++i)
                {
                    if (Entries[i].Guid == guid) { return i; }
                }
                return -1;
            }

            public bool Remove(Guid guid)
            {
                var indexOf = Find(guid);
                if (indexOf >= 0) { Entries.RemoveUnorderedAt(indexOf); return true; }
                return false;
            }

            public GridEntry Get(Guid guid)
            {
                var indexOf = Find(guid);
                if (indexOf >= 0) { return Entries[indexOf]; }
                return null;
            }
        }

        private GridCell[,] Grid;

        public bool IsNull => false;
        public int Dimensions { get; }
        public int CellDimensions { get; }
        public int CellsPerDimension { get; }

        public AtomicSpatialGrid(int dimensions, int cellsPerDimension)
        {
            Dimensions = dimensions;
            CellsPerDimension = cellsPerDimension;
            // Integer division: 1000 over 3 cells gives 333, so positions from 999 up clamp into
            // the last cell.
            CellDimensions = (int)(dimensions / CellsPerDimension);

            Grid = new GridCell[CellsPerDimension, CellsPerDimension];
            for (var i = 0; i < CellsPerDimension; ++i)
            {
                for (var j = 0; j < CellsPerDimension; ++j)
                {
                    Grid[j, i] = new GridCell();
                }
            }
        }

        public void Track(Guid guid, float x, float z)
        {
            GetCell(x, z).Add(guid, x, z);
        }

        /// <summary>
        /// The position must map to the cell that holds the GUID; otherwise nothing is removed and
        /// no error is raised.
        /// </summary>
        public void Untrack(Guid guid, float x, float z)
        {
            GetCell(x, z).Remove(guid);
        }

        /// <summary>
        /// Out-of-range indices return an empty list, and the result is a new list of the GUIDs
        /// rather than the cell's own storage.
        /// </summary>
        public List<Guid> GetAllInCell(int x, int z)
        {
            if ((x < 0) || (z < 0) || (x >= CellsPerDimension) || (z >= CellsPerDimension)) { return new List<Guid>(); }
            var collection = new List<Guid>(Grid[x, z].Entries.Count);
            for (var i = 0; i < Grid[x, z].Entries.Count; ++i) { collection.Add(Grid[x, z].Entries[i].Guid); }
            return collection;
        }

        /// <summary>
        /// prevGridX and prevGridZ index the grid directly without clamping, so they must come from
        /// an earlier GetCellIndex or Update result. Returns whether the cell changed, plus the
        /// current indices.
        /// </summary>
        public (bool, int, int) Update(Guid guid, int prevGridX, int prevGridZ, float currX, float currZ)
        {
            var updatedCell = false;
            var (currGridX, currGridZ) = GetCellIndex(currX, currZ);
            if ((prevGridX == currGridX) && (prevGridZ == currGridZ))
            {
                var entry = Grid[prevGridX, prevGridZ].Get(guid);
                if (entry != null) { entry.X = currX; entry.Z = currZ; }
            }
            else
            {
                updatedCell = true;
                // The new entry is added even when the old one is missing, so the object stays
                // queryable at its current position.
                if (!Grid[prevGridX, prevGridZ].Remove(guid))
                {
                    Logger.Error($"Failed to remove entity '{guid}' from previous spatial cell ({prevGridX}, {prevGridZ})");
                }
                Grid[currGridX, currGridZ].Add(guid, currX, currZ);
            }
            return (updatedCell, currGridX, currGridZ);
        }

        /// <summary>
        /// An entry is kept when it lies inside [origin, origin + dimension], inclusive, on both
        /// axes. With CellDimensions 100, a box at (150, 150) of size 100 spans cells 1 to 2 on
        /// each axis, so four cells are scanned.
        /// </summary>
        public List<(Guid id, float x, float z)> OverlapBox(float originX, float originZ, float dimensionX, float dimensionZ)
        {
            var collection = new List<(Guid guid, float x, float z)>(32);

            var maxX = (float)(originX + dimensionX);
            var maxZ = (float)(originZ + dimensionZ);

            var (minGridX, minGridZ) = GetCellIndex(originX, originZ);
            var (maxGridX, maxGridZ) = GetCellIndex(maxX, maxZ);

            for (var j = minGridZ; j <= maxGridZ; ++j)
            {
                for (var i = minGridX; i <= maxGridX; ++i)
                {
                    var currentCell = Grid[i, j];
                    for (var n = 0; n < currentCell.Entries.Count; ++n)
                    {
                        var entry = currentCell.Entries[n];
                        if ((entry.X >= originX) && (entry.X <= maxX) && (entry.Z >= originZ) && (entry.Z <= maxZ))
                        {
                            collection.Add((entry.Guid, entry.X, entry.Z));
                        }
                    }
                }
            }

            return collection;
        }

        public List<(Guid id, float x, float z)> OverlapCircle(float x, float z, float radius)
        {
            var radiusSq = radius * radius;
            var collection = OverlapBox(x - radius, z - radius, radius * 2, radius * 2);
            // Walks backwards so RemoveAt doesn't shift entries that are not yet checked; points
            // exactly on the circle stay.
            for (var i = collection.Count - 1; i >= 0; --i)
            {
                if (MathUtils.DistanceSq(x, z, collection[i].x, collection[i].z) > radiusSq) { collection.RemoveAt(i); }
            }
            return collection;
        }

        private GridCell GetCell(float x, float z)
        {
            var (indexX, indexZ) = GetCellIndex(x, z);
            return Grid[indexX, indexZ];
        }

        /// <summary>
        /// Truncates to int, divides by the cell size and clamps, so positions outside the grid
        /// land in edge cells. With CellDimensions 100, x = 250.7 gives 2, x = -50 gives 0 and x =
        /// 5000 gives the last cell.
        /// </summary>
        public (int x, int z) GetCellIndex(float x, float z)
        {
            return ((int)(Mathf.Clamp((int)x / CellDimensions, 0, CellsPerDimension - 1)), (int)(Mathf.Clamp((int)z / CellDimensions, 0, CellsPerDimension - 1)));
        }
    }
}
