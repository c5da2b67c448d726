/*
 * Builds a per-segment material for one terrain detail layer and keeps its shader inputs in step
 * with the segment and the graphics options. The constructor records the segment's origin, size
 * and height range. It loads the grass or bladed-grass material from Resources based on the
 * descriptor type and clones it, so per-segment settings do not touch the shared asset.
 * SetLayerMapPixels supplies the detail map, and Apply passes the map and terrain info through the
 * descriptor, then sets the stencil quality keywords. Options changes reach the material through a
 * listener that holds it only weakly.
 */
namespace IXNOREN.World
{
    public sealed class TerrainDetailMaterial : IXNOREN.SaveLoad.ISaveable<IXNOREN.SaveLoad.DetailMaterialSection>
    {
        private const string TerrainGrassMaterialPath = "Materials/Nature/TerrainGrass";
        private const string TerrainBladedGrassMaterialPath = "Materials/Nature/TerrainBladedGrass";
        public UnityEngine.Material MaterialInstance { get; private set; }
        public DetailLayerDescriptor Descriptor { get; private set; }

        private UnityEngine.Texture2D DetailMap;
        private int StartX;
        private int StartZ;
        private int TerrainDimensions;
        private float MaxHeight;
        private readonly OptionsListener Listener;

        /// <summary>
        /// When the owner has been collected, the next options event removes this handler from the
        /// event.
        /// </summary>
        private sealed class OptionsListener
        {
            private readonly System.WeakReference<TerrainDetailMaterial> Owner;

            public OptionsListener(TerrainDetailMaterial target)
            {
                Owner = new System.WeakReference<TerrainDetailMaterial>(target);
            }

            public void Handle(System.Collections.Generic.HashSet<OptionType> options)
            {
                if (Owner.TryGetTarget(out var target))
                {
                    target.OnGraphicsOptionsUpdated(options);
                }
                else
                {
                    GameOptions.Events.OptionsUpdatedEvent -= Handle;
                }
            }
        }

        public TerrainDetailMaterial(TerrainSegment parentTerrain, DetailLayerDescriptor detailDescriptor)
        {
            TerrainDimensions = parentTerrain.Dimensions;
            // The world-space origin of the segment is its grid index times its size. For example,
            // index 3 with size 64 gives 192.
            StartX = parentTerrain.TerrainGridIndexX * TerrainDimensions;
            StartZ = parentTerrain.TerrainGridIndexZ * TerrainDimensions;
            // This stores the height range, not an absolute height. For example, max 120 and min
            // 20 give 100.
            MaxHeight = parentTerrain.MaxHeight - parentTerrain.MinHeight;

            // Descriptors that are BladedGrassDescriptor get the bladed material, and every other
            // descriptor gets the plain grass material.
            var material = UnityEngine.Resources.Load<UnityEngine.Material>(detailDescriptor is BladedGrassDescriptor ? TerrainBladedGrassMaterialPath : TerrainGrassMaterialPath);
            // The instance, not the loaded asset, receives every later SetTexture and keyword
            // change.
            MaterialInstance = UnityEngine.Object.Instantiate(material);
            Descriptor = detailDescriptor;
            // The event holds only a weak listener, so this object stays collectable and the
            // finalizer removes the handler.
            Listener = new OptionsListener(this);
            GameOptions.Events.OptionsUpdatedEvent += Listener.Handle;
        }

        ~TerrainDetailMaterial()
        {
            // Null when the constructor failed before subscribing.
            if (Listener != null)
                GameOptions.Events.OptionsUpdatedEvent -= Listener.Handle;
        }

        public void SetLayerMapPixels(UnityEngine.Color[] pixels)
        {
            DetailMap = IXNOREN.Utils.TextureUtils.ColorArrayToTexture(pixels, UnityEngine.TextureFormat.RGBA32, false);
            // Point filtering reads each detail texel exactly without blending neighbours, and
            // clamping keeps edge texels from wrapping to the opposite side.
            DetailMap.filterMode = UnityEngine.FilterMode.Point;
            DetailMap.wrapMode = UnityEngine.TextureWrapMode.Clamp;
        }

        public void Apply()
        {
            // Packed as x = StartX, y = StartZ, z = size, w = height range for the descriptor to
            // apply.
            var terrainInfo = new UnityEngine.Vector4(StartX, StartZ, TerrainDimensions, MaxHeight);
            Descriptor.Apply(MaterialInstance, DetailMap, terrainInfo);
            // The keywords are refreshed after the descriptor runs, so the current stencil option
            // is reflected on every Apply.
            UpdateGrassStencilQuality();
        }

        public void SetRegrowthMap(UnityEngine.Texture2D regrowthMap)
        {
            MaterialInstance.SetTexture(IXNOREN.General.Rendering.ShaderIds.RegrowthMap, regrowthMap);
        }

        /// <summary>
        /// Off disables all three keywords, and each other level enables exactly one of them. Any
        /// other enum value leaves the keywords unchanged.
        /// </summary>
        private void UpdateGrassStencilQuality()
        {
            switch (GameOptions.Graphics.GrassStencilQuality)
            {
                case OptionsQualityLevel.Off:
                    MaterialInstance.DisableKeyword("GRASS_STENCIL_QUALITY_LOW");
                    MaterialInstance.DisableKeyword("GRASS_STENCIL_QUALITY_MED");
                    MaterialInstance.DisableKeyword("GRASS_STENCIL_QUALITY_HIGH");
                    break;
                case OptionsQualityLevel.Low:
                    MaterialInstance.EnableKeyword("GRASS_STENCIL_QUALITY_LOW");
                    MaterialInstance.DisableKeyword("GRASS_STENCIL_QUALITY_MED");
                    MaterialInstance.DisableKeyword("GRASS_STENCIL_QUALITY_HIGH");
                    break;
                case OptionsQualityLevel.Medium:
                    MaterialInstance.DisableKeyword("GRASS_STENCIL_QUALITY_LOW");
                    MaterialInstance.EnableKeyword("GRASS_STENCIL_QUALITY_MED");
                    MaterialInstance.DisableKeyword("GRASS_STENCIL_QUALITY_HIGH");
                    break;
                case OptionsQualityLevel.High:
                    MaterialInstance.DisableKeyword("GRASS_STENCIL_QUALITY_LOW");
                    MaterialInstance.DisableKeyword("GRASS_STENCIL_QUALITY_MED");
                    MaterialInstance.EnableKeyword("GRASS_STENCIL_QUALITY_HIGH");
                    break;
            }
        }

        private void OnGraphicsOptionsUpdated(System.Collections.Generic.HashSet<OptionType> options)
        {
            // Only grass density, render distance and stencil quality changes trigger a full
            // Apply. Other options are ignored.
            if (options.Contains(OptionType.GrassDensity) || options.Contains(OptionType.GrassRenderDistance) || options.Contains(OptionType.GrassStencilQuality))
            {
                Apply();
            }
        }

        /// <summary>
        /// Do nothing
        /// </summary>
        public void OnSave(IXNOREN.SaveLoad.DetailMaterialSection saveSection, int slot, string sceneId, IXNOREN.SaveLoad.SaveAction saveAction)
        {
            
        }

        public void OnLoad(IXNOREN.SaveLoad.DetailMaterialSection saveSection, int slot, string sceneId)
        {
            // The save section is not read. Loading only re-applies the current map and options.
            Apply();
        }
    }
}
