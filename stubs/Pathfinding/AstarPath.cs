// Stand-in for the A* Pathfinding Project's AstarPath component: holds the graphs, scans them, queues work
// items and graph updates, and takes path requests. Scans and graph updates run the graphs' own code; a
// path is searched over the graphs' nodes (see ABPath) in the next Update, then its callback is called.
using System;
using System.Collections.Generic;
using Pathfinding;
using UnityEngine;

/// <summary>
/// The pathfinding host of a scene; active is the one that has woken. Queued work items and graph
/// updates run, in the order they were queued, in its next Update, followed by the queued paths.
/// </summary>
public class AstarPath : MonoBehaviour
{
    /// <summary>
    /// A context for graph work applied by this component.
    /// </summary>
    private sealed class WorkItemContext : IWorkItemContext
    {
    }

    public static AstarPath active;

    private AstarData Data;
    private readonly Queue<Action<IWorkItemContext>> WorkItems = new Queue<Action<IWorkItemContext>>();
    private readonly Queue<Path> PendingPaths = new Queue<Path>();
    private readonly WorkItemContext Context = new WorkItemContext();

    /// <summary>
    /// The graphs.
    /// </summary>
    public AstarData data => Data ??= new AstarData(this);

    private void Awake()
    {
        active = this;
    }

    private void OnDestroy()
    {
        if (active == this)
        {
            active = null;
        }
    }

    private void Update()
    {
        // Work queued by a work item runs in the same pass.
        while (WorkItems.Count > 0)
        {
            WorkItems.Dequeue()(Context);
        }

        while (PendingPaths.Count > 0)
        {
            var path = PendingPaths.Dequeue();
            path.Search(data.graphs);
            path.callback?.Invoke(path);
        }
    }

    /// <summary>
    /// Scans graph now: the promise its scan returns is applied at once.
    /// </summary>
    public void Scan(NavGraph graph)
    {
        graph.StartScan()?.Apply(Context);
    }

    /// <summary>
    /// Queues work to run when the pathfinder is next free (the next Update).
    /// </summary>
    public void AddWorkItem(Action<IWorkItemContext> callback)
    {
        WorkItems.Enqueue(callback);
    }

    /// <summary>
    /// Queues an update of every updatable graph with ob.
    /// </summary>
    public void UpdateGraphs(GraphUpdateObject ob)
    {
        AddWorkItem(context =>
        {
            var updates = new List<GraphUpdateObject> { ob };
            foreach (var graph in data.graphs)
            {
                if (graph is not IUpdatableGraph updatable)
                {
                    continue;
                }

                var promise = updatable.ScheduleGraphUpdates(updates);
                if (promise != null)
                {
                    promise.Apply(context);
                    continue;
                }

                updatable.UpdateAreaInit(ob);
                updatable.UpdateArea(ob);
                updatable.UpdateAreaPost(ob);
            }
        });
    }

    /// <summary>
    /// Queues path on the active AstarPath; it completes in that component's next Update.
    /// </summary>
    public static void StartPath(Path path)
    {
        active.PendingPaths.Enqueue(path);
    }
}
