/*
 * CPU heightmap smoothing that runs a set number of passes. Each pass blurs the heights with a
 * Gaussian filter and blends blurred and original values per cell, using a separate strength where
 * a Sobel filter reports an edge. A pass reads OriginalHeights and writes SmoothedHeights. From
 * the second pass on, the previous result is first copied back into OriginalHeights, so passes
 * compound. Apply is empty, so results stay in SmoothedHeights.
 */
using System;
using UnityEngine;
using IXNOREN.Utils;

namespace IXNOREN.World
{
	public sealed class WGTerrainHeightSmoothingModule : WGModuleBase
	{
		public override string Name => $"Smooth Heightmap";
        
		public int Passes = 1;
        
		public float Strength = 1;

		public GaussianKernelType GaussianType = GaussianKernelType.Standard3x3;

		public bool EdgeDetection;
		public int EdgeDistance = 1;
		public float EdgeCutoff = 0.5f;
		public float EdgeStrength;

		private float[,] OriginalHeights;
		private float[,] SmoothedHeights;
		private SobelOutline Sobel;

		private GaussianBlur Blur;
		
		public override void Setup()
		{
			throw new Exception("Dont use this right now. Needs to be updated.");
		}
		
		public override void TearDown()
		{
			OriginalHeights = null;
			SmoothedHeights = null;
		}
		
		public override void Generate()
		{
			// With Passes at zero or below the loop body never runs and nothing is smoothed.
			for (int i = 0; i < Passes; i++) {
				if (i > 0) {
					TransferSmoothedHeights();
				}

				float[,] sobelSamples = ApplySobelFilter();
				float[,] blurredHeights = ApplyGaussianFilter();
				MixHeights(sobelSamples, blurredHeights);
				GenerateDebugOutput(sobelSamples, blurredHeights, SmoothedHeights, i);
			}
		}

		private float[,] ApplySobelFilter()
		{
			float[,] edgeSamples = null;
			
			if (EdgeDetection) {
				edgeSamples = Sobel.Process(OriginalHeights,  Context.TerrainsPerDimension, GameManager.Instance.Threads);
			} else {
				// Without edge detection the edge samples are all zero. With a positive
				// EdgeCutoff, every cell then uses Strength in MixHeights.
				edgeSamples = new float[OriginalHeights.GetLength(0), OriginalHeights.GetLength(1)];
			}

			return edgeSamples;
		}

		private float[,] ApplyGaussianFilter()
		{
			return Blur.Process(OriginalHeights,  Context.TerrainsPerDimension, GameManager.Instance.Threads);
		}

		private void MixHeights(float[,] sobelSamples, float[,] blurredHeights)
		{
			int smoothWidth = SmoothedHeights.GetLength(0);
			int smoothHeight = SmoothedHeights.GetLength(1);
			
			for (int y = 0; y < smoothHeight; y++) {
				for (int x = 0; x < smoothWidth; x++) {
					float originalHeight = OriginalHeights[x, y];
					float edgeSample = sobelSamples[x, y];
					float blurredHeight = blurredHeights[x, y];
					// Example: EdgeCutoff 0.5 and an edge sample of 0.7 select EdgeStrength. With
					// original 0.2, blurred 0.4 and a strength of 0.5, Lerp gives 0.3. Mathf.Lerp
					// clamps the factor to 0..1, so strengths above 1 act as 1.
					float strength = edgeSample >= EdgeCutoff ? EdgeStrength : Strength;
					SmoothedHeights[x, y] = Mathf.Lerp(originalHeight, blurredHeight, strength);
				}
			}
		}

		/// <summary>
		/// Copies cell by cell over the dimensions of OriginalHeights.
		/// </summary>
		private void TransferSmoothedHeights()
		{
			int smoothWidth = OriginalHeights.GetLength(0);
			int smoothHeight = OriginalHeights.GetLength(1);
			for (int y = 0; y < smoothHeight; y++) {
				for (int x = 0; x < smoothWidth; x++) {
					OriginalHeights[x, y] = SmoothedHeights[x, y];
				}
			}
		}
		
		public override void Apply()
		{
			
		}

		private void GenerateDebugOutput(float[,] sobel, float[,] blurred,  float[,] final, int pass)
		{
			if (!Context.GenerateDegubOutputTextures) {
				return;
			}

			// The pass index in the file names keeps each pass's images separate.
			Utils.TextureUtils.DebugSaveGrayscaleToPng(sobel, $"Module{Context.WorldGenerator.Status.CurrentScopeIndex}_TerrainSmoothing_SobelEdge_{pass}");
			Utils.TextureUtils.DebugSaveHeightmapToPng(blurred, $"Module{Context.WorldGenerator.Status.CurrentScopeIndex}_TerrainSmoothing_GaussianBlurred_{pass}");
			Utils.TextureUtils.DebugSaveHeightmapToPng(final, $"Module{Context.WorldGenerator.Status.CurrentScopeIndex}_TerrainSmoothing_FinalHeightmap_{pass}");
		}
	}
}
