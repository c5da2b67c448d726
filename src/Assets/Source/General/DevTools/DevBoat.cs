/*
 * Moves a Rigidbody like a boat. Each physics step applies propulsion first and then a stabilizing
 * torque, and both need Rigidbody, which is looked up on this GameObject when unassigned.
 */
using UnityEngine;
using IXNOREN.Utils;

namespace IXNOREN.Assets.Source.General.DevTools
{
    public sealed class DevBoat : MonoBehaviour
    {
        public Vector3 Direction = new Vector3(0F, 0F, 1F);
        public float Magnitude = 1F;

        public float MaxPitchAngle = 45f;
        public float MaxRollAngle = 45f;

        public float StabilizationTorque = 1000f;

        public Rigidbody Rigidbody;
        public Transform PropulsionPoint; // tail-center or aft stern

        private void Start()
        {
            Rigidbody = Rigidbody != null ? Rigidbody : gameObject.GetComponent<Rigidbody>();
        }

        private void FixedUpdate()
        {
            if (Rigidbody == null) { return; }
            ApplyPropulsion();
            ApplyTorqueStabilization();
        }

        private void ApplyPropulsion()
        {
            // A force applied at an off-center point also turns the body, so one Direction gives
            // both thrust and torque about the center of mass.
            Vector3 force = Direction.normalized * Magnitude * Time.fixedDeltaTime;
            //Gets the spot where force will be applied in the world
            Rigidbody.AddForceAtPosition(force, PropulsionPoint.transform.position, ForceMode.Force);
        }

        private void ApplyTorqueStabilization()
        {
            Vector3 torque = CalculateStabilizationTorque();
            Rigidbody.AddRelativeTorque(torque, ForceMode.Force);
        }

        private Vector3 CalculateStabilizationTorque()
        {
            Vector3 worldEuler = transform.rotation.eulerAngles;

            //worldEuler is from 0-360, so we use WrapAngle to make it -180 to 180
            float pitch = Mathf.Clamp(MathUtils.WrapAngle(worldEuler.x) / MaxPitchAngle, -1f, 1f); // +1 = nose up, -1 = bow down
            float roll = Mathf.Clamp(MathUtils.WrapAngle(worldEuler.z) / MaxRollAngle, -1f, 1f); // +1 = right down, -1 = left down

            // The torque is proportional to the tilt, opposes it, and saturates at the max angles.
            // Example: a 22.5 degree pitch with MaxPitchAngle 45 gives 0.5, and with
            // StabilizationTorque 1000 that is -500 about local x. Yaw (y) is always zero, so
            // heading is never corrected.
            Vector3 stabilization = new Vector3(pitch, 0, roll) * -StabilizationTorque;
            return stabilization;
        }

        private void Report()
        {
            Debug.Log(CalculateStabilizationTorque());
        }
    }
}
