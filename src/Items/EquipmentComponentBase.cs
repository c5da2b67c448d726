/*
 * Base for equipment parts that carry an owner entity id and an item.
 */
using System;

namespace IXNOREN.Items
{
    public abstract class EquipmentComponentBase : IXNORENBehaviour
    {
        public Guid EntityId { get; set; }
        
        public Item Item { get; set; }
    }
}
