using UnityEngine;

namespace IXNOREN.UI
{
    /// <summary>
    /// One GUI object under the mouse, with the screen, element and drag-drop parts found on it;
    /// parts the object does not have are null.
    /// </summary>
    public sealed class GuiMouseInfo
    {
        public GameObject GameObject { get; set; }
        public IGuiScreen Screen { get; set; }
        public IGuiElement Element { get; set; }
        public IDragonDrop DragDrop { get; set; }
    }
}
