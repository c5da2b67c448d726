/*
 * Holds one item-instance row, with properties named after columns so SqlTable can fill them by
 * reflection. Helpers rebuild the equipment slot enum and the Unity position and rotation from the
 * flat columns.
 */
using System;
using UnityEngine;
using IXNOREN.Items;

namespace IXNOREN.Database.Models
{
    /// <summary>
    /// Database model for instance items (EG: Item instance in databse)
    /// </summary>
    public sealed class ItemInstance
    {
        public string item_id { get; set; }
        public Guid guid { get; set; }
        public Guid entity_guid { get; set; }
        public int inventory_slot_index { get; set; }
        public int equipment_slot_tid { get; set; }
        public int stacks_count { get; set; }
        public float position_x { get; set; }
        public float position_y { get; set; }
        public float position_z { get; set; }
        public float rotation_x { get; set; }
        public float rotation_y { get; set; }
        public float rotation_z { get; set; }
        public float rotation_w { get; set; }
        public bool should_sparkle { get; set; }

        /// <summary>
        /// Casts the tid directly to the enum, without the minus-one offset that GuiView applies.
        /// </summary>
        public PaperDollSlotType EquipmentSlot => (PaperDollSlotType)equipment_slot_tid;
        public Vector3 Position => new Vector3(position_x, position_y, position_z);
        public Quaternion Rotation => new Quaternion(rotation_x, rotation_y, rotation_z, rotation_w);
        /// <summary>
        /// Simply exposes should_sparkle under a property name.
        /// </summary>
        public bool ShouldSparkle => should_sparkle;
    }
}
