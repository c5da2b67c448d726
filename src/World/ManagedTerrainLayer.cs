/*
 * Pairs one terrain layer map and its descriptor with the detail materials built from it, and
 * persists them through a TerrainLayerSection. The single-argument constructor leaves Id, map and
 * descriptor unset until OnLoad fills them, and OnLoad then rebuilds the detail materials from the
 * descriptor.
 */
using System.Collections.Generic;
using UnityEngine;
using IXNOREN.SaveLoad;
using IXNOREN.Utils;

namespace IXNOREN.World
{
    public sealed class ManagedTerrainLayer : ISaveable<TerrainLayerSection>
	{
		public List<TerrainDetailMaterial> DetailMaterials { get; set; } = new List<TerrainDetailMaterial>();

		public string Id { get; private set; }
		public TerrainSegmentLayerManager Parent { get; private set; }
		public TerrainLayerDescriptor LayerDescriptor { get; private set; }
		public TerrainLayerMap Map { get; private set; }		
		
		public ManagedTerrainLayer(TerrainSegmentLayerManager parent) { this.Parent = parent; }
		public ManagedTerrainLayer(string id, TerrainSegmentLayerManager parent, TerrainLayerMap map)
		{
			this.Id = id;
			this.Parent = parent;
			this.Map = map;
			this.LayerDescriptor = map.LayerDescriptor;
		}

		public void SetRegrowthMap(Texture2D regrowthMap)
		{
			foreach (var dm in this.DetailMaterials)
			{
				dm.SetRegrowthMap(regrowthMap);
			}
		}

		public void OnSave(TerrainLayerSection saveSection, int slot, string sceneId, SaveAction saveAction)
		{
			// Only a world generation save writes data; every other save action leaves the section unchanged.
			if (saveAction != SaveAction.WorldGeneration)
				return;

			using(new TimedSection("ManagedTerrainlayer.OnSave"))
			{
				saveSection.ManagedLayerId = this.Id;
				saveSection.LayerId = this.LayerDescriptor.Id;
				// SafeSave gets the section's existing map entry together with the live map, and
				// its result replaces that entry.
				saveSection.TerrainLayerMap = SaveUtils.SafeSave(saveSection.TerrainLayerMap, this.Map, slot, sceneId, saveAction);

				foreach (var dm in this.DetailMaterials)
				{
					// Detail materials are saved with a null section, and null entries in the list
					// are skipped.
					dm?.OnSave(null, slot, sceneId, saveAction);
				}
			}
		}

		public void OnLoad(TerrainLayerSection saveSection, int slot, string sceneId)
		{
			this.Id = saveSection.ManagedLayerId;
			this.LayerDescriptor = GameManager.Instance.Layers.LayerDictionary.GetDescriptor(saveSection.LayerId);

			// An existing map is reused and reloaded in place; a new one is created only when none
			// is set.
			this.Map = this.Map ?? new TerrainLayerMap();
			this.Map.OnLoad(saveSection.TerrainLayerMap, slot, sceneId);

			// The list is replaced rather than cleared, so materials from before the load are
			// dropped from this layer; it stays empty when the descriptor has no detail
			// descriptors.
			this.DetailMaterials = new List<TerrainDetailMaterial>();
			
			if (this.LayerDescriptor.DetailDescriptors.IsNullOrEmpty())
				return;

			foreach (var detailDescriptor in this.LayerDescriptor.DetailDescriptors)
			{
				if (detailDescriptor == null)
					continue;

				var material = new TerrainDetailMaterial(this.Parent.Parent, detailDescriptor);
				material.SetLayerMapPixels(this.Map.Pixels);
				material.OnLoad(null, slot, sceneId);
				this.DetailMaterials.Add(material);
			}
		}
    }
}
