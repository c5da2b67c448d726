/*
 * Holds one entity-instance row as read from the database, with column-named properties that
 * SqlTable.DeserializePartialRows can fill by name. Read-only helpers recombine the split
 * position, rotation and scale columns into Unity types.
 */
using System;
using UnityEngine;
using IXNOREN.Utils;
using IXNOREN.World;

namespace IXNOREN.Database.Models
{
    public class EntityInstance
    {
        public Guid guid { get; set; }
        public string entity_id { get; set; }
        public int world_segment_distance_tid { get; set; }
        public float position_x { get; set; }
        public float position_y { get; set; }
        public float position_z { get; set; }
        public float rotation_x { get; set; }
        public float rotation_y { get; set; }
        public float rotation_z { get; set; }
        public float rotation_w { get; set; }
        public float scale_x { get; set; }
        public float scale_y { get; set; }
        public float scale_z { get; set; }
        public bool is_persistent { get; set; }
        public bool has_spawned { get; set; }
        public string data { get; set; }

        public Vector3 Position => new Vector3(position_x, position_y, position_z);
        /// <summary>
        /// Components are passed straight through in x, y, z, w order, without normalisation.
        /// </summary>
        public Quaternion Rotation => new Quaternion(rotation_x, rotation_y, rotation_z, rotation_w);
        public Vector3 Scale => new Vector3(scale_x, scale_y, scale_z);
        /// <summary>
        /// Casts the stored tid directly, with no offset, unlike GuiView's resource type.
        /// </summary>
        public WorldSegmentDistance InMemoryRange => (WorldSegmentDistance)world_segment_distance_tid;
    }
}
