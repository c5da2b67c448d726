/*
 * Erodes a 0-1 heightmap in place by simulating particles that run downhill, and records per-cell
 * changes in an ErosionResult. Spawn points come from a Poisson-disc sampler spaced Dimensions /
 * ParticleDensity apart. The particles run either one after another, or in batches as jobs on a
 * thread pool. At each step a particle samples the surface normal, deposits or erodes at the cell
 * it last occupied, and speeds up downhill. It stops when it leaves the map, drops below MinimumY,
 * reaches nearly flat ground, or uses up MaxIterations. Setup divides the rates by the height
 * range so world-unit settings apply to the normalized map.
 */
using UnityEngine;

using System;
using System.Threading;
using System.Collections.Generic;

using IXNOREN.Utils;

namespace IXNOREN.World
{
    public sealed class ParticleErosion
    {
        public int ParticleDensity { get; set; } = 100;

        public float ErosionRate { get; set; } = 0.5f;

        public float DepositionRate { get; set; } = 0.3f;

        public float IterationScale { get; set; } = 0.1f;

        public float Speed { get; set; } = 0.15f;

        public float Friction { get; set; } = 0.7f;

        public int MaxIterations { get; set; } = 100;

        public int ParticleBatchCount { get; set; } = 50;

        /// <summary>
        /// Grid step that spawn positions are snapped to, which also scales each particle's random
        /// spawn spread and normal-sampling offset.
        /// </summary>
        public int Resolution { get; set; } = 32;

        /// <summary>
        /// Particles whose world height falls below this stop simulating.
        /// </summary>
        public float MinimumY { get; set; }

        /// <summary>
        /// Per-particle state: a continuous position, the integer cell of its previous step,
        /// velocity, carried sediment, and two random values fixed at spawn.
        /// </summary>
        private sealed class ErosionParticle
        {
            public float CurrX;
            public float CurrZ;
            public int LastX;
            public int LastZ;
            public float VelocityX;
            public float VelocityZ;
            public float Speed;
            public float Sediment;
            public float Rand1;
            public float Rand2;
            public float ResolutionFactor;

            public ErosionParticle(int x, int z, float speed, System.Random rng, int resolution)
            {

                // Snaps the spawn down to a multiple of resolution. For example, x = 70 with
                // resolution 32 becomes 64.
                x = x - (x % resolution);
                z = z - (z % resolution);

                // With resolution 32 this is 4, so the spawn spread is Rand1 or Rand2 times 128
                // cells.
                this.ResolutionFactor = resolution * 0.125f;
                this.Rand1 = (float)rng.NextDoubleSigned();
                this.Rand2 = (float)rng.NextDoubleSigned();
                this.CurrX = x + (this.Rand1 * (resolution * this.ResolutionFactor));
                this.CurrZ = z + (this.Rand2 * (resolution * this.ResolutionFactor));
                // LastX and LastZ start at the spawn cell, so the first step's height change lands
                // where the particle started.
                this.LastX = (int)this.CurrX;
                this.LastZ = (int)this.CurrZ;
                // Rand1 also sets speed, so particles pushed further along x by the spawn spread
                // also get a proportionally larger speed.
                this.Speed = speed + (speed * this.Rand1 * 0.25f);
            }
        }

        /// <summary>
        /// Runs one batch of spawn points against the shared ParticleErosion and result.
        /// </summary>
        private sealed class ErosionParticleJob : JobBase
        {
            public ParticleErosion Erosion;
            public ErosionResult Result;
            public List<Vector2> SpawnPoints;

            public override void Execute(CancellationToken cancellationToken)
            {
                foreach (Vector2 spawnPoint in this.SpawnPoints)
                {
                    // Each whole particle run holds SyncRoot, so particle simulations from
                    // different jobs never overlap. This guards the shared Heights, Rng and result
                    // arrays.
                    lock (this.Erosion.SyncRoot)
                    {
                        var particle = new ErosionParticle((int)spawnPoint.x, (int)spawnPoint.y, Erosion.Speed, Erosion.Rng, Erosion.Resolution);

                        for (int iteration = 0; iteration < Erosion.MaxIterations; iteration++)
                        {
                            if (this.Erosion.SimulateParticle(particle, this.Result, iteration))
                                break;
                        }
                    }
                }
            }
        }

