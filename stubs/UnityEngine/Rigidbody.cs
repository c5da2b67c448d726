// Stand-in for UnityEngine's Rigidbody: keeps the values set on it. No simulation moves it: forces and torques
// given to it are applied by nothing, so they change none of its values.
namespace UnityEngine
{
    /// <summary>
    /// position is the transform's position, which a simulation step would otherwise carry over.
    /// </summary>
    public class Rigidbody : Component
    {
        public Vector3 linearVelocity { get; set; }
        public Vector3 angularVelocity { get; set; }
        public float mass { get; set; } = 1f;
        public bool isKinematic { get; set; }
        public bool useGravity { get; set; } = true;
        public bool detectCollisions { get; set; } = true;

        public Vector3 position
        {
            get => transform.position;
            set => transform.position = value;
        }

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
        }

        public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode = ForceMode.Force)
        {
        }

        public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
        {
        }

        public void AddRelativeTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
        {
        }

        /// <summary>
        /// The velocity of the body at a world point: its linear velocity plus its turning about its position.
        /// </summary>
        public Vector3 GetPointVelocity(Vector3 worldPoint)
        {
            return linearVelocity + Vector3.Cross(angularVelocity, worldPoint - position);
        }
    }
}
