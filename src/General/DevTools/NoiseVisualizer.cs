/*
 * Inspector-driven preview for a single noise generator, with optional 3D mesh output.
 * GetNoiseGenerator turns NoiseType and the matching settings group into a configured NoiseBase.
 * GenerateHeightmap builds a thread pool and runs pre-generation when the generator needs it. It
 * then fills a square heightmap through NoiseEngine, passes each value through ApplyCutoff, and
 * writes a grayscale texture shown on TargetUiTexture and any tile images. Visualize3D reuses that
 * heightmap to build a grid mesh under Visualization3D. NoiseMixVisualizer calls GetNoiseGenerator
 * and reads TextureDimension, ThreadsPerDimension, SampleStepSize and NoiseType from instances of
 * this class.
 */
using System.Diagnostics;
using UnityEngine;
using UnityEngine.UI;
using IXNOREN.Utils;

namespace IXNOREN.General.DevTools
{
    public class NoiseVisualizer : MonoBehaviour
    {
        ///////////////////////////////////////////////////////////////////////
        // Serialized Editor Fields ///////////////////////////////////////////

        [Header("Rendering")]
        public RawImage TargetUiTexture;
        /// <summary>
        /// Selects which settings group GetNoiseGenerator reads; Unknown, or any value without a
        /// case, yields no generator.
        /// </summary>
        public NoiseImplementation NoiseType;
        /// <summary>
        /// Modifier and ModifierPower are copied onto every generator that GetNoiseGenerator
        /// builds.
        /// </summary>
        public NoiseModifier Modifier;
        public int ModifierPower;
        /// <summary>
        /// Width and height of the heightmap and texture in samples; the diamond-square variants
        /// receive this value plus one.
        /// </summary>
        public int TextureDimension = 512;
        public Vector3 SampleStartOffset = Vector3.zero;
        /// <summary>
        /// Passed as both step arguments to NoiseEngine.Generate, and from a mix to NoiseMixer as a
        /// step modifier.
        /// </summary>
        public float SampleStepSize = 1.0f;
        public int Seed = 1337;
        /// <summary>
        /// Pool size is this value squared, e.g. 2 gives 4 threads.
        /// </summary>
        public int ThreadsPerDimension = 2;

        [Header("Sample Texture Tiling")]
        public bool Tileable;
        /// <summary>
        /// Tileable and TilePeriod are forwarded only to NoiseEngine; the tile images just show the
        /// same rendered texture.
        /// </summary>
        public float TilePeriod = 1.0f;
        /// <summary>
        /// Each assigned tile image is activated and given the rendered texture after a successful
        /// GenerateHeightmap.
        /// </summary>
        public RawImage Tile1;
        public RawImage Tile2;
        public RawImage Tile3;

        [Header("Cutoff")]
        public bool UseCutoffBands;
        /// <summary>
        /// With cutoff enabled, true maps any in-band value to 1 and false keeps the value;
        /// out-of-band values become 0 either way.
        /// </summary>
        public bool Absolute0Or1 = true;
        public Vector2 CutoffBand1 = new Vector2(0.0f, 1.0f);
        /// <summary>
        /// The default (-1, -1) matches only a value of exactly -1, so non-negative noise never
        /// falls in this band.
        /// </summary>
        public Vector2 CutoffBand2 = new Vector2(-1.0f, -1.0f);
        public Vector2 CutoffBand3 = new Vector2(-1.0f, -1.0f);
        public Vector2 CutoffBand4 = new Vector2(-1.0f, -1.0f);

        [Header("3D")]
        public GameObject Visualization3D;
        /// <summary>
        /// Cloned for each mesh build so that SetVector does not change the shared asset.
        /// </summary>
        public Material VisualizationMaterial;
        public float MinHeight;
        /// <summary>
        /// Vertex heights become value * MaxHeight + MinHeight.
        /// </summary>
        public float MaxHeight = 500.0f;
        /// <summary>
        /// Vertex spacing in samples along X and Z; a TextureDimension of 512 with 4 gives 128
        /// vertices per row.
        /// </summary>
        public int XZStep = 4;

        [Header("Simplex")]
        public int SimplexOctaves = 8;
        public float SimplexFrequency = 0.005f;
        public float SimplexLacunarity = 2.0f;
        public float SimplexGain = 0.5f;

        [Header("Gradient")]
        public Vector3 GradientStartPoint = Vector3.zero;
        /// <summary>
        /// Normalized in GetNoiseGenerator, so only its direction matters.
        /// </summary>
        public Vector3 GradientDirection = new Vector3(1.0f, 0.0f, 0.0f);
        public float GradientLength = 512.0f;

