/*
 * Fills the local heightmap with diamond-square noise computed by DiamondSquareGPU. Generate first
 * checks the seed texture and builds a noise grid one cell larger than the heightmap per side. It
 * seeds the grid from the texture, runs it on the game's thread system, and copies the values into
 * the module with sixteen jobs, one per tile of a 4 by 4 split. A bad texture or a failed
 * generation throws, which stops the module.
 */
using System;
using UnityEngine;
using IXNOREN.Game;
using IXNOREN.Utils;

namespace IXNOREN.World
{
    public sealed class WGTerrainHeightDiamondSquare : WGTerrainHeightModuleBase
    {
        [Range(0f, 1f)]
        public float Amplitude = 0.5f;

        [Range(0f, 1f)]
        public float Persistence = 0.5f;

        public Texture2D SeedTexture;

        private DiamondSquareGPU DiamondSquareNoise;

        public override string Name => "Heightmap (Diamond-Square)";

        public override void Generate()
        {
            if (!IsValidSeedTexture())
            {
                throw new Exception("Invalid Diamond-Square seed texture.");
            }

            // The grid is HeightMapDimensions + 1 per side, the odd size diamond-square works on;
            // the copy jobs read only the first HeightMapDimensions rows and columns.
            DiamondSquareNoise = new DiamondSquareGPU()
            {
                Seed = Context.Seed,
                Dimensions = Zone.HeightMapDimensions + 1,
                Amplitude = Amplitude,
                Persistence = Persistence
            };

            DiamondSquareNoise.SetHeightSeedsFromTexture(SeedTexture);

            Logger.Info("Generating Diamond-Square noise ...");
            if (!DiamondSquareNoise.Generate(GameManager.Instance.Threads))
            {
                throw new Exception("Diamond-Square generation failed.");
            }

            Logger.Info("... done generation noise.");
            Logger.Info("Setting Diamond-Square noise values ...");

            const int JobsPerDimension = 4;

            // Example: a 512 heightmap gives 128-cell tiles starting at 0, 128, 256 and 384 on
            // each axis.
            int jobDimensions = Zone.HeightMapDimensions / JobsPerDimension;
            for (int z = 0; z < JobsPerDimension; z++)
            {
                for (int x = 0; x < JobsPerDimension; x++)
                {
                    Systems.Threads.EnqueueJob(new SetLocalHeightsJob()
                    {
                        Module = this,
                        StartX = x * jobDimensions,
                        StartZ = z * jobDimensions,
                        Dimensions = jobDimensions
                    });
                }
            }
            // Blocks until all sixteen tile jobs finish, so the heightmap is complete before
            // Generate returns; the jobs write disjoint tiles and only read the shared noise.
            Systems.Threads.Sync();

            Logger.Info("... done setting noise values.");
        }

        /// <summary>
        /// Requires a non-null, square texture whose width passes MathUtils.IsPowerOf2Plus1.
        /// </summary>
        private bool IsValidSeedTexture()
        {
            if (SeedTexture == null)
            {
                return false;
            }

            if (SeedTexture.width != SeedTexture.height)
            {
                // unknow what happens if not square, actually
                return false;
            }

            if (!MathUtils.IsPowerOf2Plus1(SeedTexture.width))
            {
                return false;
            }

            return true;
        }

        private sealed class SetLocalHeightsJob : JobBase
        {
            public WGTerrainHeightDiamondSquare Module;

            public int StartX;

            public int StartZ;

            public int Dimensions;

            public override void Execute(System.Threading.CancellationToken cancellationToken)
            {
                int endX = StartX + Dimensions;
                int endZ = StartZ + Dimensions;
                for (int z = StartZ; z < endZ; z++)
                {
                    for (int x = StartX; x < endX; x++)
                    {
                        Module.SetLocal(x, z, Module.DiamondSquareNoise.GetValueUnsafe(x, z));
                    }
                }
            }
        }
    }
}
