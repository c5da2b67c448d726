// Stand-in for UnityEngine's Camera: keeps the values set on it and converts points between the world, the
// viewport and the screen from its transform, field of view (or orthographic size) and pixel size.
// Renders nothing: Render and RenderWithShader do nothing, and no render pipeline event is raised.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// The pixel size is that of the target texture when one is set, else that of the screen.
    /// </summary>
    public sealed class Camera : Behaviour
    {
        private static readonly List<Camera> Cameras = new List<Camera>();

        private Shader ReplacementShader;
        private string ReplacementTag;

        public Camera()
        {
            lock (Cameras)
            {
                Cameras.Add(this);
            }
        }

        /// <summary>The first enabled camera, active in the hierarchy, whose object is tagged "MainCamera"; null when none is.</summary>
        public static Camera main
        {
            get
            {
                lock (Cameras)
                {
                    Cameras.RemoveAll(c => c == null);
                    foreach (Camera camera in Cameras)
                    {
                        if (camera.isActiveAndEnabled && camera.CompareTag("MainCamera"))
                        {
                            return camera;
                        }
                    }
                }
                return null;
            }
        }

        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public RenderTexture targetTexture { get; set; }
        public int cullingMask { get; set; } = -1;
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        public Color backgroundColor { get; set; } = new Color(0.19215687f, 0.3019608f, 0.4745098f, 0f);

        private int PixelWidth => targetTexture != null ? targetTexture.width : Screen.width;
        private int PixelHeight => targetTexture != null ? targetTexture.height : Screen.height;
        private float Aspect => PixelHeight > 0 ? (float)PixelWidth / PixelHeight : 1f;

        /// <summary>Takes the other camera's values, its transform's position and rotation and its object's layer.</summary>
        public void CopyFrom(Camera other)
        {
            fieldOfView = other.fieldOfView;
            nearClipPlane = other.nearClipPlane;
            farClipPlane = other.farClipPlane;
            orthographic = other.orthographic;
            orthographicSize = other.orthographicSize;
            targetTexture = other.targetTexture;
            cullingMask = other.cullingMask;
            clearFlags = other.clearFlags;
            backgroundColor = other.backgroundColor;
            ReplacementShader = other.ReplacementShader;
            ReplacementTag = other.ReplacementTag;
            transform.SetPositionAndRotation(other.transform.position, other.transform.rotation);
            gameObject.layer = other.gameObject.layer;
        }

        /// <summary>Renders nothing.</summary>
        public void Render()
        {
        }

        /// <summary>Renders nothing.</summary>
        public void RenderWithShader(Shader shader, string replacementTag)
        {
        }

        /// <summary>Kept; nothing renders with it.</summary>
        public void SetReplacementShader(Shader shader, string replacementTag)
        {
            ReplacementShader = shader;
            ReplacementTag = replacementTag;
        }

        /// <summary>
        /// A viewport point (x and y from 0 to 1, z the distance in front of the camera) as a world point.
        /// </summary>
        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            float halfHeight = HalfHeightAt(position.z);
            float halfWidth = halfHeight * Aspect;
            var local = new Vector3((position.x - 0.5f) * 2f * halfWidth, (position.y - 0.5f) * 2f * halfHeight, position.z);
            return transform.position + transform.rotation * local;
        }

        /// <summary>
        /// A world point as a screen point: x and y in pixels from the bottom left, z its distance in front of the camera.
        /// </summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float halfHeight = HalfHeightAt(local.z);
            float halfWidth = halfHeight * Aspect;
            float viewportX = local.x / (2f * halfWidth) + 0.5f;
            float viewportY = local.y / (2f * halfHeight) + 0.5f;
            return new Vector3(viewportX * PixelWidth, viewportY * PixelHeight, local.z);
        }

        /// <summary>Half the height of the view at the given distance in front of the camera.</summary>
        private float HalfHeightAt(float distance)
        {
            return orthographic ? orthographicSize : distance * Mathf.Tan(0.5f * fieldOfView * Mathf.Deg2Rad);
        }
    }
}