        [Header("Value")]
        public Texture2D SampleTexture;
        public TextureNoise.PolynomialType PolynomialType;
        public int ValueNoiseOctaves = 4;
        public float ValueNoiseFrequency = 0.5f;
        public float ValueNoiseLacunarity = 2.0f;
        public float ValueNoiseGain = 0.5f;

        [Header("DiamondSquare")]
        public Texture2D DSSeedTexture;
        public float DSAmplitude;
        public float DSPersistence;

        [Header("DiamondSquareGpu")]
        public Texture2D DSGpuSeedTexture;
        public float DSGpuAmplitude;
        public float DSGpuPersistence;

        [Header("Worley")]
        public int WorleyOctaves = 1;
        public float WorleyFrequency = 0.1f;
        public float WorleyLacunarity = 2.0f;
        public float WorleyGain = 0.5f;
        public bool WorleyInvert = false;

        ///////////////////////////////////////////////////////////////////////
        // Field Accessors ////////////////////////////////////////////////////

        private bool IsSimplex => NoiseType == NoiseImplementation.Simplex;
        private bool IsGradient => NoiseType == NoiseImplementation.Gradient;
        private bool IsTextureNoise => NoiseType == NoiseImplementation.Texture;
        private bool IsDiamondSquareNoise => NoiseType == NoiseImplementation.DiamondSquare;
        private bool IsDiamondSquareGpuNoise => NoiseType == NoiseImplementation.DiamondSquareGpu;
        private bool IsWorleyNoise => NoiseType == NoiseImplementation.Worley;


        /// <summary>
        /// Guards Visualize3D against re-entry; cleared on a null heightmap and at the end of a
        /// build.
        /// </summary>
        private bool IsVisualizing = false;

        #region Visualize

        private bool CanVisualize => NoiseType != NoiseImplementation.Unknown;

        private Texture2D RenderTexture;
        private ThreadPool PrivateThreadPool;


        private void Visualize()
        {
            GenerateHeightmap();
        }

        public float[,] GenerateHeightmap()
        {
            // Rebuilt on every call; if building fails, nothing else runs and the existing texture
            // stays.
            PrivateThreadPool = new(ThreadsPerDimension * ThreadsPerDimension);
            if (!PrivateThreadPool.TryBuild())
            {
                Logger.Error("Failed to create Thread Pool for NoiseVisualizer");
                return null;
            }

            NoiseBase noise = GetNoiseGenerator();
            // A null generator returns before the previous texture is destroyed.
            if (noise == null) { return null; }

            // Releases the previous preview texture before a replacement is generated.
            if (RenderTexture != null)
            {
                Destroy(RenderTexture);
                RenderTexture = null;
            }

            Color[] colors = new Color[TextureDimension * TextureDimension];

            Stopwatch timer = Stopwatch.StartNew();

            // A generator that needs a pre-generation pass runs it first on the same pool; the
            // first timer measures only this step.
            if (noise.RequiresPreGeneration && !noise.Generate(PrivateThreadPool))
            {
                Logger.Error("Noise pre-generation step failed.");
                return null;
            }

            timer.Stop();
            Logger.Info($"Noise pre-generation complete in {timer.ElapsedMilliseconds} ms.");

            timer = Stopwatch.StartNew();

            // The tiling settings go only to NoiseEngine; the generator is not given them.
            NoiseEngine noiseEngine = new(noise)
            {
                Tileable = Tileable,
                TilePeriod = TilePeriod
            };

            float[,] heightmap = Generate(noiseEngine);
            if (heightmap == null)
            {
                Logger.Error("Noise visualization failed. Generated noise is NULL.");
                return null;
            }

            for (int x = 0; x < TextureDimension; x++)
            {
                for (int y = 0; y < TextureDimension; y++)
                {
                    // heightmap[y, x] lands at index y + x * TextureDimension, the pixel in column
                    // y, row x; with 512, x = 1 and y = 2 gives 514.
                    float value = heightmap[y, x];
                    value = ApplyCutoff(value);
                    colors[y + x * TextureDimension] = new Color(value, value, value, 1.0f);
                }
            }

            timer.Stop();
            Logger.Info($"Noise populating complete in {timer.ElapsedMilliseconds} ms.");

            // The default Texture2D format stores 8 bits per channel, so values outside 0 to 1
            // clamp when stored.
            RenderTexture = new Texture2D(TextureDimension, TextureDimension);
            RenderTexture.SetPixels(0, 0, TextureDimension, TextureDimension, colors);
            RenderTexture.Apply();

            TargetUiTexture.texture = RenderTexture;

            // All tiles share this one texture object, so the next call's Destroy of RenderTexture
            // affects them too.
            if (Tile1 != null)
            {
                Tile1.gameObject.SetActive(true);
                Tile1.texture = RenderTexture;
            }
            if (Tile2 != null)
            {
                Tile2.gameObject.SetActive(true);
                Tile2.texture = RenderTexture;
            }
            if (Tile3 != null)
            {
                Tile3.gameObject.SetActive(true);
                Tile3.texture = RenderTexture;
            }

            return heightmap;
        }

