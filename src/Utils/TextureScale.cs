using UnityEngine;

namespace IXNOREN.Utils
{
    /// <summary>
    /// Resizes a readable Texture2D in place, keeping its format.
    /// </summary>
    public static class TextureScale
    {
        /// <summary>
        /// Resamples the texture to newWidth x newHeight with bilinear filtering, mapping pixel
        /// centres onto pixel centres, then applies it.
        /// </summary>
        public static void Bilinear(Texture2D texture, int newWidth, int newHeight)
        {
            int width = texture.width;
            int height = texture.height;
            Color[] source = texture.GetPixels();
            Color[] result = new Color[newWidth * newHeight];

            float ratioX = (float)width / newWidth;
            float ratioY = (float)height / newHeight;

            // Interpolation takes 0..1 from the first to the last source pixel, so each pixel
            // centre's source position is divided by the last index.
            for (int y = 0; y < newHeight; y++)
            {
                float v = Mathf.Clamp((y + 0.5f) * ratioY - 0.5f, 0f, height - 1) / Mathf.Max(height - 1, 1);

                for (int x = 0; x < newWidth; x++)
                {
                    float u = Mathf.Clamp((x + 0.5f) * ratioX - 0.5f, 0f, width - 1) / Mathf.Max(width - 1, 1);
                    result[y * newWidth + x] = Interpolation.SampleBilinear(source, width, height, u, v);
                }
            }

            texture.Reinitialize(newWidth, newHeight);
            texture.SetPixels(result);
            texture.Apply();
        }
    }
}
