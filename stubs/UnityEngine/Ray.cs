// Stand-in for UnityEngine's Ray: a half-line from an origin along a unit direction.
namespace UnityEngine
{
    /// <summary>
    /// An origin and a direction; the direction is always normalized.
    /// </summary>
    public struct Ray
    {
        internal Vector3 Origin;
        internal Vector3 Direction;

        public Ray(Vector3 origin, Vector3 direction)
        {
            Origin = origin;
            Direction = direction.normalized;
        }

        public override string ToString() => "Origin: " + Origin + ", Dir: " + Direction;
    }
}
