// Stand-in for UnityEngine's Random: the game names it (in using aliases) but calls none of its members.
namespace UnityEngine
{
    /// <summary>
    /// The engine's shared random number generator.
    /// </summary>
    public static class Random
    {
    }
}
