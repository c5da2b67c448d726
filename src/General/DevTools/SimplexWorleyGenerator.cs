/*
 * Builds Simplex and Worley noise settings from its fields, generates a blended 2D or 3D noise map
 * through SimplexWorley, and shows the result on four preview images. Each generation is timed and
 * logged. The 3D preview shows only one slice of the volume, flattened into the same square layout
 * as the 2D map.
 */
using System.Diagnostics;

using UnityEngine.UI;

using IXNOREN.Utils;

namespace IXNOREN.General.DevTools
{
	public sealed class SimplexWorleyGenerator : UnityEngine.MonoBehaviour
	{
		/// <summary>
		/// This is the side length in samples; 2D maps are Dimensions by Dimensions, and the 3D
		/// preview slice uses the same size.
		/// </summary>
		public int Dimensions = 512;
		/// <summary>
		/// For 3D generation, values of 1 or less run on one thread; larger values request the cube
		/// of this count in threads, capped at 64.
		/// </summary>
		public int ThreadsPerDimension = 4;

		public int Seed = 1337;

		public float Mix = 0.5f;
		public int SimplexOctaves = 8;
		public float SimplexFrequency = 1.0f;
		public float SimplexLacunarity = 2.0f;
		public float SimplexGain = 0.5f;
		public float Distortion = 0.0f;

		/// <summary>
		/// Passed to SimplexWorley as the simplex period.
		/// </summary>
		public float TilePeriod = 5.0f;

		public int WorleyOctaves = 1;
		public float WorleyFrequency = 8.0f;
		public float WorleyLacunarity = 2.0f;
		public float WorleyGain = 1.0f;

		public bool Normalize = false;
		public bool WorleyInvert = true;

		public RawImage PreviewUiTexture0;
		public RawImage PreviewUiTexture1;
		public RawImage PreviewUiTexture2;
		public RawImage PreviewUiTexture3;

		public bool OutputToTexture2D = false;
		public string Output2DPath = string.Empty;

		public bool OutputToTexture3D = false;
		public string Output3DPath = string.Empty;

		private void Preview2D()
		{
			float[,] noise = Generate2D();
			// All four previews share one texture built from the map.
			PreviewUiTexture0.texture = noise.FloatArrayToTexture(UnityEngine.TextureFormat.RGBA32, false);
			PreviewUiTexture1.texture = PreviewUiTexture0.texture;
			PreviewUiTexture2.texture = PreviewUiTexture0.texture;
			PreviewUiTexture3.texture = PreviewUiTexture0.texture;

			PreviewUiTexture0.gameObject.SetActive(true);
			PreviewUiTexture1.gameObject.SetActive(true);
			PreviewUiTexture2.gameObject.SetActive(true);
			PreviewUiTexture3.gameObject.SetActive(true);
		}

		private void Output2D()
		{
		}

		/// <summary>
		/// Returns the raw map without making a texture; Preview2D turns the map into one.
		/// </summary>
		public float[,] Generate2D()
		{
			SimplexNoise simplex = new SimplexNoise()
			{
				Octaves = this.SimplexOctaves,
				Frequency = this.SimplexFrequency,
				Lacunarity = this.SimplexLacunarity,
				Gain = this.SimplexGain
			};

			WorleyNoise worley = new WorleyNoise()
			{
				Octaves = this.WorleyOctaves,
				Frequency = this.WorleyFrequency,
				Lacunarity = this.WorleyLacunarity,
				Gain = this.WorleyGain,
				Invert = this.WorleyInvert
			};

			// The stopwatch wraps only the SimplexWorley call, so the logged time leaves out
			// texture creation.
			Logger.Info($"Generating {Dimensions}x{Dimensions} Simplex-Worley Noise ...");
			Stopwatch timer = Stopwatch.StartNew();

			float[,] map = SimplexWorley.Generate2D(
				dimensions: Dimensions,
				simplex: simplex,
				worley: worley,
				seed: this.Seed,
				mix: this.Mix,
				distortion: this.Distortion,
				simplexPeriod: this.TilePeriod,
				normalized: this.Normalize
			);

			timer.Stop();
			Logger.Info($"... Completed generation of {Dimensions}x{Dimensions} Simplex-Worley Noise in {timer.ElapsedMilliseconds} ms.");

			return map;
		}

