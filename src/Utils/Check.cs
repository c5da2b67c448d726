/*
 * Bounds checks for arrays of one, two and three dimensions. Each returns false for a null array
 * instead of throwing, and tests every index against the length of its own dimension.
 */
namespace IXNOREN.Utils
{
    public static class Check
    {
        public static bool IsInBounds<T>(T[] array, int index)
        {
            if (array == null) { return false; }
            return index >= 0 && index < array.Length;
        }

        public static bool IsInBounds<T>(T[,] array, int indexX, int indexY)
        {
            if (array == null) { return false; }
            // indexX is checked against dimension 0 and indexY against dimension 1, matching [x,
            // y] indexing.
            return indexX >= 0 && indexY >= 0 && indexX < array.GetLength(0) && indexY < array.GetLength(1);
        }

        public static bool IsInBounds<T>(T[,,] array, int indexX, int indexY, int indexZ)
        {
            if (array == null) { return false; }
            return indexX >= 0 && indexY >= 0 && indexZ >= 0 && indexX < array.GetLength(0) && indexY < array.GetLength(1) && indexZ < array.GetLength(2);
        }
    }
}
