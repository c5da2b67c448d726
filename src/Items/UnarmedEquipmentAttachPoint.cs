/*
 * Marks a transform with a paper doll slot and draws it in the editor as a small light-green wire
 * sphere.
 */
using UnityEngine;
using IXNOREN.Utils;

namespace IXNOREN.Items
{
    public sealed class UnarmedEquipmentAttachPoint : IXNORENBehaviour
    {
        public PaperDollSlotType EquipmentSlot;

        public void OnDrawGizmos()
        {
            // The previous gizmo color is restored after drawing.
            Color defaultColor = Gizmos.color;
            Gizmos.color = Colors.LightGreen;
            Gizmos.DrawWireSphere(transform.position, 0.025f);
            Gizmos.color = defaultColor;
        }
    }
}
