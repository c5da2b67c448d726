// Stand-in for UnityEngine's Gizmos: keeps the colour set; draws nothing.
namespace UnityEngine
{
    public static class Gizmos
    {
        /// <summary>The colour the next gizmos would be drawn in.</summary>
        public static Color color { get; set; } = Color.white;

        public static void DrawLine(Vector3 from, Vector3 to)
        {
        }

        public static void DrawSphere(Vector3 center, float radius)
        {
        }

        public static void DrawWireSphere(Vector3 center, float radius)
        {
        }

        public static void DrawCube(Vector3 center, Vector3 size)
        {
        }

        public static void DrawWireCube(Vector3 center, Vector3 size)
        {
        }
    }
}
