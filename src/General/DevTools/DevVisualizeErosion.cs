/*
 * Generates a heightmap from a NoiseVisualizer, optionally runs particle or grid erosion on it,
 * and shows the result as UI textures and as a 3D mesh. Visualize drives the pipeline: generate,
 * erode, then hand the same height array to both views, with IsRunning set for the duration. Each
 * erosion method copies its inspector field group into a fresh eroder and passes the generator's
 * height range and a new System.Random. It then logs the elapsed time. The 3D view replaces the
 * previous mesh under Visualization3D with a grid sampled every XZStep texels.
 */
using System.Diagnostics;
using UnityEngine;
using UnityEngine.UI;
using IXNOREN.Utils;
using IXNOREN.World;

namespace IXNOREN.General.DevTools {
    public sealed class DevVisualizeErosion : IXNORENBehaviour {
        public enum ErosionType { None, Particle, Grid }

        public NoiseVisualizer HeightmapGenerator;

        public bool Visualize2D = true;
        public bool Visualize3D = true;

        public ErosionType Erosion;

        public float MaxHeight = 500f;
        public int XZStep = 4;

        public int ParticleDensity = 500;
        public float ParticleErosionRate = 3f;
        public float ParticleDepositionRate = 1.5f;
        public float ParticleIterationScale = 0.01f;
        public float ParticleSpeed = 1f;
        public float ParticleFriction = 0.7f;
        public int ParticleMaxIterations = 1500;
        public int ParticleResolution = 32;
        public int GridIterations = 100;
        public float GridErosionRate = 0.25f;
        public float GridDepositionRate = 0.001f;
        public float GridPrecipitationRate = 0.0008f;
        public float GridEvaporationRate = 0.0005f;
        public float GridMinHeighDelta = 0.05f;
        public float GridGravity = 30f;
        public float GridSedimentCapacity = 50f;

        private bool IsRunning = false;

        // 2D visualization
        public RawImage UITextureOriginal;
        public RawImage UITextureEroded;
        public RawImage UITextureDelta;

        // 3D visualization
        public GameObject Visualization3D;
        public Material VisualizationMaterial;
        public float MinHeight;

        // Internals

        public float ParticleMinimumY;
        private bool IsParticleErosion => Erosion == ErosionType.Particle; 
        private bool IsGridErosion => Erosion == ErosionType.Grid; 

        private void Visualize() {
            IsRunning = true;

            // Fresh noise gen
            var erodedHeights = HeightmapGenerator.GenerateHeightmap();

            if (erodedHeights != null) {
                // With ErosionType.None this returns null. VisualizeAs2D then skips all textures,
                // while VisualizeAs3D still builds the mesh from the generated heights.
                var erosionResult = PerformErosion(erodedHeights);

                VisualizeAs2D(erodedHeights, erosionResult);
                VisualizeAs3D(erodedHeights);
            }
            else {
                UnityEngine.Debug.LogError("Failed to extract heights from source heightmap.");
            }

            IsRunning = false;
        }

        private ErosionResult PerformErosion(float[,] heights) {
            switch (Erosion) {
                case ErosionType.Particle:
                    return ErodeWithParticleErosion(heights);
                case ErosionType.Grid:
                    return ErodeWithGridErosion(heights);
            }

            // Reached for ErosionType.None or any value outside the enum, meaning no erosion
            // result.
            return null;
        }

        private ErosionResult ErodeWithParticleErosion(float[,] heights) {
            var particleErosion = new ParticleErosion {
                ParticleDensity = ParticleDensity,
                ErosionRate = ParticleErosionRate,
                DepositionRate = ParticleDepositionRate,
                IterationScale = ParticleIterationScale,
                Speed = ParticleSpeed,
                Friction = ParticleFriction,
                MinimumY = ParticleMinimumY,
                MaxIterations = ParticleMaxIterations,
                Resolution = ParticleResolution
            };

            var stopWatch = Stopwatch.StartNew();
            // A new time-seeded System.Random is made per run, and no seed is exposed in the
            // inspector.
            var result = particleErosion.Erode(heights, HeightmapGenerator.MaxHeight, HeightmapGenerator.MinHeight, new System.Random());
            stopWatch.Stop();

            UnityEngine.Debug.Log($"Finished erosion in {stopWatch.ElapsedMilliseconds} ms.");
            return result;
        }

