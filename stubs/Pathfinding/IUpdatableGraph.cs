// Stand-in for the A* Pathfinding Project's IUpdatableGraph: a graph that takes graph updates.
using System.Collections.Generic;

namespace Pathfinding
{
    /// <summary>
    /// A graph that applies GraphUpdateObjects. AstarPath first asks it to schedule a batch; a graph
    /// that returns no promise gets UpdateAreaInit, UpdateArea and UpdateAreaPost for each update.
    /// </summary>
    public interface IUpdatableGraph
    {
        IGraphUpdatePromise ScheduleGraphUpdates(List<GraphUpdateObject> graphUpdates);
        void UpdateAreaInit(GraphUpdateObject graphUpdate);
        void UpdateArea(GraphUpdateObject graphUpdate);
        void UpdateAreaPost(GraphUpdateObject graphUpdate);
        GraphUpdateThreading CanUpdateAsync(GraphUpdateObject graphUpdate);
    }
}
