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

            for (int y = 0; y < newHeight; y++)
            {
                float sy = Mathf.Clamp((y + 0.5f) * ratioY - 0.5f, 0f, height - 1);
                int y0 = (int)sy;
                int y1 = Mathf.Min(y0 + 1, height - 1);
                float ty = sy - y0;

                for (int x = 0; x < newWidth; x++)
                {
                    float sx = Mathf.Clamp((x + 0.5f) * ratioX - 0.5f, 0f, width - 1);
                    int x0 = (int)sx;
                    int x1 = Mathf.Min(x0 + 1, width - 1);
                    float tx = sx - x0;

                    Color bottom = Color.Lerp(source[y0 * width + x0], source[y0 * width + x1], tx);
                    Color top = Color.Lerp(source[y1 * width + x0], source[y1 * width + x1], tx);
                    result[y * newWidth + x] = Color.Lerp(bottom, top, ty);
                }
            }

            texture.Reinitialize(newWidth, newHeight);
            texture.SetPixels(result);
            texture.Apply();
        }
    }
}
