/*
 * Temporarily replaces every material slot of a GameObject's MeshRenderers with one material, then
 * puts the originals back. The constructor snapshots each renderer's materials. Apply fills every
 * slot with a single material, Restore reassigns the snapshot, and Dispose restores, so a using
 * block reverts the change. A renderer whose assignment throws is dropped from the list and is no
 * longer touched.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace IXNOREN.Utils
{
    public sealed class MaterialBuffer : IDisposable
    {
        public GameObject Target { get; private set; }
        public Material Override { get; set; }

        private List<MaterialReference> TargetReferences { get; set; }

        public MaterialBuffer(GameObject target, Material alternate = null, bool descend = true)
        {
            Target = target;
            Override = alternate;
            TargetReferences = new List<MaterialReference>();

            var mat1 = Target.GetComponent<MeshRenderer>();
            if (mat1 != null)
                TargetReferences.Add(new MaterialReference(mat1));

            if (!descend)
                return;

            // GetComponentsInChildren also returns the target's own renderer, so with descend a
            // root MeshRenderer is recorded twice.
            var mats2 = Target.GetComponentsInChildren<MeshRenderer>();
            if (mats2 != null && mats2.Length == 0)
                return;

            foreach (var mat2 in mats2)
                TargetReferences.Add(new MaterialReference(mat2));
        }

        public void Restore()
        {
            // Iterating backwards lets RemoveAt drop failed entries without skipping the next one.
            for (int i = TargetReferences.Count - 1; i >= 0; --i)
            {
                if (!TargetReferences[i].Restore())
                    TargetReferences.RemoveAt(i);
            }
        }

        public void Apply(Material material = null)
        {
            // A null argument falls back to Override. If both are null, every slot is set to null.
            material = material ?? Override;

            for (int i = TargetReferences.Count - 1; i >= 0; --i)
            {
                if (!TargetReferences[i].Apply(material))
                    TargetReferences.RemoveAt(i);
            }
        }

        public void Dispose() => Restore();

        private sealed class MaterialReference
        {
            public MeshRenderer Renderer;
            public List<Material> Originals;

            public MaterialReference(MeshRenderer renderer)
            {
                Renderer = renderer;
                Originals = new List<Material>();

                // Reading materials rather than sharedMaterials gives this renderer its own
                // material instances, which become the snapshot Restore puts back.
                var materials = Renderer?.materials;
                if (materials == null)
                    return;

                foreach (var material in materials)
                    Originals.Add(material);
            }

            public bool Apply(Material material)
            {
                // A destroyed renderer compares equal to null under Unity's == operator. Such an
                // entry reports success and stays in the list, doing nothing.
                if (Renderer == null || Originals.Count == 0)
                    return true;

                // The replacement array has as many entries as the snapshot, so the number of
                // slots never changes.
                var replacements = new Material[Originals.Count];
                for (int i = 0; i < Originals.Count; ++i)
                    replacements[i] = material;

                try
                {
                    Renderer.materials = replacements;
                    return true;
                }
                catch { }

                return false;
            }

            public bool Restore()
            {
                if (Renderer == null || Originals.Count == 0)
                    return true;

                try
                {
                    Renderer.materials = Originals.ToArray();
                    return true;
                }
                catch { }

                return false;
            }
        }
    }
}