        private readonly object SyncRoot = new object();
        private int Dimensions;
        private float[,] Heights;
        private float MaxHeight;
        private float MinHeight;
        private System.Random Rng;
        private float ErosionRate01;
        private float DepositionRate01;

        /// <summary>
        /// Runs every particle on the calling thread. heights01 is modified directly because Setup
        /// keeps a reference to it rather than a copy.
        /// </summary>
        public ErosionResult Erode(float[,] heights01, float maxHeight, float minHeight, System.Random rng)
        {
            this.Setup(heights01, maxHeight, minHeight, rng);

            ErosionResult result = new ErosionResult(this.Dimensions);

            // Integer division, so Dimensions 1024 with density 100 gives spacing 10. Any map
            // smaller than the density gives 0, which becomes 1.
            int sampleDistance = Math.Max(1, this.Dimensions / this.ParticleDensity);
            var sampler = GenerateSamplePoints(sampleDistance, this.Dimensions, this.Rng);

            this.RunParticles(sampler, result);

            return result;
        }

        public ErosionResult Erode(float[,] heights01, float maxHeight, float minHeight, System.Random rng, IXNOREN.Utils.ThreadPool threads)
        {
            this.Setup(heights01, maxHeight, minHeight, rng);

            ErosionResult result = new ErosionResult(this.Dimensions);

            int sampleDistance = Math.Max(1, this.Dimensions / this.ParticleDensity);
            UniformPoissonSampler2D sampler = GenerateSamplePoints(sampleDistance, this.Dimensions, this.Rng);

            this.RunParticleJobs(sampler, threads, result);

            return result;
        }

        /* ======================================================================== */
        /* ==================================================== Private Implementation */
        private void Setup(float[,] heights01, float maxHeight, float minHeight, System.Random rng)
        {
            this.Rng = rng;
            this.MaxHeight = maxHeight;
            this.MinHeight = minHeight;
            this.Dimensions = heights01.GetLength(0);
            this.Heights = heights01;
            // Example: ErosionRate 0.5 with a height range of 100 gives 0.005 per step in 0-1
            // units. maxHeight must differ from minHeight.
            this.ErosionRate01 = this.ErosionRate / (this.MaxHeight - this.MinHeight);
            this.DepositionRate01 = this.DepositionRate / (this.MaxHeight - this.MinHeight);
        }

        private UniformPoissonSampler2D GenerateSamplePoints(int sampleDistance, int dimensions, System.Random rng)
        {
            // The Poisson sampler uses the same Rng that particles later draw from, so the spawn
            // layout and particle jitter both follow the seed.
            Logger.Info($"Generating particle sample points ...");

            UniformPoissonSampler2D sampler = new UniformPoissonSampler2D
            (
                rng: rng,
                sampleRadius: sampleDistance,
                width: dimensions,
                height: dimensions,
                offsetX: 0,
                offsetY: 0,
                rejectionLimit: 30
            );

            sampler.Generate();

            return sampler;
        }

        private void RunParticles(UniformPoissonSampler2D sampler, ErosionResult result)
        {
            Logger.Info($"Executing {sampler.SamplesList.Count} individual particles ...");

            // Run a particle for each sample point.
            foreach (Vector2 spawnPoint in sampler.SamplesList)
            {
                var particle = new ErosionParticle((int)spawnPoint.x, (int)spawnPoint.y, this.Speed, this.Rng, this.Resolution);

                for (int iteration = 0; iteration < this.MaxIterations; iteration++)
                {
                    if (this.SimulateParticle(particle, result, iteration))
                        break;
                }
            }
        }

        private void RunParticleJobs(UniformPoissonSampler2D sampler, IXNOREN.Utils.ThreadPool threads, ErosionResult result)
        {
            Logger.Info($"Executing jobs for {sampler.SamplesList.Count} particles ...");

            // Assign the particles by distributing sample points into
            // batches to threads so they have proper work loads to
            // prevent too many small jobs. (No order guarantee)
            IEnumerable<List<Vector2>> particleBatches = sampler.SamplesList.Batch(this.ParticleBatchCount);

            foreach (List<Vector2> batch in particleBatches)
            {
                threads.EnqueueJob(new ErosionParticleJob()
                {
                    Erosion = this,
                    Result = result,
                    SpawnPoints = batch,
                });
            }

            threads.Sync();
        }

