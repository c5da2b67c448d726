using System.Threading;
using UnityEngine;
using IXNOREN.Utils;

namespace IXNOREN.Utils
{
    /// <summary>
    /// Fills a square steps x steps grid, indexed [x, y], by splitting it into subdivisions x
    /// subdivisions blocks that run as pool jobs.
    /// </summary>
    public sealed class NoiseEngine
    {
        private NoiseBase Noise { get; set; }
        public bool Tileable;
        public float TilePeriod = 1f;

        public NoiseEngine(NoiseBase noise)
        {
            Noise                               = noise;
        }

        /// <summary>
        /// Generates sample 2D noise on an arbitrary scale from (0, 0) to (x, y). 
        /// Uses a thread pool and generates waves of <paramref name="subdivisions"/>.
        /// </summary>
        public float[,] Generate(ThreadPool threadPool, int subdivisions, float xOffset, float yOffset, float stepSizeX, float stepSizeY, int steps)
        {
            var results                         = new float[steps, steps];

            // Natively tileable noise gets the tiling settings written onto the shared instance,
            // and they stay set after return. The step is forced to 1/steps, so the grid spans a
            // width of 1 whatever step sizes the caller passed.
            if(Tileable && Noise.NativelyTileable) {
                Noise.Tiled = true;
                Noise.TilePeriod = TilePeriod;
                stepSizeX = 1f / steps;
                stepSizeY = 1f / steps;
            }

            // With step 0.01, steps 256 and 4 subdivisions: total width 2.56, block width 0.64, 64
            // samples per block side.
            var totalWidth                      = stepSizeX * steps;
            var totalHeight                     = stepSizeY * steps;

            // Rounded up. When steps is not a multiple of subdivisions, the last block is moved
            // back so it ends on the grid edge and overlaps its neighbour. For example, steps 100
            // with 3 subdivisions uses blocks of 34. Subdivisions 0 divides by zero.
            var subSteps                        = (steps + subdivisions - 1) / subdivisions;

            for(var y = 0; y < subdivisions; ++y) {
                for(var x = 0; x < subdivisions; ++x) {
                    // Each job writes its own block of results (the last one overlaps its
                    // neighbour with the same values), but all jobs call the same Noise instance
                    // at once.
                    var startX = Mathf.Min(x * subSteps, steps - subSteps);
                    var startY = Mathf.Min(y * subSteps, steps - subSteps);
                    threadPool.EnqueueJob(new NoiseEngineJob
                    {
                        Noise                   = Noise,
                        Results                 = results,
                        TotalWidth              = totalWidth,
                        TotalHeight             = totalHeight,
                        Steps                   = subSteps,
                        StartX                  = startX,
                        StartY                  = startY,
                        OffsetX                 = xOffset + stepSizeX * startX,
                        OffsetY                 = yOffset + stepSizeY * startY,
                        StepSizeX               = stepSizeX,
                        StepSizeY               = stepSizeY,
                        Tileable                = this.Tileable,
                        TilePeriod              = this.TilePeriod,
                    });
                }
            }

            // Jobs fill the grid on pool threads; the grid is returned only after this Sync.
            threadPool.Sync();

            return results;
        }
    }

    public sealed class NoiseEngineJob : JobBase
    {
        public NoiseBase Noise;
        public float[,] Results;
        public float TotalWidth, TotalHeight;
        public int Steps;
        public int StartX, StartY;
        public float OffsetX, OffsetY;
        public float StepSizeX, StepSizeY;
        public bool Tileable;
        public float TilePeriod;

        public override void Execute(CancellationToken cancellationToken)
        {
            // Natively tileable noise was already configured by NoiseEngine, so only the others
            // take the blending path.
            if(Tileable && !Noise.NativelyTileable) {
                GenerateTiled();
                return;
            }

            GenerateStandard();
        }

        private void GenerateStandard()
        {
            for(var y = 0; y < Steps; ++y) {
                for(var x = 0; x < Steps; ++x) {
                    float dx        = OffsetX + x * StepSizeX;
                    float dy        = OffsetY + y * StepSizeY;
                    float value     = Noise.GetValue(dx, dy);

                    Results[StartX + x, StartY + y]                 = value;
                }
            }
        }

        private void GenerateTiled()
        {
            for(var y = 0; y < Steps; ++y) {
                for(var x = 0; x < Steps; ++x) {
                    float dx        = OffsetX + x * StepSizeX;
                    float dy        = OffsetY + y * StepSizeY;

                    // We need to normalize our coordinate within its total width and height first
                    // then we scale it to our tile periods.
                    float s         = MathUtils.Fract(dx / TotalWidth);
                    float t         = MathUtils.Fract(dy / TotalHeight);

                    // A point halfway across, e.g. dx 1.28 of 2.56, gives s 0.5, which is 2 with
                    // TilePeriod 4.
                    float sx        = s * TilePeriod;
                    float ty        = t * TilePeriod;

                    float nx        = sx;
                    float ny        = ty;

                    float value     = GetValueTiled(nx, ny, TilePeriod, TilePeriod);

                    Results[StartX + x, StartY + y]                 = value;
                }
            }
        }

        /// <summary>
        /// Bilinear blend of four samples, each shifted back by one period. The weights sum to w*h.
        /// At x = w the result uses the same samples that x = 0 does, so opposite edges match. At
        /// the centre each sample weighs 1/4.
        /// </summary>
        private float GetValueTiled(float x, float y, float w, float h)
        {
            float xy        = Noise.GetValue(x, y);
            float xyx1      = Noise.GetValue(x - w, y);
            float xyxy1     = Noise.GetValue(x - w, y - h);
            float xy1       = Noise.GetValue(x, y - h);

            float value     = (xy * (w - x) * (h - y)
                + xyx1 * x * (h - y)
                + xyxy1 * x * y
                + xy1 * (w - x) * y) / (w * h);

            return value;
        }

        /// <summary>
        /// Generates tileable noise on a sphere
        /// </summary>
        private void GenerateTiledSphere(float[,] results, float width, float height, int steps, float stepSizeX, float stepSizeY)
        {
            for(var y = 0; y < steps; ++y) {
                for(var x = 0; x < steps; ++x) {
                    // Generate tileable noise on a 3D sphere
                    float dx        = x * stepSizeX;
                    float dy        = y * stepSizeY;

                    float xp        = dx / width;
                    float yp        = dy / height;

                    float nx        = Mathf.Cos(xp * Mathf.PI * 2f) * Mathf.Sin(yp * Mathf.PI * 2f);
                    float ny        = Mathf.Sin(xp * Mathf.PI * 2f) * Mathf.Sin(yp * Mathf.PI * 2f);
                    float nz        = Mathf.Cos(yp * Mathf.PI * 2f);

                    float value     = Noise.GetValue(nx, ny, nz);
                    results[x, y]   = value;
                }
            }
        }
    }
}
