/*
 * Splits Mesh into one child GameObject per submesh, under a holder named after the mesh. Each
 * child has a MeshFilter holding the extracted submesh and, when CreateRenderer is set, a
 * MeshRenderer with no material assigned. Export first destroys the previous holder immediately,
 * so rerunning it replaces the old split instead of stacking copies.
 */
using UnityEngine;
using IXNOREN.Utils;

namespace IXNOREN.General.DevTools {
    public sealed class MeshSplitter : MonoBehaviour {
        public Mesh Mesh;
        public bool CreateRenderer;

        private GameObject SplitHolder;

        private void Export() {
            if (Mesh == null) {
                return;
            }

            if (SplitHolder != null) {
                DestroyImmediate(SplitHolder);
                SplitHolder = null;
            }

            IXNOREN.Logger.Info($"Splitting {Mesh.subMeshCount} meshes ...");

            SplitHolder = new GameObject(Mesh.name);
            SplitHolder.transform.parent = transform;

            for (int i = 0; i < Mesh.subMeshCount; ++i) {
                var sub = MeshExtension.ExtractSubMesh(Mesh, i);
                var go = new GameObject($"{Mesh.name}_Submesh_{i}");
                var filter = go.AddComponent<MeshFilter>();
                filter.mesh = sub;

                if (CreateRenderer) {
                    go.AddComponent<MeshRenderer>();
                }

                go.transform.parent = SplitHolder.transform;
            }
        }
    }
}
