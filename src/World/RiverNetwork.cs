/*
 * Generates a river network on a square map of Dimensions units and turns it into a river-strength
 * field. Generate takes Poisson-disc samples, reads each one's height from the caller's function,
 * marks samples at or below WaterLevel as ocean, and links them along Delaunay edges. It then
 * picks random ocean nodes that touch nearby land as mouths, grows a tree from each mouth through
 * unclaimed land that is equal or higher, and records water statistics over the mouths.
 * GenerateRiverGradient reads RiverNodes and MaxWater, so it needs a successful Generate first; it
 * filters the nodes into four water bands and has pooled jobs fill one shared float grid, tile by
 * tile.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using IXNOREN.Utils;

namespace IXNOREN.World
{
    public sealed class RiverNetwork
    {
        /// <summary>
        /// The result is compared with WaterLevel and with neighbouring nodes' heights, so it must
        /// be on the same scale as the constructor's waterLevel.
        /// </summary>
        public delegate float SampleHeight(float x, float z);

        /// <summary>
        /// Fills one rectangle of the shared gradient array. The tiles built by
        /// GenerateRiverGradient never overlap, so the jobs write disjoint cells of the same array.
        /// </summary>
        private sealed class GenerateGradientJob : JobBase
        {
            public RiverNetwork Network;
            public GradientBand Band1;
            public GradientBand Band2;
            public GradientBand Band3;
            public GradientBand Band4;
            public float[,] Gradient;
            /// <summary>
            /// Tile bounds are half-open: StartX and StartZ are included, EndX and EndZ are not.
            /// </summary>
            public int StartX;
            public int StartZ;
            public int EndX;
            public int EndZ;

            public GenerateGradientJob()
            {
            }

            public override void Execute(System.Threading.CancellationToken cancellationToken)
            {
                for (int z = StartZ; z < EndZ; z++)
                {
                    // For each band, cell (x, z) gets the distance to that band's closest river
                    // segment or ocean node, together with that segment's water. With no node in
                    // reach, the band gives float.MaxValue and 0.
                    for (int x = StartX; x < EndX; x++)
                    {
                        (float distance1, float weight1) = Network.GetDistanceToNearestRiverWithCutoff(Band1.Nodes, x, z, Band1.WaterCutoff, Band1.InfluenceDistance);
                        (float distance2, float weight2) = Network.GetDistanceToNearestRiverWithCutoff(Band2.Nodes, x, z, Band2.WaterCutoff, Band2.InfluenceDistance);
                        (float distance3, float weight3) = Network.GetDistanceToNearestRiverWithCutoff(Band3.Nodes, x, z, Band3.WaterCutoff, Band3.InfluenceDistance);
                        (float distance4, float weight4) = Network.GetDistanceToNearestRiverWithCutoff(Band4.Nodes, x, z, Band4.WaterCutoff, Band4.InfluenceDistance);


                        // Normalize distance to range 0-1, where 1 is the closest point and 0 is the furthest point
                        float normalizedDistance1 = Mathf.Lerp(1, 0, Mathf.Clamp01(distance1 / Band1.InfluenceDistance));
                        // Example: with InfluenceDistance 20, a distance of 5 gives 0.25, and
                        // Lerp(1, 0, 0.25) = 0.75. A float.MaxValue distance clamps to 1 and gives
                        // 0.
                        float normalizedDistance2 = Mathf.Lerp(1, 0, Mathf.Clamp01(distance2 / Band2.InfluenceDistance));
                        float normalizedDistance3 = Mathf.Lerp(1, 0, Mathf.Clamp01(distance3 / Band3.InfluenceDistance));
                        float normalizedDistance4 = Mathf.Lerp(1, 0, Mathf.Clamp01(distance4 / Band4.InfluenceDistance));


                        // A band whose SaturationWeight is zero (MaxWater 0, no rivers) adds a
                        // weight of zero, so with no rivers the gradient is zero.
                        float normalizedWeight1 = Band1.SaturationWeight > 0 ? Mathf.Clamp01(weight1 / Band1.SaturationWeight) : 0;
                        // Example: with SaturationWeight 50, a segment averaging 30 water gives
                        // 0.6, and one with 80 water saturates at 1.
                        float normalizedWeight2 = Band2.SaturationWeight > 0 ? Mathf.Clamp01(weight2 / Band2.SaturationWeight) : 0;
                        float normalizedWeight3 = Band3.SaturationWeight > 0 ? Mathf.Clamp01(weight3 / Band3.SaturationWeight) : 0;
                        // Each band's term is at most its Contribution, so with the default four
                        // contributions of 0.25 a cell lies between 0 and 1. Continuing the
                        // examples above, one band adds 0.75 * 0.6 * 0.25 = 0.1125.
                        float normalizedWeight4 = Band4.SaturationWeight > 0 ? Mathf.Clamp01(weight4 / Band4.SaturationWeight) : 0;

                        // Linear combination of distance and weight from each band
                        float gradientValue =
                            normalizedDistance1 * normalizedWeight1 * Band1.Contribution +
                            normalizedDistance2 * normalizedWeight2 * Band2.Contribution +
                            normalizedDistance3 * normalizedWeight3 * Band3.Contribution +
                            normalizedDistance4 * normalizedWeight4 * Band4.Contribution;

                        // Store the combined distance and weight value in the output array
                        Gradient[x, z] = gradientValue;
                    }
                }
            }
        }

        /// <summary>
        /// Holds the river nodes whose water is above a cutoff, indexed in a spatial grid, along
        /// with the scales that normalise distance and weight for those nodes.
        /// </summary>
        private sealed class GradientBand
        {
            public SpatialGrid2D<RiverNode> Nodes { get; }
            public float WaterCutoff { get; }
            public float SaturationWeight { get; }
            public float InfluenceDistance { get; }
            public float Contribution { get; }

            /// <summary>
            /// Example with maxWater 100 and frequency 0.5: band 1 keeps nodes above 50, saturates
            /// at 100 and reaches the full influence distance. Band 2 uses 25, 50 and half the
            /// distance, and band 3 uses 12.5, 25 and a quarter. Band 4, the final band, has cutoff
            /// 0, saturates at 12.5 and reaches an eighth.
            /// </summary>
            public GradientBand(List<RiverNode> nodes, int dimensions, int cellSize, float maxWater, float maxInfluenceDistance, float frequency, float contribution, int i, bool finalBand = false)
            {
                WaterCutoff = finalBand ? 0 : maxWater * Mathf.Pow(frequency, i);
                SaturationWeight = maxWater * Mathf.Pow(frequency, i - 1);
                InfluenceDistance = maxInfluenceDistance * Mathf.Pow(frequency, i - 1);
                Contribution = contribution;

                Nodes = new SpatialGrid2D<RiverNode>(dimensions, cellSize);
                foreach (RiverNode node in nodes)
                {
                    // Water below 1 truncates to 0 and is skipped, which drops land nodes no river
                    // claimed. With a frequency below 1 the bands overlap, because a node above
                    // band 1's cutoff also passes the lower cutoffs.
                    if ((int)node.Water != 0 && node.Water > WaterCutoff)
                    {
                        Nodes.Add(node, node.X, node.Z);
                    }
                }
            }
        }

        private System.Random Random { get; set; }
        private ThreadPool Threads { get; set; }
        private float Radius { get; set; }
        private float MaxConnectionDistance { get; set; }
        private int Dimensions { get; set; }
        private float WaterLevel { get; set; }
        
        public List<RiverTree> Rivers { get; private set; }
        public List<RiverNode> RiverNodes { get; private set; }
        public int MaxBranches { get; private set; }
        public int NodesBetweenBranches { get; private set; }
        public int MaxLength { get; private set; }
        public float MaxWater { get; private set; }
        public float MinWater { get; private set; }
        public float AvgWater { get; private set; }

        public RiverNetwork(System.Random rng, ThreadPool threads, int dimensions, int density, float waterLevel, int maxBranches, int nodesBetweenBranches, int maxLength)
        {
            Random = rng;
            Threads = threads;
            // dimensions / density is integer division before the clamp. For example, 1000 / 100
            // gives 10, a density above dimensions gives 0 and clamps to 0.25, and a density of 0
            // throws.
            Radius = Mathf.Clamp(dimensions / density, 0.25f, dimensions);
            // This limit is compared with squared distances, so a mouth needs a land neighbour
            // closer than Radius * sqrt(2). With Radius 10 the limit is 200, about 14.1 units.
            MaxConnectionDistance = 2 * (Radius * Radius);
            Dimensions = dimensions;
            WaterLevel = waterLevel;
            MaxBranches = maxBranches;
            NodesBetweenBranches = nodesBetweenBranches;
            MaxLength = maxLength;
        }

        /// <summary>
        /// Runs node spawning, river growth and statistics in that order. It returns false only
        /// when sampling fails, and then Rivers and the statistics are left untouched.
        /// </summary>
        public bool Generate(int maxRivers, SampleHeight heightFunc)
        {
            if (!SpawnRiverNodes(heightFunc))
            {
                return false;
            }

            GenerateRivers(maxRivers);

            PostProcess();

            Logger.Info($"Rivers: {Rivers.Count}, Max Water: {MaxWater}, Min Water: {MinWater}, Average Water: {AvgWater}, Max Length: {MaxLength}");
            return true;
        }

        private bool SpawnRiverNodes(SampleHeight heightFunc)
        {
            Logger.Info($"Generating river node sample points ...");

            UniformPoissonSampler2D sampler = new UniformPoissonSampler2D(Random, Radius, Dimensions, Dimensions);
            if (!sampler.Generate())
            {
                Logger.Error("Failed to generate node positions for river network.");
                return false;
            }

            Logger.Info($"Spawning river nodes ...");

            // Node i is built from sample i, which is why the triangulator's edge endpoints can
            // index RiverNodes directly.
            RiverNodes = new List<RiverNode>(sampler.SamplesList.Count);
            foreach (Vector2 sample in sampler.SamplesList)
            {
                var node = new RiverNode()
                {
                    X = sample.x,
                    Z = sample.y,
                    Height01 = heightFunc(sample.x, sample.y),
                    Depth = -1
                };


                // Ocean nodes start with 1 water. Land nodes keep 0 until a river claims them.
                if (node.Height01 <= WaterLevel)
                {
                    node.IsOcean = true;
                    node.Water = 1;
                }
                
                RiverNodes.Add(node);
            }

            Logger.Info($"Triangulating river network ...");
            DelaunayTriangulator triangulator = new DelaunayTriangulator();
            triangulator.Triangulate(sampler.SamplesList);
            List<DelaunayTriangulator.DelaunayEdge> edges = triangulator.GetAllEdges();
            for (int i = 0; i < edges.Count; i++)
            {
                RiverNodes[edges[i].A].Edges.Add(edges[i].B);
                RiverNodes[edges[i].B].Edges.Add(edges[i].A);
            }
            return true;
        }

        private void GenerateRivers(int maxRivers)
        {
            Rivers = new List<RiverTree>(maxRivers);

            // Discover river mouths - choose any ocean-land pair
            List<int> mouths = DiscoverRiverMouths(maxRivers);
            Logger.Info($"Constructing river trees ...");

            // Construct a watercourse for each mouth
            foreach (int mouth in mouths)
            {
                RiverTree tree = new RiverTree(this, mouth);
                Rivers.Add(tree);
                // Trees grow one after another in mouth order, and a node already claimed by an
                // earlier tree is skipped by later ones.
                GenerateRiver(tree, tree.Tree, 0);
            }
        }

        /// <summary>
        /// Draws candidate nodes at random without replacement. It stops once maxRivers mouths are
        /// found or every node has been tried, so a map with few coastal ocean nodes yields fewer
        /// mouths.
        /// </summary>
        private List<int> DiscoverRiverMouths(int maxRivers)
        {
            Logger.Info($"Discovering river mouths ...");
            List<int> mouths = new List<int>(maxRivers);

            // create a list of node indices
            List<int> indices = new List<int>(RiverNodes.Count);
            for (int i = 0; i < RiverNodes.Count; i++)
            {
                indices.Add(i);
            }

            // Discover mouths, stopping when the list is empty or we have the desired number of mouths
            while (mouths.Count < maxRivers && indices.Count > 0)
            {
                bool foundOcean = false;
                int randomIndex = Random.Next(indices.Count);
                int nodeIndex = indices[randomIndex];
                RiverNode randomNode = RiverNodes[nodeIndex];
                if (randomNode.IsOcean)
                {
                    for (int i = 0; i < randomNode.Edges.Count; i++)
                    {
                        RiverNode neighbour = RiverNodes[randomNode.Edges[i]];
                        // check to see if we can make a connection to a landmass nearby
                        if (MathUtils.DistanceSq(randomNode.X, randomNode.Z, neighbour.X, neighbour.Z) < MaxConnectionDistance && !neighbour.IsOcean)
                        {
                            foundOcean = true;
                            break;
                        }
                    }
                }

                if (foundOcean)
                {
                    mouths.Add(nodeIndex);
                }

                // remove this discovery
                indices.RemoveUnorderedAt(randomIndex);
            }

            return mouths;
        }

        /// <summary>
        /// Grows one tree depth-first from currentNode. It claims up to MaxBranches neighbours that
        /// are land, not lower than currentNode and not yet in a river, then recurses into each
        /// child. sinceLastBranch counts the nodes passed since the last fork.
        /// </summary>
        private void GenerateRiver(RiverTree river, RiverNode currentNode, int sinceLastBranch)
        {
            // check for max random over-ride
            if (currentNode.Depth >= MaxLength)
            {
                return;
            }

            for (int i = 0; i < currentNode.Edges.Count; i++)
            {
                int neighbourIndex = currentNode.Edges[i];
                RiverNode neighbour = river.Network.RiverNodes[neighbourIndex];

                // don't go back to sea, and only flow "downhill"
                if (neighbour.IsOcean ||
                    neighbour.Height01 < currentNode.Height01 ||
                    neighbour.River != null)
                {
                    continue;
                }

                // Example with NodesBetweenBranches 3: a node reached with sinceLastBranch 2 keeps
                // a single child. A node reached with 3 may fork, and its children then count
                // again from 1.
                if (currentNode.Children.Count == 1)
                {
                    // add distance between branches per sequence of single node sequences e.g. A > B > C > O (no branch)
                    if (sinceLastBranch < river.Network.NodesBetweenBranches)
                    {
                        break;
                    }
                    sinceLastBranch = 0;
                }

                // add to tree
                neighbour.River = river;
                // Depth counts steps from the mouth at 0, so the check at the top limits every
                // path to MaxLength nodes past the mouth.
                neighbour.Depth = currentNode.Depth + 1;
                neighbour.Parent = currentNode;
                // The new node holds its own 1 water, and IncrementWaterForAncestors then adds 1
                // to every node above it.
                neighbour.Water = 1;
                MaxLength = Math.Max(MaxLength, neighbour.Depth);

                currentNode.Children.Add(neighbour);

                // increment water value for node and all ancestors
                IncrementWaterForAncestors(neighbour);

                // Limit number of branches
                if (currentNode.Children.Count >= river.Network.MaxBranches)
                {
                    break;
                }
            }

            // keep generating all branches
            for (int i = 0; i < currentNode.Children.Count; i++)
            {
                // The first child's whole subtree is built before its siblings, so it can claim
                // nodes they would otherwise reach.
                GenerateRiver(river, currentNode.Children[i], sinceLastBranch + 1);
            }
        }

        /// <summary>
        /// Adds 1 to each node from the parent up to the mouth, so currentNode must have a parent.
        /// Every node ends with 1 plus its descendant count; for example, a mouth with a three-node
        /// chain ends with 4.
        /// </summary>
        private void IncrementWaterForAncestors(RiverNode currentNode)
        {
            do
            {
                currentNode.Parent.Water++;
                currentNode = currentNode.Parent;
            }
            while (currentNode.Parent != null);
        }

        /// <summary>
        /// Takes the maximum, minimum and mean of the mouths' Water, which is each tree's size plus
        /// one. With no rivers, all three are 0.
        /// </summary>
        private void PostProcess()
        {
            if (Rivers.Count > 0)
            {
                MaxWater = 0;
                MinWater = int.MaxValue;
                AvgWater = 0;

                for (int i = 0; i < Rivers.Count; i++)
                {
                    float w = Rivers[i].Tree.Water;
                    MaxWater = Math.Max(MaxWater, w);
                    MinWater = Math.Min(MinWater, w);
                    AvgWater += w;
                }

                AvgWater /= Rivers.Count;
            }
            else
            {
                MaxWater = 0;
                MinWater = 0;
                AvgWater = 0;
            }
        }

        /// <summary>
        /// Returns null if Generate has not created nodes. Otherwise it splits the map into
        /// threadsPerDimension squared tiles, at most 256, queues one job per tile, and returns the
        /// array after Threads.Sync(). threadsPerDimension must be at least 1, or the division
        /// below fails.
        /// </summary>
        public float[,] GenerateRiverGradient(float maxInfluenceDistance, float persistence, float bandContribution1 = 0.25f, float bandContribution2 = 0.25f, float bandContribution3 = 0.25f, float bandContribution4 = 0.25f, int threadsPerDimension = 8)
        {
            if (RiverNodes == null)
            {
                return null;
            }

            threadsPerDimension = Math.Min(threadsPerDimension, 16);
            // Each band indexes its nodes in 32-unit grid cells. persistence is the factor that
            // shrinks cutoff, saturation and reach from one band to the next.
            GradientBand band1 = new GradientBand(RiverNodes, Dimensions, 32, MaxWater, maxInfluenceDistance, persistence, bandContribution1, 1);
            GradientBand band2 = new GradientBand(RiverNodes, Dimensions, 32, MaxWater, maxInfluenceDistance, persistence, bandContribution2, 2);
            GradientBand band3 = new GradientBand(RiverNodes, Dimensions, 32, MaxWater, maxInfluenceDistance, persistence, bandContribution3, 3);
            GradientBand band4 = new GradientBand(RiverNodes, Dimensions, 32, MaxWater, maxInfluenceDistance, persistence, bandContribution4, 4, true);

            float[,] gradient = new float[Dimensions, Dimensions];
            // Integer division: the last tile in each direction also takes the leftover rows and
            // columns beyond threadsPerDimension * perThread. Example: 1000 / 8 gives 125 per
            // job, and the last tile stops at 1000 (exclusive).
            int perThread = Dimensions / threadsPerDimension;
            for (int z = 0; z < threadsPerDimension; z++)
            {
                for (int x = 0; x < threadsPerDimension; x++)
                {
                    // Example: Dimensions 1003 with 8 tiles gives perThread 125, and the last tile
                    // runs from 875 to 1003. If Dimensions is below threadsPerDimension, perThread
                    // is 0 and only the last tile, from 0 to Dimensions, does any work.
                    int startX = Math.Clamp(x * perThread, 0, Dimensions - 1);
                    int endX = x == threadsPerDimension - 1 ? Dimensions : Math.Clamp(startX + perThread, 0, Dimensions);
                    int startZ = Math.Clamp(z * perThread, 0, Dimensions - 1);
                    int endZ = z == threadsPerDimension - 1 ? Dimensions : Math.Clamp(startZ + perThread, 0, Dimensions);

                    GenerateGradientJob job = new GenerateGradientJob()
                    {
                        Network = this,
                        Band1 = band1,
                        Band2 = band2,
                        Band3 = band3,
                        Band4 = band4,
                        Gradient = gradient,
                        StartX = startX,
                        EndX = endX,
                        StartZ = startZ,
                        EndZ = endZ
                    };

                    Threads.EnqueueJob(job);
                }
            }

            Threads.Sync();
            return gradient;
        }

        /// <summary>
        /// Collects the nodes the grid returns within radius of the cell. With none, it returns
        /// float.MaxValue and 0, which the job turns into a zero term.
        /// </summary>
        private (float, float) GetDistanceToNearestRiverWithCutoff(SpatialGrid2D<RiverNode> spatialGrid, int x, int z, float waterCutoff, float radius)
        {
            List<RiverNode> nearbyNodes = spatialGrid.GetIntersections(x, z, radius);
            if (nearbyNodes.Count == 0)
            {
                return (float.MaxValue, 0);
            }

            return FindDistanceToNearestWaterEdge(nearbyNodes, x, z);
        }

        /// <summary>
        /// Returns the node with positive water at the smallest squared distance, keeping the
        /// earlier node on ties, or null if no node has water.
        /// </summary>
        private RiverNode FindNearestWaterNode(List<RiverNode> nearbyNodes, int x, int z)
        {
            RiverNode nearestNode = null;
            float minDistance = float.MaxValue;
            foreach (RiverNode node in nearbyNodes)
            {
                if (node.Water > 0)
                {
                    float selfDistance = MathUtils.DistanceSq(x, z, node.X, node.Z);
                    if (selfDistance < minDistance)
                    {
                        nearestNode = node;
                        minDistance = selfDistance;
                    }
                }
            }

            return nearestNode;
        }

        /// <summary>
        /// Keeps the distance and weight of the closest node's segment, and the earlier node on
        /// ties. A river tip with no children reports float.MaxValue, so it is reached only through
        /// the segment from its parent.
        /// </summary>
        private (float, float) FindDistanceToNearestWaterEdge(List<RiverNode> waterNodes, int x, int z)
        {
            float distance = float.MaxValue;
            float weight = 0;
            foreach (RiverNode node in waterNodes)
            {
                (float, float) result = FindDistanceToNearestEdge(node, x, z);
                float distanceToEdge = result.Item1;
                float weightAtEdge = result.Item2;
                if (distanceToEdge < distance)
                {
                    distance = distanceToEdge;
                    weight = weightAtEdge;
                }
            }

            return (distance, weight);
        }

        /// <summary>
        /// Measures in the XZ plane. A node with children scores its nearest parent-to-child
        /// segment and weights it by the mean water of the two ends, so 5 and 2 give 3.5. A
        /// childless ocean node is a point scored by its own water, and any other childless node
        /// gives float.MaxValue and 0.
        /// </summary>
        private (float, float) FindDistanceToNearestEdge(RiverNode nearestWaterNode, int x, int z)
        {
            Vector3 position = new Vector3(x, 0, z);
            float distance = float.MaxValue;
            float weight = 0;
            if (nearestWaterNode.Children.Count > 0)
            {
                foreach (RiverNode child in nearestWaterNode.Children)
                {
                    float d = MathUtils.DistanceToSegment(new Vector3(nearestWaterNode.X, 0, nearestWaterNode.Z), new Vector3(child.X, 0, child.Z), position);
                    if (d < distance)
                    {
                        distance = d;
                        weight = (nearestWaterNode.Water + child.Water) * 0.5f;
                    }
                }
            }
            else if (nearestWaterNode.IsOcean)
            {
                distance = Mathf.Sqrt(MathUtils.DistanceSq(x, z, nearestWaterNode.X, nearestWaterNode.Z));
                weight = nearestWaterNode.Water;
            }

            return (distance, weight);
        }
    }
}
