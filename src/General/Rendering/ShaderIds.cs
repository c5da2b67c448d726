/*
 * Resolves every shader property name the program sets to Unity's integer id once, in static
 * readonly fields, so callers can pass ints to material and shader calls instead of strings. The
 * class's type initializer fills all fields before the first one is read. No field is written
 * again after that, and nothing else here runs. An id is valid only for the current run of the
 * player or editor, so none of these values should be saved or sent anywhere.
 */
using UnityEngine;

namespace IXNOREN.General.Rendering
{
    /// <summary>
    /// Shader property ids, each looked up once from its property name: an underscore before the
    /// member's name, except Unity's own UI property unity_GUIZTestMode.
    /// </summary>
    public static class ShaderIds
    {
        /// <summary>
        /// Shader.PropertyToID never rejects a name: a misspelt or unused name still gets an id of
        /// its own, and a value set through that id reaches no shader property without any error.
        /// Each string must therefore match the shader's declaration exactly, including case.
        /// </summary>
        public static readonly int AlbedoMap = Shader.PropertyToID("_AlbedoMap");
        /// <summary>
        /// AlbedoMap and AlbedoMaps are different names and so different ids. Using the wrong one
        /// of such a pair raises no error; it only leaves the intended property unchanged.
        /// </summary>
        public static readonly int AlbedoMaps = Shader.PropertyToID("_AlbedoMaps");
        public static readonly int AltTipColor = Shader.PropertyToID("_AltTipColor");
        public static readonly int BackgroundTexture = Shader.PropertyToID("_BackgroundTexture");
        public static readonly int BackgroundTint = Shader.PropertyToID("_BackgroundTint");
        /// <summary>
        /// Every field here holds an id only, never a value for the property it names.
        /// </summary>
        public static readonly int BaseColor = Shader.PropertyToID("_BaseColor");
        public static readonly int BendProperties = Shader.PropertyToID("_BendProperties");
        public static readonly int BlendModifier = Shader.PropertyToID("_BlendModifier");
        public static readonly int BlendingMap = Shader.PropertyToID("_BlendingMap");
        /// <summary>
        /// The fields follow ordinal order, where capitals sort before lowercase letters. Keeping
        /// that order makes a duplicate or a missing name easy to spot when adding a line.
        /// </summary>
        public static readonly int BlurStepModifier = Shader.PropertyToID("_BlurStepModifier");
        public static readonly int BorderTexture = Shader.PropertyToID("_BorderTexture");
        public static readonly int BorderTint = Shader.PropertyToID("_BorderTint");
        public static readonly int CameraFarPlaneCorners = Shader.PropertyToID("_CameraFarPlaneCorners");
        public static readonly int CameraForwardVec = Shader.PropertyToID("_CameraForwardVec");
        public static readonly int CameraNearPlaneCorners = Shader.PropertyToID("_CameraNearPlaneCorners");
        public static readonly int CameraTargetPos = Shader.PropertyToID("_CameraTargetPos");
        public static readonly int CooldownPercent = Shader.PropertyToID("_CooldownPercent");
        public static readonly int DeepColor = Shader.PropertyToID("_DeepColor");
        public static readonly int DetailsMap = Shader.PropertyToID("_DetailsMap");
        public static readonly int Dimensions = Shader.PropertyToID("_Dimensions");
        public static readonly int DirectionalDirection = Shader.PropertyToID("_DirectionalDirection");
        public static readonly int DirectionalFallOff = Shader.PropertyToID("_DirectionalFallOff");
        public static readonly int DirectionalIntensity = Shader.PropertyToID("_DirectionalIntensity");
        public static readonly int DirectionalSkyboxEndColor = Shader.PropertyToID("_DirectionalSkyboxEndColor");
        public static readonly int DirectionalSkyboxStartColor = Shader.PropertyToID("_DirectionalSkyboxStartColor");
        public static readonly int DirectionalWorldEndColor = Shader.PropertyToID("_DirectionalWorldEndColor");
        public static readonly int DirectionalWorldStartColor = Shader.PropertyToID("_DirectionalWorldStartColor");
        public static readonly int DistanceEnd = Shader.PropertyToID("_DistanceEnd");
        public static readonly int DistanceFallOff = Shader.PropertyToID("_DistanceFallOff");
        public static readonly int DistanceStart = Shader.PropertyToID("_DistanceStart");
        public static readonly int EdgeStart = Shader.PropertyToID("_EdgeStart");
        public static readonly int EdgeStepModifier = Shader.PropertyToID("_EdgeStepModifier");
        public static readonly int EdgeStop = Shader.PropertyToID("_EdgeStop");
        public static readonly int EdgeStrength = Shader.PropertyToID("_EdgeStrength");
        public static readonly int EndColor = Shader.PropertyToID("_EndColor");
        public static readonly int EndContribution = Shader.PropertyToID("_EndContribution");
        public static readonly int FlowerAlbedoMap = Shader.PropertyToID("_FlowerAlbedoMap");
        public static readonly int FlowerDimensions = Shader.PropertyToID("_FlowerDimensions");
        public static readonly int FlowerGrowthMap = Shader.PropertyToID("_FlowerGrowthMap");
        public static readonly int FlowerTintDark = Shader.PropertyToID("_FlowerTintDark");
        public static readonly int FlowerTintLight = Shader.PropertyToID("_FlowerTintLight");
        public static readonly int HeightEnd = Shader.PropertyToID("_HeightEnd");
        public static readonly int HeightFallOff = Shader.PropertyToID("_HeightFallOff");
        /// <summary>
        /// Names differ in the case of "map": HeightMap here, but LocalHeightmap and WorldHeightmap
        /// below. Ids are case-sensitive, so "_Heightmap" and "_HeightMap" are two separate ids,
        /// and each string must keep the casing its shader uses.
        /// </summary>
        public static readonly int HeightMap = Shader.PropertyToID("_HeightMap");
        public static readonly int HeightStart = Shader.PropertyToID("_HeightStart");
        /// <summary>
        /// The three IXNOREN names come before IconTexture because capital X sorts ahead of
        /// lowercase c in ordinal order.
        /// </summary>
        public static readonly int IXNORENPrimaryDirectionalLightDir = Shader.PropertyToID("_IXNORENPrimaryDirectionalLightDir");
        public static readonly int IXNORENTime = Shader.PropertyToID("_IXNORENTime");
        public static readonly int IXNORENWind = Shader.PropertyToID("_IXNORENWind");
        public static readonly int IconTexture = Shader.PropertyToID("_IconTexture");
        public static readonly int IconTint = Shader.PropertyToID("_IconTint");
        public static readonly int Intensity = Shader.PropertyToID("_Intensity");
        public static readonly int IsLocked = Shader.PropertyToID("_IsLocked");
        public static readonly int LastUpdateTime = Shader.PropertyToID("_LastUpdateTime");
        /// <summary>
        /// LocalHeightMinMax sorts before LocalHeightmap for the same reason: 'M' comes before 'm'.
        /// </summary>
        public static readonly int LocalHeightMinMax = Shader.PropertyToID("_LocalHeightMinMax");
        public static readonly int LocalHeightmap = Shader.PropertyToID("_LocalHeightmap");
        /// <summary>
        /// "_MainTex" is also the name that Material.mainTexture uses by default and that
        /// Graphics.Blit uses for its source, so this id reaches the same slot as those calls.
        /// </summary>
        public static readonly int MainTex = Shader.PropertyToID("_MainTex");
        public static readonly int MaxBladeCurveAngle = Shader.PropertyToID("_MaxBladeCurveAngle");
        public static readonly int MaxBladeWindCurveAngle = Shader.PropertyToID("_MaxBladeWindCurveAngle");
        public static readonly int MaxTessellationFactor = Shader.PropertyToID("_MaxTessellationFactor");
        public static readonly int NoiseIntensity = Shader.PropertyToID("_NoiseIntensity");
        public static readonly int NoiseSpeed = Shader.PropertyToID("_NoiseSpeed");
        public static readonly int NoiseTexture = Shader.PropertyToID("_NoiseTexture");
        public static readonly int NoiseTiling = Shader.PropertyToID("_NoiseTiling");
        public static readonly int NormalMaps = Shader.PropertyToID("_NormalMaps");
        public static readonly int OcclusionMaps = Shader.PropertyToID("_OcclusionMaps");
        public static readonly int Offset = Shader.PropertyToID("_Offset");
        public static readonly int PreviousProgress = Shader.PropertyToID("_PreviousProgress");
        public static readonly int Progress = Shader.PropertyToID("_Progress");
        public static readonly int RegrowthMap = Shader.PropertyToID("_RegrowthMap");
        public static readonly int RoughnessMaps = Shader.PropertyToID("_RoughnessMaps");
        public static readonly int ScalingMap = Shader.PropertyToID("_ScalingMap");
        public static readonly int ShadowAmount = Shader.PropertyToID("_ShadowAmount");
        public static readonly int ShadowTexture = Shader.PropertyToID("_ShadowTexture");
        public static readonly int ShallowColor = Shader.PropertyToID("_ShallowColor");
        public static readonly int SkyboxColor = Shader.PropertyToID("_SkyboxColor");
        public static readonly int SkyboxCoverage = Shader.PropertyToID("_SkyboxCoverage");
        public static readonly int SkyboxFallOff = Shader.PropertyToID("_SkyboxFallOff");
        public static readonly int SkyboxIntensity = Shader.PropertyToID("_SkyboxIntensity");
        public static readonly int SlopeAdjustmentMaps = Shader.PropertyToID("_SlopeAdjustmentMaps");
        public static readonly int SlopeRange = Shader.PropertyToID("_SlopeRange");
        public static readonly int SplatMap = Shader.PropertyToID("_SplatMap");
        /// <summary>
        /// The four splat scales are four separate names, each with its index in the string, rather
        /// than one array property. A fifth scale would need its own field and string.
        /// </summary>
        public static readonly int SplatScale0 = Shader.PropertyToID("_SplatScale0");
        public static readonly int SplatScale1 = Shader.PropertyToID("_SplatScale1");
        public static readonly int SplatScale2 = Shader.PropertyToID("_SplatScale2");
        public static readonly int SplatScale3 = Shader.PropertyToID("_SplatScale3");
        public static readonly int StartColor = Shader.PropertyToID("_StartColor");
        public static readonly int TerrainBounds = Shader.PropertyToID("_TerrainBounds");
        public static readonly int TerrainData = Shader.PropertyToID("_TerrainData");
        public static readonly int TipColor = Shader.PropertyToID("_TipColor");
        /// <summary>
        /// The member is capitalised for C#, but the string keeps the lowercase u. Renaming the
        /// field must not change the string.
        /// </summary>
        public static readonly int Unity_GUIZTestMode = Shader.PropertyToID("unity_GUIZTestMode");
        public static readonly int WaterWakeTexture = Shader.PropertyToID("_WaterWakeTexture");
        public static readonly int WaveCount = Shader.PropertyToID("_WaveCount");
        public static readonly int WaveDirection = Shader.PropertyToID("_WaveDirection");
        public static readonly int WaveDistance = Shader.PropertyToID("_WaveDistance");
        public static readonly int WaveHeight = Shader.PropertyToID("_WaveHeight");
        public static readonly int WaveSpeed = Shader.PropertyToID("_WaveSpeed");
        public static readonly int WaveSteepness = Shader.PropertyToID("_WaveSteepness");
        public static readonly int WindDirection = Shader.PropertyToID("_WindDirection");
        public static readonly int WindPulse = Shader.PropertyToID("_WindPulse");
        public static readonly int WindStrength = Shader.PropertyToID("_WindStrength");
        public static readonly int WindTurbulence = Shader.PropertyToID("_WindTurbulence");
        /// <summary>
        /// Two fields given the same string would hold the same id. A duplicate raises no error; it
        /// only gives one property two names.
        /// </summary>
        public static readonly int WorldHeightmap = Shader.PropertyToID("_WorldHeightmap");
    }
}
