// Stand-in for UnityEngine's MeshFilter: holds the mesh given to it.
namespace UnityEngine
{
    /// <summary>
    /// mesh hands out this filter's own copy of the shared mesh (made on first use and kept), or a new empty mesh
    /// when it has none, as the engine does; sharedMesh is the shared one.
    /// </summary>
    public sealed class MeshFilter : Component
    {
        private bool OwnsMesh;
        private Mesh SharedMesh;

        public Mesh sharedMesh
        {
            get => SharedMesh;
            set
            {
                SharedMesh = value;
                OwnsMesh = false;
            }
        }

        public Mesh mesh
        {
            get
            {
                if (SharedMesh == null)
                {
                    SharedMesh = new Mesh();
                    OwnsMesh = true;
                }
                else if (!OwnsMesh)
                {
                    SharedMesh = Instantiate(SharedMesh);
                    OwnsMesh = true;
                }
                return SharedMesh;
            }
            set => sharedMesh = value;
        }
    }
}
