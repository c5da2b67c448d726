/*
 * Drives the shipped Meadow scene frame by frame through text commands, and checks combat results
 * on live objects, in the save database and in the screen dump. The helpers turn the camera and
 * run, swing and wait, find the Raider by its clone name, measure distance on the ground, list the
 * ids of items near a point, and count an entity's saved rows. Each test starts play itself, so
 * the order of commands inside a test matters. Frame counts set how far the simulation has run
 * before each assertion. Health-event handlers are attached before the frames whose hits they must
 * catch.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using BehaviorDesigner.Runtime;
using IXNOREN.AI.Tasks.Actions;
using IXNOREN.Entities;
using IXNOREN.Input;
using IXNOREN.World;
using Mono.Data.Sqlite;
using UnityEngine;
using Xunit;

namespace IXNOREN.Tests
{
    /// <summary>
    /// Combat on the shipped Meadow, driven with the start's commands: the sword against the Raider
    /// west of the start and the shield against its swings, felling the oak and breaking the crystal
    /// cluster, the player's death at the Raider's hands and the respawn, the Raider's behaviour, and
    /// the spawners and triggers.
    /// </summary>
    public sealed class CombatJobTests : EngineTest
    {
        /// <summary>
        /// Read on every access, so after a respawn it gives whichever player object the game data
        /// holds at that moment.
        /// </summary>
        private PlayerEntity Player => Game.PlayerData.Player;

        /// <summary>
        /// Looked up by the spawned clone's name on every access. It is null once the Raider is
        /// destroyed or if no such object exists, because the null-conditional skips GetComponent.
        /// </summary>
        private static CharacterEntity Raider => GameObject.Find("Raider(Clone)")?.GetComponent<CharacterEntity>();

        /// <summary>
        /// Current value of the Health stat; the tests compare it with exact floats such as 30 or
        /// 100.
        /// </summary>
        private static float Health(Entity entity) => entity.Stats.GetStatValue(StatType.Health).Current;

        /// <summary>
        /// Distance on the ground plane only: it uses x and z and drops y, so a height difference
        /// between the two objects never counts.
        /// </summary>
        private static float DistanceXZ(Component a, Component b) => Vector2.Distance(new Vector2(a.transform.position.x, a.transform.position.z), new Vector2(b.transform.position.x, b.transform.position.z));

        /// <summary>
        /// Turns the camera by dx (Look), runs that way for the given frames and stops.
        /// </summary>
        private static void Run(int lookDx, int frames)
        {
            Command($"set Look {lookDx} 0");
            Command("set Move 0 1");
            Command($"frames {frames}");
            // Move is reset at the end, so later frame counts run with the player standing still.
            Command("set Move 0 0");
        }

        /// <summary>
        /// The default of 70 frames lets a whole swing finish before the next command. Callers pass
        /// 10 or 5 to check a hit's effect right after it lands, or while the swing is still
        /// running.
        /// </summary>
        private static void Swing(int frames = 70)
        {
            Tap("Attack");
            Command($"frames {frames}");
        }

        /// <summary>
        /// Runs from the start toward the Raider (west, a little south) until it notices the player.
        /// </summary>
        private void RunTowardTheRaider()
        {
            StartPlay();
            Run(-1558, 175);
        }

        /// <summary>
        /// The ids of the items lying within radius of position.
        /// </summary>
        private List<string> ItemsAround(Vector3 position, float radius)
        {
            var tracker = Game.Scenes.Main.ItemTracker;
            // Queries the tracker's spatial grid on x and z, then maps each entry back to its
            // item's descriptor id. An entry whose item is no longer tracked gives a null id
            // rather than being dropped.
            return tracker.SpatialGrid.OverlapCircle(position.x, position.z, radius).Select(entry => tracker.Get(entry.id)?.Descriptor.Id).ToList();
        }

        private long RowsOf(string entityId)
        {
            // Syncs the game's worker threads before reading, so the count is taken after their
            // work.
            Game.Threads.Sync();
            // The database file sits in the same folder as the save file of slot 0.
            using var database = new SqliteConnection("Data Source=" + Path.Combine(Path.GetDirectoryName(Game.Saves.GetSaveFilePath(0)), "IXNOREN.db"));
            database.Open();
            using SqliteCommand command = database.CreateCommand();
            // Counts the instance rows joined to the entity row with this id. A result of 0 means
            // no instance of that entity is left in the database.
            command.CommandText = $"select count(*) from entity_instance i join entity e on e.entity_tid = i.entity_tid where e.entity_id = '{entityId}'";
            return (long)command.ExecuteScalar();
        }

        [Fact]
        public void SwingsHitTheRaiderStartACombatAndStaggerItAndTheShieldFacingItTakesNoDamage()
        {
            RunTowardTheRaider();
            // Draws the weapon. The 300 frames let the Raider close in, so it stands within 2
            // units when the assertions run.
            Tap("ToggleWeapon");
            Command("frames 300");
            CharacterEntity raider = Raider;
            Assert.True(Player.Context.IsArmed);
            Assert.True(DistanceXZ(raider, Player) < 2f);

            // The lock and the short wait come before the first swing. Swing(10) checks the result
            // while the Raider is still staggered.
            Tap("TargetLock");
            Command("frames 10");
            Swing(10);

            // Each swing takes 10 health: 40 to 30 here, then 30 to 20 after the second. The stone
            // spawner test fells the Raider with four swings.
            Assert.Equal(30f, Health(raider));
            Assert.True(raider.Context.IsStaggered);
            // A single hit from the player is enough to register a combat between the two guids.
            Assert.NotNull(Game.Combat.Tracker.GetCombatBetween(raider.InstanceGuid, Player.InstanceGuid));
            // The screen dump holds text lines such as the current value of the health bar under
            // the Raider's combat display, and the floating -10.
            string screen = Example.Program.ShowScreen();
            Assert.Contains($"Combat Display for {raider.InstanceGuid}/HealthBar/Current: 30", screen);
            Assert.Contains("Combat Text (-10): 10", screen);
            // The 60 frames let the first swing end; the assertion checks that no attack is still
            // running before the second swing.
            Command("frames 60");
            Assert.False(Player.Context.IsAttacking);
            Swing(10);
            Assert.Equal(20f, Health(raider));

            var blocked = new List<bool>();
            // Attached before Block is pressed, so it records whether each later hit on the player
            // was blocked. The guid check ignores hits on other entities.
            Game.Entities.Events.EntityHealthModifiedEvent += (guid, amount, modifier) => { if (guid == Player.InstanceGuid) blocked.Add(modifier.WasBlocked); };
            Command("press Block");
            // Health is read 5 frames after the press. Over the next 200 frames the Raider's
            // swings must leave it unchanged.
            Command("frames 5");
            float health = Health(Player);
            Command("frames 200");

            Assert.True(Player.Context.IsBlocking);
            Assert.Equal(health, Health(Player));
            // NotEmpty proves the Raider did land hits in this window, so the unchanged health
            // comes from blocking and not from missed swings.
            Assert.NotEmpty(blocked);
            Assert.All(blocked, Assert.True);
            // The HUD's combat indicator is expected in this exact red after the fight.
            Assert.Equal(new Color(0.9f, 0.2f, 0.2f, 1f), GameObject.Find("GameGui/Hud/PlayerState/CombatIndicator").GetComponent<UnityEngine.UI.RawImage>().color);
        }

        [Fact]
        public void TheOakStruckDownDropsItsLogsAndTheCrystalClusterBreaksCrystalByCrystal()
        {
            StartPlay();
            // A different turn and frame count from the Raider's run bring the player to the oak.
            Run(-692, 170);
            Tap("ToggleWeapon");
            Command("frames 30");
            Entity oak = GameObject.Find("Oak(Clone)").GetComponent<Entity>();
            // The stump position is kept now because the oak's transform is gone once the tree is
            // felled.
            Vector3 stump = oak.transform.position;

            Swing();
            // One full swing leaves the oak at 10, so the next swing fells it.
            Assert.Equal(10f, Health(oak));
            // Its triggers: TriggerOnEvent on being struck, TriggerOnStatChange on losing health.
            Assert.True(oak.transform.Find("FallingLeaves").gameObject.activeSelf);
            Assert.True(oak.transform.Find("Notch").gameObject.activeSelf);
            Swing(10);

            // Unity's overloaded == reports a destroyed object as null while the C# reference
            // remains, which is why oak.InstanceGuid can still be read on the next line.
            Assert.True(oak == null);
            Assert.Null(Game.Scenes.Main.EntityTracker.Get(oak.InstanceGuid));
            Assert.Equal(0L, RowsOf("trees/oak"));
            // The felled oak drops exactly two Log items within 2 units of where it stood.
            Assert.Equal(new List<string> { "Log", "Log" }, ItemsAround(stump, 2f));

            Run(-778, 70);
            // Reverses the last turn before swinging at the cluster.
            Command("set Look 778 0");
            Command("frames 10");
            Entity cluster = GameObject.Find("CrystalCluster(Clone)").GetComponent<Entity>();
            // Each swing removes one crystal and 10 health: after the first swing the cluster
            // holds 30 and 3 hitboxes, then 20 and 2, then 10 and 1. The final Swing(10) removes
            // the last crystal.
            for (int crystals = 3; crystals > 0; crystals--)
            {
                Swing();
                Assert.Equal(crystals * 10f, Health(cluster));
                Assert.Equal(crystals, cluster.GetComponentsInChildren<EntityHitBox>().Length);
            }
            Swing(10);

            Assert.True(cluster == null);
            // The broken cluster leaves no instance row behind.
            Assert.Equal(0L, RowsOf("crystals/cluster"));
        }

        [Fact]
        public void KilledByTheRaiderThePlayerSeesTheDeathScreenAndRespawnsAtTheRespawnPointWithFullHealth()
        {
            RunTowardTheRaider();
            var hitsAfterDeath = 0;
            // Counts health changes that reach the player while dead. The count must stay 0, so
            // the Raider never hits the dead player.
            Game.Entities.Events.EntityHealthModifiedEvent += (guid, amount, modifier) => { if (guid == Player.InstanceGuid && !Player.Stats.IsAlive) hitsAfterDeath++; };

            // The player stands still for 1100 frames, which leaves the Raider time to bring the
            // player's health to 0.
            Command("frames 1100");

            Assert.Equal(InputMode.Dead, Game.Input.CurrentMode);
            string screen = Example.Program.ShowScreen();
            Assert.Contains("GameGui/Hud/PlayerState/Health/Current: 0", screen);
            Assert.Contains("GameGui/DeathScreen/Holder/Message: You have died.", screen);

            // Another character's death while the screen runs leaves it running.
            var villager = GameObject.Find("Villager(Clone)").GetComponent<CharacterEntity>();
            // A -1000 modification credited to the Raider kills the villager outright.
            villager.Stats.EnqueueModification(new StatModificationDescriptor(StatType.Health, -1000f, villager.InstanceGuid, Raider.InstanceGuid));
            Command("frames 3");
            Assert.False(villager.Stats.IsAlive);
            Assert.Contains("GameGui/DeathScreen/Holder/Message: You have died.", Example.Program.ShowScreen());

            // Waits until the input mode is back to Game, which follows the death screen and the
            // respawn.
            RunFramesUntil(() => Game.Input.CurrentMode == InputMode.Game);
            // The check uses full 3D distance: the player must be within 1 unit of the respawn
            // point.
            Assert.InRange(Vector3.Distance(Player.transform.position, GameObject.Find("RespawnPoint(Clone)").transform.position), 0f, 1f);
            // After 200 frames at the respawn point, health must still be 100, so the Raider has
            // not attacked the respawned player.
            Command("frames 200");

            Assert.Equal(0, hitsAfterDeath);
            screen = Example.Program.ShowScreen();
            Assert.Contains("GameGui/Hud/PlayerState/Health/Current: 100", screen);
            Assert.DoesNotContain("DeathScreen", screen);
            Assert.Equal(100f, Health(Player));
        }

        [Fact]
        public void TheRaiderNoticesThePlayerNavigatesToItAttacksAndStopsWhenThePlayerIsGone()
        {
            StartPlay();
            CharacterEntity raider = Raider;
            // The Raider's starting spot, kept to prove below that it moved more than 2 units.
            Vector3 spot = raider.transform.position;
            Run(-1558, 175);
            float noticedAt = DistanceXZ(raider, Player);
            // The run ends when the Raider notices the player, so the ground gap at that moment
            // must lie between 3 and 6 units.
            Assert.InRange(noticedAt, 3f, 6f);

            Command("frames 300");

            Assert.Same(Player.gameObject, raider.AI.Context.TargetObject);
            Assert.True(DistanceXZ(raider, Player) < 2f);
            Assert.True(Vector3.Distance(spot, raider.transform.position) > 2f);
            var navigate = raider.GetComponentInChildren<BehaviorTree>().Tasks.OfType<NavigateToTarget>().Single();
            // Path is a non-public instance field on NavigationAction, read by reflection. More
            // than two points means the route has at least one point between its ends.
            var path = (DynamicNavigationPath)typeof(NavigationAction).GetField("Path", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(navigate);
            Assert.True(path.ActivePath.Points.Count > 2);
            Assert.True(Health(Player) < 100f);

            // The player runs away for 240 frames. The 60 frames after that come before the
            // Raider's position and the player's health are sampled for the 180-frame check.
            Run(2769, 240);
            Command("frames 60");
            Vector3 stopped = raider.transform.position;
            float health = Health(Player);
            Command("frames 180");

            Assert.True(DistanceXZ(raider, Player) > 6f);
            // Exact equality: the Raider must not have moved at all over those 180 frames.
            Assert.Equal(stopped, raider.transform.position);
            Assert.Equal(health, Health(Player));
        }

        [Fact]
        public void TheStoneSpawnerRefillsAfterItsDelayAndTheRaiderDropsItsSwordWhenItDies()
        {
            StartPlay();
            // Interact at the start removes the StoneProxy within 2 frames. The clock's total
            // hours are noted then to time the refill.
            Tap("Interact");
            Command("frames 2");
            Assert.Null(GameObject.Find("StoneProxy"));
            float taken = Game.Scenes.Main.Clock.TotalElapsedHours;

            Run(-1558, 175);
            Tap("ToggleWeapon");
            Command("frames 300");
            Tap("TargetLock");
            Command("frames 10");
            CharacterEntity raider = Raider;
            // The guid is saved because the fourth swing destroys the Raider object.
            Guid raiderGuid = raider.InstanceGuid;
            // Four full swings of 10 each take the Raider from 40 health to 0.
            for (int swing = 0; swing < 4; swing++)
            {
                Swing();
            }

            Assert.True(raider == null);
            Assert.Equal(0L, RowsOf("raider"));
            Assert.False(Game.Combat.Tracker.IsEntityInCombat(raiderGuid));
            // The sword is dropped within 3 units of the player, who stands next to the Raider.
            Assert.Contains("Sword", ItemsAround(Player.transform.position, 3f));

            // Runs frames until the spawner refills; by then at least one game hour must have
            // passed since the interaction.
            RunFramesUntil(() => GameObject.Find("StoneProxy") != null);
            Assert.NotNull(GameObject.Find("StoneProxy"));
            Assert.True(Game.Scenes.Main.Clock.TotalElapsedHours - taken >= 1f);
        }

        [Fact]
        public void AStaggerEndsAStandingSwingItCutsShortSoTheNextCanFollow()
        {
            StartPlay();
            Tap("ToggleWeapon");
            Command("frames 30");
            Swing(5);
            Assert.True(Player.Context.IsAttacking);

            // The stagger's clip stops the swing's on the base layer, long before the swing's own end.
            var villager = GameObject.Find("Villager(Clone)").GetComponent<Entity>();
            // A hit of 10 from the villager lands 5 frames into the swing and staggers the player.
            Player.Stats.EnqueueModification(new StatModificationDescriptor(StatType.Health, -10f, Player.InstanceGuid, villager.InstanceGuid));
            Command("frames 3");

            Assert.True(Player.Context.IsStaggered);
            Assert.False(Player.Context.IsAttacking);
            // A new tap starts a new swing at once, which shows the stagger ended the first one.
            Swing(5);
            Assert.True(Player.Context.IsAttacking);
        }

        [Fact]
        public void AttackHeldPastTheSwingsEndAndReleasedStartsNoSecondSwing()
        {
            StartPlay();
            Tap("ToggleWeapon");
            Command("frames 30");
            Command("press Attack");
            Command("frames 5");
            Assert.True(Player.Context.IsAttacking);
            // Attack stays held for 90 frames, which outlasts the swing; holding the button does
            // not repeat it.
            Command("frames 90");
            Assert.False(Player.Context.IsAttacking);

            // Releasing after the swing has ended must not start another one.
            Command("release Attack");
            Command("frames 2");

            Assert.False(Player.Context.IsAttacking);
        }
    }
}
