// Stand-in for UnityEngine's Collider: keeps enabled and the trigger flag, and gives its world bounds and closest
// point from its shape and transform. Collides with nothing: nothing is simulated, and a ray cast against it
// finds nothing, as every physics query here does.
namespace UnityEngine
{
    /// <summary>
    /// The kinds give their shape as a box in the transform's space (LocalBounds); the world bounds are that box
    /// carried through the transform.
    /// </summary>
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }

        /// <summary>The world-space box around the collider.</summary>
        public virtual Bounds bounds => Renderer.ToWorldBounds(transform, LocalBounds());

        /// <summary>
        /// The point of the collider nearest to position (position itself when inside); here the nearest point of
        /// its bounds, which kinds with an exact answer replace.
        /// </summary>
        public virtual Vector3 ClosestPoint(Vector3 position)
        {
            return bounds.ClosestPoint(position);
        }

        /// <summary>Finds nothing.</summary>
        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default;
            return false;
        }

        /// <summary>The shape as a box in the transform's space: an empty box at its origin for a collider of no known shape.</summary>
        protected virtual Bounds LocalBounds()
        {
            return new Bounds(Vector3.zero, Vector3.zero);
        }
    }
}
