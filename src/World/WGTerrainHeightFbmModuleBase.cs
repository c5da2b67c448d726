/*
 * Shared base for GPU FBM height modules. SetCommonFbmMaterialProperties pushes the octave,
 * frequency, lacunarity, persistence, UV scale and modifier settings into a material's shader
 * properties and selects at most one modifier keyword.
 */
using UnityEngine;
using IXNOREN.Utils;

namespace IXNOREN.World
{
    public abstract class WGTerrainHeightFbmModuleBase : WGTerrainHeightGpuModuleBase
    {
        public float Octaves = 4;

        public float Frequency = 0.5f;

        public float Lacunarity = 2f;

        public float Persistence = 0.5f;

        public NoiseModifier Modifier;

        public float ModifierStrength;

        public float UVScale = 10f;

        private const string ModifierRidges = "MODIFIER_RIDGES";
        private const string ModifierValleys = "MODIFIER_VALLEYS";
        private const string ModifierSquared = "MODIFIER_SQUARED";

        protected void SetCommonFbmMaterialProperties(Material material)
        {
            material.SetFloat("_Octaves", Octaves);
            material.SetFloat("_Frequency", Frequency);
            material.SetFloat("_Lacunarity", Lacunarity);
            material.SetFloat("_Persistence", Persistence);
            // UVScale is sent as a two-component vector with the same value on both axes.
            material.SetVector("_UVScale", new Vector2(UVScale, UVScale));
            material.SetFloat("_ModifierStrength", ModifierStrength);

            // All three keywords are cleared first so a reused material never keeps one from
            // earlier settings; a Modifier other than Ridges, Valleys or Squared leaves none
            // enabled.
            material.DisableKeywords(ModifierRidges, ModifierValleys, ModifierSquared);

            switch (Modifier)
            {
                case NoiseModifier.Ridges:
                    material.EnableKeyword(ModifierRidges);
                    break;
                case NoiseModifier.Valleys:
                    material.EnableKeyword(ModifierValleys);
                    break;
                case NoiseModifier.Squared:
                    material.EnableKeyword(ModifierSquared);
                    break;
            }
        }
    }
}
