/*
 * Implements the spatial grid interface with no storage: tracking calls do nothing, queries return
 * new empty lists, Update reports no cell change at (0, 0), and IsNull lets callers detect this
 * case. The three size properties are never assigned, so they read 0.
 */
using System;
using System.Collections.Generic;

namespace IXNOREN.Utils
{
    public sealed class NullAtomicSpatialGrid : IAtomicSpatialGrid
    {
        public bool IsNull => true;
        public int Dimensions { get; }
        public int CellDimensions { get; }
        public int CellsPerDimension { get; }
        public List<Guid> GetAllInCell(int x, int z) => new List<Guid>();
        public List<(Guid id, float x, float z)> OverlapBox(float originX, float originZ, float dimensionX, float dimensionZ) => new List<(Guid id, float x, float z)>();
        public List<(Guid id, float x, float z)> OverlapCircle(float x, float z, float radius) => new List<(Guid id, float x, float z)>();
        public void Track(Guid guid, float x, float z) { }
        public void Untrack(Guid guid, float x, float z) { }
        public (bool, int, int) Update(Guid guid, int prevGridX, int prevGridZ, float currX, float currZ) => (false, 0, 0);
        public (int x, int z) GetCellIndex(float x, float z) => (0, 0);
    }
}
