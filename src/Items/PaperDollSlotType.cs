/*
 * Paper doll slots: left and right hands, chest and legs.
 */
namespace IXNOREN.Items
{
    public enum PaperDollSlotType
    {
        None,
        HeldLeft,
        HeldRight,
        Chest,
        Legs
    }
}
