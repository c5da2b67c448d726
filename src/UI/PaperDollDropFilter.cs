using IXNOREN.Items;

namespace IXNOREN.UI
{
    /// <summary>
    /// Lets only items made for one paper doll slot be dropped on that slot's button.
    /// </summary>
    public sealed class PaperDollDropFilter : IDropFilter
    {
        public PaperDollSlotType SlotType { get; }

        public PaperDollDropFilter(PaperDollSlotType slotType)
        {
            SlotType = slotType;
        }

        /// <summary>
        /// The source must show an item whose descriptor equips to this slot.
        /// </summary>
        public bool IsValidDestination(IDragonDrop source)
        {
            if (source is not IGuiWatcher watcher || watcher.GuiView?.Resource is not ItemGuiResource itemResource)
            {
                return false;
            }

            return itemResource.Item?.Descriptor != null && itemResource.Item.Descriptor.EquipSlot == SlotType;
        }
    }
}
