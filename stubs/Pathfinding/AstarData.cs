// Stand-in for the A* Pathfinding Project's AstarData: the graphs of an AstarPath.
using System;

namespace Pathfinding
{
    /// <summary>
    /// Holds the graphs and adds new ones.
    /// </summary>
    public class AstarData
    {
        private readonly AstarPath Active;

        public NavGraph[] graphs = new NavGraph[0];

        public AstarData(AstarPath active)
        {
            Active = active;
        }

        /// <summary>
        /// Creates a graph of the given type, joins it to the AstarPath and adds it to graphs.
        /// </summary>
        public NavGraph AddGraph(Type type)
        {
            var graph = (NavGraph)Activator.CreateInstance(type);
            graph.active = Active;

            var extended = new NavGraph[graphs.Length + 1];
            Array.Copy(graphs, extended, graphs.Length);
            extended[graphs.Length] = graph;
            graphs = extended;

            return graph;
        }
    }
}
