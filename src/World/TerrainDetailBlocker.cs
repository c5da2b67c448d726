/*
 * Holds a blocked bounds region together with a new Guid per instance, so blockers with identical
 * bounds can still be told apart.
 */
namespace IXNOREN.World
{
    public sealed class TerrainDetailBlocker
    {
        public UnityEngine.Bounds BlockedBounds { get; private set; }
        public System.Guid Guid { get; }

        public TerrainDetailBlocker(UnityEngine.Bounds bounds)
        {
            Guid = System.Guid.NewGuid();
            BlockedBounds = bounds;
        }
    }
}
