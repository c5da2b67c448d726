// Stand-in for UnityEngine's Ray: a half-line from an origin along a unit direction.
namespace UnityEngine
{
    /// <summary>
    /// An origin and a direction; the direction is always normalized.
    /// </summary>
    public struct Ray
    {
        private Vector3 Origin;
        private Vector3 Direction;

        public Ray(Vector3 origin, Vector3 direction)
        {
            Origin = origin;
            Direction = direction.normalized;
        }

        public Vector3 origin
        {
            get => Origin;
            set => Origin = value;
        }

        public Vector3 direction
        {
            get => Direction;
            set => Direction = value.normalized;
        }

        /// <summary>The point distance units along the ray.</summary>
        public Vector3 GetPoint(float distance) => Origin + Direction * distance;

        public override string ToString() => "Origin: " + Origin + ", Dir: " + Direction;
    }
}
