/*
 * Erodes a square 0-1 heightmap with a grid water simulation and writes the result back into the
 * caller's array. Erode converts heights into world units, then runs Iterations passes. In each
 * pass every cell gets random rain, picks its downhill neighbour from a four-neighbour gradient,
 * trades height with its carried sediment, and moves water and sediment downhill. The new heights
 * are then copied back. The sediment, water and velocity arrays live for one Erode call and carry
 * state between passes. At the end heights are converted back to 0-1 with clamping, and the
 * result's extremes are computed.
 */
using System;
using UnityEngine;

using IXNOREN.Utils;

namespace IXNOREN.World
{
    public sealed class GridErosion
    {
        public int Iterations = 1000;
        public float ErosionRate = 0.25f;
        public float DepositionRate = 0.001f;
        public float PrecipitationRate = 0.0008f;
        public float EvaporationRate = 0.0005f;
        public float SedimentCapacity = 50f;
        public float MinHeightDelta = 0.05f;
        public float ReposeSlope = 0.03f;
        public float Gravity = 30f;

        private int Dimensions;
        private float MaxHeight;
        private float MinHeight;
        private float MinMaxDelta;
        /// <summary>
        /// World-unit working copy of the map, rebuilt by every Setup call.
        /// </summary>
        private float[,] Heights;
        private System.Random Rng;

        /// <summary>
        /// heights01 must be square, because only its first dimension is read, and it is
        /// overwritten with the eroded map. maxHeight must exceed minHeight so the round trip has a
        /// nonzero range.
        /// </summary>
        public ErosionResult Erode(float[,] heights01, float maxHeight, float minHeight, System.Random rng)
        {
            this.Setup(heights01, maxHeight, minHeight, rng);

            ErosionResult result = new ErosionResult(this.Dimensions);

            // Receives each pass's new heights before they are block-copied back into Heights, and
            // is reused across all passes.
            float[,] tempHeights = new float[this.Dimensions, this.Dimensions];
            float[,] sediment = new float[this.Dimensions, this.Dimensions];
            float[,] water = new float[this.Dimensions, this.Dimensions];
            float[,] velocity = new float[this.Dimensions, this.Dimensions];

            for (int i = 0; i < this.Iterations; i++)
            {
                this.SimulateErosion(tempHeights, sediment, water, velocity, result);
            }

            this.ConvertWorldHeightsTo01(heights01);

            result.CalculateMaxDeltas();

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
            this.MinMaxDelta = this.MaxHeight - this.MinHeight;

            ConvertHeights01ToWorld(heights01);
        }

        private void ConvertHeights01ToWorld(float[,] source)
        {
            this.Heights = new float[this.Dimensions, this.Dimensions];

            for (int z = 0; z < this.Dimensions; z++)
                for (int x = 0; x < this.Dimensions; x++)
                    this.Heights[x, z] = (source[x, z] * this.MinMaxDelta) + this.MinHeight;
        }

        private void ConvertWorldHeightsTo01(float[,] destination)
        {
            float reciprocalMinMaxDelta = 1f / this.MinMaxDelta;

            for (int z = 0; z < this.Dimensions; z++)
                for (int x = 0; x < this.Dimensions; x++)
                    destination[x, z] = Mathf.Clamp01((this.Heights[x, z] - this.MinHeight) * reciprocalMinMaxDelta);
        }

