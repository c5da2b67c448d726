using System.Collections.Generic;
using UnityEngine;

namespace IXNOREN.Utils
{
    /// <summary>
    /// Debug shapes that code outside OnDrawGizmos can ask for. Each shape has a key: asking again
    /// with the same key replaces it, so a check run every frame shows one marker. A shape is drawn
    /// by OnDrawGizmos until its duration has passed. Get creates the one instance on a new
    /// GameObject when there is none.
    /// </summary>
    public sealed class GizmoUtils : MonoBehaviour
    {
        private static GizmoUtils Instance;

        private readonly Dictionary<string, GizmoSphere> Spheres = new Dictionary<string, GizmoSphere>();

        public static GizmoUtils Get()
        {
            if (Instance == null)
            {
                Instance = new GameObject(nameof(GizmoUtils)).AddComponent<GizmoUtils>();
            }

            return Instance;
        }

        /// <summary>
        /// A solid sphere of radius at position, shown for duration seconds.
        /// </summary>
        public void DrawSphere(string key, Vector3 position, Color color, float radius, float duration)
        {
            Spheres[key] = new GizmoSphere
            {
                Position = position,
                Color = color,
                Radius = radius,
                ExpiresAt = Time.time + duration
            };
        }

        private void OnDrawGizmos()
        {
            List<string> expired = null;

            foreach (KeyValuePair<string, GizmoSphere> entry in Spheres)
            {
                if (entry.Value.ExpiresAt < Time.time)
                {
                    (expired ??= new List<string>()).Add(entry.Key);
                    continue;
                }

                Gizmos.color = entry.Value.Color;
                Gizmos.DrawSphere(entry.Value.Position, entry.Value.Radius);
            }

            if (expired != null)
            {
                foreach (string key in expired)
                {
                    Spheres.Remove(key);
                }
            }
        }

        private struct GizmoSphere
        {
            public Vector3 Position;
            public Color Color;
            public float Radius;
            public float ExpiresAt;
        }
    }
}