		private void Preview3D()
		{
			// Passing null lets Generate3D create its own pool when threading is used.
			float[,,] noise3D = Generate3D(null);
			float[,] flat = Extract2DFrom3D(noise3D);

			PreviewUiTexture0.texture = flat.FloatArrayToTexture(UnityEngine.TextureFormat.RGBA32, false);
			PreviewUiTexture1.texture = PreviewUiTexture0.texture;
			PreviewUiTexture2.texture = PreviewUiTexture0.texture;
			PreviewUiTexture3.texture = PreviewUiTexture0.texture;

			PreviewUiTexture0.gameObject.SetActive(true);
			PreviewUiTexture1.gameObject.SetActive(true);
			PreviewUiTexture2.gameObject.SetActive(true);
			PreviewUiTexture3.gameObject.SetActive(true);
		}

		/// <summary>
		/// Copies the slice at middle index 0 of the 3D array, keeping the first and third indices
		/// in place.
		/// </summary>
		private float[,] Extract2DFrom3D(float[,,] noise3D)
		{
			float[,] flat = new float[Dimensions, Dimensions];
			for (int i = 0; i < Dimensions; ++i)
			{
				for (int j = 0; j < Dimensions; ++j)
				{
					flat[j, i] = noise3D[j, 0, i];
				}
			}
			return flat;
		}

		private void Output3D()
		{
		}


		public float[,,] Generate3D(ThreadPool threads)
		{
			SimplexNoise simplex = new SimplexNoise()
			{
				Octaves = this.SimplexOctaves,
				Frequency = this.SimplexFrequency,
				Lacunarity = this.SimplexLacunarity,
				Gain = this.SimplexGain
			};

			WorleyNoise worley = new WorleyNoise()
			{
				Octaves = this.WorleyOctaves,
				Frequency = this.WorleyFrequency,
				Lacunarity = this.WorleyLacunarity,
				Gain = this.WorleyGain,
				Invert = this.WorleyInvert
			};

			Logger.Info($"Generating {Dimensions}x{Dimensions} Simplex-Worley Noise ...");
			Stopwatch timer = Stopwatch.StartNew();

			float[,,] map;
			if (ThreadsPerDimension <= 1)
			{
				map = SimplexWorley.Generate3D(
					dimensions: this.Dimensions,
					simplex: simplex,
					worley: worley,
					seed: this.Seed,
					mix: this.Mix,
					distortion: this.Distortion,
					simplexPeriod: this.TilePeriod,
					normalized: this.Normalize);
			}
			else
			{
				int maxThreads = 64;
				// With 4 per dimension this is 64, with 3 it is 27, and with 5 the 125 requested
				// are capped to 64.
				int totalThreads = UnityEngine.Mathf.Min(maxThreads, ThreadsPerDimension * ThreadsPerDimension * ThreadsPerDimension);
				// A pool passed in by the caller is used as given; in both cases Build is called
				// on it before generation.
				ThreadPool pool = threads ?? new ThreadPool(totalThreads);
				pool.Build();
				map = SimplexWorley.Generate3D(
					dimensions: this.Dimensions,
					simplex: simplex,
					worley: worley,
					seed: this.Seed,
					mix: this.Mix,
					distortion: this.Distortion,
					simplexPeriod: this.TilePeriod,
					normalized: this.Normalize,
					threads: pool);
			}

			timer.Stop();
			Logger.Info($"... Completed generation of {Dimensions}x{Dimensions} Simplex-Worley Noise in {timer.ElapsedMilliseconds} ms.");

			return map;
		}
	}
}
