/*
 * Whether an element accepts drops: None or Allowed.
 */
namespace IXNOREN.UI
{
    public enum DropBehaviorType
    {
        None,
        Allowed
    }
}
