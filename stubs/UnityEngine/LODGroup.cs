// Stand-in for UnityEngine's LODGroup: switches no level of detail.
namespace UnityEngine
{
    public class LODGroup : Component
    {
        /// <summary>Nothing to recalculate, as no levels are kept.</summary>
        public void RecalculateBounds()
        {
        }
    }
}
