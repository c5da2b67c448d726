/*
 * Builds small scenes from content registered in the test, a Guard character and items such as
 * Stone and Shield, then spawns items straight into the guard's inventory through Game.Items. Each
 * test checks the inventory slots, the item's owner and parent transform, and the events raised by
 * the item system, subscribed just before the steps whose events matter. Equipping goes through
 * the inventory's paper doll, and dropping goes through RemoveFromInventory, which puts the item
 * back in the scene at its owner's position.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IXNOREN.Entities;
using IXNOREN.Items;
using UnityEngine;
using Xunit;
using static IXNOREN.Tests.GameContent;

namespace IXNOREN.Tests
{
    /// <summary>
    /// Items spawned into a character's inventory, stacked, equipped and dropped.
    /// </summary>
    public sealed class ItemTests : EngineTest
    {
        [Fact]
        public void SpawnedItemsEnterTheOwnersInventoryStackAsTheRulesSayAndAreDestroyedAllOrNothing()
        {
            AddCharacter<CharacterEntity>("Guard");
            // Stone stacks up to 5 and each spawn brings 4, the numbers traced below.
            AddItem<Item>("Stone", 5).StackCount = 4;
            Scene scene = StartInScene();
            var guard = (CharacterEntity)Spawn("Guard");
            var entered = new List<Guid>();
            // Subscribed after StartInScene, so only the spawns below are recorded, each as the
            // owner's guid.
            Game.Items.Events.ItemsEnterInventoryEvent += (data, owner) => entered.Add(owner);

            Item first = Game.Items.SpawnItem("Stone", guard.InstanceGuid, scene);

            Assert.Same(first, guard.Inventory.At(0).Item);
            Assert.True(first.IsInInventory);
            Assert.Same(guard, first.EntityOwner);
            // A stored item is parented to its owner's transform.
            Assert.Same(guard.transform, first.transform.parent);
            Assert.Equal(new List<Guid> { guard.InstanceGuid }, entered);

            // 4 + 4 with stacks of 5: the first stack fills, the rest takes the next open slot.
            Item second = Game.Items.SpawnItem("Stone", guard.InstanceGuid, scene);

            Assert.Equal(5, first.Count);
            Assert.Same(second, guard.Inventory.At(1).Item);
            Assert.Equal(3, second.Count);
            // The lookup by "stone" still finds the Stone stacks, so item ids match regardless of
            // case.
            Assert.Equal(8, guard.Inventory.GetItemCount("stone"));

            Game.Items.SpawnItem("Stone", guard.InstanceGuid, scene);
            // The third 4 tops slot 1 up from 3 to 5 and leaves 2 in slot 2: 12 in all.
            Assert.Equal(new[] { 5, 5, 2 }, new[] { 0, 1, 2 }.Select(i => guard.Inventory.At(i).Item.Count));

            // Plank is missing, so the whole request fails and no Stone is taken.
            Assert.False(Game.Items.TryDestroyItemsInInventory(guard.Inventory, new List<(string, int)> { ("Stone", 7), ("Plank", 1) }));
            Assert.Equal(12, guard.Inventory.GetItemCount("Stone"));

            // Seven stones come first from slot 0, emptying it (5), then 2 from slot 1, leaving 3
            // there and 2 in slot 2.
            Assert.True(Game.Items.TryDestroyItemsInInventory(guard.Inventory, new List<(string, int)> { ("Stone", 7) }));
            Assert.Null(guard.Inventory.At(0).Item);
            Assert.Equal(3, guard.Inventory.At(1).Item.Count);
            Assert.Equal(5, guard.Inventory.GetItemCount("Stone"));
        }

        [Fact]
        public void EquippingPutsTheItemInItsPaperDollSlotAndLeavingTheInventoryPlacesItAtTheOwner()
        {
            AddCharacter<CharacterEntity>("Guard");
            AddItem<ShieldItem>("Shield", 1, PaperDollSlotType.HeldLeft);
            Scene scene = StartInScene();
            // The guard stands at x 5, z 7, where the dropped shield must land.
            var guard = (CharacterEntity)Spawn("Guard", 5f, 7f);
            var shield = (ShieldItem)Game.Items.SpawnItem("Shield", guard.InstanceGuid, scene);
            var equipped = new List<PaperDollSlotType>();
            Game.Items.Events.ItemEquippedEvent += (item, doll, slot) => equipped.Add(slot);
            var dropped = new List<Guid>();
            Game.Items.Events.ItemDroppedEvent += (item, owner, isPlayer) => dropped.Add(owner);

            Assert.True(guard.Inventory.PaperDoll.Equip(shield));
            EngineLoop.RunFrames(3);

            Assert.Same(shield, guard.Inventory.PaperDoll.GetEquippedShield());
            Assert.True(shield.IsEquipped);
            Assert.Equal(PaperDollSlotType.HeldLeft, shield.EquippedTo);
            Assert.Equal(new List<PaperDollSlotType> { PaperDollSlotType.HeldLeft }, equipped);

            // Removal also unequips, so both the doll's shield slot and inventory slot 0 are
            // cleared.
            Assert.True(Game.Items.RemoveFromInventory(shield, false));

            Assert.False(shield.IsInInventory);
            Assert.False(shield.IsEquipped);
            Assert.Null(guard.Inventory.PaperDoll.GetEquippedShield());
            Assert.Null(guard.Inventory.At(0).Item);
            Assert.Null(shield.transform.parent);
            // The drop puts the shield at y 0 under the guard and reports the guard's guid as
            // owner.
            Assert.Equal(new Vector3(5f, 0f, 7f), shield.transform.position);
            Assert.Equal(new List<Guid> { guard.InstanceGuid }, dropped);
        }

        [Fact]
        public void ALooseItemIsFoundInTheCellItHasMovedTo()
        {
            AddCharacter<CharacterEntity>("Guard");
            Item prefab = AddItem<Item>("Stone", 5);
            // The proxy prefab is content, set by the serializer as the asset is loaded.
            typeof(Item).GetProperty(nameof(Item.ProxyPrefab)).SetValue(prefab, EngineLoop.CreatePrefab("StoneProxy"));
            // The proxy gets no rigidbody; the loop moves it only by writing its position.
            prefab.AddRigidbodyToProxy = false;
            Scene scene = StartInScene();
            var guard = (CharacterEntity)Spawn("Guard");
            Item stone = Game.Items.SpawnItem("Stone", guard.InstanceGuid, scene);
            Assert.True(Game.Items.RemoveFromInventory(stone, false));
            // Two frames let the dropped stone's proxy appear and be tracked.
            EngineLoop.RunFrames(2);

            // Two moves across cells: the second starts from the cell the first one ended in.
            foreach (float x in new[] { 70f, 10f })
            {
                stone.Proxy.transform.position = new Vector3(x, 0f, 10f);
                // Ninety frames give the tracker time to register the proxy at its new position.
                EngineLoop.RunFrames(90);

                // A circle of radius 1 at the new spot must return the stone's entry.
                Assert.Contains(scene.ItemTracker.SpatialGrid.OverlapCircle(x, 10f, 1f), entry => entry.id == stone.InstanceGuid);
            }
            // A failed removal from the old cell would be logged; none may be.
            Assert.DoesNotContain(Log.Messages, m => m.Contains("Failed to remove"));
        }

        [Fact]
        public void AFullInventoryLeavesTheItemOutsideAndInsertRefusesOccupiedOrMissingSlots()
        {
            // The guard here has a single inventory slot.
            AddCharacter<CharacterEntity>("Guard", 1);
            AddItem<ShieldItem>("Shield", 1, PaperDollSlotType.HeldLeft);
            Scene scene = StartInScene();
            var guard = (CharacterEntity)Spawn("Guard");
            Item first = Game.Items.SpawnItem("Shield", guard.InstanceGuid, scene);

            Item second = Game.Items.SpawnItem("Shield", guard.InstanceGuid, scene);

            Assert.Same(first, guard.Inventory.At(0).Item);
            // With no room the second shield stays out: no owner and no parent.
            Assert.False(second.IsInInventory);
            Assert.Null(second.EntityOwner);
            Assert.Null(second.transform.parent);
            Assert.False(guard.Inventory.Insert(0, second));
            // Slot 0 is taken and slot 1 does not exist, so both inserts are refused.
            Assert.False(guard.Inventory.Insert(1, second));
            second.Count = 99;
            // Shield stacks to 1, so a larger count is held at 1.
            Assert.Equal(1, second.Count);
        }

        [Fact]
        public void ThePaperDollTakesOnlyEquippableItemsForItsSlotsAndSwapsTheItemInASlot()
        {
            AddCharacter<CharacterEntity>("Guard");
            AddItem<ShieldItem>("Shield", 1, PaperDollSlotType.HeldLeft);
            AddItem<ShieldItem>("Buckler", 1, PaperDollSlotType.HeldLeft);
            AddItem<Item>("Stone", 5);
            AddItem<Item>("Tunic", 1, PaperDollSlotType.Chest);
            Scene scene = StartInScene();
            var guard = (CharacterEntity)Spawn("Guard");
            PaperDollBase doll = guard.Inventory.PaperDoll;
            var shield = (ShieldItem)Game.Items.SpawnItem("Shield", guard.InstanceGuid, scene);
            var buckler = (ShieldItem)Game.Items.SpawnItem("Buckler", guard.InstanceGuid, scene);
            var unequipped = new List<Item>();
            Game.Items.Events.ItemUnequippedEvent += (item, paperDoll, slot) => unequipped.Add(item);

            // A Stone names no paper doll slot and a Tunic is a plain Item for Chest; the doll
            // refuses both.
            Assert.False(doll.Equip(Game.Items.SpawnItem("Stone", guard.InstanceGuid, scene)));
            Assert.False(doll.Equip(Game.Items.SpawnItem("Tunic", guard.InstanceGuid, scene)));
            Assert.True(doll.Equip(shield));
            EngineLoop.RunFrames(3);
            // Equipping a second shield replaces the first, which raises one unequip event.
            Assert.True(doll.Equip(buckler));

            Assert.Same(buckler, doll.GetEquippedShield());
            Assert.Equal(new List<Item> { shield }, unequipped);
            Assert.False(shield.IsEquipped);
        }
    }
}
