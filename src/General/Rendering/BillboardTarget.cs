/*
 * Captures a GameObject's renderers for billboard generation and turns per-view captures into
 * atlases and a crossed-quad mesh. The constructor records every child renderer, including
 * inactive ones, and flattens their materials into one list. Apply swaps all slots to a single
 * material, and Restore writes the recorded list back by walking the renderers in the same order.
 * Captures are stored per BillboardCaptureState through Add. BuildAlbedoAtlas and BuildNormalAtlas
 * then pack four views into a 2×2 atlas whose quadrants match the UVs that BuildMesh assigns.
 * Restore depends on each renderer keeping the material count it had at construction.
 */
namespace IXNOREN.General.Rendering
{
    using System.Collections.Generic;
    using System.Linq;
    using UnityEngine;
    using IXNOREN.Utils;

    public sealed class BillboardTarget
    {
        /// <summary>
        /// Holds one texture per capture state; calling Add again with the same state replaces the
        /// earlier texture.
        /// </summary>
        private Dictionary<BillboardCaptureState, Texture2D> Captures { get; } = new();

        public GameObject Target { get; }

        public Bounds Bounds { get; }

        public List<Renderer> Renderers { get; }

        public List<Material> Materials { get; }

        public BillboardTarget(GameObject target)
        {
            Target = target;
            // If GetEntireRenderBounds returns null, Bounds falls back to a zero-size default, and
            // BuildMesh then produces degenerate quads.
            Bounds = target.GetEntireRenderBounds().GetValueOrDefault();
            Renderers = target.GetComponentsInChildren<Renderer>(true).ToList();
            // Materials is one flat list in renderer order: renderers with 2 and 3 slots fill
            // indices 0–1 and 2–4, which is the order Restore reads back.
            Materials = new List<Material>(capacity: Renderers.Count);

            foreach (var renderer in Renderers)
            {
                for (var i = 0; i < renderer.materials.Length; i++)
                {
                    Materials.Add(renderer.materials[i]);
                }
            }
        }

        /// <summary>
        /// Every slot of every renderer gets the same material, while the earlier materials stay in
        /// Materials for Restore.
        /// </summary>
        public void Apply(Material material)
        {
            foreach (var renderer in Renderers)
            {
                var mats = renderer.materials;
                for (var i = 0; i < renderer.materials.Length; i++)
                {
                    mats[i] = material;
                }
                renderer.materials = mats;
            }
        }

        public void Restore()
        {
            // index runs across all renderers, so it must advance exactly as the constructor's
            // loop did, or slots receive another renderer's material.
            var index = 0;

            foreach (var renderer in Renderers)
            {
                var mats = renderer.materials;
                for (var i = 0; i < renderer.materials.Length; i++)
                {
                    mats[i] = Materials[index];
                    index++;
                }
                renderer.materials = mats;
            }
        }

        public void Add(Texture2D texture, BillboardCaptureState state) 
        {
            Captures[state] = texture;
        }

        public (Texture2D Albedo, Texture2D CutOff) BuildAlbedoAtlas()
        {
            // An empty capture set yields nulls. If any captures are present, all four albedo
            // states must have been added, or the dictionary lookup throws.
            if (Captures.Count == 0) return (null, null);

            // All views are assumed to share the front capture's size; 256×256 captures give a
            // 512×512 atlas.
            var width = Captures[BillboardCaptureState.AlbedoFront].width;
            var height = Captures[BillboardCaptureState.AlbedoFront].height;
            var atlas = new Texture2D(width * 2, height * 2, TextureFormat.RGBA32, false);

            var cutOff = new Texture2D(width * 2, height * 2, TextureFormat.RGBA32, false);

            // Front and right go in the upper row (y offset = height) and back and left in the
            // lower row, which is the layout BuildMesh's UVs sample.
            TextureUtils.CopyInto(Captures[BillboardCaptureState.AlbedoFront], atlas, 0, height);
            TextureUtils.CopyInto(Captures[BillboardCaptureState.AlbedoRight], atlas, width, height);
            TextureUtils.CopyInto(Captures[BillboardCaptureState.AlbedoBack], atlas, 0, 0);
            TextureUtils.CopyInto(Captures[BillboardCaptureState.AlbedoLeft], atlas, width, 0);
            atlas.Apply();

            TextureUtils.SetBlackToNothing(atlas);

            // The cut-off mask is read after SetBlackToNothing, so pixels cleared there also count
            // as cut out.
            var cutOffColors = atlas.GetPixels();
            var atlasCutOffColors = cutOff.GetPixels();

            // Both textures have the same dimensions, so the arrays line up index for index: alpha
            // 0.85 becomes Colors.Nothing and alpha 0.95 becomes white.
            for (var i = 0; i < cutOffColors.Length; i++) atlasCutOffColors[i] = cutOffColors[i].a < 0.9f ? Colors.Nothing : Color.white;

            cutOff.SetPixels(atlasCutOffColors);
            cutOff.Apply();

            return (atlas, cutOff);
        }

