/*
 * Keeps grass detail meshes around the player: a 3×3 grid of controllers, indexed [x, z] from
 * south-west [0, 0] to north-east [2, 2], is bound to the terrain segment the player stands on and
 * its eight neighbours. Each Update waits for the scene, subscribes once to terraform events, and
 * does further work only after the player has moved at least one unit or a terraform event has set
 * a flag. Neighbour segments are reassigned only when the player's segment index changes, while
 * the controllers' active state is recomputed on every such update.
 */
using System.Collections.Generic;
using UnityEngine;
using IXNOREN.Utils;
using IXNOREN.World.Terraform;

namespace IXNOREN.World
{
	public sealed class DetailRenderMeshGrid : IXNORENBehaviour
	{
		public GameObject DetailRenderMeshPrefab;
		private GameObject Target;

		private Vector3 LastPosition;
		/// <summary>
		/// Starts at int.MinValue so the first HandleTerrainTransition normally sees a changed
		/// index and assigns all nine controllers.
		/// </summary>
		private (int, int) CurrentTerrainIndex = (int.MinValue, int.MinValue);
		
		/// <summary>
		/// Minimum distance in world units the target must move before the grid is re-evaluated.
		/// </summary>
		private const float DistanceThreshold = 1f;

		private TerrainDetailRenderMeshController[,] TerrainRenderMeshControllers = new TerrainDetailRenderMeshController[3, 3];
		private bool IsRegistered;
		private bool HasTerraformOccurred;
		
		private void Start()
		{
			this.InstantiateControllerGrid();
		}

		private void RegisterEvents()
		{
			// Update calls this every frame once the scene is ready, so the flag keeps the handler
			// from being added more than once.
			if (this.IsRegistered)
				return;
			
			Systems.World.Events.TerraformEvent += this.OnTerraformEvent;

			this.IsRegistered = true;
		}

		private void InstantiateControllerGrid()
		{
			this.TerrainRenderMeshControllers[0, 0] = CreateController("SW");
			this.TerrainRenderMeshControllers[1, 0] = CreateController("S");
			this.TerrainRenderMeshControllers[2, 0] = CreateController("SE");
			this.TerrainRenderMeshControllers[0, 1] = CreateController("W");
			this.TerrainRenderMeshControllers[1, 1] = CreateController("C");
			this.TerrainRenderMeshControllers[2, 1] = CreateController("E");
			this.TerrainRenderMeshControllers[0, 2] = CreateController("NW");
			this.TerrainRenderMeshControllers[1, 2] = CreateController("N");
			this.TerrainRenderMeshControllers[2, 2] = CreateController("NE");
		}

		private TerrainDetailRenderMeshController CreateController(string name)
		{
			var sectionDetailsObject = new GameObject("Terrain Segment Detail Render Mesh Controller (" + name + ")");
			sectionDetailsObject.transform.parent = this.transform;
			var sectionDetailsController = sectionDetailsObject.AddComponent<TerrainDetailRenderMeshController>();
			sectionDetailsController.RenderMeshPrefab = this.DetailRenderMeshPrefab;
			return sectionDetailsController;
		}

		private void Update()
		{
			if (!this.SceneReady())
				return;
			
			this.RegisterEvents();
			
			if (!this.GetTarget())
				return;

			if (!this.HasTerraformOccurred && !this.HasMoved())
				return;

			// The flag is cleared here so one terraform event triggers one refresh.
			this.HasTerraformOccurred = false;
			
			// Stored before the transition and toggle steps, which both read it as the player's
			// position.
			this.LastPosition = this.Target.transform.position;
			
			this.HandleTerrainTransition();
			this.ToggleRenderMeshes();
		}

		private bool GetTarget()
		{
			if (this.Target == null && Systems.PlayerData.PlayerGo != null)
			{
				this.Target = Systems.PlayerData.PlayerGo;
				this.LastPosition = this.Target.transform.position;
				// Shifting the stored position 1000 units along x makes the first HasMoved check
				// succeed (distance 1000 ≥ 1), forcing an initial refresh.
				this.LastPosition.x -= 1000.0f;
			}

			return this.Target != null;
		}
		
		private bool HasMoved()
		{
			return Vector3.Distance(this.Target.transform.position, this.LastPosition) >= DistanceThreshold;
		}