        private ErosionResult ErodeWithGridErosion(float[,] heights) {
            var gridErosion = new GridErosion {
                Iterations = GridIterations,
                ErosionRate = GridErosionRate,
                DepositionRate = GridDepositionRate,
                PrecipitationRate = GridPrecipitationRate,
                EvaporationRate = GridEvaporationRate,
                SedimentCapacity = GridSedimentCapacity,
                MinHeightDelta = GridMinHeighDelta,
                Gravity = GridGravity
            };

            var stopWatch = Stopwatch.StartNew();
            var result = gridErosion.Erode(heights, HeightmapGenerator.MaxHeight, HeightmapGenerator.MinHeight, new System.Random());
            stopWatch.Stop();

            UnityEngine.Debug.Log($"Finished erosion in {stopWatch.ElapsedMilliseconds} ms.");
            return result;
        }

        private void VisualizeAs2D(float[,] erodedHeights, ErosionResult erosionResult) {
            if (!Visualize2D || erosionResult == null) {
                return;
            }

            if (UITextureEroded != null) {
                UITextureEroded.texture = TextureUtils.HeightmapToTexture2D(erodedHeights);
            }

            if (UITextureDelta != null) {
                UITextureDelta.texture = erosionResult.DeltaToTexture(0.35f);
            }
        }

        private void VisualizeAs3D(float[,] erodedHeights) {
            if (!Visualize3D) {
                return;
            }

            // GetComponentInChildren finds only the first MeshRenderer, searching Visualization3D
            // itself and its children, so each run removes one previous "3D" object. Destroy takes
            // effect at the end of the frame, not immediately.
            var currentMesh = Visualization3D.GetComponentInChildren<MeshRenderer>();
            if(currentMesh != null) {
                Destroy(currentMesh.gameObject);
            }

            // Offsetting by half the texture dimension centers the grid, whose local X and Z run
            // from 0 up to TextureDimension, on Visualization3D. Integer division applies, so 513
            // gives an offset of -256.
            var parent = new GameObject("3D") {
                transform = {
                    parent = Visualization3D.transform,
                    position = new(-(HeightmapGenerator.TextureDimension / 2), MinHeight, -(HeightmapGenerator.TextureDimension / 2))
                }
            };

            var meshFilter = parent.AddComponent<MeshFilter>();
            var meshRenderer = parent.AddComponent<MeshRenderer>();

            var stopWatch = Stopwatch.StartNew();
            // The quad indexing below assumes exactly dimension samples per row. That holds when
            // TextureDimension is a multiple of XZStep: 512 with step 4 samples x at 0, 4, ...,
            // 508, which is 128 per row, 16384 vertices and 127 by 127 quads.
            int dimension = HeightmapGenerator.TextureDimension / XZStep;
            // Maps texel coordinates to UVs from 0 to 1; with TextureDimension 512, x 256 gets u
            // 0.5.
            float uvFactor = 1f / HeightmapGenerator.TextureDimension;

            var mesh = new Utils.CustomMesh("VisualizedNoise");
            mesh.InitializeBuffers(dimension * dimension, 3);

            int z = 0;
            while (z < HeightmapGenerator.TextureDimension) {
                int x = 0;
                while (x < HeightmapGenerator.TextureDimension) {
                    // Heights are scaled by this component's MaxHeight and MinHeight, not the
                    // generator's. A sample of 0.5 with MaxHeight 500 and MinHeight 0 gives y 250.
                    float y = erodedHeights[x, z] * MaxHeight + MinHeight;
                    mesh.Vertices.Add(new(x, y, z));
                    mesh.UVs.Add(new(x * uvFactor, z * uvFactor));
                    x += XZStep;
                }

                z += XZStep;
            }

            // Vertices were added with z in the outer loop and x inside, so sample (x1, z1) sits
            // at index z1*dimension + x1. Both loops stop one short because each quad also uses
            // the next row and column.
            for (int z1 = 0; z1 < dimension - 1; z1++) {
                for (int x1 = 0; x1 < dimension - 1; x1++) {
                    // Define the indices for the four corners of the current quad
                    int topLeft = (z1 * dimension) + x1;
                    int topRight = (z1 * dimension) + x1 + 1;
                    int bottomRight = ((z1 + 1) * dimension) + x1 + 1;
                    int bottomLeft = ((z1 + 1) * dimension) + x1;

                    // Define two triangles for this quad, ensuring CCW order
                    mesh.Indices.Add(topLeft);
                    mesh.Indices.Add(bottomLeft);
                    mesh.Indices.Add(topRight);

                    mesh.Indices.Add(bottomLeft);
                    mesh.Indices.Add(bottomRight);
                    mesh.Indices.Add(topRight);
                }
            }

            mesh.Build();

            meshFilter.sharedMesh = mesh.Mesh;
            meshRenderer.material = Instantiate(VisualizationMaterial);
            // The stopwatch is never stopped, so the logged time covers vertex generation,
            // indexing and Build up to this line.
            Logger.Info($"Erosion mesh creation complete in {stopWatch.ElapsedMilliseconds} ms.");
        }
    }
}
