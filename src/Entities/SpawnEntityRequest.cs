/*
 * A plain data carrier describing one entity to spawn: its id and guid, its transform, its segment
 * cell indices, its in-memory range and a persistence flag. It has no behavior.
 */
using System;
using UnityEngine;
using IXNOREN.Database;
using IXNOREN.Items;
using IXNOREN.Utils;
using IXNOREN.World;
 
namespace IXNOREN.Entities
{
    public sealed class SpawnEntityRequest
    {
        public string EntityId;
        public Guid Guid;
        public WorldSegmentDistance InMemoryRange;
        public Vector3 Position;
        public Quaternion Rotation;
        public Vector3 Scale;
        public int SegmentIndexX;
        public int SegmentIndexZ;
        public bool IsPersistent;
    }
}
