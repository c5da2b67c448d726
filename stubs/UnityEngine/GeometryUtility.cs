// Stand-in for UnityEngine's GeometryUtility: the six planes of a camera's view, from its transform, field of
// view (or orthographic size), aspect and clip planes.
namespace UnityEngine
{
    public static class GeometryUtility
    {
        /// <summary>
        /// Left, right, down, up, near and far, in that order, each with its normal pointing into the view.
        /// </summary>
        public static Plane[] CalculateFrustumPlanes(Camera camera)
        {
            float near = camera.nearClipPlane;
            float far = camera.farClipPlane;
            Vector3 nearBottomLeft = camera.ViewportToWorldPoint(new Vector3(0f, 0f, near));
            Vector3 nearBottomRight = camera.ViewportToWorldPoint(new Vector3(1f, 0f, near));
            Vector3 nearTopLeft = camera.ViewportToWorldPoint(new Vector3(0f, 1f, near));
            Vector3 nearTopRight = camera.ViewportToWorldPoint(new Vector3(1f, 1f, near));
            Vector3 farBottomLeft = camera.ViewportToWorldPoint(new Vector3(0f, 0f, far));
            Vector3 farBottomRight = camera.ViewportToWorldPoint(new Vector3(1f, 0f, far));
            Vector3 farTopLeft = camera.ViewportToWorldPoint(new Vector3(0f, 1f, far));
            Vector3 inside = camera.ViewportToWorldPoint(new Vector3(0.5f, 0.5f, 0.5f * (near + far)));

            return new[]
            {
                InwardPlane(nearBottomLeft, nearTopLeft, farBottomLeft, inside),
                InwardPlane(nearBottomRight, nearTopRight, farBottomRight, inside),
                InwardPlane(nearBottomLeft, nearBottomRight, farBottomLeft, inside),
                InwardPlane(nearTopLeft, nearTopRight, farTopLeft, inside),
                InwardPlane(nearBottomLeft, nearBottomRight, nearTopLeft, inside),
                InwardPlane(farBottomLeft, farBottomRight, farTopLeft, inside)
            };
        }

        /// <summary>The plane through a, b and c whose normal points to the side that inside is on.</summary>
        private static Plane InwardPlane(Vector3 a, Vector3 b, Vector3 c, Vector3 inside)
        {
            Vector3 normal = Vector3.Normalize(Vector3.Cross(b - a, c - a));
            if (Vector3.Dot(normal, inside - a) < 0f)
            {
                normal = -normal;
            }
            return new Plane { normal = normal, distance = -Vector3.Dot(normal, a) };
        }
    }
}