        private void SimulateErosion(float[,] tempHeights, float[,] sediment, float[,] water, float[,] velocity, ErosionResult result)
        {
            // Heights is only read during the loop and the new values go to previous, so every
            // neighbour lookup sees start-of-pass heights. Water and sediment, however, change in
            // place, so cells later in scan order see what has already flowed to them.
            float[,] heights  = this.Heights;
            float[,] previous = tempHeights;

            for (int z = 0; z < this.Dimensions; z++)
                for (int x = 0; x < this.Dimensions; x++)
                {
                    // Add precipitation.
                    water[x, z] += this.Rng.NextFloat() * this.PrecipitationRate;

                    float height = SafeSampleWorldHeight(heights, x, z);

                    // Sample neighborhood
                    float hl = SafeSampleWorldHeight(heights, x - 1, z);
                    // Out-of-range neighbours are clamped to the border cell, so edges act as if
                    // they continue flat.
                    float hr = SafeSampleWorldHeight(heights, x + 1, z);
                    float hu = SafeSampleWorldHeight(heights, x, z + 1);
                    float hd = SafeSampleWorldHeight(heights, x, z - 1);

                    // Calculate gradient
                    Vector3 normal = new Vector3(hl - hr, 0f, hd - hu);
                    normal.Normalize();

                    // Adding 0.5 and truncating rounds to the nearest cell for non-negative
                    // values. For example, x = 5 with normal.x 0.7 gives 6.2, so 6, and normal.x
                    // -0.4 gives 5.1, so the cell stays at 5.
                    int destinationX = (int)(x + 0.5f + normal.x);
                    int destinationZ = (int)(z + 0.5f + normal.z);

                    destinationX = Math.Clamp(destinationX, 0, this.Dimensions - 1);
                    destinationZ = Math.Clamp(destinationZ, 0, this.Dimensions - 1);

                    // Erode or deposit an amount of sediment
                    float heightDestination = heights[destinationX, destinationZ];
                    // Positive when the destination is lower than this cell, zero when the
                    // destination is the cell itself.
                    float heightDelta = height - heightDestination;
                    // A positive change deposits onto this cell and a negative change erodes it.
                    float sedimentChange = this.CalculateDepositedSediment(x, z, heightDelta, water, sediment, velocity);

                    // A deposit leaves the carried sediment and erosion adds to it, keeping
                    // material balanced between height and sediment.
                    sediment[x, z] -= sedimentChange;
                    previous[x, z] = heights[x, z] + sedimentChange;
                    result.DeltaMap[x, z] += sedimentChange;

                    // Only a downhill cell hands on its water and sediment, and it hands on all of
                    // both.
                    if (heightDelta > 0)
                    {
                        // Flow out to the neighbor
                        water[destinationX, destinationZ] += water[x, z];
                        sediment[destinationX, destinationZ] += sediment[x, z];
                        water[x, z] = 0f;
                        sediment[x, z] = 0f;
                    }

                    // Use gravity and the height difference to calculate the flow speed
                    velocity[x, z] = this.Gravity * heightDelta;

                    // Evaporate, causing sediment increase
                    water[x, z] *= (1f - this.EvaporationRate);
                }

            // Copies the whole 2D float array as one contiguous block, overwriting Heights with
            // this pass's results.
            Buffer.BlockCopy(previous, sizeof(float) * 0, heights, sizeof(float) * 0, sizeof(float) * this.Dimensions * this.Dimensions);
        }

        private float CalculateDepositedSediment(int x, int z, float heightDelta, float[,] water, float[,] sediment, float[,] velocity)
        {
            // Capacity uses this cell's velocity from the previous pass. It is negative when the
            // destination is uphill and zero on flat cells.
            float sedimentCapacity = heightDelta * velocity[x, z] * water[x, z] * this.SedimentCapacity;
            float deposited = 0;

            // Uphill, the cell fills in up to the rise, limited by the sediment it carries. For
            // example, heightDelta -0.2 with sediment 0.5 deposits 0.2. Downhill, sediment over
            // capacity deposits a DepositionRate share of the excess. Otherwise ErosionRate times
            // the shortfall gives a negative amount, which means erosion.
            if (heightDelta < 0f)
                deposited = Math.Min(-heightDelta, sediment[x, z]);
            else if (sediment[x, z] > sedimentCapacity)
                deposited = this.DepositionRate * (sediment[x, z] - sedimentCapacity);
            else
                deposited = this.ErosionRate * (sediment[x, z] - sedimentCapacity);

            // Erosion can never exceed the drop to the target, so a cell is not cut below its
            // neighbour.
            if (heightDelta >= 0f)
                deposited = Math.Max(-heightDelta, deposited);

            return deposited;
        }

        private float SafeSampleWorldHeight(float[,] source, int x, int z)
        {
            // Clamping to the border makes edge cells sample themselves as neighbours.
            x = Math.Clamp(x, 0, this.Dimensions - 1);
            z = Math.Clamp(z, 0, this.Dimensions - 1);

            return source[x, z];
        }
    }
}
