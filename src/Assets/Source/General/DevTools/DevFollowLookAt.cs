/*
 * Places this object relative to Target after Update has run, then turns it to face Target.
 */
using UnityEngine;
using IXNOREN.Utils;

namespace IXNOREN.Assets.Source.General.DevTools
{
    public sealed class DevFollowLookAt : MonoBehaviour
    {
        public Transform Target;
        public Vector3 OffsetDir = new Vector3(0F, 1F, -1F);
        public float Distance = 10F;
        public bool World = true;

        private void LateUpdate()
        {
            if (Target == null) { return; }
            if (World)
            {
                // Example: OffsetDir (0,1,-1) with Distance 10 puts this object 10 units above
                // Target and 10 toward world -z, whichever way Target faces.
                gameObject.transform.position = Target.transform.position + (OffsetDir * Distance);
            }
            else
            {
                // Distance is not used in this branch.
                gameObject.transform.position = Target.transform.position + (Target.transform.forward.xnz() * OffsetDir.z) + OffsetDir.nyn();
            }

            gameObject.transform.LookAt(Target);
        }
    }
}
