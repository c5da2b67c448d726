// Stand-in for UnityEngine's Screen: the size of the game's window. There is no window here; the
// size is 1920x1080.
namespace UnityEngine
{
    /// <summary>
    /// The display size the game lays its interface out for.
    /// </summary>
    public static class Screen
    {
        public static int width { get; } = 1920;

        public static int height { get; } = 1080;
    }
}
