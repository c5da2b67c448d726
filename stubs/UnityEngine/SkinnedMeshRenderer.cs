// Stand-in for UnityEngine's SkinnedMeshRenderer: keeps its bones; skins and draws nothing.
namespace UnityEngine
{
    public class SkinnedMeshRenderer : Renderer
    {
        /// <summary>The bones that would skin the mesh, as set.</summary>
        public Transform[] bones { get; set; } = new Transform[0];
    }
}
