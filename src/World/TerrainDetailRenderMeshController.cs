/*
 * Creates one renderer object for each valid detail material of every terrain layer of the
 * assigned TerrainSegment, placed at the segment's origin. SetTerrainSegment rebuilds only when
 * the grid index changes. Clear destroys the created objects and resets the index to -1, so any
 * real segment counts as a change. Meshes and materials are not assigned while the objects are
 * created; Activate(true) applies each material and binds it and the segment's high-resolution
 * terrain mesh to the renderers.
 */
using System.Collections.Generic;

namespace IXNOREN.World
{
    public sealed class TerrainDetailRenderMeshController : IXNORENBehaviour
    {
        /// <summary>
        /// Groups the render objects created for one terrain layer id.
        /// </summary>
        private sealed class TerrainLayerDetailRenderMesh
        {
            public string Layer;
            public List<DetailLayerDetailRenderMesh> DetailLayers;
        }

        /// <summary>
        /// One prefab instance with its MeshFilter and MeshRenderer, plus the detail material it
        /// renders.
        /// </summary>
        private sealed class DetailLayerDetailRenderMesh
        {
            public UnityEngine.GameObject GameObject;
            public UnityEngine.MeshFilter Filter;
            public UnityEngine.MeshRenderer Renderer;
            public TerrainDetailMaterial Material;
        }


        public UnityEngine.GameObject RenderMeshPrefab;
        public int TerrainIndexX;
        public int TerrainIndexZ;
        private TerrainSegment Segment { get; set; }
        private List<TerrainLayerDetailRenderMesh> TerrainLayers;

        private void Start()
        {
            // This creates TerrainLayers, so it must run before SetTerrainSegment. A segment
            // assigned before Start would be wiped here.
            Clear();
        }

        public void Activate(bool active)
        {
            gameObject.SetActive(active);
            if (active)
            {
                foreach (var terrainLayer in TerrainLayers)
                {
                    foreach (var detailLayer in terrainLayer.DetailLayers)
                    {
                        // Each activation re-applies the material. Every detail object shares the
                        // segment's high-resolution mesh.
                        detailLayer.Material.Apply();
                        detailLayer.Filter.sharedMesh = Segment.TerrainMesh.HighResolutionFilter.sharedMesh;
                        detailLayer.Renderer.sharedMaterial = detailLayer.Material.MaterialInstance;
                    }
                }
            }
        }

        public void Clear()
        {
            TerrainIndexX = -1;
            TerrainIndexZ = -1;
            if (TerrainLayers != null)
            {
                foreach (var terrainLayer in TerrainLayers)
                {
                    foreach (var detailLayer in terrainLayer.DetailLayers)
                    {
                        // Only objects this controller instantiated are destroyed. The
                        // TerrainDetailMaterial objects are not disposed here.
                        Destroy(detailLayer.GameObject);
                    }
                    terrainLayer.DetailLayers.Clear();
                }
            }
            Segment = null;
            TerrainLayers = new List<TerrainLayerDetailRenderMesh>();
        }

        public void SetTerrainSegment(TerrainSegment segment)
        {
            if (segment == null)
            {
                Clear();
                return;
            }

            // Matching grid indices skip the rebuild even if a different TerrainSegment object is
            // passed. For example, a second segment at (2, 5) keeps the existing objects.
            if (segment.TerrainGridIndexX == TerrainIndexX && segment.TerrainGridIndexZ == TerrainIndexZ)
            {
                return;
            }

            Clear();
            TerrainIndexX = segment.TerrainGridIndexX;
            TerrainIndexZ = segment.TerrainGridIndexZ;
            Segment = segment;
            PopulateTerrainLayers();
        }

        private void PopulateTerrainLayers()
        {
            var terrainLayers = Segment.TerrainLayers.GetAllLayers();
            var dimensions = Segment.Parent.TerrainSegmentDimensions;
            foreach (var terrainLayer in terrainLayers)
            {
                var layer = new TerrainLayerDetailRenderMesh
                {
                    Layer = terrainLayer.Id,
                    DetailLayers = new List<DetailLayerDetailRenderMesh>()
                };

                foreach (var detailLayer in terrainLayer.DetailMaterials)
                {
                    // Null materials and materials without a descriptor get no render object.
                    if (detailLayer?.Descriptor == null)
                    {
                        continue;
                    }
                    
                    var detailLayerObj = new DetailLayerDetailRenderMesh();
                    detailLayerObj.GameObject = Instantiate(RenderMeshPrefab, transform);
                    // For example, size 64, grid index (2, 5) and MinHeight 10 place the object at
                    // (128, 10, 320).
                    detailLayerObj.GameObject.transform.position = new UnityEngine.Vector3(dimensions * Segment.TerrainGridIndexX, Segment.MinHeight, dimensions * Segment.TerrainGridIndexZ);
                    // Objects are named by layer id, so several detail objects of one layer share
                    // the same name.
                    detailLayerObj.GameObject.name = terrainLayer.Id;
                    detailLayerObj.Filter = detailLayerObj.GameObject.GetComponent<UnityEngine.MeshFilter>();
                    detailLayerObj.Renderer = detailLayerObj.GameObject.GetComponent<UnityEngine.MeshRenderer>();
                    detailLayerObj.Material = detailLayer;
                    layer.DetailLayers.Add(detailLayerObj);
                }

                TerrainLayers.Add(layer);
            }
        }
    }
}
