/*
 * Loads an entity's and an item's persisted records for one or more world segments into the scene,
 * spread across frames. Run attaches the job to a new GameObject and sets its distance and segment
 * list; Unity calls Start on a later frame, so those fields are in place by then. Start queues two
 * database queries, and Update then runs a state machine: wait for both queries, instantiate
 * records within a per-frame time budget, then finish. On finish the job raises the
 * segment-activated event, removes its own counts from the static Progress totals and destroys its
 * GameObject.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;
using IXNOREN.Database;
using IXNOREN.Database.Models;
using IXNOREN.World;
using Debug = UnityEngine.Debug;

namespace IXNOREN.Entities
{
    /// <summary>
    /// Searches the database for Entity and Item objects to be instantiated. 
    /// </summary>
    public sealed class ActivateSegmentJob : IXNORENBehaviour
    {
        #region Types
        
        /// <summary>
        /// Update acts only on the last three states; NotStarted lasts only until Start sets
        /// AwaitingDatabase.
        /// </summary>
        private enum ActivateSegmentJobState
        {
            NotStarted,
            AwaitingDatabase,
            InstantiatingObjects,
            Finished
        }

        /// <summary>
        /// Counters shared by every running job. Each job adds its totals once its queries return
        /// and subtracts them when it finishes, so the sums cover only jobs still in flight.
        /// </summary>
        public static class Progress
        {
            public static int EntitiesToLoad;
            public static int EntitiesLoaded;
            public static int ItemsToLoad;
            public static int ItemsLoaded;

            /// <summary>
            /// Returns 1 when nothing is queued. For example, 10 entities plus 30 items queued with
            /// 20 loaded in total gives 20 / 40 = 0.5; the clamp keeps the result within 0..1.
            /// </summary>
            public static float TotalProgress()
            {
                int totalCount = EntitiesToLoad + ItemsToLoad;
                int totalProgress = EntitiesLoaded + ItemsLoaded;
                return totalCount == 0 ? 1.0f : Mathf.Clamp01((float)totalProgress / totalCount);
            }
        }

        #endregion Types
        
        #region Properties

        /// <summary>
        /// Milliseconds of instantiation allowed per frame, shared by entities and items.
        /// </summary>
        private const int DefaultPerFrameBudgetMs = 1;
        
        private int PerFrameBudgetMs = DefaultPerFrameBudgetMs;
        private WorldSegmentDistance Distance;
        private List<ValueTuple<int, int>> WorldSegments = new List<(int, int)>();
        
        /// <summary>
        /// These lists shrink as records load, while the Count fields keep the original sizes so
        /// HandleStateFinished can undo exactly what was added to Progress.
        /// </summary>
        private List<EntityInstance> EntitiesToLoad;
        private int EntitiesToLoadCount;
        private List<ItemInstance> ItemsToLoad;
        private int ItemsToLoadCount;
        
        private ActivateSegmentJobState State;
        private GetEntitiesInSegmentCommand EntityDatabaseCommand;
        private GetItemsInSegmentCommand ItemDatabaseCommand;

        #endregion Propertires

        #region Static Methods

        /// <summary>
        /// Single-segment overload; it keeps the default 1 ms budget whatever the scene loader
        /// state.
        /// </summary>
        public static void Run(WorldSegmentDistance distance, int segmentIndexX, int segmentIndexZ)
        {
            GameObject jobGameObj = new GameObject($"ActivateSegmentJob ({distance}) ({segmentIndexX}, {segmentIndexZ})");
            ActivateSegmentJob job = jobGameObj.AddComponent<ActivateSegmentJob>();
            job.Distance = distance;
            job.WorldSegments.Add((segmentIndexX, segmentIndexZ));
        }
        
        public static void Run(WorldSegmentDistance distance, List<ValueTuple<int, int>> segments)
        {
            GameObject jobGameObj = new GameObject($"ActivateSegmentJob ({distance}) (multiple)");
            ActivateSegmentJob job = jobGameObj.AddComponent<ActivateSegmentJob>();
            job.Distance = distance;
            job.WorldSegments.AddRange(segments);
            
            // While the scene loader is not ready, the job allows 100 ms per frame so segments
            // fill faster.
            if (!GameManager.Instance.SceneLoader.IsReady)
                job.PerFrameBudgetMs = 100;
        }

        #endregion Static Methods

        #region Update

        private void Start()
        {
            // Both commands receive the same WorldSegments list and this component's Scene id.
            EntityDatabaseCommand = new GetEntitiesInSegmentCommand(Distance, WorldSegments, Scene.Id);
            ItemDatabaseCommand = new GetItemsInSegmentCommand(Distance, WorldSegments, Scene.Id);
            Systems.Database.CommandPool.EnqueueCommands(EntityDatabaseCommand, ItemDatabaseCommand);
            
            State = ActivateSegmentJobState.AwaitingDatabase;
        }

        private void Update()
        {
            switch (State)
            {
                case ActivateSegmentJobState.AwaitingDatabase: HandleStateAwaitingDatabase(); break;
                case ActivateSegmentJobState.InstantiatingObjects: HandleStateInstantiateObjects(); break;
                case ActivateSegmentJobState.Finished: HandleStateFinished(); break;
            }
        }

        #endregion Update
        
        #region States

        /// <summary>
        /// Polls every frame until both commands report HasRun. If either failed, the job jumps to
        /// Finished, which still raises the activated event and subtracts counts that are still
        /// zero.
        /// </summary>
        private void HandleStateAwaitingDatabase()
        {
            if (EntityDatabaseCommand.HasRun && ItemDatabaseCommand.HasRun)
            {
                if (EntityDatabaseCommand.HasFailed)
                {
                    Logger.Error($"ActivateSegmentJob ({Distance}) has failed due to GetEntitiesInSegmentCommand failing.");
                    State = ActivateSegmentJobState.Finished;
                    return;
                }
                
                if (ItemDatabaseCommand.HasFailed)
                {
                    Logger.Error($"ActivateSegmentJob ({Distance}) has failed due to GetItemsInSegmentCommand failing.");
                    State = ActivateSegmentJobState.Finished;
                    return;
                }

                EntitiesToLoad = EntityDatabaseCommand.GetResults();
                EntitiesToLoadCount = EntitiesToLoad.Count;
                ItemsToLoad = ItemDatabaseCommand.GetResults();
                ItemsToLoadCount = ItemsToLoad.Count;
                
                // The job's totals join Progress only here, so a job that is still waiting on the
                // database does not lower TotalProgress.
                Progress.EntitiesToLoad += EntitiesToLoadCount;
                Progress.ItemsToLoad += ItemsToLoadCount;
                State = ActivateSegmentJobState.InstantiatingObjects;
            }
        }

        private void HandleStateInstantiateObjects()
        {
            // One stopwatch serves both loaders, so entities are loaded first and LoadItems
            // returns at once if the entities used up the budget.
            Stopwatch timer = Stopwatch.StartNew();
            LoadEntities(timer);
            LoadItems(timer);
            
            // Finished is handled on the next frame, once both lists are empty, including the case
            // where the queries returned nothing.
            if (EntitiesToLoad.Count == 0 && ItemsToLoad.Count == 0)
                State = ActivateSegmentJobState.Finished;
        }

        private void HandleStateFinished()
        {
            Systems.Entities.Events.TriggerSegmentEntitiesActivatedEvent(Distance, WorldSegments);
            // Subtracting the same count from both ToLoad and Loaded removes this job's share
            // entirely. For example, after 5 entities, EntitiesToLoad +5 and EntitiesLoaded +5
            // both return to their values from before this job.
            Progress.EntitiesToLoad -= EntitiesToLoadCount;
            Progress.EntitiesLoaded -= EntitiesToLoadCount;
            Progress.ItemsToLoad -= ItemsToLoadCount;
            Progress.ItemsLoaded -= ItemsToLoadCount;
            
            Destroy(gameObject);
        }

        #endregion States
        
        #region Private Methods

        /// <summary>
        /// Walks the list backwards so each RemoveAt takes the last element and the indices still
        /// to visit stay valid. Because each record is removed before it is loaded, an early return
        /// on the budget resumes with the rest on the next frame. The time check comes before each
        /// record, so a frame whose budget is already spent loads none.
        /// </summary>
        private void LoadEntities(Stopwatch stopwatch)
        {
            for (int i = EntitiesToLoad.Count - 1; i >= 0; i--)
            {
                if (stopwatch.ElapsedMilliseconds >= PerFrameBudgetMs)
                    return;
                
                EntityInstance entityToLoad = EntitiesToLoad[i];
                EntitiesToLoad.RemoveAt(i);
                
                Systems.Entities.LoadEntity(entityToLoad.guid, entityToLoad.entity_id, entityToLoad.Position, entityToLoad.Rotation,
                    entityToLoad.Scale, entityToLoad.data, entityToLoad.has_spawned, Scene);

                Progress.EntitiesLoaded++;
            }
        }

        /// <summary>
        /// Same budgeted, back-to-front pattern as LoadEntities, applied to items placed outside
        /// any inventory.
        /// </summary>
        private void LoadItems(Stopwatch stopwatch)
        {
            for (int i = ItemsToLoad.Count - 1; i >= 0; i--)
            {
                if (stopwatch.ElapsedMilliseconds >= PerFrameBudgetMs) 
                    return;
                
                ItemInstance itemToLoad = ItemsToLoad[i];
                ItemsToLoad.RemoveAt(i);
                
                Systems.Items.LoadItemOutOfInventory(itemToLoad.guid, itemToLoad.item_id, itemToLoad.stacks_count,
                    itemToLoad.Position, itemToLoad.Rotation, itemToLoad.ShouldSparkle);
                
                Progress.ItemsLoaded++;
            }
        }

        #endregion Private Methods
    }
}
