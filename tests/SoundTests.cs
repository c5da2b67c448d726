using System;
using System.Collections.Generic;
using System.Linq;
using IXNOREN.Audio;
using IXNOREN.UI;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

namespace IXNOREN.Tests
{
    /// <summary>
    /// The sounds of the shipped content, played through the AudioManager: the interface sounds
    /// the GameManager prefab's InterfaceAudioController names and the effects the items and props
    /// name, each a single-shot object under the AudioManager that lives for its clip.
    /// </summary>
    public sealed class SoundTests : EngineTest
    {
        private const string Prefix = "Single Shot Audio - ";

        /// <summary>
        /// The ids of the single-shot sounds playing now.
        /// </summary>
        private List<string> Playing => Game.Audio.GetComponentsInChildren<SingleShotAudioSource>()
            .Select(source => source.name.Substring(Prefix.Length)).ToList();

        [Fact]
        public void PickingUpEquippingEatingAndDroppingPlayTheirSoundsForTheLengthOfTheirClips()
        {
            StartPlay();

            Tap("Interact");
            Assert.Equal(new[] { "Interface/ItemPickedUp" }, Playing);
            AudioSource pickedUp = Game.Audio.GetComponentInChildren<AudioSource>();
            Assert.Equal(0.4f, pickedUp.clip.length);
            Command("frames 20");
            Assert.True(pickedUp.isPlaying);
            Command("frames 5");
            Assert.Empty(Playing);

            Tap("OpenInventory");
            Command("drag \"PaperDollGrid (0, 0)\" \"InventoryGrid (0, 1)\"");
            Assert.Contains("Interface/ItemUnequipped", Playing);
            Command("drag \"InventoryGrid (0, 0)\" \"PaperDollGrid (0, 0)\"");
            Command("frames 3");
            Assert.Contains("Interface/ItemEquipped", Playing);
            Command("point InventoryGrid (5, 0)");
            Tap("AltClick");
            Assert.Contains("Effects/Eat", Playing);
            Command("press Click");
            Command("point");
            Command("release Click");
            Assert.Contains("Interface/ItemDropped", Playing);

            Command("frames 60");
            Assert.Empty(Playing);
        }

        [Fact]
        public void PauseBuildsAndButtonsPlayTheInterfaceSoundsTheGameManagerNames()
        {
            StartGame();
            var button = new GameObject("SoundTestButton", typeof(RectTransform)).AddComponent<ButtonController>();
            button.Text = new GameObject("Label", typeof(RectTransform)).AddComponent<TextMeshProUGUI>();
            button.ButtonId = "";
            Command("frames 1");

            Game.RequestPause(true);
            Command("frames 1");
            Game.RequestPause(false);
            Command("frames 1");
            Game.Build.Events.TriggerOnBuildableBuildFailed("Foundation", Vector3.zero);
            Game.Build.Events.TriggerOnBuildableBuilt("Foundation", Guid.NewGuid(), Vector3.zero);
            button.OnPointerEnter(new PointerEventData(EventSystem.current));
            Command("click SoundTestButton");

            // The GUI singleton outlives the engine between tests and keeps the earlier tests'
            // controllers subscribed to its button events, so a sound may play more than once.
            Assert.Equal(new[] { "Interface/MenuOpened", "Interface/MenuClosed", "Interface/BuildFailed", "Interface/BuildSuccess", "Interface/ButtonHovered", "Interface/ButtonClicked" }, Playing.Distinct());
        }
    }
}
