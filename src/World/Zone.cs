/*
 * Represents a named rectangle of the world in the XZ plane, inclusive at its origin and exclusive
 * at origin plus dimensions. Its Bounds span the terrain's full height range. Region queries turn
 * the rectangle into a block of segments by integer division and ask the parent world's region
 * map. Saving and loading copy the five rectangle fields, and loading rebuilds the bounds, since
 * Bounds itself is not stored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using IXNOREN.SaveLoad;
using IXNOREN.Utils;

namespace IXNOREN.World
{
    public sealed class Zone : ISaveable<ZoneSection>
    {
        public ZoneMap Parent { get; private set; }
        public string Id { get; private set; }
        public int OriginX { get; private set; }
        public int OriginZ { get; private set; }
        public int DimensionsX { get; private set; }
        public int DimensionsZ { get; private set; }

        public Bounds Bounds { get; private set; }
        private List<string> Regions { get; set; }

        public Zone(ZoneMap parent, string id, int originX, int originZ, int dimensionsX, int dimensionsZ)
        {
            this.Parent = parent;
            this.Id = id;
            this.OriginX = originX;
            this.OriginZ = originZ;
            this.DimensionsX = dimensionsX;
            this.DimensionsZ = dimensionsZ;

            this.CalculateBounds();
        }

        /// <summary>
        /// Leaves the id, the rectangle and Bounds at their defaults; OnLoad fills them in.
        /// </summary>
        public Zone(ZoneMap parent)
        {
            this.Parent = parent;
        }

        private void CalculateBounds()
        {
            // Reads the terrain height limits through the parent map's world, so both must be set
            // when this runs.
            Bounds = MathUtils.CreateBounds(OriginX, OriginX + DimensionsX,
                                            Parent.Parent.Terrain.MinHeight, Parent.Parent.Terrain.MaxHeight,
                                            OriginZ, OriginZ + DimensionsZ);
        }

        /// <summary>
        /// Check whether a particular region exists within this zone's region blocks.
        /// </summary>
        /// <param name="regionId">The id for the region to check.</param>
        /// <returns>Whether the field region exists within this zone's coords.</returns>
        public bool HasRegion(string regionId)
        {
            // NOTE: This is a rough calculation, because zones only have dims in world space Vec2, not in segment coords.
            int x = OriginX / Parent.Parent.SegmentDimensions;
            int z = OriginZ / Parent.Parent.SegmentDimensions;
            // A zone narrower than one segment still covers one: OriginX 100 and DimensionsX 50
            // with 64-unit segments give column 1 and width 1.
            int width = Math.Max(1, DimensionsX / Parent.Parent.SegmentDimensions);
            int height = Math.Max(1, DimensionsZ / Parent.Parent.SegmentDimensions);

            return Parent.Parent.RegionMap.IsRegionInSegmentBlock(regionId, x, z, width, height);
        }

        public List<string> GetAllRegions()
        {
            // Uses the same segment block as HasRegion; the region map lists the ids found there.
            int x = OriginX / Parent.Parent.SegmentDimensions;
            int z = OriginZ / Parent.Parent.SegmentDimensions;
            int width = Math.Max(1, DimensionsX / Parent.Parent.SegmentDimensions);
            int height = Math.Max(1, DimensionsZ / Parent.Parent.SegmentDimensions);

            return Parent.Parent.RegionMap.GetRegionIdsInSegmentBlock(x, z, width, height);
        }

        public bool IsPointInZone(float x, float z)
        {
            // Far edges are exclusive: a zone at origin 0 with size 10 contains 9.9 but not 10.
            return x >= OriginX && x < OriginX + DimensionsX &&
                   z >= OriginZ && z < OriginZ + DimensionsZ;
        }

        public void OnSave(ZoneSection saveSection, int slot, string sceneId, SaveAction saveAction)
        {
            saveSection.Id = this.Id;
            saveSection.OriginX = this.OriginX;
            saveSection.OriginZ = this.OriginZ;
            saveSection.DimensionsX = this.DimensionsX;
            saveSection.DimensionsZ = this.DimensionsZ;
        }

        public void OnLoad(ZoneSection saveSection, int slot, string sceneId)
        {
            this.Id = saveSection.Id;
            this.OriginX = saveSection.OriginX;
            this.OriginZ = saveSection.OriginZ;
            this.DimensionsX = saveSection.DimensionsX;
            this.DimensionsZ = saveSection.DimensionsZ;
            // Bounds depend on the loaded rectangle, so they are rebuilt after the fields are set.
            CalculateBounds();
        }
    }
}
