/*
 * Lists each recipe input paired with the quantity already present.
 */
using System.Collections.Generic;

namespace IXNOREN.Build
{
    public sealed class RecipeInputReadout
    {
        public List<(RecipeInputItem, int)> ItemInput = new List<(RecipeInputItem, int)>();
    }
}
