/*
 * Marks a transform as the attach point for a paper doll slot, with flags for armed and disarmed
 * use. In the editor it is drawn as a small light-green wire sphere.
 */
using UnityEngine;
using IXNOREN.Utils;

namespace IXNOREN.Items
{
    public sealed class EquipmentAttachPoint : IXNORENBehaviour
    {
        public PaperDollSlotType EquipmentSlot;
        public bool IsOnItemProxy;
        public bool UseForArmedState = true;
        public bool UseForDisarmedState = true;

        public void OnDrawGizmos()
        {
            // Saves the gizmo color and restores it afterwards, so later gizmo drawing is not
            // tinted.
            Color defaultColor = Gizmos.color;
            Gizmos.color = Colors.LightGreen;
            Gizmos.DrawWireSphere(transform.position, 0.025f);
            Gizmos.color = defaultColor;
        }
    }
}
