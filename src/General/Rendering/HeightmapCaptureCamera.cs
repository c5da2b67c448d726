/*
 * Renders terrain segments from straight above into float textures using a replacement shader. The
 * constructor builds one disabled orthographic camera that sees only layer 10. Capture moves that
 * camera over a segment and temporarily puts the segment's GameObject on that layer, under the
 * camera, active and with a capture material. It then renders once by hand, restores the object
 * and copies the result into a new Texture2D.
 */
namespace IXNOREN.General.Rendering
{
    using UnityEngine;
    using UnityEngine.Rendering;
    using IXNOREN.Utils;
    using IXNOREN.World;

    public sealed class HeightmapCaptureCamera
    {
        private const string HeightmapCaptureShaderName = "IXNOREN/Replacement/HeightmapCapture";
        private const string HeightmapCaptureTag = "HeightmapCapture";

        private Shader CaptureShader;

        private GameObject CaptureGameObject;
        private Camera CaptureCamera;

        public HeightmapCaptureCamera(TerrainGrid terrain)
        {
            this.CaptureShader = Shader.Find(HeightmapCaptureShaderName);
            // A missing shader is only logged; construction continues with a null capture shader.
            if (this.CaptureShader == null) Logger.Error($"Failed to locate Heightmap Capture Shader '{HeightmapCaptureShaderName}'");

            this.CaptureGameObject = new GameObject("Heightmap Capture Camera");
            // A 90° pitch points the camera straight down, so the image axes are world X and Z.
            this.CaptureGameObject.transform.rotation = Quaternion.Euler(90f, 0, 0f);
            this.CaptureCamera = this.CaptureGameObject.AddComponent<Camera>();
            this.CaptureCamera.orthographic = true;
            // orthographicSize is half the viewed height, so half the segment dimension frames
            // exactly one segment.
            this.CaptureCamera.orthographicSize = terrain.TerrainSegmentDimensions / 2;

            this.CaptureCamera.nearClipPlane = 0;
            // For a grid spanning heights 0 to 100 the far plane is 102, so a camera at y 101
            // still sees down to y −1.
            this.CaptureCamera.farClipPlane = terrain.MaxHeight - terrain.MinHeight + 2;
            this.CaptureCamera.cullingMask = LayerMasks.Only(10);
            this.CaptureCamera.clearFlags = CameraClearFlags.SolidColor;
            this.CaptureCamera.backgroundColor = Color.black;
            // The camera is disabled so it never renders on its own; Capture drives it with an
            // explicit Render call.
            this.CaptureCamera.enabled = false;
            this.CaptureCamera.SetReplacementShader(this.CaptureShader, HeightmapCaptureTag);
        }

        public Texture2D Capture(TerrainSegment terrain)
        {
            // The heightmap has two texels per unit, so a segment with Dimensions 64 gives a
            // 128×128 texture.
            var textureScaleMultplier = 2;
            var terrainSegmentHeightmap = new Texture2D(terrain.Dimensions * textureScaleMultplier, terrain.Dimensions * textureScaleMultplier, TextureFormat.RGBAFloat, false);
            var captureTempTexture = RenderTexture.GetTemporary(terrain.Dimensions * textureScaleMultplier, terrain.Dimensions * textureScaleMultplier, 0, RenderTextureFormat.ARGBFloat);

            var halfDimensions = terrain.Dimensions / 2;
            // Centers the camera over the segment in world XZ: grid index 3 with Dimensions 64
            // gives x = 3×64 + 32 = 224.
            this.CaptureCamera.transform.position = new Vector3(terrain.TerrainGridIndexX * terrain.Dimensions + halfDimensions, terrain.MaxHeight + 1, terrain.TerrainGridIndexZ * terrain.Dimensions + halfDimensions);
            this.CaptureCamera.targetTexture = captureTempTexture;

            // Update the TerrainMesh to be a child of the CaptureCamera. This makes it move with it correctly
            var previousParent = terrain.TerrainGameObject.transform.parent;
            // State is saved before anything changes, so the segment is returned exactly as it was
            // found once rendering ends.
            var previousState = terrain.TerrainGameObject.activeSelf;
            var previousLayer = terrain.TerrainGameObject.layer;
            var previousMaterial = terrain.TerrainMesh.HighResolutionRenderer.material;

            terrain.TerrainGameObject.transform.parent = this.CaptureCamera.transform;
            terrain.TerrainGameObject.SetActive(true);
            terrain.TerrainGameObject.layer = 10;
            // A new capture material is created on each call.
            terrain.TerrainMesh.HighResolutionRenderer.material = new Material(this.CaptureShader);

            this.CaptureCamera.Render();

            // Restore the TerrainMesh
            terrain.TerrainMesh.HighResolutionRenderer.material = previousMaterial;
            terrain.TerrainGameObject.layer = previousLayer;
            terrain.TerrainGameObject.transform.parent = previousParent;
            terrain.TerrainGameObject.SetActive(previousState);

            // The copy has to happen before the temporary render texture is released.
            TextureUtils.Copy(captureTempTexture, terrainSegmentHeightmap);
            // Clamp keeps sampling at the edges from wrapping around to the opposite side of the
            // segment.
            terrainSegmentHeightmap.wrapMode = TextureWrapMode.Clamp;
            RenderTexture.ReleaseTemporary(captureTempTexture);

            return terrainSegmentHeightmap;
        }
    }
}
