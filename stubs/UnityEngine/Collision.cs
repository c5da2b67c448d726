// Stand-in for UnityEngine's Collision: what a contact between two bodies would report. Nothing simulates here,
// so the engine raises none; one made holds no contacts.
namespace UnityEngine
{
    public class Collision
    {
        private readonly ContactPoint[] Contacts = new ContactPoint[0];

        /// <summary>The object collided with.</summary>
        public GameObject gameObject { get; }

        /// <summary>The linear velocity of the two bodies relative to each other.</summary>
        public Vector3 relativeVelocity { get; }

        public int contactCount => Contacts.Length;

        public ContactPoint GetContact(int index) => Contacts[index];
    }
}
