/*
 * Temporarily replaces every material on a GameObject's renderers with one shared copy of a given
 * material, and can switch back. Renderers are tracked per child GameObject instance ID, each with
 * its own saved original and override arrays. Enable and Disable switch all of them,
 * RefreshRendererList brings the set in line with the current hierarchy, and the Set methods
 * change the shared copy so every overridden renderer updates at once.
 */
namespace IXNOREN.General.Rendering
{
    using System.Collections.Generic;
    using System.Linq;
    using UnityEngine;
    using UnityEngine.Rendering;
    using IXNOREN.Utils;

    public sealed class ObjectMaterialOverride
    {
        public bool IsOverrideEnabled { get; private set; }

        public GameObject Target { get; private set; }

        public Material MaterialInstance { get; private set; }

        private Dictionary<int, RendererOverride> Renderers = new();

        public ObjectMaterialOverride(GameObject targetObject, Material material)
        {
            this.Target = targetObject;
            // The material is instantiated so changes made through the Set methods leave the
            // source material untouched.
            this.MaterialInstance = GameObject.Instantiate(material);

            // GetComponentsInChildren is called without includeInactive, so renderers on inactive
            // children are not tracked until a refresh finds them active.
            var renderers = this.Target.GetComponentsInChildren<Renderer>()?.ToList() ?? new List<Renderer>();
            foreach (var targetRenderer in renderers) this.Renderers[targetRenderer.gameObject.GetInstanceID()] = new(targetRenderer);
        }

        public void RefreshRendererList()
        {
            // Entries whose GameObject has been destroyed are dropped before new renderers are
            // looked up.
            this.Renderers.RemoveWhere((k, v) => v.GameObject == null);

            var renderers = this.Target.GetComponentsInChildren<Renderer>()?.ToList() ?? new List<Renderer>();
            foreach (var targetRenderer in renderers)
            {
                // Existing entries keep their saved originals. Only new renderers are added, and
                // they take the override at once if it is currently on.
                if (!this.Renderers.ContainsKey(targetRenderer.gameObject.GetInstanceID()))
                {
                    var newRenderer = new RendererOverride(targetRenderer);
                    if (this.IsOverrideEnabled) newRenderer.Enable(this.MaterialInstance);
                    this.Renderers[targetRenderer.gameObject.GetInstanceID()] = newRenderer;
                }
            }
        }

        public void Enable()
        {
            this.IsOverrideEnabled = true;
            foreach (var renderer in this.Renderers.Values) renderer.Enable(this.MaterialInstance);
        }

        public void Disable()
        {
            this.IsOverrideEnabled = false;
            foreach (var renderer in this.Renderers.Values) renderer.Disable();
        }

        public void SetFloat(string name, float value) => this.MaterialInstance.SetFloat(name, value);
        public void SetFloat(int id, float value) => this.MaterialInstance.SetFloat(id, value);

        public void SetVector(string name, Vector4 value) => this.MaterialInstance.SetVector(name, value);
        public void SetVector(int id, Vector4 value) => this.MaterialInstance.SetVector(id, value);

        public void SetColor(string name, Color value) => this.MaterialInstance.SetColor(name, value);
        public void SetColor(int id, Color value) => this.MaterialInstance.SetColor(id, value);

        private sealed class RendererOverride
        {
            public Renderer Renderer;
            public GameObject GameObject;

            public Material[] OriginalMaterials;
            public Material[] OverrideMaterials;

            public RendererOverride(Renderer renderer)
            {
                this.Renderer = renderer;
                this.GameObject = renderer.gameObject;
            }

            public void Enable(Material overrideInstance)
            {
                // Originals are captured only on the first Enable, so enabling again never records
                // the override array as the originals.
                if(this.OriginalMaterials == null)
                {
                    this.OriginalMaterials = this.Renderer.materials;
                    this.OverrideMaterials = new Material[this.OriginalMaterials.Length];
                    // Every slot points at the same instance, which keeps the slot count while
                    // showing a single material.
                    for(var i = 0; i < this.OriginalMaterials.Length; i++) this.OverrideMaterials[i] = overrideInstance;
                }

                this.Renderer.materials = this.OverrideMaterials;
            }
            public void Disable() => this.Renderer.materials = this.OriginalMaterials;
            
        }
    }
}
