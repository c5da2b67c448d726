/*
 * Runs world generation spread across physics ticks. Generate resets the state, and
 * SetupWorldAndContext initializes the context, collects one scope per active module under each
 * active zone, creates the module iterator and rebuilds the scene's world. FixedUpdate then
 * advances that iterator one step per tick while the status is Generating; each yielded false is
 * one unit of work and a yielded true ends the run. Zones are then registered with the zone map,
 * the terrain is shown, timings are written and WorldGenerationCompleteEvent is raised.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;
using IXNOREN.Utils;

namespace IXNOREN.World
{
	public sealed class WorldGenerator : IXNORENBehaviour
	{
		public WorldGenerationState Status;
		public WorldGenerationContext Context;
		private Scene CurrentScene;

		public delegate void OnWorldGenerationComplete(WorldGenerator worldGenerator);
		public static event OnWorldGenerationComplete WorldGenerationCompleteEvent;

		public void Generate()
		{
			this.Generate(null);
		}

		public void Generate(Scene scene)
		{
			this.Status = new WorldGenerationState();
			this.CurrentScene = scene ?? GameManager.Instance.Scenes.Main;

			TimingProfiler.Clear();

			// The profiler is cleared and a fresh state created even when the context is missing;
			// FixedUpdate also returns early without a context, so nothing runs.
			if (this.Context == null)
			{
				Logger.Error($"Unable to perform World Generation: missing context!");
				return;
			}

			this.Status.GenerationStartTime = DateTime.Now;
			this.Status.Status = WorldGenerationStatus.Generating;

			SetupWorldAndContext();
		}

		private void SetupWorldAndContext()
		{
			this.Context.Initialize(this, this.CurrentScene);

			this.GatherGenerationScopes();
			// The iterator body does not start until its first MoveNext in FixedUpdate, so the
			// world Rebuild below finishes before any module runs.
			this.Status.GenerationIter = this.ProcessWorldGenerationModules().GetEnumerator();

			this.CurrentScene.World.Rebuild(
				this.Context.WorldDimensions,
				this.Context.TerrainsPerDimension,
				this.Context.MinimumTerrainHeight,
				this.Context.MaximumTerrainHeight,
				this.Context.DefaultRegion);
		}

		private void GatherGenerationScopes()
		{
			this.Status.GenerationScopes = new List<WorldGenerationScope>();

			foreach (var zone in this.gameObject.GetComponentsInChildren<WorldZoneGenerator>())
			{
				if (!zone.gameObject.activeInHierarchy)
					continue;

				zone.Initialize(this.Context);

				foreach (var module in zone.gameObject.GetComponentsInChildren<WGModuleBase>())
				{
					if (!module.gameObject.activeInHierarchy)
						continue;

					module.Zone = zone;
					module.Context = this.Context;
					// Scope order is zone order from GetComponentsInChildren, then each zone's
					// modules in the same order; the countdown for this run is reset from
					// TicksBeforeRun.
					module.TicksRemainingBeforeRun = module.TicksBeforeRun;

					this.Status.GenerationScopes.Add(new WorldGenerationScope { Zone = zone, Module = module });
				}
			}
		}

		private void FixedUpdate()
		{
			if (this.Context == null || this.Status == null)
				return;

			if (this.Status.Status != WorldGenerationStatus.Generating)
				return;

			this.RunWorldGeneration();
			if (this.Status.Status == WorldGenerationStatus.Complete)
				CompleteGeneration();
		}

		private void RunWorldGeneration()
		{
			// Before the first MoveNext an iterator's Current is false, so the first tick only
			// advances it; after the iterator yields true, the next tick tracks zones and marks
			// the run complete.
			if (!this.Status.GenerationIter.Current)
			{
				this.Status.GenerationIter.MoveNext();
			}
			else
			{
				this.ProcessZoneTracking();
				this.Status.Status = WorldGenerationStatus.Complete;
			}
		}

		private IEnumerable<bool> ProcessWorldGenerationModules()
		{
			// This first yield means module work starts only on the second tick.
			yield return false;

			do
			{
				var scope = this.Status.GenerationScopes[this.Status.CurrentScopeIndex];
				// Each remaining tick costs one FixedUpdate; e.g. TicksBeforeRun 2 delays the
				// module by two ticks, after which the start log, setup, generate, apply and
				// completion log each end a separate tick.
				while (scope.Module.TicksRemainingBeforeRun > 0)
				{
					scope.Module.TicksRemainingBeforeRun--;
					yield return false;
				}

				Logger.Info($"[{scope.Zone.Id}] Starting world generation module '{scope.Module.GetType()}' for zone ...");
				yield return false;

				var sw = Stopwatch.StartNew();

				ProcessModuleSetup(scope);
				yield return false;

				this.ProcessModuleGenerate(scope);
				yield return false;

				this.ProcessModuleApply(scope);
				yield return false;

				scope.Module.TearDown();

				this.Status.CurrentScopeIndex++;

				sw.Stop();
				Logger.Info($"[{scope.Zone.Id}] ... Completed world generation module '{scope.Module.GetType()}' in {sw.ElapsedMilliseconds} ms ({this.Status.CurrentScopeIndex} / {this.Status.GenerationScopes.Count}) ");
				yield return false;

				// The collection runs at the start of the tick after the completion log, before
				// the next scope or the final true.
				GC.Collect();
				GC.WaitForPendingFinalizers();
			}
			while (this.Status.CurrentScopeIndex < this.Status.GenerationScopes.Count);

			yield return true;
		}

		private void ProcessModuleSetup(WorldGenerationScope scope)
		{
			scope.Module.Context = this.Context;
			Logger.Info($"[{scope.Zone.Id}] Setup {scope.Module.GetType()}");
			using (new TimedSection(
				$"[{this.Status.CurrentScopeIndex}] [{scope.Zone.Id}] {scope.Module.GetType()} Setup"))
			{
				scope.Module.Setup();
			}
		}

		private void ProcessModuleGenerate(WorldGenerationScope scope)
		{
			Logger.Info($"[{scope.Zone.Id}] Generate {scope.Module.GetType()}");
			using (new TimedSection(
				$"[{this.Status.CurrentScopeIndex}] [{scope.Zone.Id}] {scope.Module.GetType()} Generate"))
			{
				scope.Module.Generate();
			}
		}

		private void ProcessModuleApply(WorldGenerationScope scope)
		{
			Logger.Info($"[{scope.Zone.Id}] Apply {scope.Module.GetType()}");
			using (new TimedSection(
				$"[{this.Status.CurrentScopeIndex}] [{scope.Zone.Id}] {scope.Module.GetType()} Apply"))
			{
				scope.Module.Apply();
			}
		}

		private void ProcessZoneTracking()
		{
			Logger.Info("Tracking zones ...");

			string curZone = null;
			foreach (var scope in this.Status.GenerationScopes)
			{
				var zone = scope.Zone;
				if (!String.Equals(zone.Id, curZone, StringComparison.OrdinalIgnoreCase))
				{
					curZone = zone.Id;
					// Zones are square, so ZoneDimensions is passed for both width and depth;
					// consecutive scopes with the same zone id, compared case-insensitively,
					// register it once.
					this.Scene.World.ZoneMap.TrackZone(zone.Id, zone.OriginOffsetX, zone.OriginOffsetZ, zone.ZoneDimensions,
						zone.ZoneDimensions);
				}
			}
		}

		private void CompleteGeneration()
		{
			Logger.Info($"World Generation complete in {(DateTime.Now - this.Status.GenerationStartTime).TotalSeconds} seconds.");
			DisplayScene();

			TimingProfiler.WriteToDisk("WorldGeneration", true);

			WorldGenerationCompleteEvent?.Invoke(this);
		}

		private void DisplayScene()
		{
			// The terrain is activated before the profiler is written and the event raised, so
			// listeners run with the terrain visible.
			CurrentScene.World.Terrain.SetActive(true);
		}
	}
}
