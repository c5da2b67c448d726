// Stand-in for UnityEngine's MeshCollider: keeps its mesh and the convex flag; its bounds are the mesh's.
// Collides with nothing.
namespace UnityEngine
{
    public class MeshCollider : Collider
    {
        public Mesh sharedMesh { get; set; }
        public bool convex { get; set; }

        protected override Bounds LocalBounds()
        {
            return sharedMesh != null ? sharedMesh.bounds : base.LocalBounds();
        }
    }
}
