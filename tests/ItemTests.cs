using System;
using System.Collections.Generic;
using System.Linq;
using IXNOREN.Entities;
using IXNOREN.Items;
using UnityEngine;
using Xunit;

namespace IXNOREN.Tests
{
    /// <summary>
    /// Items spawned into a character's inventory, stacked, equipped and dropped.
    /// </summary>
    public sealed class ItemTests : EntityWorldTest
    {
        [Fact]
        public void SpawnedItemEntersTheOwnersInventoryAndStacksAsTheRulesSay()
        {
            AddCharacter<CharacterEntity>("Guard");
            AddItem<Item>("Stone", 5).StackCount = 4;
            Scene scene = StartInScene();
            var guard = (CharacterEntity)Spawn("Guard");
            var entered = new List<Guid>();
            Game.Items.Events.ItemsEnterInventoryEvent += (data, owner) => entered.Add(owner);

            Item first = Game.Items.SpawnItem("Stone", guard.InstanceGuid, scene);

            Assert.Same(first, guard.Inventory.At(0).Item);
            Assert.True(first.IsInInventory);
            Assert.Same(guard, first.EntityOwner);
            Assert.Same(guard.transform, first.transform.parent);
            Assert.Equal(new List<Guid> { guard.InstanceGuid }, entered);

            // 4 + 4 with stacks of 5: the first stack fills, the rest takes the next open slot.
            Item second = Game.Items.SpawnItem("Stone", guard.InstanceGuid, scene);

            Assert.Equal(5, first.Count);
            Assert.Same(second, guard.Inventory.At(1).Item);
            Assert.Equal(3, second.Count);
            Assert.Equal(8, guard.Inventory.GetItemCount("stone"));
        }

        [Fact]
        public void EquippingPutsTheItemInItsPaperDollSlotAndLeavingTheInventoryPlacesItAtTheOwner()
        {
            AddCharacter<CharacterEntity>("Guard");
            AddItem<ShieldItem>("Shield", 1, PaperDollSlotType.HeldLeft);
            Scene scene = StartInScene();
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

            Assert.True(Game.Items.RemoveFromInventory(shield, false));

            Assert.False(shield.IsInInventory);
            Assert.False(shield.IsEquipped);
            Assert.Null(guard.Inventory.PaperDoll.GetEquippedShield());
            Assert.Null(guard.Inventory.At(0).Item);
            Assert.Null(shield.transform.parent);
            Assert.Equal(new Vector3(5f, 0f, 7f), shield.transform.position);
            Assert.Equal(new List<Guid> { guard.InstanceGuid }, dropped);
        }
    }
}
