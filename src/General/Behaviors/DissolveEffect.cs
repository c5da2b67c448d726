/*
 * Swaps a mesh's material for a per-object copy of a shared dissolve material and drives its
 * _DissolveProgress from 0 to 1 over DissolveRate seconds.
 */
using UnityEngine;

namespace IXNOREN.General.Behaviors
{
	public sealed class DissolveEffect : MonoBehaviour
	{
		public const float DissolveRate = 1.0f;
		private const string DissolveMaterialPath = "Materials/Effects/Dissolve";
		private static Material DissolveMaterial;

		private Material DissolveMaterialInstance;
		private float Elapsed;

		private void Start()
		{
			if (DissolveMaterial == null)
			{
				DissolveMaterial = Resources.Load(DissolveMaterialPath) as Material;
			}

			MeshRenderer mr = this.GetComponent<MeshRenderer>();
			if (mr != null)
			{
				// Each object gets its own copy, so its progress stays apart from the shared
				// static material, which is loaded only once.
				DissolveMaterialInstance = Instantiate(DissolveMaterial);
				DissolveMaterialInstance.mainTexture = mr.material.mainTexture;
				mr.material = DissolveMaterialInstance;
			}
			else
			{
				// Without a MeshRenderer the component disables and removes itself, so Update
				// never runs with a null instance.
				enabled = false;
				Destroy(this);
			}
		}

		private void Update()
		{
			float progress = Mathf.Clamp01(Elapsed / DissolveRate);
			DissolveMaterialInstance.SetFloat("_DissolveProgress", progress);
			Elapsed += Time.deltaTime;
		}
	}
}
