/*
 * Drives a started play session with console-style commands and then checks the player, the camera
 * and the streamed scene objects. The commands set the Move, Look and Scroll inputs, press and
 * release actions, and step a fixed number of frames. Each test calls StartPlay itself, so the
 * position or height read straight after it is the baseline for the distances and heights checked
 * later. The three private properties re-read the live game on every access, so they always show
 * the state after the frames last stepped.
 */
using IXNOREN.Entities;
using IXNOREN.Entities.State.Character;
using IXNOREN.Input;
using RootMotion.FinalIK;
using UnityEngine;
using Xunit;

namespace IXNOREN.Tests
{
    /// <summary>
    /// The player on the shipped Meadow, driven with the start's commands: walking, running and
    /// sprinting over the ground, jumping, the camera, target lock, and the entities that stream in
    /// and out around the player.
    /// </summary>
    public sealed class MovementTests : EngineTest
    {
        /// <summary>
        /// Looked up again on every access, so it follows whichever player the game data holds at
        /// that moment.
        /// </summary>
        private PlayerEntity Player => Game.PlayerData.Player;

        /// <summary>
        /// The leg state machine's current state, read after the frames just stepped.
        /// </summary>
        private CharacterStateType Legs => Player.LegStateMachine.CurrentStateType;

        /// <summary>
        /// Terrain height under the player, sampled at whole cells because the int casts truncate
        /// the position. For example, (12.7, y, 40.2) samples cell (12, 40).
        /// </summary>
        private float GroundBelowPlayer => Game.World.Terrain.GetHeight((int)Player.transform.position.x, (int)Player.transform.position.z);

        [Fact]
        public void WalkRunAndSprintMoveThePlayerOverTheGroundAndStoppingIdles()
        {
            StartPlay();
            Vector3 start = Player.transform.position;

            // A partial forward input of 0.4 is expected to give Walking, and the full input set
            // next to give Running.
            Command("set Move 0 0.4");
            Command("frames 60");
            Assert.Equal(CharacterStateType.Walking, Legs);
            // The forward distance covered while only walking. The later running and sprinting
            // must beat it by more than 3 units.
            float walked = Player.transform.position.z - start.z;
            Command("set Move 0 1");
            Command("frames 60");
            Assert.Equal(CharacterStateType.Running, Legs);
            // Holding Run on top of full forward input is what moves the legs from Running to
            // Sprinting.
            Command("press Run");
            Command("frames 30");
            Assert.Equal(CharacterStateType.Sprinting, Legs);
            Command("release Run");
            // Run is released and the input zeroed before the last frames so the legs can settle
            // back to Idle.
            Command("set Move 0 0");
            Command("frames 30");

            Assert.Equal(CharacterStateType.Idle, Legs);
            Assert.True(walked > 0.5f);
            Assert.True(Player.transform.position.z - start.z > walked + 3f);
            Assert.True(Player.Context.IsGrounded);
            // The player must end within 0.6 either side of the sampled terrain height.
            Assert.InRange(Player.transform.position.y, GroundBelowPlayer - 0.6f, GroundBelowPlayer + 0.6f);
            Assert.Equal("Pelvis", Player.GetComponentInChildren<FullBodyBipedIK>().references.pelvis.name);
        }

        [Fact]
        public void JumpLeavesTheGroundAndLands()
        {
            StartPlay();
            // This starting height is the landing reference, and after landing the height must
            // match it to one decimal place.
            float ground = Player.transform.position.y;

            Command("press Jump");
            Command("frames 10");
            Assert.Equal(CharacterStateType.Jumping, Legs);
            Assert.False(Player.Context.IsGrounded);
            // After 10 frames with Jump held, the player must be more than 0.3 above the start.
            Assert.True(Player.transform.position.y > ground + 0.3f);
            Command("release Jump");
            Command("frames 90");

            Assert.True(Player.Context.IsGrounded);
            Assert.Equal(CharacterStateType.Idle, Legs);
            Assert.Equal(ground, Player.transform.position.y, 1);
        }

        [Fact]
        public void TheCameraFollowsOrbitsWithLookAndZoomsWithScroll()
        {
            StartPlay();
            CameraController camera = Game.PlayerData.PlayerCameraController;
            Assert.Same(Player.gameObject, camera.Target);

            // Look and Scroll are raw input values held for 30 frames. The test expects them to
            // end at a yaw of 90 and a zoom of 10.5.
            Command("set Look 1385 0");
            Command("set Scroll -500");
            Command("frames 30");

            Assert.Equal(90f, camera.Yaw, 0);
            Assert.Equal(10.5f, camera.Zoom, 1);
            Vector3 offset = camera.transform.position - Player.transform.position;
            // At a yaw of 90 the camera must sit more than 5 units toward negative x from the
            // player, and within 1 unit of it in z.
            Assert.True(offset.x < -5f && Mathf.Abs(offset.z) < 1f);
        }

        [Fact]
        public void TargetLockLocksOntoTheVillagerInViewAndReleases()
        {
            StartPlay();

            // Tap presses and releases TargetLock. The first tap locks on and the second releases.
            Tap("TargetLock");
            Assert.True(Player.Context.HasTargetLock);
            // The lock is held as the target's instance GUID, so it is compared with the villager
            // clone's HumanoidEntity id.
            Assert.Equal(GameObject.Find("Villager(Clone)").GetComponent<HumanoidEntity>().InstanceGuid, Player.Context.LockedTarget);
            Tap("TargetLock");

            Assert.False(Player.Context.HasTargetLock);
        }

        [Fact]
        public void EntitiesAheadLoadAndThoseLeftBehindUnload()
        {
            StartPlay();
            // No boulder is loaded at the start, so seeing one later shows that streaming brought
            // it in.
            Assert.Null(GameObject.Find("Boulder(Clone)"));

            Command("set Move 0 1");
            // 720 frames of full forward input must carry the player close enough for the boulder
            // to load.
            Command("frames 720");
            Assert.NotNull(GameObject.Find("Boulder(Clone)"));
            // The Look input changes before another 720 frames. After that, the boulder must have
            // been left behind and unloaded.
            Command("set Look 2769 0");
            Command("frames 720");
            Command("set Move 0 0");
            Command("frames 60");

            Assert.Null(GameObject.Find("Boulder(Clone)"));
        }
    }
}
