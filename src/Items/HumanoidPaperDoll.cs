/*
 * Humanoid form of the paper doll, with no members beyond its base.
 */
using UnityEngine;

namespace IXNOREN.Items
{
    public sealed class HumanoidPaperDoll : PaperDollBase
    {
    }
}
