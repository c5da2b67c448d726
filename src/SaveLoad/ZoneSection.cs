/*
 * One zone: its id, its origin and size on X and Z, and the region id strings it lists.
 */
using System.Collections.Generic;
using UnityEngine;

namespace IXNOREN.SaveLoad
{
    public sealed class ZoneSection : ISaveSection
    {
        public string Id;
        public int OriginX;
        public int OriginZ;
        public int DimensionsX;
        public int DimensionsZ;

        public List<string> Regions;
    }
}
