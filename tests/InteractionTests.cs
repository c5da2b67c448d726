/*
 * Drives the player on the shipped Meadow through aiming and Interact, checking what each
 * interactable changes in the scene. Player and Camera are shortcuts into the game's player data.
 * Look turns the camera by a number of degrees and waits for it to follow, so each aim adds to the
 * heading the previous Look left, and the order of the turns decides what is hit.
 */
using System;
using IXNOREN.Audio;
using IXNOREN.Entities;
using IXNOREN.Entities.State.Character;
using IXNOREN.Entities.Vehicles;
using IXNOREN.Input;
using IXNOREN.Utils;
using UnityEngine;
using Xunit;

namespace IXNOREN.Tests
{
    /// <summary>
    /// The interactables placed east of the start on the shipped Meadow, aimed at with the camera
    /// and used with Interact: the torch, the door, the portal stones, and the boat on the lake
    /// that the second stone stands by.
    /// </summary>
    public sealed class InteractionTests : EngineTest
    {
        private PlayerEntity Player => Game.PlayerData.Player;

        private CameraController Camera => Game.PlayerData.PlayerCameraController;

        /// <summary>
        /// Turns the camera by the degrees given, as the mouse does (0.065 degrees a step), and lets
        /// it follow.
        /// </summary>
        private static void Look(float yaw, float pitch = 0f)
        {
            // Degrees become whole mouse steps: Look(45f) gives 45 / 0.065 = 692.3, rounded to 692
            // steps, which is 44.98 degrees. Invariant formatting keeps the numbers free of locale
            // separators.
            Command(FormattableString.Invariant($"set Look {Math.Round(yaw / 0.065f)} {Math.Round(pitch / 0.065f)}"));
            // Thirty frames let the camera settle on the new aim before the next input.
            Command("frames 30");
        }

        [Fact]
        public void InteractLightsTheTorchSwingsTheDoorAndThePortalStoneTakesThePlayerToTheOtherStone()
        {
            StartPlay();
            GameObject flame = GameObject.Find("Torch(Clone)").transform.Find("Flame").gameObject;
            Transform panel = GameObject.Find("Door(Clone)").transform.Find("Hinge/Panel");

            // Scroll changes the camera zoom before aiming, so the angles below are taken at that
            // zoom.
            Command("set Scroll 1600");
            Look(53.1f, 22.5f);
            Tap("Interact");
            Assert.True(flame.activeSelf);
            // Lighting also spawns the ignite sound as a single-shot source under the audio root.
            Assert.Contains(Game.Audio.GetComponentsInChildren<SingleShotAudioSource>(), sound => sound.name == "Single Shot Audio - Effects/TorchIgnite");
            Tap("Interact");
            Assert.False(flame.activeSelf);

            Look(-14f);
            Tap("Interact");
            Command("frames 60");
            // eulerAngles.y runs from 0 to 360, so it is wrapped to a signed angle before
            // comparing; the door swings open to -90 over the 60 frames.
            Assert.Equal(-90f, panel.rotation.eulerAngles.y.WrapAngle(), 1);
            Look(-12.6f);
            Tap("Interact");
            Command("frames 60");
            Assert.Equal(0f, panel.rotation.eulerAngles.y.WrapAngle(), 1);

            // The boat is not loaded while the player stands at the start.
            Assert.Null(GameObject.Find("Boat(Clone)"));
            Look(45f);
            Tap("Interact");
            Command("frames 60");

            // The portal stone moves the player to (91, 150) on the ground, where the boat has
            // streamed in and the door left behind has streamed out.
            Assert.Equal(91f, Player.transform.position.x, 1);
            Assert.Equal(150f, Player.transform.position.z, 1);
            Assert.True(Player.Context.IsGrounded);
            Assert.NotNull(GameObject.Find("Boat(Clone)"));
            Assert.Null(GameObject.Find("Door(Clone)"));
        }

        [Fact]
        public void InteractAtTheHelmSeatsThePlayerMoveSailsAndTurnsTheBoatAndInteractLeavesIt()
        {
            StartPlay();
            Command("set Scroll 1600");
            // The portal stone is aimed at straight from the start, taking the player to the
            // second stone by the lake; 120 frames let the arrival settle.
            Look(71.6f, 22.5f);
            Tap("Interact");
            Command("frames 120");
            // Turns back toward the helm and levels the pitch: 22.5 up and then 22.5 down leave it
            // at zero.
            Look(-157.5f, -22.5f);
            var boat = GameObject.Find("Boat(Clone)").GetComponent<BoatController>();
            Vector3 moored = boat.transform.position;

            Tap("Interact");
            Assert.Equal(InputMode.Vehicle, Game.Input.CurrentMode);
            Assert.Equal(CharacterStateType.Vehicle, Player.LegStateMachine.CurrentStateType);
            Assert.Same(boat.ControllerSeat.transform, Player.transform.parent);

            Command("set Move 0 1");
            Command("frames 180");
            // Straight ahead the boat gains more than 1 along z while x holds to one decimal.
            Assert.True(boat.transform.position.z > moored.z + 1f);
            Assert.Equal(moored.x, boat.transform.position.x, 1);
            // Moving left while forward turns the boat; the 240 still frames then let it coast
            // nearly to a stop, heading between -90 and -10 and floating at height 4.
            Command("set Move -1 1");
            Command("frames 60");
            Command("set Move 0 0");
            Command("frames 240");
            float heading = boat.transform.rotation.eulerAngles.y.WrapAngle();
            Assert.InRange(heading, -90f, -10f);
            Assert.True(boat.CurrentSpeed < 0.5f);
            Assert.Equal(4f, boat.transform.position.y, 1);

            // Turns by the wrapped difference between the boat's heading and the camera's yaw, so
            // the camera faces the way the boat points before Interact leaves the helm.
            Look((heading - Camera.Yaw).WrapAngle());
            Tap("Interact");

            Assert.Equal(InputMode.Game, Game.Input.CurrentMode);
            // Leaving unparents the player and clears the boat's controller.
            Assert.Null(Player.transform.parent);
            Assert.Null(boat.ControllerEntity);
        }
    }
}
