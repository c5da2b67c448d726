using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace IXNOREN.Utils
{
    /// <summary>
    /// Scatters points so that none lands within MinRadius of another. It grows
    /// outward from one random point by trying candidates in a ring around active samples.
    /// </summary>
    public sealed class UniformPoissonSampler2D
    {
        public bool IsGenerating { get; private set; }
        public List<Vector2> SamplesList { get; private set; }

        private System.Random Rng;
        private float CellLength;
        private int CellsPerX;
        private int CellsPerY;

        private List<int> SpatialLookUp;
        private List<int> ActiveList;

        public float Width { get; }
        public float Height { get; }
        public float MinRadius { get; private set; }
        public float MaxRadius { get; private set; }
        public int RejectionLimit { get; private set; }
        public float OffsetX { get; private set; }
        public float OffsetY { get; }
        
        /// <summary>
        /// A single radius sets MaxRadius to twice MinRadius.
        /// </summary>
        public UniformPoissonSampler2D(System.Random rng, float sampleRadius, float width, float height, float offsetX = 0, float offsetY = 0, int rejectionLimit = 30) : this(rng, sampleRadius, sampleRadius * 2, width, height, offsetX, offsetY, rejectionLimit)
        {

        }

        public UniformPoissonSampler2D(System.Random rng, float minSampleRadius, float maxSampleRadius, float width, float height, float offsetX = 0, float offsetY = 0, int rejectionLimit = 30)
        {
            Rng                                                 = rng;
            MinRadius                                           = minSampleRadius;
            MaxRadius                                           = maxSampleRadius;
            Width                                               = width;
            Height                                              = height;
            OffsetX                                             = offsetX;
            OffsetY                                             = offsetY;
            RejectionLimit                                      = rejectionLimit;
        }

        /// <summary>
        /// Samples an area defined by <see cref="Width"/> and <see cref="Height"/> while ensuring that no two samples are
        /// closer than <see cref="MinRadius"/> and further than <see cref="MaxRadius"/>. There is a maximum of
        /// <see cref="RejectionLimit"/> rejections per sample before an active sample terminates, which can have an
        /// effect on aesthetics; increasing this limit during initial sampling can alleviate this, as rejections are
        /// cheaper that during insertion time.<para/>
        ///
        /// Generation is fast and can be done manually after instantiating the object. You should use <see cref="OffsetX"/> and
        /// <see cref="OffsetY"/> to control world position. If you change the rng seed, you will have to regenerate.<para/>
        ///
        /// This algorithm is thread safe. If it is run from a different thread that the <see cref="SamplesList"/> data is being used on, you may
        /// need to lock access to checking to see if a sample already exists. 
        /// </summary>
        /// <returns>True if successful, false if otherwise</returns>
        public bool Generate()
        {
            // Refuses a second run while IsGenerating is set.
            if(IsGenerating)
                return false;

            // Builds new lists, so any earlier SamplesList reference keeps the old samples.
            Initialize();
            GenerateFirstPoint();       // must seed a solution

            // Each pass either adds a sample or retires an active one. Each grid cell holds at
            // most one sample, so additions are bounded by the cell count and the loop ends.
            while(ActiveList.Count > 0) {
                var added                                       = false;

                var index                                       = GetRandomActiveListIndex();
                var activeSampleIndex                           = ActiveList[index];
                var activeSample                                = SamplesList[activeSampleIndex];

                for(var n = 0; n < RejectionLimit; ++n) {
                    var sample                                  = GenerateRandomPointInAnnulus(ref activeSample);

                    // The bounds check must come first, because grid indices are only meaningful
                    // for in-bounds points.
                    if(IsSampleOutOfBounds(ref sample))  continue;
                    if(IsSampleNearOthers(ref sample))   continue;

                    AddSample(ref sample);
                    added                                       = true;
                    break;
                }

                // An active sample that produces no valid candidate in RejectionLimit tries is
                // retired permanently. Order in ActiveList does not matter because picks are
                // random.
                if(!added) {
                    // swap it with the end and remove it so we don't have to shift every element
                    ListExtensions.RemoveUnorderedAt(ActiveList, index);
                }
            }

            // don't bother shifting if we're not going to
            if(!MathUtils.IsZero(OffsetX, .0001f) || !MathUtils.IsZero(OffsetY, .0001f)) {
                // Shifting happens after sampling, since bounds checks and grid indices work in
                // local 0..Width and 0..Height coordinates.
                for(var i = 0; i < SamplesList.Count; ++i) {
                    SamplesList[i]                              = (SamplesList[i].Add(OffsetX, OffsetY));
                }
            }

            return SignalStopGenerating(true);
        }

        /// <summary>
        /// Prepares the object for sampling by clearing the both the <see cref="SpatialLookUp"/> and <see cref="ActiveList"/> lists
        /// to their defaults per target sample size.
        /// </summary>
        private void Initialize()
        {
            IsGenerating                                        = true;

            // A cell side of MinRadius/√2 makes the cell diagonal equal MinRadius, so one cell
            // fits at most one sample. MinRadius 2 with Width 10 gives cell 1.414 and ceil(7.07) =
            // 8 columns.
            CellLength                                          = MinRadius / 1.414213f;
            CellsPerX                                           = (int)(Math.Ceiling(Width / CellLength));
            CellsPerY                                           = (int)(Math.Ceiling(Height / CellLength));
            var cellArea                                        = CellsPerX * CellsPerY;

            // The cell count is also the most samples that can exist, hence the capacity.
            SpatialLookUp                                       = new List<int>(cellArea);
            ActiveList                                          = new List<int>(cellArea);
            SamplesList                                         = new List<Vector2>();

            // Fill the spatial lookup with -1s to indicate an empty cell
            CollectionUtils.Fill(SpatialLookUp, -1, cellArea);
        }

        /// <summary>
        /// Generates a uniformly random point within the defined bounds
        /// of this sampler and adds it to the <see cref="SamplesList"/>.
        /// This sample is *always* valid.
        /// </summary>
        private void GenerateFirstPoint()
        {
            // NextDouble is in [0, 1), so the first point lies in [0, Width) x [0, Height) and
            // passes the bounds check.
            var sample                                          = new Vector2((float)Rng.NextDouble() * Width, (float)Rng.NextDouble() * Height);
            AddSample(ref sample);
        }

        /// <summary>
        /// Adds a valid sample to the <see cref="SamplesList"/> and <see cref="ActiveList"/>, and maps it into <see cref="SpatialLookUp"/>.
        /// </summary>
        /// <param name="sample">the sample to add</param>
        private void AddSample(ref Vector2 sample)
        {
            // Read before Add, so the stored index equals the sample's position in SamplesList.
            var sampleIndex                                     = SamplesList.Count;
            var lookupIndex                                     = GetSpatialGridIndex(ref sample);

            SamplesList.Add(sample);
            ActiveList.Add(sampleIndex);
            SpatialLookUp[lookupIndex]                          = sampleIndex;
        }

        /// <summary>
        /// Gets the <paramref name="sample"/>-as-index within the <see cref="SpatialLookUp"/> list.
        /// </summary>
        private int GetSpatialGridIndex(ref Vector2 sample)
        {
            var x                                               = (int)(sample.x / CellLength);
            var y                                               = (int)(sample.y / CellLength);

            // Row-major: cell (3, 2) with 8 columns is 3 + 2 * 8 = 19.
            var index                                           = (x + ((y) * CellsPerX));
            return index;
        }

        /// <summary>
        /// Returns a random index in the <see cref="ActiveList"/>
        /// </summary>
        private int GetRandomActiveListIndex()
        {
            // Returns 0..Count-1; this is only called while ActiveList is non-empty.
            return Rng.Next(ActiveList.Count);
        }

        /// <summary>
        /// Generates a random point within a minimum and maximum sampling distance
        /// </summary>
        /// <param name="point">The center of the annulus</param>
        /// <returns>A random point within an annulus bounded by <see cref="MinRadius"/> and <see cref="MaxRadius"/></returns>
        private Vector2 GenerateRandomPointInAnnulus(ref Vector2 point)
        {
            // The radius is uniform across MinRadius..MaxRadius, so candidates fall more densely
            // near the inner edge than an area-uniform draw would give.
            var radiusDelta                                     = (float)Rng.NextDouble() * (MaxRadius - MinRadius) + MinRadius;
            var angle                                           = (float)Rng.NextDouble() * Mathf.PI * 2.0f;

            var resultPoint                                     = new Vector2(
                point.x + (float)Math.Cos(angle) * radiusDelta,
                point.y + (float)Math.Sin(angle) * radiusDelta
            );

            return resultPoint;
        }

        /// <summary>
        /// Returns true if <paramref name="sample"/> is out of bounds according to the <see cref="Width"/> and <see cref="Height"/>
        /// </summary>
        private bool IsSampleOutOfBounds(ref Vector2 sample)
        {
            // Edges are inclusive: a point exactly on Width or Height counts as inside.
            var result                                          = sample.x < 0 || sample.x > Width || sample.y < 0 || sample.y > Height;
            return result;
        }

        /// <summary>
        /// Checks the surrounding grid cells for <paramref name="sample"/> relative to <see cref="SamplesList"/>, 
        /// and alters no result.
        /// </summary>
        /// <returns>True if a sample is found within MinRadius of the grid cell, else false</returns>
        private bool IsSampleNearOthers(ref Vector2 sample)
        {
            var gridIndex                                       = GetSpatialGridIndex(ref sample);

            // An occupied cell already holds a sample closer than MinRadius, so the candidate is
            // rejected at once.
            if(gridIndex == -1 || SpatialLookUp[gridIndex] != -1)
                return true;

            // A cell is MinRadius/√2 wide, so a sample within MinRadius can lie two cells away.
            for(var y = -2; y <= 2; ++y) {
                for(var x = -2; x <= 2; ++x) {
                    // Flat offset: ±1 moves one column and ±CellsPerX moves one row.
                    var lookupCell                              = (gridIndex + x) + (y * CellsPerX);
                    if(IsSampleNearSampleInCell(lookupCell, ref sample))
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Determines if <paramref name="sample"/> exists within <see cref="MinRadius"/>
        /// of any neighboring grid cells.
        /// </summary>
        private bool IsSampleNearSampleInCell(int lookupCell, ref Vector2 sample)
        {
            // Indices past either end of the list count as empty.
            if(lookupCell < 0 || lookupCell >= SpatialLookUp.Count)
                return false;

            var sampleIndex                                     = SpatialLookUp[lookupCell];
            if(sampleIndex == -1)
                return false;

            var distance                                        = Vector2.Distance(sample, SamplesList[sampleIndex]);
            // A candidate at exactly MinRadius from a checked sample counts as too near.
            return distance <= MinRadius;
        }

        /// <summary>
        /// Signals the end of sample generation for this round of sampling, allowing for new data to overwrite the old data.
        /// </summary>
        private bool SignalStopGenerating(bool success)
        {
            // Clearing the flag allows the next Generate call to overwrite these results.
            IsGenerating                                        = false;
            
            return success;
        }
    }
}
