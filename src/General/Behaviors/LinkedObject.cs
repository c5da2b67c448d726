/*
 * Pairs two objects so that enabling, disabling and destroying the parent side is mirrored on the
 * other object; the child side's link only stores the reference.
 */
using UnityEngine;

namespace IXNOREN.General.Behaviors
{
	public sealed class LinkedObject : MonoBehaviour
	{
		public GameObject Other;

		public bool IsParent { get; private set; }

		public static void LinkTo(GameObject parent, GameObject child)
		{
			if (parent == null || child == null || parent == child)
			{
				return;
			}

			LinkedObject parentLink = parent.AddComponent<LinkedObject>();
			parentLink.Other = child;

			LinkedObject childLink = child.AddComponent<LinkedObject>();
			childLink.Other = parent;

			// IsParent is set after AddComponent, so the OnEnable fired by adding the component
			// does nothing on either side.
			parentLink.IsParent = true;
		}

		private void OnEnable()
		{
			if (IsParent == false) return;

			if (Other != null)
			{
				Other.SetActive(true);
			}
		}

		private void OnDisable()
		{
			if (IsParent == false) return;

			if (Other != null)
			{
				Other.SetActive(false);
			}
		}

		private void OnDestroy()
		{
			if (IsParent == false) return;

			if (Other != null)
			{
				Destroy(Other);
			}
		}
	}
}
