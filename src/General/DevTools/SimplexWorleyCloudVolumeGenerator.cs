/*
 * Builds a 3D RGBA texture whose four channels come from four separately configured
 * SimplexWorleyGenerator instances sharing one thread pool. Generate forces every channel to the
 * same cube size and packs the four volumes into one color array. It then uploads that array and
 * hands the texture and an asset path to the editor bridge for saving.
 */
using Sirenix.OdinInspector;
using System.Linq;
using UnityEngine;
using IXNOREN.Utils;

namespace IXNOREN.General.DevTools
{
    public sealed class SimplexWorleyCloudVolumeGenerator : MonoBehaviour
    {
        public int Dimensions = 128;
        public int ThreadsPerDimension = 4;

        private const string AssetPath = "Assets/Resources/Textures/3D";

        public string Name;
        public SimplexWorleyGenerator ChannelR;
        public SimplexWorleyGenerator ChannelG;
        public SimplexWorleyGenerator ChannelB;
        public SimplexWorleyGenerator ChannelA;

        public Texture3D OutputTexture { get; private set; }
        public string OutputPath { get; private set; }

        #region Generator Methods

        private void Generate()
        {
            // Releases the previous output before a new one is built.
            if (OutputTexture != null)
            {
                Destroy(OutputTexture);
                OutputTexture = null;
            }

            // Pool size is ThreadsPerDimension cubed, capped at 64: 4 gives 64, while 5 would give
            // 125 and is clamped to 64.
            ThreadPool threadPool = new(Mathf.Min(64, ThreadsPerDimension * ThreadsPerDimension * ThreadsPerDimension));
            threadPool.Build();

            // All channels share Dimensions so that the four arrays can be read with the same x,
            // y, z.
            ChannelR.Dimensions = Dimensions;
            ChannelG.Dimensions = Dimensions;
            ChannelB.Dimensions = Dimensions;
            ChannelA.Dimensions = Dimensions;

            float[,,] heightmapR = ChannelR.Generate3D(threadPool);
            float[,,] heightmapG = ChannelG.Generate3D(threadPool);
            float[,,] heightmapB = ChannelB.Generate3D(threadPool);
            float[,,] heightmapA = ChannelA.Generate3D(threadPool);

            Color[] colors = new Color[Dimensions * Dimensions * Dimensions];

            for (int z = 0; z < Dimensions; z++)
            {
                for (int y = 0; y < Dimensions; y++)
                {
                    for (int x = 0; x < Dimensions; x++)
                    {
                        // x varies fastest, then y, then z, the layout Texture3D.SetPixels
                        // expects; with 128, (1, 2, 3) maps to 1 + 256 + 49152 = 49409.
                        int index = x + y * Dimensions + z * Dimensions * Dimensions;
                        colors[index].r = heightmapR[x, y, z];
                        colors[index].g = heightmapG[x, y, z];
                        colors[index].b = heightmapB[x, y, z];
                        colors[index].a = heightmapA[x, y, z];
                    }
                }
            }

            // RGBA32 stores 8 bits per channel with no mipmaps, so channel values clamp to 0 to 1.
            OutputTexture = new Texture3D(Dimensions, Dimensions, Dimensions, TextureFormat.RGBA32, false);
            OutputTexture.SetPixels(colors);
            OutputTexture.Apply();

            // Saved under Assets/Resources/Textures/3D, with Name as the file name.
            OutputPath = $"{AssetPath}/{Name}.asset";

            EditorBridge.Get.Events.TriggerSaveTexture3DAsset(OutputTexture, OutputPath);
        }
        #endregion
    }

}
