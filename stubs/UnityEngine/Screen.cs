// Stand-in for UnityEngine's Screen: the size of the game's window. There is no window here; the
// size is the one given to SetResolution, 1920x1080 until then.
namespace UnityEngine
{
    /// <summary>
    /// The display size the game lays its interface out for.
    /// </summary>
    public static class Screen
    {
        public static int width { get; private set; } = 1920;

        public static int height { get; private set; } = 1080;

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
        }
    }
}