		private void HandleTerrainTransition()
		{
			var currentTerrain = Systems.World.Terrain.GetTerrainByPosition(this.LastPosition, true);
			if (currentTerrain.TerrainGridIndexX == this.CurrentTerrainIndex.Item1 &&
			    currentTerrain.TerrainGridIndexZ == this.CurrentTerrainIndex.Item2)
				return;

			this.CurrentTerrainIndex = (currentTerrain.TerrainGridIndexX, currentTerrain.TerrainGridIndexZ);
			
			// Neighbours are found by index offset: x − 1 is the west column 0, and z − 1 is the
			// south row 0.
			SetTerrainSegment(0, 0, Systems.World.Terrain.GetTerrainByIndex(this.CurrentTerrainIndex.Item1 - 1, this.CurrentTerrainIndex.Item2 - 1, false));
			SetTerrainSegment(1, 0, Systems.World.Terrain.GetTerrainByIndex(this.CurrentTerrainIndex.Item1,     this.CurrentTerrainIndex.Item2 - 1, false));
			SetTerrainSegment(2, 0, Systems.World.Terrain.GetTerrainByIndex(this.CurrentTerrainIndex.Item1 + 1, this.CurrentTerrainIndex.Item2 - 1, false));
			SetTerrainSegment(0, 1, Systems.World.Terrain.GetTerrainByIndex(this.CurrentTerrainIndex.Item1 - 1, this.CurrentTerrainIndex.Item2, false));
			SetTerrainSegment(1, 1, Systems.World.Terrain.GetTerrainByIndex(this.CurrentTerrainIndex.Item1,     this.CurrentTerrainIndex.Item2, false));
			SetTerrainSegment(2, 1, Systems.World.Terrain.GetTerrainByIndex(this.CurrentTerrainIndex.Item1 + 1, this.CurrentTerrainIndex.Item2, false));
			SetTerrainSegment(0, 2, Systems.World.Terrain.GetTerrainByIndex(this.CurrentTerrainIndex.Item1 - 1, this.CurrentTerrainIndex.Item2 + 1, false));
			SetTerrainSegment(1, 2, Systems.World.Terrain.GetTerrainByIndex(this.CurrentTerrainIndex.Item1,     this.CurrentTerrainIndex.Item2 + 1, false));
			SetTerrainSegment(2, 2, Systems.World.Terrain.GetTerrainByIndex(this.CurrentTerrainIndex.Item1 + 1, this.CurrentTerrainIndex.Item2 + 1, false));
		}

		private void SetTerrainSegment(int x, int z, ITerrainSegment segment)
		{
			// The cast yields null for any segment that is not a TerrainSegment, and that null is
			// passed on to the controller.
			this.TerrainRenderMeshControllers[x, z].SetTerrainSegment(segment as TerrainSegment);
		}

		private void ToggleRenderMeshes()
		{
			var minX = this.CurrentTerrainIndex.Item1 * Systems.World.Terrain.TerrainSegmentDimensions;
			var minZ = this.CurrentTerrainIndex.Item2 * Systems.World.Terrain.TerrainSegmentDimensions;
			var maxX = minX + Systems.World.Terrain.TerrainSegmentDimensions - 1;
			var maxZ = minZ + Systems.World.Terrain.TerrainSegmentDimensions - 1;
			// Example: with 256-unit segments and index (2, 3), the segment spans x 512–767; a
			// render distance of 50 gives a margin of 51, so a player at x 540 (< 563) turns on
			// the west controller.
			var grassDistance = GameOptions.Graphics.GetGrassRenderDistance() + 1f;

			var west = this.LastPosition.x < minX + grassDistance;
			var east = this.LastPosition.x > maxX - grassDistance;
			var north = this.LastPosition.z > maxZ - grassDistance;
			var south = this.LastPosition.z < minZ + grassDistance;

			this.TerrainRenderMeshControllers[0, 1].Activate(west); // center-west
			this.TerrainRenderMeshControllers[2, 1].Activate(east); // center-east
			this.TerrainRenderMeshControllers[1, 2].Activate(north); // north-center
			this.TerrainRenderMeshControllers[1, 0].Activate(south); // south-center
			// Corners are shown only when both adjoining edges are within range.
			this.TerrainRenderMeshControllers[0, 0].Activate(west && south); // south-west
			this.TerrainRenderMeshControllers[2, 0].Activate(east && south); // south-east
			this.TerrainRenderMeshControllers[0, 2].Activate(west && north); // north-west
			this.TerrainRenderMeshControllers[2, 2].Activate(east && north); // north-east
			this.TerrainRenderMeshControllers[1, 1].Activate(true); // center
		}

		private void OnTerraformEvent(TerraformMode mode, List<TerraformAdjustment> adjustments)
		{
			// Only a flag is set; the next Update re-runs the toggles even if the player has not
			// moved.
			this.HasTerraformOccurred = true;
		}
	}
}
