/*
 * Groups naming which drag and drop elements belong together: action bar, inventory, buildables
 * and paper doll.
 */
namespace IXNOREN.UI
{
    public enum DragDropGroup
    {
        None,
        ActionBar,
        Inventory,
        Buildables,
        PaperDoll
    }
}
