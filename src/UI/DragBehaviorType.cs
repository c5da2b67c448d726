/*
 * How dragging moves data: transfer, share, or mixes that depend on the group.
 */
namespace IXNOREN.UI
{
    public enum DragBehaviorType
    {
        None,
        Transfer,
        Share,
        TransferInGroupShareOutOfGroup,
        TransferInGroup,
    }
}
