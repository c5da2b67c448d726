/*
 * Returns a force along the object's forward axis equal to MaxForce times the modifier, so 100 ×
 * 0.5 gives 50.
 */
using UnityEngine;

namespace IXNOREN.Entities.Vehicles
{
	public sealed class BoatPropulsion : IXNORENBehaviour
	{
		public float MaxForce = 100f;

		public Vector3 CalculatePropulsionForce(float forceModifier)
		{
			return transform.forward * MaxForce * forceModifier;
		}
	}
}
