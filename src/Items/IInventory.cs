/*
 * Slot-indexed inventory contract: resize, read a slot, add, insert at an index, and remove.
 */
namespace IXNOREN.Items
{
    public interface IInventory
    {
        public void Resize(int size);
        public InventorySlot At(int index);

        public bool Add(Item item);
        public bool Insert(int index, Item item);
        public Item Remove(int index, bool removeDueToDestruction);
    }
}