        /// <summary>
        /// Returns true to end this particle's run. Running out of MaxIterations is handled by the
        /// callers' loops.
        /// </summary>
        private bool SimulateParticle(ErosionParticle particle, ErosionResult result, int iteration)
        {
            if (particle.CurrX < 0f || particle.CurrZ < 0f || particle.CurrX >= this.Dimensions || particle.CurrZ >= this.Dimensions)
                return true;

            if (this.GetWorldHeight(particle.CurrX, particle.CurrZ) < this.MinimumY)
                return true;

            // The normal is sampled at a point shifted by a fixed per-particle offset, with Rand2
            // used for x and Rand1 for z.
            Vector3 normal = this.CalculateSurfaceNormal(particle.CurrX + (particle.Rand2 * particle.ResolutionFactor), particle.CurrZ + (particle.Rand1 * particle.ResolutionFactor));

            // Because the normal's y term is fixed at 2, y reaches 0.95 once the combined central
            // differences fall to about 0.66 world units.
            if (normal.y >= 0.95f)
                return true;

            // Deposits grow with carried sediment and flatness, and erosion grows with steepness.
            float deposited = particle.Sediment * this.DepositionRate01 * normal.y;
            // Erosion ramps in with the iteration count. Iteration 0 never erodes, and with
            // IterationScale 0.1 full strength arrives at iteration 10.
            float eroded = this.ErosionRate01 * (1f - normal.y) * Mathf.Min(1f, iteration * this.IterationScale);
            float delta = deposited - eroded;

            // The change goes to the cell of the previous step. That cell always passed the bounds
            // check, so the index is in range.
            this.Heights[particle.LastX, particle.LastZ] += delta;
            result.DeltaMap[particle.LastX, particle.LastZ] += delta;
            // Extremes are tracked here as changes land, so Erode does not call
            // CalculateMaxDeltas.
            result.MaxDeposited = Mathf.Max(result.MaxDeposited, result.DeltaMap[particle.LastX, particle.LastZ]);
            result.MaxEroded = Mathf.Min(result.MaxEroded, result.DeltaMap[particle.LastX, particle.LastZ]);

            // Velocity keeps Friction's share of its old value and adds the downhill normal times
            // Speed.
            particle.VelocityX = (this.Friction * particle.VelocityX) + normal.x * particle.Speed;
            particle.VelocityZ = (this.Friction * particle.VelocityZ) + normal.z * particle.Speed;
            particle.LastX = (int)particle.CurrX;
            particle.LastZ = (int)particle.CurrZ;
            particle.CurrX += particle.VelocityX;
            particle.CurrZ += particle.VelocityZ;
            // Sediment changes by the opposite of the height change, keeping material balanced
            // between terrain and particle.
            particle.Sediment += eroded - deposited;

            return false;
        }

        private float GetWorldHeight(float x, float z)
        {
            // Clamps to the grid and truncates to a cell index.
            int sampleX = (int)(x < 0 ? 0 : (x >= this.Dimensions ? (this.Dimensions - 1) : x));
            int sampleZ = (int)(z < 0 ? 0 : (z >= this.Dimensions ? (this.Dimensions - 1) : z));

            // Converts to world height with min + (max - min) * h01, matching the grid erosion conversion.
            return this.MinHeight + ((this.MaxHeight - this.MinHeight) * this.Heights[sampleX, sampleZ]);
        }

        private Vector3 CalculateSurfaceNormal(float x, float z)
        {
            float hl = this.GetWorldHeight(x - 1, z);
            float hr = this.GetWorldHeight(x + 1, z);
            float hu = this.GetWorldHeight(x, z + 1);
            float hd = this.GetWorldHeight(x, z - 1);


            float dhdx = hl - hr;
            // The fixed 2 matches the two-cell spacing of the central differences. For example, hl
            // - hr = 2 with no z slope normalizes to about (0.707, 0.707, 0), so y is 0.707.
            float dhdy = 2;
            float dhdz = hd - hu;

            Vector3 normal = new Vector3(dhdx, dhdy, dhdz).normalized;

            return normal;
        }
    }
}
