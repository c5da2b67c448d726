/*
 * A menu button with no behaviour beyond its ButtonController base.
 */
namespace IXNOREN.UI
{
    public sealed class SystemMenuControlsButtonController : ButtonController
    {
    }
}
