/*
 * A single check deciding whether a dragged source may be dropped onto this destination.
 */
namespace IXNOREN.UI
{
    public interface IDropFilter
    {
        public bool IsValidDestination(IDragonDrop source);
    }
}
