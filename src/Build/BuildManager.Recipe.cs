using System.Collections.Generic;
using UnityEngine;
using IXNOREN.Entities;
using IXNOREN.Utils;

namespace IXNOREN.Build
{
    public sealed class Recipe
    {
        public List<RecipeInputItem> ItemInput = new List<RecipeInputItem>();
        
        /// <summary>
        /// Returns if the local player has the ItemInput for the recipe
        /// </summary>
        public bool AreRecipeRequirementsMet(CharacterEntity entity)
        {
            foreach(var itemInput in ItemInput)
            {
                // Shared inventory always counts 0, so only the entity's own inventory satisfies a
                // recipe; a null inventory fails any item with Count above 0.
                if(GetItemCountInLocalInventory(entity, itemInput.ItemId) + GetItemCountInSharedInventory(entity, itemInput.ItemId) < itemInput.Count)
                {
                    return false;
                }
            }

            // An empty recipe is always met.
            return true;
        }

        /// <summary>
        /// Used in the HUD for having a readout of the recipe input quantities and the quantity already present in the player's inventory
        /// </summary>
        public RecipeInputReadout GetRecipeInputReadout(CharacterEntity entity)
        {
            RecipeInputReadout result = new RecipeInputReadout();

            foreach(var itemInput in ItemInput)
            {
                // Counts are reported even when already enough, so the HUD can show
                // have-versus-need.
                int quantityPresent = GetItemCountInLocalInventory(entity, itemInput.ItemId) + GetItemCountInSharedInventory(entity, itemInput.ItemId);
                result.ItemInput.Add((itemInput, quantityPresent));
            }

            return result;
        }

        /// <summary>
        /// Returns the recipe itemInputs as a list
        /// </summary>
        public List<(string, int)> GetRecipeItemInputAsList()
        {
            // The Consume flag is not carried over, so every input is listed for removal.
            List<(string, int)> result = new List<(string, int)>();

            foreach(var itemInput in ItemInput)
            {
                result.Add((itemInput.ItemId, itemInput.Count));
            }

            return result;
        }

        private int GetItemCountInLocalInventory(CharacterEntity entity, string itemId)
        {
            if(entity?.Inventory == null)
            {
                return 0;
            }
            return entity.Inventory.GetItemCount(itemId);
        }

        private int GetItemCountInSharedInventory(Entity entity, string itemId)
        {
            //Shared inventories are not counted
            return 0;
        }
    }
}
