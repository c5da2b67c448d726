/*
 * Owns a WorldGraph inside the active A* Pathfinding Project instance and is the single entry
 * point for changing it. GenerateAll creates and scans the graph once. The node and connection
 * methods forward to it, segment activation and unload events become queued graph updates, and
 * RequestPath starts searches on it. A registry of blocking game objects is also kept: each is
 * wrapped in a WorldGraphBlocker in a list that OnUpdate ticks at most every 0.5 seconds,
 * alongside a set of instance IDs used for duplicate checks. Ready only becomes true after
 * GenerateAll has created the graph and the graph reports ready.
 */
using System.Collections.Generic;
using Pathfinding;
using IXNOREN.Utils;
using IXNOREN.World.Navigation;
using IXNOREN.World.Navigation.WorldGraph;
using UnityEngine;

namespace IXNOREN.World
{
    public sealed class NavigationManager
    {
        /// <summary>
        /// Seconds between blocker ticks in OnUpdate.
        /// </summary>
        private const float BlockerRefreshRate = 0.5f;
        public Arda World { get; }
        public int SegmentsPerDimension { get; }
        public int SegmentDimensions { get; }

        private float LastBlockerUpdate;

        public bool Ready
        {
            get
            {
                return Graph != null && Graph.Ready;
            }
        }

        private WorldGraph Graph { get; set; }
        /// <summary>
        /// The ID set and this list are kept in step by RegisterBlocker and UnregisterBlocker, one
        /// ID per wrapped object.
        /// </summary>
        private List<WorldGraphBlocker> GraphBlockers { get; }
        private HashSet<int> GraphBlockersRef { get; }


        public NavigationManager(Arda parent, int segmentsPerDimension, int segmentDimensions)
        {
            World = parent;
            SegmentsPerDimension = segmentsPerDimension;
            SegmentDimensions = segmentDimensions;

            GraphBlockers = new List<WorldGraphBlocker>(1024);
            GraphBlockersRef = new HashSet<int>(1024);

            GameManager.Instance.Entities.Events.SegmentEntitiesActivatedEvent += OnSegmentEntitiesActivated;
            GameManager.Instance.Entities.Events.SegmentEntitiesUnloadedEvent += OnSegmentEntitiesUnloaded;
        }

        ~NavigationManager()
        {
            GameManager.Instance.Entities.Events.SegmentEntitiesActivatedEvent -= OnSegmentEntitiesActivated;
            GameManager.Instance.Entities.Events.SegmentEntitiesUnloadedEvent -= OnSegmentEntitiesUnloaded;
        }

        public void OnUpdate()
        {
            // For example, with the last tick at 10.0, a call at 10.3 returns early and a call at
            // 10.5 ticks every blocker.
            if (Time.time - LastBlockerUpdate < BlockerRefreshRate)
            {
                return;
            }
            LastBlockerUpdate = Time.time;

            foreach (var blocker in GraphBlockers)
            {
                blocker.OnUpdate();
            }
        }

        public void GenerateAll()
        {
            if (Graph != null)
            {
                Logger.Error("Attempting to generate navigation graph when it already exists.");
                return;
            }

            // The world and collision mask are assigned before Scan so the scan uses them. Node
            // methods dereference Graph, so they need this to have run.
            Graph = AstarPath.active.data.AddGraph(typeof(WorldGraph)) as WorldGraph;
            Graph.World = World;
            Graph.CollisionMask = LayerMasks.Only(7, 13);
            AstarPath.active.Scan(Graph);
        }

        public void RegisterBlocker(GameObject obj, bool isStatic, Vector3 boundsModifier)
        {
            if (obj == null)
            {
                return;
            }

            var id = obj.GetInstanceID();
            // The instance ID is the identity, so registering an object that is already registered
            // does nothing.
            if (GraphBlockersRef.Contains(id))
            {
                return;
            }

            GraphBlockers.Add(new WorldGraphBlocker(Graph, obj, isStatic, boundsModifier));
            GraphBlockersRef.Add(id);
        }

