/*
 * Snaps the object onto the player's position on each physics step, skipping any step where no
 * player object exists.
 */
using UnityEngine;

namespace IXNOREN.General.Behaviors
{
	public sealed class FollowPlayer : IXNORENBehaviour
	{
		private void FixedUpdate()
		{
			GameObject playerGo = Systems?.PlayerData?.PlayerGo;
			if (playerGo == null) return;

			transform.position = playerGo.transform.position;
		}
	}
}
