/*
 * Lets the player steer a boat; only move input is handled, and every other input returns false.
 */
using UnityEngine.InputSystem;
using IXNOREN.Input;
using IXNOREN.Utils;

namespace IXNOREN.Entities.Vehicles
{
	public class BoatInputInterceptor : IPlayerInputInterceptor
	{
		private BoatController Boat;
		
		public BoatInputInterceptor(BoatController boat)
		{
			Boat = boat;
		}
		public bool OnInputClick(InputAction.CallbackContext context)
		{
			return false;
		}
		public bool OnInputAttack(InputAction.CallbackContext context)
		{
			return false;
		}
		public bool OnInputBlock(InputAction.CallbackContext context)
		{
			return false;
		}
		public bool OnInputDestroyBuildable(InputAction.CallbackContext context)
		{
			return false;
		}
		public bool OnInputInteract(InputAction.CallbackContext context)
		{
			return false;
		}
		public bool OnInputJump(InputAction.CallbackContext context)
		{
			return false;
		}
		public bool OnInputMove(InputAction.CallbackContext context)
		{
			// A cancelled move stops both the turning and the throttle input.
			if (context.canceled)
			{
				Boat.SetTurningDirection(0f);
				Boat.ToggleThrottle(0f);
				return false;
			}
			
			// Stick X becomes turning and stick Y becomes throttle; for example, (0.5, -1) turns
			// halfway while reversing at full throttle.
			var input = context.ReadValue<UnityEngine.Vector2>().xny();
			Boat.SetTurningDirection(input.x);
			Boat.ToggleThrottle(input.z);
			return true;
		}
		public bool OnInputOther(InputAction.CallbackContext context)
		{
			return false;
		}
		public bool OnInputRun(InputAction.CallbackContext context)
		{
			return false;
		}
		public bool OnInputScroll(InputAction.CallbackContext context)
		{
			return false;
		}
		public bool OnInputToggleWeapon(InputAction.CallbackContext context)
		{
			return false;
		}
		public bool OnInputTargetLock(InputAction.CallbackContext context)
		{
			return false;
		}
	}
}