        public void UnregisterBlocker(GameObject obj)
        {
            var id = obj.GetInstanceID();
            if (!GraphBlockersRef.Contains(id))
            {
                return;
            }

            // The search compares object references. It stops at the first match because the ID
            // set allows only one entry per object.
            for (int i = 0; i < GraphBlockers.Count; i++)
            {
                if (GraphBlockers[i].Blocker == obj)
                {
                    // The blocker removed from the list is notified through OnInvalidateTarget.
                    GraphBlockers.RemoveUnorderedAt(i).OnInvalidateTarget();
                    GraphBlockersRef.Remove(id);
                    break;
                }
            }
        }

        public bool IsRegisteredBlocker(GameObject obj)
        {
            return GraphBlockersRef.Contains(obj.GetInstanceID());
        }

        /// <summary>
        /// One distance limit is used for both terrain and dynamic node links.
        /// </summary>
        public System.Guid AddNode(Vector3 position, float maxConnectionDistance = 2f, int maxConnections = 4)
        {
            return AddNode(position, new WorldGraphNodeRequest()
            {
                MaxDistanceToTerrainNode = maxConnectionDistance,
                MaxDistanceToDynamicNode = maxConnectionDistance,
                MaxTerrainConnections = maxConnections,
            });
        }

        public System.Guid AddNode(Vector3 position, WorldGraphNodeRequest request)
        {
            // A new Guid is created for each node and returned, so the caller can later remove or
            // connect it.
            var guid = System.Guid.NewGuid();
            Graph.AddNode(guid, position, request);
            return guid;
        }

        public void RemoveNode(System.Guid guid)
        {
            Graph.RemoveNode(guid);
        }

        public void AddConnection(System.Guid nodeA, System.Guid nodeB)
        {
            Graph.ConnectNodes(nodeA, nodeB);
        }

        /// <summary>
        /// Queues a walkability recheck limited to the given bounds.
        /// </summary>
        public void EnqueueNavigationUpdate(Bounds bounds)
        {
            var updateObj = new WorldGraphUpdateObject(bounds)
            {
                ActionType = WorldGraphUpdateObject.UpdateAction.UpdateWalkability
            };

            AstarPath.active.UpdateGraphs(updateObj);
        }


        private void OnSegmentEntitiesActivated(WorldSegmentDistance distance, List<(int x, int z)> segments)
        {
            // Only Medium-distance events affect navigation. Other distances are ignored.
            if (distance != WorldSegmentDistance.Medium)
            {
                return;
            }

            // One graph update is queued per segment, tagged with its (x, z) index.
            foreach (var seg in segments)
            {
                int x = seg.x;
                int z = seg.z;
                var updateObj = new WorldGraphUpdateObject()
                {
                    ActionType = WorldGraphUpdateObject.UpdateAction.ActivateSegment,
                    SegmentIndex = (x, z)
                };

                AstarPath.active.UpdateGraphs(updateObj);
            }
        }

        /// <summary>
        /// Mirrors OnSegmentEntitiesActivated, queuing DeactivateSegment for each Medium-distance
        /// segment.
        /// </summary>
        private void OnSegmentEntitiesUnloaded(WorldSegmentDistance distance, List<(int x, int z)> segments)
        {
            if (distance != WorldSegmentDistance.Medium)
            {
                return;
            }

            foreach (var seg in segments)
            {
                int x = seg.x;
                int z = seg.z;
                var updateObj = new WorldGraphUpdateObject()
                {
                    ActionType = WorldGraphUpdateObject.UpdateAction.DeactivateSegment,
                    SegmentIndex = (x, z)
                };

                AstarPath.active.UpdateGraphs(updateObj);
            }
        }

        /// <summary>
        /// The path is started and returned at once, so its result may not be ready.
        /// DynamicNavigationPath waits for onPathComplete before using it.
        /// </summary>
        public NavigationPath RequestPath(Vector3 start, Vector3 end, System.Action onPathComplete = null, bool applyRaycastPostProcessing = false)
        {
            var path = new NavigationPath(start, end, onPathComplete, applyRaycastPostProcessing);
            AstarPath.StartPath(path.Internal);
            return path;
        }
    }
}
