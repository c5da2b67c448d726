/*
 * Icon button holding a TextMeshPro text reference, with no extra behavior.
 */
using TMPro;

namespace IXNOREN.UI
{
    public sealed class GuiIconTextButton : GuiIconButton
    {
        public TextMeshProUGUI TextElement;
    }
}