        /// <summary>
        /// Bands are inclusive ranges, checked in order 1 to 4, and the first match wins. Example:
        /// with band1 at (0.4, 0.6), a value of 0.5 returns 1 when Absolute0Or1 is set and 0.5
        /// otherwise. A value of 0.7 matches no band and returns 0.
        /// </summary>
        private float ApplyCutoff(float value)
        {
            if (!UseCutoffBands)
            {
                return value;
            }

            if (value >= CutoffBand1.x && value <= CutoffBand1.y)
            {
                return Absolute0Or1 ? 1.0f : value;
            }

            if (value >= CutoffBand2.x && value <= CutoffBand2.y)
            {
                return Absolute0Or1 ? 1.0f : value;
            }

            if (value >= CutoffBand3.x && value <= CutoffBand3.y)
            {
                return Absolute0Or1 ? 1.0f : value;
            }

            if (value >= CutoffBand4.x && value <= CutoffBand4.y)
            {
                return Absolute0Or1 ? 1.0f : value;
            }

            return 0.0f;
        }


        private void Visualize3D()
        {
            // A build already in progress turns this call into a no-op.
            if (IsVisualizing)
            {
                return;
            }

            IsVisualizing = true;

            float[,] heightmap = GenerateHeightmap();
            if (heightmap == null)
            {
                IsVisualizing = false;
                return;
            }

            // Destroys the object holding the first MeshRenderer found on Visualization3D or its
            // children before a new one is made.
            MeshRenderer renderer = Visualization3D.GetComponentInChildren<MeshRenderer>();
            if (renderer != null)
            {
                Destroy(renderer.gameObject);
            }

            // The new child is parented first, then placed at world height MinHeight.
            GameObject obj = new()
            {
                name = "3D",
                transform =
                {
                    parent = Visualization3D.transform,
                    position = new Vector3(0.0f, MinHeight, 0.0f)
                }
            };

            MeshFilter meshFilter = obj.AddComponent<MeshFilter>();
            MeshRenderer meshRenderer = obj.AddComponent<MeshRenderer>();

            Stopwatch timer = Stopwatch.StartNew();

            // Vertices per row and column: 512 / 4 = 128, so the buffers are sized for 128 * 128 =
            // 16384 vertices.
            int stepAmount = TextureDimension / XZStep;
            float uvStep = 1.0f / TextureDimension;
            CustomMesh customMesh = new CustomMesh("VisualizedNoise");
            customMesh.InitializeBuffers(stepAmount * stepAmount, 3);

            for (int y = 0; y < TextureDimension; y += XZStep)
            {
                for (int x = 0; x < TextureDimension; x += XZStep)
                {
                    // Indexed [x, y] here, with x along world X and y along world Z.
                    float height = heightmap[x, y] * MaxHeight + MinHeight;
                    customMesh.Vertices.Add(new Vector3(x, height, y));
                    customMesh.UVs.Add(new Vector2(x * uvStep, y * uvStep));
                }
            }

            // Each of the (stepAmount - 1)^2 grid cells becomes two triangles; 128 vertices per
            // row gives 127 * 127 cells and 96774 indices.
            for (int y = 0; y < stepAmount - 1; y++)
            {
                for (int x = 0; x < stepAmount - 1; x++)
                {
                    // Vertex index is row * stepAmount + column, matching the row-by-row order in
                    // which vertices were added. BL, TL, BR winds clockwise seen from above, the
                    // side Unity renders by default, so the surface faces +Y.
                    int vertBL = y * stepAmount + x;
                    int vertBR = y * stepAmount + x + 1;
                    int vertTR = (y + 1) * stepAmount + x + 1;
                    int vertTL = (y + 1) * stepAmount + x;

                    // Tri 1
                    customMesh.Indices.Add(vertBL);
                    customMesh.Indices.Add(vertTL);
                    customMesh.Indices.Add(vertBR);

                    // Tri 2
                    customMesh.Indices.Add(vertTL);
                    customMesh.Indices.Add(vertTR);
                    customMesh.Indices.Add(vertBR);
                }
            }

            // Called once, after all vertices, UVs and indices are added; its Mesh is then
            // assigned as the shared mesh.
            customMesh.Build();

            meshFilter.sharedMesh = customMesh.Mesh;

            Material mat = Instantiate(VisualizationMaterial);
            // The z component of the shader vector carries TextureDimension; the other components
            // are zero.
            mat.SetVector("_TerrainData", new Vector4(0.0f, 0.0f, TextureDimension, 0.0f));
            meshRenderer.material = mat;

            IsVisualizing = false;

            Logger.Info($"Noise mesh creation complete in {timer.ElapsedMilliseconds} ms.");

            // Also writes the heightmap to a PNG through TextureUtils.
            TextureUtils.DebugSaveGrayscaleToPng(heightmap, "NoiseVisualizer");
        }

