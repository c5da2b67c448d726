/*
 * Holds the player's graphics quality choices as a JSON-serialized settings object. Each setter
 * normalizes its input, ignores a value equal to the current one, and otherwise stores it and
 * raises an options-updated event naming the changed option, so listeners can react.
 * StringEnumConverter writes the levels as enum names rather than numbers. CopyFrom assigns all
 * seven levels at once without raising events, and two helpers turn the grass levels into a
 * density factor and a render distance.
 */
using Animancer;
using Mono.Data.Sqlite;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Sirenix.OdinInspector;
using System.Collections.Concurrent;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace IXNOREN
{
  public sealed class GraphicsOptions
  {
    /// <summary>
    /// Private setters with JsonProperty let the JSON library restore values on load, while other
    /// code must go through the Set methods, which raise the update events.
    /// </summary>
    [JsonProperty] [JsonConverter(typeof(StringEnumConverter))]
    public OptionsQualityLevel StencilResolution { get; private set; } = OptionsQualityLevel.Medium;

    [JsonProperty] [JsonConverter(typeof(StringEnumConverter))]
    public OptionsQualityLevel ScreenSpaceEffectResolution { get; private set; } = OptionsQualityLevel.Medium;

    [JsonProperty] [JsonConverter(typeof(StringEnumConverter))]
    public OptionsQualityLevel GrassDensity { get; private set; } = OptionsQualityLevel.High;

    [JsonProperty] [JsonConverter(typeof(StringEnumConverter))]
    public OptionsQualityLevel GrassRenderDistance { get; private set; } = OptionsQualityLevel.High;

    [JsonProperty] [JsonConverter(typeof(StringEnumConverter))]
    public OptionsQualityLevel GrassStencilQuality { get; private set; } = OptionsQualityLevel.High;

    [JsonProperty] [JsonConverter(typeof(StringEnumConverter))]
    public OptionsQualityLevel WaterResolution { get; private set; } = OptionsQualityLevel.Medium;

    [JsonProperty] [JsonConverter(typeof(StringEnumConverter))]
    public OptionsQualityLevel CloudQuality { get; private set; } = OptionsQualityLevel.Medium;

    /// <summary>
    /// Copies every level directly into the properties, so no Off-to-Low promotion is applied and
    /// no options-updated event is raised; a null source leaves the current values unchanged.
    /// </summary>
    public void CopyFrom(GraphicsOptions options)
    {
      if (options == null)
        return;

      StencilResolution = options.StencilResolution;
      ScreenSpaceEffectResolution = options.ScreenSpaceEffectResolution;
      GrassDensity = options.GrassDensity;
      GrassRenderDistance = options.GrassRenderDistance;
      GrassStencilQuality = options.GrassStencilQuality;
      WaterResolution = options.WaterResolution;
      CloudQuality = options.CloudQuality;
    }

    /// <summary>
    /// Off is raised to Low before the equality check, so asking for Off while already at Low
    /// changes nothing and raises no event.
    /// </summary>
    public void SetStencilResolution(OptionsQualityLevel quality)
    {
      // Stencil requires at least a low quality
      if (quality == OptionsQualityLevel.Off) quality = OptionsQualityLevel.Low;

      // Do nothing if quality is the same
      if (quality == StencilResolution) return;

      StencilResolution = quality;
      GameOptions.Events.TriggerOptionsUpdatedEvent(OptionType.StencilResolution);
    }

    public void SetScreenSpaceEffectResolution(OptionsQualityLevel quality)
    {
      // Screen space effects require at least a low quality
      if (quality ==OptionsQualityLevel.Off) quality = OptionsQualityLevel.Low;

      // Do nothing if quality is the same
      if (quality == ScreenSpaceEffectResolution) return;

      ScreenSpaceEffectResolution = quality;
      GameOptions.Events.TriggerOptionsUpdatedEvent(OptionType.ScreenSpaceResolution);
    }

    /// <summary>
    /// Unlike the stencil, screen-space, water and cloud setters, grass density accepts Off, which
    /// GetGrassDensityModifier turns into a factor of 0.
    /// </summary>
    public void SetGrassDensity(OptionsQualityLevel quality)
    {
      if (quality == GrassDensity) return;

      GrassDensity = quality;
      GameOptions.Events.TriggerOptionsUpdatedEvent(OptionType.GrassDensity);
    }

    /// <summary>
    /// Maps the density level to a multiplier: Off 0, Low 0.5, Medium 0.75, High 1; any other enum
    /// value falls through to the default and yields 1.
    /// </summary>
    public float GetGrassDensityModifier()
    {
      switch (GrassDensity)
      {
        case OptionsQualityLevel.Off:
          return 0.0f;
        case OptionsQualityLevel.Low:
          return 0.5f;
        case OptionsQualityLevel.Medium:
          return 0.75f;
        case OptionsQualityLevel.High:
        default:
          return 1.0f;
      }
    }

    public void SetGrassRenderDistance(OptionsQualityLevel quality)
    {
      if (quality == GrassRenderDistance) return;

      GrassRenderDistance = quality;
      GameOptions.Events.TriggerOptionsUpdatedEvent(OptionType.GrassRenderDistance);
    }

    /// <summary>
    /// Each step up doubles the distance: Low 64, Medium 128, High 256. Off gives 0, and any
    /// unlisted level is treated as High.
    /// </summary>
    public float GetGrassRenderDistance()
    {
      switch (GrassRenderDistance)
      {
        case OptionsQualityLevel.Off:
          return 0.0f;
        case OptionsQualityLevel.Low:
          return 64.0f;
        case OptionsQualityLevel.Medium:
          return 128.0f;
        case OptionsQualityLevel.High:
        default:
          return 256.0f;
      }
    }

    /// <summary>
    /// Off is stored as given here, and neither helper in this class reads this level.
    /// </summary>
    public void SetGrassStencilQuality(OptionsQualityLevel quality)
    {
      if (quality == GrassStencilQuality) return;

      GrassStencilQuality = quality;
      GameOptions.Events.TriggerOptionsUpdatedEvent(OptionType.GrassStencilQuality);
    }

    public void SetWaterResolution(OptionsQualityLevel quality)
    {
      // Water resolution requires at least a low quality
      if (quality == OptionsQualityLevel.Off) quality = OptionsQualityLevel.Low;

      // Do nothing if quality is the same
      if (quality == WaterResolution) return;

      WaterResolution = quality;
      GameOptions.Events.TriggerOptionsUpdatedEvent(OptionType.WaterResolution);
    }

    /// <summary>
    /// Follows the same pattern as SetWaterResolution: Off is promoted to Low, an unchanged value
    /// is ignored, and only a real change raises the CloudQuality event.
    /// </summary>
    public void SetCloudQuality(OptionsQualityLevel quality)
    {
      // Cloud quality requires at least a low quality
      if (quality == OptionsQualityLevel.Off) quality = OptionsQualityLevel.Low;

      // Do nothing if quality is the same
      if (quality == CloudQuality) return;

      CloudQuality = quality;
      GameOptions.Events.TriggerOptionsUpdatedEvent(OptionType.CloudQuality);
    }
  }
}
