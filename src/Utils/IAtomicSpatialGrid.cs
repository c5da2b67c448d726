using System;
using System.Collections.Generic;

namespace IXNOREN.Utils
{
    /// <summary>
    /// Responsible for keeping track of entities by position.
    /// </summary>
    public interface IAtomicSpatialGrid
    {
        /// <summary>
        /// Is the spatial grid null?
        /// </summary>
        public bool IsNull { get; }

        /// <summary>
        /// The width and height of the grid.
        /// </summary>
        public int Dimensions { get; }

        /// <summary>
        /// The width and height of each cell within the grid.
        /// </summary>
        public int CellDimensions { get; }
        
        /// <summary>
        /// Captures the number of cells in any given dimension of the grid, from the origin.
        /// </summary>
        public int CellsPerDimension { get; }
        
        /// <summary>
        /// Adds a new guid to the spacial map's track by position dictionary, at a specific position.
        /// </summary>
        /// <param name="guid">The guid to add to the spacial map.</param>
        /// <param name="x">The x position to track the guid at.</param>
        /// <param name="z">The z position to track the guid at.</param>
        public void Track(Guid guid, float x, float z);
        
        /// <summary>
        /// Untracks a guid with the provided position.
        /// </summary>
        /// <param name="guid">The guid to remove from the spacial map.</param>
        /// <param name="x">The x position the guid was being tracked at.</param>
        /// <param name="z">The z position the guid was being tracked at.</param>
        public void Untrack(Guid guid, float x, float z);

        /// <summary>
        /// Gets all the guids in a given cell position.
        /// </summary>
        /// <param name="x">The x cell position to retrieve guids for.</param>
        /// <param name="z">The z cell position to retrieve guids for.</param>
        /// <returns>All guids in the given cell position.</returns>
        public List<Guid> GetAllInCell(int x, int z);

        /// <summary>
        /// Updates the position of a tracked guid, or tracks the guid in a new position.
        /// </summary>
        /// <remarks>
        /// If the guid was tracked at a different position than the provided position, it will untrack the guid at
        /// that position, and retrack it from the new position.
        /// </remarks>
        /// <param name="guid">The guid to update or track.</param>
        /// <param name="prevGridX">The previous grid x position of the guid.</param>
        /// <param name="prevGridZ">The previous grid z position of the guid.</param>
        /// <param name="currX">The current x position of the guid.</param>
        /// <param name="currZ">The current z position of the guid.</param>
        /// <returns>True if the cell location of the entity has changed, false otherwise.</returns>
        public (bool, int, int) Update(Guid guid, int prevGridX, int prevGridZ, float currX, float currZ);

        /// <summary>
        /// Performs an AABB intersection test.
        /// </summary>
        /// <param name="originX">The x origin for the test.</param>
        /// <param name="originZ">The z origin for the test.</param>
        /// <param name="dimensionX">The x dimension of the AABB.</param>
        /// <param name="dimensionZ">The z dimension of the AABB.</param>
        public List<(Guid id, float x, float z)> OverlapBox(float originX, float originZ, float dimensionX, float dimensionZ);

        /// <summary>
        /// Performs an overlap circle intersection test.
        /// </summary>
        public List<(Guid id, float x, float z)> OverlapCircle(float x, float z, float radius);

        /// <summary>
        /// Gets the cell position of a given world space position.
        /// </summary>
        public (int x, int z) GetCellIndex(float x, float z);
    }
}
