/*
 * Pushes a Rigidbody every physics step with a constant force along Direction, normalized so only
 * Magnitude sets its strength; the body is looked up on this GameObject when none is assigned.
 */
using UnityEngine;

namespace IXNOREN.Assets.Source.General.DevTools
{
    public sealed class DevApplyForce : MonoBehaviour
    {
        public Vector3 Direction = new Vector3(0F, 0F, 1F);
        public float Magnitude = 1F;
        public Rigidbody Rigidbody;

        private void Start()
        {
            Rigidbody = Rigidbody != null ? Rigidbody : gameObject.GetComponent<Rigidbody>();
        }

        private void FixedUpdate()
        {
            if(Rigidbody == null) { return; }

            Vector3 dir = Direction.normalized *  Magnitude * Time.fixedDeltaTime;
            Rigidbody.AddForce(dir, ForceMode.Force);
        }
    }
}
