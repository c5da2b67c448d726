// Stand-in for UnityEngine's Joint: keeps the body it is connected to; simulates nothing.
namespace UnityEngine
{
    public class Joint : Component
    {
        /// <summary>The body this joint is connected to; null for a joint fixed to the world.</summary>
        public Rigidbody connectedBody { get; set; }
    }
}
