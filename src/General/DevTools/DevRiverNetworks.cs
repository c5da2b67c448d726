/*
 * Generates a river network over a heightmap, writes its gradient and an eroded heightmap to PNG,
 * and draws the network every frame once it exists. GenerateRiverNetwork builds a 64-entry thread
 * pool, seeds the generator from Seed, runs generation with SampleHeight as the height source,
 * then calls GenerateGradient. Update draws a grid, every node coloured by height, and each river
 * tree from its root.
 */
namespace IXNOREN.General.DevTools
{
  using System;
  using System.Diagnostics;
  using Drawing;
  using Unity.Mathematics;
  using UnityEngine;
  using IXNOREN.Utils;
  using IXNOREN.World;
  using Debug = UnityEngine.Debug;

  public sealed class DevRiverNetworks : IXNORENBehaviour
  {
    public float HeightCutoff = 0.1f;
    public int Dimensions = 512;
    public Texture2D SourceHeights;

    public int Seed = 1337;
    public int NodeDensity = 600;
    public int MaxRivers = 150;
    public int MaxBranches = 3;
    public int NodesBetweenBranches = 5;
    public int MaxDepth = 150;

    public float MaxInfluenceDistance = 40f;
    public float Persistence = 0.35f;

    public float BandContribution1 = 0.25f;
    public float BandContribution2 = 0.25f;
    public float BandContribution3 = 0.25f;
    public float BandContribution4 = 0.25f;

    public int ThreadsPerDimension = 8;

    public bool Visualize = true;
    public Color GridColor = new(0.1f, 0.1f, 0.1f);
    public Color NodeDarkColor = new(0.225f, 0.225f, 0.25f);
    public Color NodeLightColor = new(0.45f, 0.45f, 0.475f);
    public Color RiverMouthColor = new(0.33f, 0.64f, 1f);
    public Color RiverSourceColor = new(0.33f, 0.64f, 1f);

    private RiverNetwork Rivers;

    private void GenerateRiverNetwork()
    {
      // Build is called before the pool is handed to RiverNetwork.
      ThreadPool requestPool = new(64);
      requestPool.Build();

      Stopwatch sw = Stopwatch.StartNew();
      Rivers = new RiverNetwork(
        new System.Random(Seed),
        requestPool,
        Dimensions,
        NodeDensity,
        HeightCutoff,
        MaxBranches,
        NodesBetweenBranches,
        MaxDepth);

      Rivers.Generate(MaxRivers, SampleHeight);
      sw.Stop();

      Logger.Info($"Generated river network in {sw.ElapsedMilliseconds} ms.");

      GenerateGradient();
    }

    private float SampleHeight(float x, float z)
    {
      // World coordinates are scaled into texture space and clamped. With Dimensions 512, x = 256
      // gives u = 0.5, and any negative x gives 0.
      float u = Mathf.Clamp01(x / Dimensions);
      float v = Mathf.Clamp01(z / Dimensions);
      return SourceHeights.GetPixelBilinear(u, v).r;
    }

    private void GenerateGradient()
    {
      Stopwatch sw = Stopwatch.StartNew();
      float[,] map = Rivers.GenerateRiverGradient(
        MaxInfluenceDistance,
        Persistence,
        BandContribution1,
        BandContribution2,
        BandContribution3,
        BandContribution4,
        ThreadsPerDimension);
      // A null map aborts before any PNG is written or the map is modified.
      if (map == null)
      {
        Logger.Error("Failed to generate river gradient.");
        return;
      }

      Logger.Info($"Generated river gradient map in {sw.ElapsedMilliseconds} ms.");

      // The raw gradient is saved before the loop below overwrites the map in place.
      TextureUtils.DebugSaveHeightmapToPng(map, "RiverNetworkGradient");

      // Erode the gradient map with the original heights.
      for (int y = 0; y < Dimensions; y++)
      {
        for (int x = 0; x < Dimensions; x++)
        {
          float height = SampleHeight(x, y);
          // A tenth of the gradient value is subtracted from the source height. Height 0.5 with
          // gradient 0.8 becomes 0.42, and any height at or below HeightCutoff becomes 0.
          float erosion = map[x, y] * 0.1f;
          map[x, y] = height <= HeightCutoff ? 0f : Mathf.Clamp01(height - erosion);
        }
      }

      TextureUtils.DebugSaveHeightmapToPng(map, "RiverNetworkErosion");
    }

    private void Update()
    {
      if (Rivers == null || !Visualize)
      {
        return;
      }

      // The grid is centred at half of Dimensions and spans the full size in 16 cells per side.
      // The integer division only matters when Dimensions is odd.
      Draw.WireGrid(
        new float3(Dimensions / 2, 0f, Dimensions / 2),
        quaternion.identity,
        new int2(16, 16),
        new float2(Dimensions, Dimensions),
        GridColor);

      foreach (RiverNode node in Rivers.RiverNodes)
      {
        // This rescales the height above the cutoff into 0–1. With a cutoff of 0.1, Height01 0.55
        // gives 0.5, so the node is coloured halfway from NodeLightColor to white.
        float height01 = (node.Height01 - HeightCutoff) / (1f - HeightCutoff);
        Color nodeColor = node.Height01 <= HeightCutoff
          ? NodeDarkColor
          : Color.Lerp(NodeLightColor, Color.white, height01);
        Draw.SphereOutline(new float3(node.X, 0f, node.Z), 1f, nodeColor);
      }

      using (Draw.WithColor(RiverMouthColor))
      {
        foreach (RiverTree river in Rivers.Rivers)
        {
          // Each tree's root is passed both as the mouth, which sets the colour scale, and as the
          // starting node.
          DrawRiver(river.Tree, river.Tree);
        }
      }
    }

    /// <summary>
    /// Recursively draws a line from each node to each of its children, so the recursion is as deep
    /// as the tree.
    /// </summary>
    private void DrawRiver(RiverNode mouthNode, RiverNode currentNode)
    {
      float3 current = new(currentNode.X, 0f, currentNode.Z);
      foreach (RiverNode child in currentNode.Children)
      {
        // Water is measured against 40% of the mouth's water. With a mouth of 100 and a child of
        // 20, the value is 0.5, and a child with 40 or more gets the full mouth colour.
        float height01 = Mathf.Clamp01((float)child.Water / (mouthNode.Water * 0.4f));
        Draw.Line(
          current,
          new float3(child.X, 0f, child.Z),
          Color.Lerp(RiverSourceColor, RiverMouthColor, height01));
        DrawRiver(mouthNode, child);
      }
    }
  }
}
