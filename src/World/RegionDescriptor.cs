/*
 * Holds one region's configuration: terrain layer ids chosen by slope, entity spawn groups,
 * ambient audio ids and region effects. Layer ids resolve to descriptors through the global layer
 * dictionary on every access. PopulateTerrainTextureIndices caches the texture index of each
 * layer's surface. GetLayerId and GetLayer pick among the three layers by a steepness value.
 */
using System.Collections.Generic;
using Sirenix.OdinInspector;
using IXNOREN.Utils;
using UnityEngine;

namespace IXNOREN.World
{
	public sealed class RegionDescriptor : IXNORENBehaviour
	{
		public string Id;
		public string Name;

		public string BaseLayerId;
		public string LowSteepnessLayerId;
		public string HighSteepnessLayerId;
		public string SingletonSpawn;

		private float LowSteepnessMinimumAngle = 25f;
		private float HighSteepnessMinimumAngle = 35f;

		public TerrainLayerDescriptor BaseLayer => GameManager.Instance.Layers.LayerDictionary.GetDescriptor(BaseLayerId);
		public TerrainLayerDescriptor LowLayer => GameManager.Instance.Layers.LayerDictionary.GetDescriptor(LowSteepnessLayerId);
		public TerrainLayerDescriptor HighLayer => GameManager.Instance.Layers.LayerDictionary.GetDescriptor(HighSteepnessLayerId);

		public int BaseLayerTextureIndex { get; private set; }
		public int LowLayerTextureIndex { get; private set; }
		public int HighLayerTextureIndex { get; private set; }
		public List<UniformEntitySpawnGroup> EntitySpawnGroups = new List<UniformEntitySpawnGroup> ();
		public List<ClusterEntitySpawnGroup> ClusterSpawnGroups = new List<ClusterEntitySpawnGroup> ();

		public List<string> AmbientAudio = new List<string> ();		

		public List<RegionEffect> Effects = new List<RegionEffect> ();

		/// <summary>
		/// Dereferences each resolved layer and its SurfaceDescriptor, so all three ids need to
		/// resolve. The indices keep their previous values until this runs.
		/// </summary>
		public void PopulateTerrainTextureIndices(TerrainTextures textures)
		{
			BaseLayerTextureIndex = textures.GetIndex(BaseLayer.SurfaceDescriptor.TerrainTextureId);
			LowLayerTextureIndex = textures.GetIndex(LowLayer.SurfaceDescriptor.TerrainTextureId);
			HighLayerTextureIndex = textures.GetIndex(HighLayer.SurfaceDescriptor.TerrainTextureId);
		}

		public string GetLayerId(float steepness)
		{
			// Thresholds apply in order. At 30 the low layer is used if its id is set. At 40 the
			// high layer wins if set, otherwise the low one, otherwise the base. An empty id
			// leaves the earlier choice in place.
			string layerId = BaseLayerId;
			if (steepness >= LowSteepnessMinimumAngle && !string.IsNullOrEmpty(LowSteepnessLayerId)) {
				layerId = LowSteepnessLayerId;
			}
			if (steepness >= HighSteepnessMinimumAngle && !string.IsNullOrEmpty(HighSteepnessLayerId)) {
				layerId = HighSteepnessLayerId;
			}
			return layerId;
		}

		public TerrainLayerDescriptor GetLayer(float steepness)
		{
			string id = GetLayerId(steepness);
			return GameManager.Instance.Layers.LayerDictionary.GetDescriptor(id);
		}

		#region EDITOR
		/// <summary>
		/// Editor-side id lists; each NotLoaded flag is true while its list is empty.
		/// </summary>
		private static List<string> AllLayerIds => EditorAddressableList.TerrainLayerIds;
		private static bool LayerIdsNotLoaded => AllLayerIds.Count == 0;

		private static List<string> AllEntityIds => EditorAddressableList.EntityIds;
		private static bool EntityIdsNotLoaded => AllEntityIds.Count == 0;

		private static List<string> AllAudioIds => EditorAddressableList.AudioIds;
		private static bool AudioIdsNotLoaded => AllAudioIds.Count == 0;
		#endregion EDITOR
	}
}
