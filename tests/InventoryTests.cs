/*
 * Plays the shipped Meadow through the inventory screen and checks the player's inventory slots
 * after each command. Slot and Count read a slot by index, giving null or 0 when it is empty.
 * OpenInventory starts play and opens the screen before the drags and points, which address grid
 * cells by column and row.
 */
using IXNOREN.Entities;
using IXNOREN.Items;
using UnityEngine;
using Xunit;

namespace IXNOREN.Tests
{
    /// <summary>
    /// The player's items on the shipped Meadow, driven with the start's commands: picking up the
    /// stone that lies by the start, the inventory screen's drags (move, swap, merge, drop), equipping
    /// on the paper doll, using a berry and the slot tooltip.
    /// </summary>
    public sealed class InventoryTests : EngineTest
    {
        private Inventory Inventory => Game.PlayerData.Player.Inventory;

        /// <summary>
        /// Null when the slot holds nothing, so empty slots compare equal to null.
        /// </summary>
        private string Slot(int index) => Inventory.At(index).Item?.Descriptor.Id;

        private int Count(int index) => Inventory.At(index).Item?.Count ?? 0;

        private void OpenInventory()
        {
            StartPlay();
            Tap("OpenInventory");
            // Two frames let the screen build before its cells are pointed at.
            Command("frames 2");
        }

        [Fact]
        public void InteractPicksUpTheStoneLyingByThePlayer()
        {
            StartPlay();
            Assert.NotNull(GameObject.Find("StoneProxy"));
            // Counted first so the check is relative to whatever stones the player starts with.
            int stones = Inventory.GetItemCount("Stone");

            Tap("Interact");
            Command("frames 2");

            Assert.Null(GameObject.Find("StoneProxy"));
            // The stone lying by the start gives three stones.
            Assert.Equal(stones + 3, Inventory.GetItemCount("Stone"));
        }

        [Fact]
        public void DragsMoveSwapAndMergeStacksAndDropOutOfTheGrid()
        {
            OpenInventory();
            Assert.Equal("Plank", Slot(4));

            // Cells are (column, row): (4, 0) is slot 4 and (1, 1) is slot 9, so a row holds eight
            // slots.
            Command("drag \"InventoryGrid (4, 0)\" \"InventoryGrid (1, 1)\"");
            Assert.Null(Slot(4));
            Assert.Equal("Plank", Slot(9));

            Command("drag \"InventoryGrid (2, 0)\" \"InventoryGrid (3, 0)\"");
            // Dropping onto a filled slot swaps the two items.
            Assert.Equal(("TerraformTool", "Hammer"), (Slot(2), Slot(3)));

            Assert.Equal((5, 1), (Count(6), Count(7)));
            Command("drag \"InventoryGrid (6, 0)\" \"InventoryGrid (7, 0)\"");
            // Dragging the stack of five onto the single one leaves one and five.
            Assert.Equal((1, 5), (Count(6), Count(7)));

            Command("point InventoryGrid (5, 0)");
            Command("press Click");
            // Point with no cell moves the pointer off the grid, so the release drops the item
            // into the world as a proxy.
            Command("point");
            Command("release Click");
            Assert.Null(Slot(5));
            Assert.NotNull(GameObject.Find("BerryProxy"));
        }

        [Fact]
        public void DraggingToThePaperDollEquipsOnlyForItsSlotAndBackUnequips()
        {
            OpenInventory();
            Item sword = Inventory.At(0).Item;
            Assert.Equal(PaperDollSlotType.HeldRight, sword.EquippedTo);

            // The paper doll's (0, 0) cell is the right hand; dragging it to an empty cell
            // unequips the sword.
            Command("drag \"PaperDollGrid (0, 0)\" \"InventoryGrid (0, 1)\"");
            Assert.Equal(PaperDollSlotType.None, sword.EquippedTo);
            Command("drag \"InventoryGrid (2, 0)\" \"PaperDollGrid (0, 0)\"");
            // (0, 1) is the left hand, and the shield dragged there is then found in slot 1.
            Command("drag \"InventoryGrid (6, 0)\" \"PaperDollGrid (0, 1)\"");

            Assert.Equal(PaperDollSlotType.HeldRight, Inventory.At(2).Item.EquippedTo);
            Assert.Equal(PaperDollSlotType.HeldLeft, Inventory.At(1).Item.EquippedTo);
            Assert.Equal("Shield", Inventory.PaperDoll.GetSlot(PaperDollSlotType.HeldLeft).ItemId);
        }

        [Fact]
        public void AltClickOnABerryEatsOneAndHeals()
        {
            OpenInventory();
            EntityStats stats = Game.PlayerData.Player.Stats;
            var villager = GameObject.Find("Villager(Clone)").GetComponent<Entity>();
            // The villager is named as the source of 30 damage, taking health from 100 to 70 once
            // the queued change is applied two frames later.
            stats.EnqueueModification(new StatModificationDescriptor(StatType.Health, -30f, stats.EntityGuid, villager.InstanceGuid));
            Command("frames 2");
            Assert.Equal(70f, stats.GetStatValue(StatType.Health).Current);

            Command("point InventoryGrid (5, 0)");
            // Alt-click on the berry slot eats one berry: its count of three drops to two and
            // health rises by 20.
            Tap("AltClick");
            Command("frames 2");

            Assert.Equal(2, Count(5));
            Assert.Equal(90f, stats.GetStatValue(StatType.Health).Current);
        }

        [Fact]
        public void PointingAtASlotOpensItsItemsTooltip()
        {
            OpenInventory();

            Command("point InventoryGrid (5, 0)");

            string screen = Example.Program.ShowScreen();
            // The tooltip screen opens on top of the inventory, and its text joins the item's
            // fields with slashes, one of them empty.
            Assert.Contains("screens Tooltips, PlayerInventory", screen);
            Assert.Contains("TooltipText: Berry / Consumable /  / A handful of wild berries. Restores 20 health.", screen);
        }
    }
}
