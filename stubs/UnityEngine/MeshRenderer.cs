// Stand-in for UnityEngine's MeshRenderer: a Renderer whose bounds are those of the mesh of the MeshFilter beside it.
// Draws nothing.
namespace UnityEngine
{
    public class MeshRenderer : Renderer
    {
        protected override Bounds LocalBounds()
        {
            Mesh mesh = GetComponent<MeshFilter>()?.sharedMesh;
            return mesh != null ? mesh.bounds : base.LocalBounds();
        }
    }
}
