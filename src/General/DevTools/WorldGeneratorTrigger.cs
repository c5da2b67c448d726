/*
 * Runs the world generator once when a Jump action is canceled, then removes this component so
 * later Jumps do nothing.
 */
using UnityEngine.InputSystem;

using IXNOREN.Input;
using IXNOREN.World;

namespace IXNOREN.General.DevTools
{
	public sealed class WorldGeneratorTrigger : UIInputHandlerBase
	{
		public WorldGenerator Generator;

		protected override void OnInput(InputAction.CallbackContext context)
		{
			if (context.canceled && string.Equals(context.action.name, "Jump"))
			{
				Generator.Generate();
				Destroy(this);
			}
		}
	}
}
