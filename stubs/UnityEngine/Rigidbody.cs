// Stand-in for UnityEngine's Rigidbody: keeps the values set on it; a non-kinematic one is moved by the forces,
// torques and gravity given to it in the physics step after each fixed step (PhysicsStep). Nothing collides with it.
namespace UnityEngine
{
    /// <summary>
    /// position is the transform's position. Its centre of mass is its position, and its inertia about any axis is
    /// its mass times 1 m² (a plain stand-in for the tensor Unity works out from its colliders).
    /// </summary>
    public class Rigidbody : Component
    {
        public Vector3 linearVelocity { get; set; }
        public Vector3 angularVelocity { get; set; }
        public float mass { get; set; } = 1f;
        public bool isKinematic { get; set; }
        public bool useGravity { get; set; } = true;
        public bool detectCollisions { get; set; } = true;

        /// <summary>The forces and torques given since the last step; an impulse counts as the force that gives it over one step.</summary>
        private Vector3 Force;
        private Vector3 Torque;

        public Vector3 position
        {
            get => transform.position;
            set => transform.position = value;
        }

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            Force += mode == ForceMode.Impulse ? force / Time.fixedDeltaTime : force;
        }

        /// <summary>The force, and the torque it gives about the centre of mass.</summary>
        public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode = ForceMode.Force)
        {
            AddForce(force, mode);
            AddTorque(Vector3.Cross(position - this.position, force), mode);
        }

        public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
        {
            Torque += mode == ForceMode.Impulse ? torque / Time.fixedDeltaTime : torque;
        }

        /// <summary>A torque about the body's own axes.</summary>
        public void AddRelativeTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
        {
            AddTorque(transform.TransformDirection(torque), mode);
        }

        /// <summary>
        /// The velocity of the body at a world point: its linear velocity plus its turning about its position.
        /// </summary>
        public Vector3 GetPointVelocity(Vector3 worldPoint)
        {
            return linearVelocity + Vector3.Cross(angularVelocity, worldPoint - position);
        }

        /// <summary>
        /// One physics step: a non-kinematic body's velocities change by force / mass (plus gravity when useGravity)
        /// and torque / inertia, then it moves and turns by them. The forces given are used up either way.
        /// </summary>
        internal void Integrate(float deltaTime)
        {
            if (!isKinematic)
            {
                linearVelocity += (Force / mass + (useGravity ? Physics.gravity : Vector3.zero)) * deltaTime;
                angularVelocity += Torque / mass * deltaTime;
                position += linearVelocity * deltaTime;
                float degrees = angularVelocity.magnitude * deltaTime * Mathf.Rad2Deg;
                if (degrees > 0f)
                {
                    transform.rotation = Quaternion.AngleAxis(degrees, angularVelocity) * transform.rotation;
                }
            }
            Force = Vector3.zero;
            Torque = Vector3.zero;
        }
    }
}
