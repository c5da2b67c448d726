namespace IXNOREN.General.Rendering
{
    /// <summary>
    /// Marks a transparent mesh, such as a water body, whose depth the renderer also writes so that
    /// effects behind it see its surface. The drawing is the renderer's own.
    /// </summary>
    public sealed class TransparentDepthRenderer : IXNORENBehaviour
    {
    }
}
