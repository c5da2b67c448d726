/*
 * One recipe ingredient: an item id, a required Count defaulting to one, and a Consume flag
 * defaulting to true.
 */
using System.Collections.Generic;
using IXNOREN.Utils;

namespace IXNOREN.Build
{
    public sealed class RecipeInputItem
    {
        public string ItemId;

        private static List<string> AllItemIds => EditorAddressableList.ItemIds;
        private static bool ItemIdsNotLoaded => AllItemIds.Count == 0;

        public int Count = 1;
        public bool Consume = true;
    }
}