        public Texture2D BuildNormalAtlas()
        {
            // As with the albedo atlas, all four normal states must be present once any capture
            // exists.
            if (Captures.Count == 0) return null;

            var width = Captures[BillboardCaptureState.NormalFront].width;
            var height = Captures[BillboardCaptureState.NormalFront].height;
            var atlas = new Texture2D(width * 2, height * 2, TextureFormat.RGBA32, false);

            TextureUtils.CopyInto(Captures[BillboardCaptureState.NormalFront], atlas, 0, height);
            TextureUtils.CopyInto(Captures[BillboardCaptureState.NormalRight], atlas, width, height);
            TextureUtils.CopyInto(Captures[BillboardCaptureState.NormalBack], atlas, 0, 0);
            TextureUtils.CopyInto(Captures[BillboardCaptureState.NormalLeft], atlas, width, 0);
            atlas.Apply();

            TextureUtils.SetBlackToNothing(atlas);

            return atlas;
        }

        /// <summary>
        /// Builds two perpendicular quads, one in the XY plane and one in the ZY plane, each
        /// emitted twice with opposite winding so both sides render. The quads span the bounds'
        /// width or depth and rise from y = 0 to the full height, so the mesh origin sits at its
        /// base rather than at the bounds' center.
        /// </summary>
        public Mesh BuildMesh()
        {
            var mesh = new Mesh();

            var a = new Vector3(-Bounds.extents.x, 0, 0);
            var b = new Vector3(Bounds.extents.x, 0, 0);
            var c = new Vector3(Bounds.extents.x, Bounds.size.y, 0);
            var d = new Vector3(-Bounds.extents.x, Bounds.size.y, 0);

            // The second XY quad reuses the first quad's corners in mirrored order (b, a, d, c),
            // which reverses its facing.
            var e = b;
            var f = a;
            var g = d;
            var h = c;

            var i = new Vector3(0, 0, Bounds.extents.z);
            var j = new Vector3(0, 0, -Bounds.extents.z);
            var k = new Vector3(0, Bounds.size.y, -Bounds.extents.z);
            var l = new Vector3(0, Bounds.size.y, Bounds.extents.z);
            var m = j;
            var n = i;
            var o = l;


            var vertices = new List<Vector3>(capacity: 4 * 4)
            {
                a, b, c, d,
                e, f, g, h,
                i, j, k, l,
                m, n, o, k // Reversed ZY quad reuses k as its fourth corner
            };

            // The first XY quad samples the upper-left atlas quadrant (u 0–0.5, v 0.5–1), where
            // the front capture is placed.
            var quadUvTopLeftHalf = new Vector2(x: 0f, y: 0.5f);
            var quadUvTopRightHalf = new Vector2(x: 0.5f, y: 0.5f);
            var quadUvBottomRightHalf = new Vector2(x: 0.5f, y: 1f);
            var quadUvBottomLeftHalf = new Vector2(x: 0f, y: 1f);

            // The reversed XY quad samples the lower-left quadrant, which holds the back capture.
            var quadUvTopLeft = new Vector2(x: 0f, y: 0f);
            var quadUvTopRight = new Vector2(x: 0.5f, y: 0f);
            var quadUvBottomRight = new Vector2(x: 0.5f, y: 0.5f);
            var quadUvBottomLeft = new Vector2(x: 0f, y: 0.5f);

            // The first ZY quad samples the lower-right quadrant, which holds the left capture.
            var quadUvTopLeftHalf2 = new Vector2(x: 0.5f, y: 0f);
            var quadUvTopRightHalf2 = new Vector2(x: 1f, y: 0f);
            var quadUvBottomRightHalf2 = new Vector2(x: 1f, y: 0.5f);
            var quadUvBottomLeftHalf2 = new Vector2(x: 0.5f, y: 0.5f);

            // The reversed ZY quad samples the upper-right quadrant, which holds the right
            // capture.
            var quadUvTopLeft2 = new Vector2(x: 0.5f, y: 0.5f);
            var quadUvTopRight2 = new Vector2(x: 1f, y: 0.5f);
            var quadUvBottomRight2 = new Vector2(x: 1f, y: 1f);
            var quadUvBottomLeft2 = new Vector2(x: 0.5f, y: 1f);

            var vertexUvs = new List<Vector2>(capacity: 4 * 4)
            {
                quadUvTopLeftHalf, quadUvTopRightHalf, quadUvBottomRightHalf, quadUvBottomLeftHalf,
                quadUvTopLeft, quadUvTopRight, quadUvBottomRight, quadUvBottomLeft,
                quadUvTopLeftHalf2, quadUvTopRightHalf2, quadUvBottomRightHalf2, quadUvBottomLeftHalf2,
                quadUvTopLeft2, quadUvTopRight2, quadUvBottomRight2, quadUvBottomLeft2,
            };

            // Each quad is two triangles, (0,3,2) and (2,1,0), offset by the quad's first vertex
            // index.
            var indices = new List<int>(capacity: 4 * 6)
            {
                0, 3, 2, 2, 1, 0,
                4, 7, 6, 6, 5, 4,
                8, 11, 10, 10, 9, 8,
                12, 15, 14, 14, 13, 12,
            };

            mesh.SetVertices(vertices);
            mesh.SetUVs(channel: 0, vertexUvs);
            mesh.SetIndices(indices, MeshTopology.Triangles, subMesh: 0);

            return mesh;
        }
    }
}
