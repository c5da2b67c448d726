namespace IXNOREN.UI
{
    /// <summary>
    /// Marks a GUI element that GuiManager reports as under the mouse, such as an icon button.
    /// </summary>
    public interface IGuiElement
    {
    }
}
