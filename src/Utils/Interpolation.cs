/*
 * Bilinear sampling of 2D grids of floats or colours, addressed by normalized coordinates where 0
 * maps to the first column or row and 1 to the last. Each overload scales the coordinates by the
 * last index and takes the corner at the truncated position. It then takes the neighbour one step
 * further, clamped to the last index, and blends the four corner values by the fractional parts.
 * The float-grid overload reads the corners and hands the blending to the scalar overload. The two
 * colour overloads inline the same weighting, one for a 2D array and one for a flat row-major
 * array.
 */
using UnityEngine;

namespace IXNOREN.Utils {
    public static class Interpolation {
        /// <summary>
        /// Performs a bilinear interpolation (A sample of a position between 4 known locations), and returns the value
        /// at the specified uv coordinates.
        /// </summary>
        public static float SampleBilinear(float[,] data, float u, float v) {
            int widthIndex = data.GetLength(0)-1;
            int heightIndex = data.GetLength(1)-1;

            // Scales to grid space; on a grid 5 wide, u = 0.5 gives x = 2, exactly the middle
            // column.
            float x = u * widthIndex;
            float y = v * heightIndex;

            int left  = (int)x;
            int right = left + 1;
            int bottom  = (int)y;
            int top     = bottom + 1;
            // At u = 1 the left index is already the last column, so the neighbour is clamped back
            // onto it; the fractional weight is then 0 and the result is that edge value.
            if(right > widthIndex) right = widthIndex;
            if(top > heightIndex)  top = heightIndex;
            
            float ll = data[left, bottom];
            float ul = data[left, top];
            float lr = data[right, bottom];
            float ur = data[right, top];

            // Passes grid-space x and y rather than u and v, because the scalar overload only uses
            // their fractional parts.
            return SampleBilinear(x, y, ll, lr, ul, ur);
        }

        public static float SampleBilinear(float u, float v, float ll, float lr, float ul, float ur) {
            
            // Only the fractional parts become weights, so callers must pass grid-space
            // coordinates; for example u = 1.5 puts a weight of 0.5 on the right corners and 0.5
            // on the left.
            float u_ratio = u - (int)u;
            float v_ratio = v - (int)v;
            float u_opposite = 1 - u_ratio;
            float v_opposite = 1 - v_ratio;
                
            // The four weights always sum to 1; with both ratios at 0.5 the result is the plain
            // average of the four corners.
            return (u_opposite * v_opposite * ll) +
                   (u_ratio    * v_opposite * lr) +
                   (u_opposite * v_ratio    * ul) +
                   (u_ratio    * v_ratio    * ur);
        }
        /// <summary>
        /// Performs a bilinear interpolation (A sample of a position between 4 known locations), and returns the value
        /// at the specified uv coordinates.
        /// </summary>
        public static Color SampleBilinear(Color[,] pixels, float u, float v) {
            int indexWidth = pixels.GetLength(0)-1;
            int indexHeight = pixels.GetLength(1)-1;

            float x = u * indexWidth;
            float y = v * indexHeight;

            float u_ratio = x - (int)x;
            float v_ratio = y - (int)y;
            
            int minX = (int)x;
            int minY = (int)y;
            int maxX = minX + 1;
            int maxY = minY + 1;
            if(maxX > indexWidth)  maxX = indexWidth;
            if(maxY > indexHeight) maxY = indexHeight;
            
            Color ll = pixels[minX, minY];
            Color ul = pixels[minX, maxY];
            Color lr = pixels[maxX, minY];
            Color ur = pixels[maxX, maxY];

            float u_opposite = 1 - u_ratio;
            float v_opposite = 1 - v_ratio;
                
            // Same weighting as the scalar overload, applied to every channel through Color's
            // float multiplication and addition.
            return (u_opposite * v_opposite * ll) +
                   (u_ratio    * v_opposite * lr) +
                   (u_opposite * v_ratio    * ul) +
                   (u_ratio    * v_ratio    * ur);
        }

        /// <summary>
        /// Performs a bilinear interpolation (A sample of a position between 4 known locations), and returns the value
        /// at the specified uv coordinates.
        /// </summary>
        public static Color SampleBilinear(Color[] pixels, int width, int height, float u, float v) {
            // Width and height describe how the flat array is laid out, and the last index of each
            // drives the scaling and clamping below.
            int widthIndex = width - 1;
            int heightIndex = height - 1;
            
            float x = u * widthIndex;
            float y = v * heightIndex;

            float u_ratio = x - (int)x;
            float v_ratio = y - (int)y;
            
            int x_min = (int)x;
            int y_min = (int)y;
            int x_max = x_min + 1;
            int y_max = y_min + 1;
            if(x_max > widthIndex)   x_max = widthIndex;
            if(y_max > heightIndex) y_max = heightIndex;
            
            // The flat array is read row-major as x + y*width, so it must hold width*height
            // entries in that layout.
            Color ll = pixels[x_min + y_min*width];
            Color ul = pixels[x_min + y_max*width];
            Color lr = pixels[x_max + y_min*width];
            Color ur = pixels[x_max + y_max*width];

            float u_opposite = 1 - u_ratio;
            float v_opposite = 1 - v_ratio;
                
            return (u_opposite * v_opposite * ll) +
                   (u_ratio    * v_opposite * lr) +
                   (u_opposite * v_ratio    * ul) +
                   (u_ratio    * v_ratio    * ur);
        }
    }
}