        private float[,] Generate(NoiseEngine noiseEngine)
        {
            Logger.Info($"Generating noise using {NoiseType} ...");

            System.DateTime timeBegin = System.DateTime.Now;
            // Samples from (0, 0) with SampleStepSize on both axes into a TextureDimension square.
            float[,] heightmap = noiseEngine.Generate(PrivateThreadPool, ThreadsPerDimension, 0.0f, 0.0f, SampleStepSize, SampleStepSize, TextureDimension);
            System.DateTime timeEnd = System.DateTime.Now;

            Logger.Info($"... Done generating {NoiseType} with {ThreadsPerDimension * ThreadsPerDimension} threads ({(timeEnd - timeBegin).TotalMilliseconds} ms)");
            return heightmap;
        }

        /// <summary>
        /// Each call builds a fresh generator from the current inspector values. The shared Seed,
        /// Modifier and ModifierPower are applied after the switch, so every type gets them.
        /// </summary>
        public NoiseBase GetNoiseGenerator()
        {
            NoiseBase noise = null;
            switch (NoiseType)
            {
                case NoiseImplementation.Simplex:
                    noise = new SimplexNoise()
                    {
                        Octaves = SimplexOctaves,
                        Frequency = SimplexFrequency,
                        Lacunarity = SimplexLacunarity,
                        Gain = SimplexGain
                    };
                    break;
                case NoiseImplementation.Gradient:
                    noise = new GradientNoise()
                    {
                        Direction = GradientDirection.normalized,
                        StartPoint = GradientStartPoint,
                        Length = GradientLength
                    };
                    break;
                case NoiseImplementation.Texture:
                    noise = new TextureNoise()
                    {
                        Texture = SampleTexture,
                        Polynomial = PolynomialType,
                        Octaves = ValueNoiseOctaves,
                        Frequency = ValueNoiseFrequency,
                        Lacunarity = ValueNoiseLacunarity,
                        Gain = ValueNoiseGain
                    };
                    break;
                // HashNoise takes no type-specific settings here.
                case NoiseImplementation.Hash:
                    noise = new HashNoise();
                    break;
                case NoiseImplementation.DiamondSquare:
                    // Diamond-square works on a grid of 2^n + 1 points, so a 512 texture requests
                    // 513.
                    noise = new DiamondSquare()
                    {
                        Dimensions = TextureDimension + 1,
                        Amplitude = DSAmplitude,
                        Persistence = DSPersistence
                    };
                    ((DiamondSquare)noise).SetHeightSeedsFromTexture(DSSeedTexture);
                    break;
                case NoiseImplementation.DiamondSquareGpu:
                    noise = new DiamondSquareGPU()
                    {
                        Dimensions = TextureDimension + 1,
                        Amplitude = DSGpuAmplitude,
                        Persistence = DSGpuPersistence
                    };
                    ((DiamondSquareGPU)noise).SetHeightSeedsFromTexture(DSGpuSeedTexture);
                    break;
                case NoiseImplementation.Worley:
                    noise = new WorleyNoise()
                    {
                        Octaves = WorleyOctaves,
                        Frequency = WorleyFrequency,
                        Lacunarity = WorleyLacunarity,
                        Gain = WorleyGain,
                        Invert = WorleyInvert
                    };
                    break;
            }

            if (noise != null)
            {
                noise.Seed = Seed;
                noise.Modifier = Modifier;
                noise.ModifierPower = ModifierPower;
            }

            return noise;
        }

        #endregion
    }
}
