/*
 * Player inventory menu. RegisterEvents binds the inventory grid and paper-doll grid to the
 * player's inventory and rebuilds both. It then, for each slot with something equipped, passes the
 * inventory button that holds that item instance to the paper-doll button through OnDrop, and
 * reports the item as equipped to the paper-doll grid.
 */
using IXNOREN.Entities;
using IXNOREN.Items;
using IXNOREN.Utils;
using UnityEngine;

namespace IXNOREN.UI
{
    public sealed class InventoryScreen : GameMenuScreenBehaviour
    {
        public InventoryGrid    InventoryGrid;
        public PaperDollGrid    PaperDollGrid;
        public int Columns = 8;

        public override string Id => "PlayerInventory";
        public override Input.InputMode InputOverride => Input.InputMode.Menu;
        public override string          Hotkey => "OpenInventory";
        public override GameMenuScreens.GameMenuScreen GameMenuScreen => GameMenuScreens.GameMenuScreen.Inventory;


        private CharacterEntity InventoryOwner;


        public override void RegisterEvents()
        {
            InventoryOwner = Systems.PlayerData.Player;

            // Without a player there is no inventory to bind, so the grids are left unbuilt.
            if( InventoryOwner == null )
            {
                Logger.Error("Inventory owner entity is NULL during GUI inventory startup.");
                return;
            }

            RebuildInventoryGrid();
        }

        private void RebuildInventoryGrid()
        {
            InventoryGrid.Inventory = InventoryOwner.Inventory;
            // The inventory grid is rebuilt before the paper-doll pass, because that pass looks up
            // item buttons in it.
            InventoryGrid.Rebuild();

            PaperDollGrid.PaperDoll = InventoryOwner.Inventory.PaperDoll;
            PaperDollGrid.Rebuild();
            PopulatePaperDollGrid();
        }

        private void PopulatePaperDollGrid()
        {
            foreach( var slotType in PaperDollGrid.PaperDoll.GetAllSlotTypes() )
            {
                var paperDollSlot = PaperDollGrid.PaperDoll.GetSlot(slotType);

                if( paperDollSlot.IsOpen ) // Nothing equipped in this slot.
                    continue;

                // Equipped slots without a matching button, or without an inventory button holding
                // the item, are logged and skipped. The other slots are still processed.
                var paperDollViewButton = PaperDollGrid.GetButton(slotType);

                if( paperDollViewButton == null )
                {
                    Logger.Error($"Failed to find PaperDollGrid slot button for equipped item '{paperDollSlot.ItemInstance.InstanceGuid}' ({paperDollSlot.ItemId})");
                    continue;
                }

                var inventoryViewButton = InventoryGrid.GetSlotButtonContaining(paperDollSlot.ItemInstance);

                if( inventoryViewButton == null )
                {
                    Logger.Error($"Failed to find inventory slot for equipped item '{paperDollSlot.ItemInstance.InstanceGuid}' ({paperDollSlot.ItemId})");
                    continue;
                }

                inventoryViewButton.OnDrop(paperDollViewButton);
                PaperDollGrid.OnItemEquipped(paperDollSlot.ItemInstance, PaperDollGrid.PaperDoll, slotType);
            }
        }
    }
}
