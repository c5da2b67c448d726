// Stand-in for ALINE's Draw: immediate-mode debug drawing of lines and shapes. Draws nothing here.
using Unity.Mathematics;
using UnityEngine;

namespace Drawing
{
    /// <summary>
    /// Debug drawing calls; each one is accepted and nothing is drawn.
    /// </summary>
    public static class Draw
    {
        /// <summary>
        /// Draws the calls made inside the scope in color; disposing the scope ends it.
        /// </summary>
        public static CommandBuilder.ScopeColor WithColor(Color color)
        {
            return new CommandBuilder.ScopeColor();
        }

        public static void Line(Vector3 a, Vector3 b)
        {
        }

        public static void Line(float3 a, float3 b, Color color)
        {
        }

        public static void Ray(Ray ray, float length)
        {
        }

        public static void Arrow(Vector3 from, Vector3 to)
        {
        }

        public static void Arrow(Vector3 from, Vector3 to, Color color)
        {
        }

        public static void WireSphere(Vector3 position, float radius)
        {
        }

        public static void SphereOutline(float3 center, float radius, Color color)
        {
        }

        public static void WireTriangle(Vector3 a, Vector3 b, Vector3 c)
        {
        }

        public static void WireGrid(float3 center, quaternion rotation, int2 cells, float2 totalSize, Color color)
        {
        }
    }
}
