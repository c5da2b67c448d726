using System.Collections.Generic;

namespace IXNOREN.General.Rendering.RenderFeature
{
    /// <summary>
    /// Holds the objects the renderer outlines in its outline pass. The drawing is the renderer's
    /// own; this keeps the register of outlined objects.
    /// </summary>
    public static class OutlinePass
    {
        private static readonly List<OutlineRenderer> OutlineRenderers = new List<OutlineRenderer>();

        public static void AddOutlineRenderer(OutlineRenderer item)
        {
            OutlineRenderers.Add(item);
        }

        public static void RemoveOutlineRenderer(OutlineRenderer item)
        {
            OutlineRenderers.Remove(item);
        }
    }
}
