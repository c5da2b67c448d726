/*
 * Holds the single graphics and audio option sets and the event that announces changes, and stores
 * both sets in Options.json under the persistent data path. Load copies values from the file into
 * the existing objects, so references held elsewhere stay valid, and then announces every option
 * type. Every announcement, including that one, triggers Save, which writes both sets back as
 * indented JSON. The Get and Set helpers map an option type to the matching quality level or
 * volume.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace IXNOREN
{
    public static class GameOptions
    {
        public static readonly GameOptionsEvents Events;
        public static readonly GraphicsOptions Graphics;
        public static readonly AudioOptions Audio;

        /// <summary>
        /// Describes the file layout only: when saving, its fields reference the live option
        /// objects; when loading, they hold freshly parsed copies.
        /// </summary>
        private sealed class GameOptionsFile
        {
            [JsonProperty(nameof(Graphics))]
            public GraphicsOptions Graphics;

            [JsonProperty(nameof(Audio))]
            public AudioOptions Audio;

            public static string GetOptionsFilePath()
            {
                // Returns the file path and creates the directory on each call, so writing never
                // meets a missing folder.
                var saveDir = Path.Combine(SaveFileNames.PersistentDataPath, "Options.json");
                Directory.CreateDirectory(SaveFileNames.PersistentDataPath);

                return saveDir;
            }
        }

        static GameOptions()
        {
            Events = new GameOptionsEvents();
            Graphics = new GraphicsOptions();
            Audio = new AudioOptions();

            // Subscribing here means any option change, from any caller, rewrites the file.
            Events.OptionsUpdatedEvent += OnOptionsUpdate;
        }

        public static void Load()
        {
            var path = GameOptionsFile.GetOptionsFilePath();
            // With no file, the defaults stay, no event is raised, and nothing is written until
            // some option changes.
            if (!File.Exists(path))
            {
                return;
            }

            // Reading sits outside the try, so I/O errors propagate to the caller; only parsing
            // and copying are caught.
            var jsonText = File.ReadAllText(path);
            try
            {
                var gameOptionsFile = JsonConvert.DeserializeObject<GameOptionsFile>(jsonText);
                // A JSON null or empty text makes gameOptionsFile itself null, and the exception
                // that follows lands in the catch. A missing Audio section gives null, which
                // AudioOptions.CopyFrom ignores.
                Graphics.CopyFrom(gameOptionsFile.Graphics);
                Audio.CopyFrom(gameOptionsFile.Audio);
            }
            catch (Exception e)
            {
                Logger.CatchMessage(e, $"Failed to load options file at '{path}'");
            }

            // Trigger the system update event for all options.
            Events.TriggerOptionsUpdatedEvent(
                Enum.GetValues(typeof(OptionType))
                    .Cast<OptionType>()
                    .ToArray());
        }

        public static void Save()
        {
            // The file object shares the live instances, so it writes the current state.
            var gameOptionsFile = new GameOptionsFile()
            {
                Graphics = Graphics,
                Audio = Audio
            };

            var path = GameOptionsFile.GetOptionsFilePath();
            try
            {
                var jsonText = JsonConvert.SerializeObject(gameOptionsFile, Formatting.Indented);
                File.WriteAllText(path, jsonText);
            }
            catch (Exception e)
            {
                Logger.CatchMessage(e, $"Failed to save options to file at '{path}'");
            }
        }

        /// <summary>
        /// The set of changed options is not used; any change rewrites the whole file.
        /// </summary>
        private static void OnOptionsUpdate(HashSet<OptionType> options)
        {
            Save();
        }

        public static OptionsQualityLevel GetEnumValue(OptionType option)
        {
            // Volume types and any other type without a graphics quality level map to Off.
            return option switch
            {
                OptionType.GrassDensity => Graphics.GrassDensity,
                OptionType.GrassRenderDistance => Graphics.GrassRenderDistance,
                OptionType.ScreenSpaceResolution => Graphics.ScreenSpaceEffectResolution,
                OptionType.GrassStencilQuality => Graphics.GrassStencilQuality,
                OptionType.StencilResolution => Graphics.StencilResolution,
                OptionType.WaterResolution => Graphics.WaterResolution,
                OptionType.CloudQuality => Graphics.CloudQuality,
                _ => OptionsQualityLevel.Off
            };
        }

        public static void Set(OptionType option, OptionsQualityLevel qualityLevel)
        {
            // Types without a graphics setter, such as the volume types, are ignored.
            switch (option)
            {
                case OptionType.GrassDensity:
                    Graphics.SetGrassDensity(qualityLevel);
                    break;
                case OptionType.GrassRenderDistance:
                    Graphics.SetGrassRenderDistance(qualityLevel);
                    break;
                case OptionType.ScreenSpaceResolution:
                    Graphics.SetScreenSpaceEffectResolution(qualityLevel);
                    break;
                case OptionType.GrassStencilQuality:
                    Graphics.SetGrassStencilQuality(qualityLevel);
                    break;
                case OptionType.StencilResolution:
                    Graphics.SetStencilResolution(qualityLevel);
                    break;
                case OptionType.WaterResolution:
                    Graphics.SetWaterResolution(qualityLevel);
                    break;
                case OptionType.CloudQuality:
                    Graphics.SetCloudQuality(qualityLevel);
                    break;
            }
        }

        public static float GetFloatValue(OptionType option)
        {
            // Non-volume types return 0.
            return option switch
            {
                OptionType.MasterVolume => Audio.MasterVolume,
                OptionType.AmbientVolume => Audio.AmbientVolume,
                OptionType.EffectVolume => Audio.EffectVolume,
                OptionType.InterfaceVolume => Audio.InterfaceVolume,
                OptionType.MusicVolume => Audio.MusicVolume,
                _ => 0
            };
        }

        public static void Set(OptionType option, float value)
        {
            // Each audio setter clamps the value, skips near-equal values and raises the update
            // event, which saves the file.
            switch (option)
            {
                case OptionType.MasterVolume:
                    Audio.SetMasterVolume(value);
                    break;
                case OptionType.AmbientVolume:
                    Audio.SetAmbientVolume(value);
                    break;
                case OptionType.EffectVolume:
                    Audio.SetEffectVolume(value);
                    break;
                case OptionType.InterfaceVolume:
                    Audio.SetInterfaceVolume(value);
                    break;
                case OptionType.MusicVolume:
                    Audio.SetMusicVolume(value);
                    break;
            }
        }
    }
}
