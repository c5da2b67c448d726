/*
 * Runs grid-based hydraulic erosion on a copy of the world heights. Generate copies the world
 * heightmap into LocalHeightmap and allocates zone-sized arrays for temporary heights, sediment,
 * water and velocity. It then runs Iterations passes of SimulateErosion, carrying water, sediment
 * and velocity from one pass into the next. Each pass reads heights only from LocalHeightmap,
 * writes new ones into the temporary array and copies them back at the end, while water and
 * sediment move in place during the sweep.
 */
using System;
using UnityEngine;
using IXNOREN.Game;
using IXNOREN.Utils;

namespace IXNOREN.World
{
    public sealed class WGTerrainHeightErosionGrid : WGTerrainHeightModuleBase
    {
        public int Iterations = 1000;

        public float PrecipitationRate = 0.0008f;

        public float EvaporationRate = 0.0005f;

        public float MinHeightDelta = 0.05f;

        public float ReposeSlope = 0.03f;

        public float Gravity = 30f;

        public float GradientSigma = 0.5f;

        public float SedimentCapacity = 50f;

        public float ErosionRate = 0.25f;

        public float DepositionRate = 0.001f;

        public override string Name => "Erosion (Grid)";

        public override void Generate()
        {
            CopyWorldToLocalHeightmap();

            float[,] tempHeights = new float[Zone.ZoneDimensions, Zone.ZoneDimensions];
            float[,] sediment = new float[Zone.ZoneDimensions, Zone.ZoneDimensions];
            float[,] water = new float[Zone.ZoneDimensions, Zone.ZoneDimensions];
            float[,] velocity = new float[Zone.ZoneDimensions, Zone.ZoneDimensions];

            for (int i = 0; i < Iterations; i++)
            {
                SimulateErosion(tempHeights, sediment, water, velocity);
            }
        }

        public override void Apply() { }

        /// <summary>
        /// Cells are visited z first, then x, so water and sediment pushed to a neighbour still
        /// ahead in the sweep are handled again within the same pass.
        /// </summary>
        private void SimulateErosion(float[,] tempHeights, float[,] sediment, float[,] water, float[,] velocity)
        {
            float[,] localNoise = LocalHeightmap;
            float[,] localNoiseTemp = tempHeights;
            for (int z = 0; z < Zone.ZoneDimensions; z++)
            {
                for (int x = 0; x < Zone.ZoneDimensions; x++)
                {
                    // 1. Rain
                    water[x, z] += Systems.Random.NextFloat() * PrecipitationRate;

                    // 2. Compute flow direction (gradient of heightmap)
                    float height = SampleWorldHeight(localNoise, x, z);
                    float hLeft = SampleWorldHeight(localNoise, x - 1, z);
                    float hRight = SampleWorldHeight(localNoise, x + 1, z);
                    float hUp = SampleWorldHeight(localNoise, x, z + 1);
                    float hDown = SampleWorldHeight(localNoise, x, z - 1);

                    // Gradient: slope direction (downhill)
                    Vector3 gradient = new Vector3(hLeft - hRight, 0, hDown - hUp);
                    // A flat neighbourhood gives a zero gradient, which Normalize leaves at zero,
                    // so the step is (0, 0) and the height delta is 0.
                    gradient.Normalize();

                    // 3. Compute where water flows downhill
                    int dirX = Math.Abs(gradient.x) >= 0.5f ? 1 : 0;
                    dirX *= Math.Sign(gradient.x);

                    int dirZ = Math.Abs(gradient.z) >= 0.5f ? 1 : 0;
                    dirZ *= Math.Sign(gradient.z);

                    float heightFrom = SampleWorldHeight(localNoise, x + dirX, z + dirZ);
                    float heightDelta = height - heightFrom;

                    // 4. Sediment transport based on Hjulström-like curve
                    float dSediment = CalculateDepositedSediment(x, z, heightDelta, water, sediment, velocity);

                    // A positive result deposits, lowering stored sediment and raising the height,
                    // and a negative one erodes the other way. Dividing by MaximumTerrainHeight
                    // turns the world-unit amount back into the 0 to 1 heightmap scale.
                    sediment[x, z] -= dSediment;
                    localNoiseTemp[x, z] = localNoise[x, z] + dSediment / Zone.MaximumTerrainHeight;

                    // 5: Move water and sediment
                    if (heightDelta > 0
                        && x + dirX >= 0 && x + dirX < Zone.ZoneDimensions
                        && z + dirZ >= 0 && z + dirZ < Zone.ZoneDimensions)
                    {
                        // Water and sediment are added downstream and taken from the source.
                        water[x + dirX, z + dirZ] += water[x, z];
                        water[x, z] = 0;

                        sediment[x + dirX, z + dirZ] += sediment[x, z];
                        sediment[x, z] = 0;
                    }

                    // 6. Compute water flux based on height
                    velocity[x, z] = Gravity * heightDelta;

                    // 7. Evaporate water
                    water[x, z] *= 1.0f - EvaporationRate;
                }
            }

            Buffer.BlockCopy(localNoiseTemp, 0, localNoise, 0, sizeof(float) * Zone.ZoneDimensions * Zone.ZoneDimensions);
        }

        private float CalculateDepositedSediment(int x, int z, float heightDelta, float[,] water, float[,] sediment, float[,] velocity)
        {
            // Velocity for this cell is written only after this call, so capacity uses the
            // previous pass's value; on the first pass velocity is 0, capacity is 0, and a cell on
            // level or downhill ground with no sediment changes nothing.
            float sedimentCapacity = Mathf.Max(heightDelta, MinHeightDelta) * velocity[x, z] * water[x, z] * SedimentCapacity;

            float dSediment = 0;
            if (heightDelta < 0)
            {
                // When moving uphill, the deposit is the smaller of the climb and the
                // stored sediment.
                dSediment = Math.Min(-heightDelta, sediment[x, z]);
            }
            else if (sediment[x, z] > sedimentCapacity)
            {
                dSediment = DepositionRate * (sediment[x, z] - sedimentCapacity);
            }
            else
            {
                // At or below capacity the difference is negative, so the cell erodes. Example:
                // heightDelta 2, sediment 0 and capacity 10 give 0.25 * -10 = -2.5 with the
                // default ErosionRate, clamped to -2 so a cell never erodes past its downhill
                // neighbour.
                dSediment = ErosionRate * (sediment[x, z] - sedimentCapacity);
            }

            // clamp to total height
            if (heightDelta >= 0)
                dSediment = Math.Max(-heightDelta, dSediment);

            return dSediment;
        }

        /// <summary>
        /// Out-of-range indices clamp to the nearest edge cell, so a border cell stands in for its
        /// missing neighbour.
        /// </summary>
        private float SampleWorldHeight(float[,] heights, int x, int z)
        {
            x = x < 0 ? 0 : (x >= Zone.ZoneDimensions ? Zone.ZoneDimensions - 1 : x);
            z = z < 0 ? 0 : (z >= Zone.ZoneDimensions ? Zone.ZoneDimensions - 1 : z);
            return Zone.MinimumTerrainHeight + Zone.MaximumTerrainHeight * heights[x, z];
        }
    }
}
