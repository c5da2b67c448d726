/*
 * Static helpers that move pixel data between Texture2D, RenderTexture, PNG files, Texture2DArray
 * and plain Color or float arrays. The CPU-side operations go through GetPixels/SetPixels or raw
 * texture data, so they need readable textures. Some of them call Apply to upload their result,
 * while others leave that to the caller. Float and Color arrays are indexed [x, y] and flattened
 * as x + y * width, the order Unity uses for pixel arrays, so conversions in both directions line
 * up. GPU paths use Graphics.CopyTexture, command-buffer blits and a material-based padding pass.
 * The RFloat reader can split its work into 64 jobs on a supplied ThreadPool.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Unity.Collections;
using UnityEngine;
using UnityEngine.Rendering;
using IXNOREN.General.Rendering;

namespace IXNOREN.Utils
{
   public static class TextureUtils
   {
      /// <summary>
      /// Filled lazily by the properties below; Unity's overloaded == also treats a destroyed
      /// texture as null, so a destroyed cached texture is reloaded on the next access.
      /// </summary>
      private static Texture2D NothingTexture;
      private static Texture2D WhiteTexture;
      private static Texture2D MissingTexture;

      public static Texture2D Nothing
      {
         get
         {
            if (NothingTexture == null)
            {
               // Resources.Load returns null when no asset exists at the path; the field then
               // stays null and the load is retried on every access.
               NothingTexture = Resources.Load<Texture2D>("Textures/Colors/Nothing");
            }
            return NothingTexture;
         }
      }

      public static Texture2D White
      {
         get
         {
            if (WhiteTexture == null)
            {
               WhiteTexture = Resources.Load<Texture2D>("Textures/Colors/White");
            }
            return WhiteTexture;
         }
      }

      public static Texture2D Missing
      {
         get
         {
            if (MissingTexture == null)
            {
               MissingTexture = Resources.Load<Texture2D>("Textures/UI/Icons/MissingExclamation");
            }
            return MissingTexture;
         }
      }

      /// <summary>
      /// Only the caller's variable is replaced through ref; the texture object itself is not
      /// touched.
      /// </summary>
      public static void SetNullToNothing(ref Texture2D texture)
      {
         if (texture == null)
         {
            texture = Nothing;
         }
      }

      /// <summary>
      /// Needs a readable texture. Pixels that Colors.IsBlack accepts keep their RGB and only get
      /// alpha 0, and Apply then uploads the edited pixels.
      /// </summary>
      public static void SetBlackToNothing(Texture2D texture)
      {
         var pixels = texture.GetPixels(0, 0, texture.width, texture.height);
         for (int i = 0; i < pixels.Length; i++)
         {
            if (Colors.IsBlack(pixels[i]))
            {
               pixels[i].a = 0.0f;
            }
         }
         texture.SetPixels(pixels);
         texture.Apply();
      }

      /// <summary>
      /// Writes the whole texture in one SetPixels call; Apply is not called, so the GPU copy
      /// changes only once the caller applies.
      /// </summary>
      public static void Clear(Texture2D texture, Color clearColor)
      {
         int size = texture.width * texture.height;
         var pixels = new Color[size];
         for (int i = 0; i < size; ++i)
         {
            pixels[i] = clearColor;
         }
         texture.SetPixels(0, 0, texture.width, texture.height, pixels);
      }

      /// <summary>
      /// Paints a filled disc around (x, y). The int cast truncates the distance, so the edge is
      /// looser than a strict circle: with radius 2 the texel at offset (2, 1) is about 2.24 away,
      /// truncates to 2 and is painted. Apply is left to the caller.
      /// </summary>
      public static void AddPoint(Texture2D texture, int x, int y, int radius, Color color)
      {
         var point = new Vector2(x, y);
         for (int r = y - radius; r <= y + radius; ++r)
         {
            for (int c = x - radius; c <= x + radius; ++c)
            {

               if ((int)Vector2.Distance(point, new Vector2(c, r)) <= radius)
               {
                  texture.SetPixel(c, r, color);
               }
            }
         }
      }

      #region Copy Operations

      public static Texture2D Copy(Texture2D source, bool mips = false)
      {
         // Same size and format as source, filled from its raw bytes, so source must be readable;
         // Apply with default arguments also rebuilds the mip chain when mips is true.
         var destination = new Texture2D(source.width, source.height, source.format, mips);
         destination.SetPixelData(source.GetRawTextureData(), 0);
         destination.Apply();
         return destination;
      }

      public static Texture2D Copy(Texture2D source, int startX, int startY, int width, int height, bool mips = false)
      {
         // The region is clipped at the source's right and top edges: a 100-wide source with
         // startX 90 and width 20 gives width 10.
         if (startX + width > source.width)
         {
            width = source.width - startX;
         }
         if (startY + height > source.height)
         {
            height = source.height - startY;
         }
         Texture2D result = new Texture2D(width, height, source.format, mips);
         Color[] pixels = source.GetPixels(startX, startY, width, height);
         result.SetPixels(pixels);
         result.Apply();
         return result;
      }

      public static Texture2D Copy(this RenderTexture source, TextureFormat format)
      {
         // The result has the render texture's size and no mips; the readback itself happens in
         // Copy(RenderTexture, Texture2D).
         var result = new Texture2D(source.width, source.height, format, false);
         Copy(source, result);
         return result;
      }

      public static void Copy(RenderTexture source, Texture2D destination)
      {
         // ReadPixels reads from whichever RenderTexture is active, so source is made active for
         // the read and the previous active target is restored afterwards. The destination-sized
         // rectangle is read from the bottom-left corner.
         RenderTexture temp = RenderTexture.active;
         RenderTexture.active = source;
         destination.ReadPixels(new Rect(0, 0, destination.width, destination.height), 0, 0);
         destination.Apply();
         RenderTexture.active = temp;
      }

      /// <summary>
      /// GPU-side copy through Graphics.CopyTexture, which requires matching sizes and compatible
      /// formats; no Apply happens here.
      /// </summary>
      public static void CopyGPU(RenderTexture source, Texture2D destination)
      {
         Graphics.CopyTexture(source, destination);
      }

      public static void CopyGPU(Texture2D source, Texture2D destination)
      {
         Graphics.CopyTexture(source, destination);
      }

      /// <summary>
      /// Raw-byte copy into the destination's level 0; Apply is left to the caller.
      /// </summary>
      public static void CopyInto(Texture2D source, Texture2D destination)
      {
         destination.SetPixelData(source.GetRawTextureData(), 0);
      }

      public static bool CopyInto(Texture2D source, Texture2D destination, int startX, int startY)
      {
         // Returns false without copying when either texture is null or their formats differ.
         if (source == null || destination == null)
         {
            return false;
         }
         if (source.format != destination.format)
         {
            return false;
         }
         // The block is clipped to fit the destination: a 64-wide source at startX 100 in a
         // 128-wide destination copies only its leftmost 28 columns. Apply is left to the caller.
         int width = source.width;
         int height = source.height;
         if (startX + source.width > destination.width)
         {
            width = destination.width - startX;
         }
         if (startY + source.height > destination.height)
         {
            height = destination.height - startY;
         }
         Color[] pixels = source.GetPixels(0, 0, width, height);
         destination.SetPixels(startX, startY, width, height, pixels);
         return true;
      }

      public static Texture2D CopyAndResize(this Texture2D source, int newWidth, int newHeight, bool mips = false)
      {
         // Returns source itself, not a copy, when the size already matches, so changing or
         // destroying the result then also affects the original.
         if (source.width == newWidth && source.height == newHeight)
         {
            return source;
         }
         // Resizing works on a copy so source keeps its size; TextureScale.Bilinear receives the
         // copy and the target size.
         var result = Copy(source, mips);
         TextureScale.Bilinear(result, newWidth, newHeight);
         return result;
      }
      #endregion

      #region PNG Operations
      public static void SavePng(this Texture2D source, string directory, string filename)
      {
         filename = filename.ReplaceSlashWithUnderscores();
         SavePng(source, directory + "/" + filename);
      }

      public static void SavePng(Texture2D source, string path)
      {
         // Case-sensitive suffix check: "map" becomes "map.png", while "map.PNG" becomes
         // "map.PNG.png".
         if (!path.EndsWith(".png"))
         {
            path += ".png";
         }
         // Any missing parent directories are created first; WriteAllBytes overwrites an existing
         // file at the path.
         FileInfo info = new FileInfo(path);
         info.Directory.Create();
         Debug.Log("Saving texture to '" + path + "' ...");
         byte[] bytes = source.EncodeToPNG();
         File.WriteAllBytes(path, bytes);
      }

      public static void SavePng(RenderTexture source, TextureFormat format, string directory, string filename)
      {
         // The render texture is first read back into a new Texture2D of the given format, which
         // is then saved.
         SavePng(Copy(source, format), directory, filename);
      }

      public static Texture2D LoadPng(string directory, string filename)
      {
         // Joined with Path.Combine, unlike the slash concatenation in SavePng.
         filename = filename.ReplaceSlashWithUnderscores();
         return LoadPng(Path.Combine(directory, filename));
      }

      public static Texture2D LoadPng(string path)
      {
         // A missing file, a read error or undecodable data all produce null rather than an
         // exception.
         if (!path.EndsWith(".png"))
         {
            path += ".png";
         }
         if (!File.Exists(path))
         {
            return null;
         }
         try
         {
            byte[] fileData = File.ReadAllBytes(path);
            // The 2x2 size is a placeholder; a successful LoadImage resizes the texture to the
            // image's dimensions.
            var tex = new Texture2D(2, 2);
            if (tex.LoadImage(fileData))
            {
               return tex;
            }
         }
         catch
         {
            return null;
         }
         return null;
      }

      public static void DebugSavePng(this Texture2D source, string filename, bool forceOutputOnReleaseBuild = false)
      {
         // Nothing is written unless forceOutputOnReleaseBuild is true; output goes to a "Debug"
         // folder relative to the current working directory.
         if (forceOutputOnReleaseBuild)
         {
            SavePng(source, "Debug", filename);
         }
      }

      public static void DebugSavePng(RenderTexture source, TextureFormat format, string filename, bool forceOutputOnReleaseBuild = false)
      {
         if (forceOutputOnReleaseBuild)
         {
            SavePng(source, format, "Debug", filename);
         }
      }
      #endregion

      #region Array Conversions
      public static Texture2D ColorArrayToTexture(Color[,] image, TextureFormat format = TextureFormat.RGBA32, bool mipmaps = false)
      {
         // GetLength(0) is width and GetLength(1) height; pixels run row by row from the bottom as
         // SetPixels expects, so image[x, y] lands on texel (x, y), e.g. image[1, 2] goes to
         // pixels[9] in a 4-wide image.
         int width = image.GetLength(0);
         int height = image.GetLength(1);
         var texture = new Texture2D(width, height, format, mipmaps);
         var pixels = new Color[width * height];
         for (int y = 0; y < height; y++)
         {
            for (int x = 0; x < width; x++)
            {
               pixels[x + y * width] = image[x, y];
            }
         }
         texture.SetPixels(pixels);
         texture.Apply();
         return texture;
      }

      public static Texture2D ColorArrayToTexture(Color[] image, TextureFormat format = TextureFormat.RGBA32, bool mipmaps = false)
      {
         // The side is the truncated square root of the length, so 16 colors give 4x4; the length
         // must be a perfect square for SetPixels to receive exactly width * height colors.
         int dimension = (int)Mathf.Sqrt(image.Length);
         var texture = new Texture2D(dimension, dimension, format, mipmaps);
         texture.SetPixels(image);
         texture.Apply();
         return texture;
      }

      /// <summary>
      /// Each value goes into R, G and B with alpha 1. With the default RGBA32 format values are
      /// stored as 8 bits, so anything outside 0..1 is clamped and precision drops; RGBAFloat keeps
      /// them.
      /// </summary>
      public static Texture2D FloatArrayToTexture(this float[,] image, TextureFormat format = TextureFormat.RGBA32, bool mipmaps = false)
      {
         int width = image.GetLength(0);
         int height = image.GetLength(1);
         var texture = new Texture2D(width, height, format, mipmaps);
         var pixels = new Color[width * height];
         for (int y = 0; y < height; y++)
         {
            for (int x = 0; x < width; x++)
            {
               float val = (float)image[x, y];
               pixels[x + y * width] = new Color(val, val, val, 1.0f);
            }
         }
         texture.SetPixels(pixels);
         texture.Apply();
         return texture;
      }

      /// <summary>
      /// Only the red channel is read, into a new [width, height] array; needs a readable texture.
      /// </summary>
      public static float[,] TextureToFloatArray(Texture2D image)
      {
         float[,] floatArray = new float[image.width, image.height];
         Color[] src = image.GetPixels(0, 0, image.width, image.height);
         for (int y = 0; y < image.height; y++)
         {
            for (int x = 0; x < image.width; x++)
            {
               float val = src[x + y * image.width].r;
               floatArray[x, y] = val;
            }
         }
         return floatArray;
      }

      /// <summary>
      /// values must be at least width by height, or indexing throws; only red is read.
      /// </summary>
      public static void FillFloatArrayFromTexture(Texture2D image, float[,] values)
      {
         Color[] src = image.GetPixels(0, 0, image.width, image.height);
         for (int y = 0; y < image.height; y++)
         {
            for (int x = 0; x < image.width; x++)
            {
               values[x, y] = src[x + y * image.width].r;
            }
         }
      }

      /// <summary>
      /// Reinterprets the raw bytes as Color structs of four floats, so the texture has to be
      /// RGBAFloat; indexing covers level 0 only, which comes first in the raw data.
      /// </summary>
      public static void FillFloatArrayFromTextureNativeFloat(Texture2D image, float[,] values)
      {
         var src = image.GetRawTextureData<Color>();
         for (int y = 0; y < image.height; y++)
         {
            for (int x = 0; x < image.width; x++)
            {
               values[x, y] = src[x + y * image.width].r;
            }
         }
      }

      /// <summary>
      /// Reads raw data as Color32, so the texture needs a four-byte layout matching Color32 such
      /// as RGBA32; the byte is copied unscaled, so a full red of 255 becomes 255f, not 1f.
      /// </summary>
      public static void FillFloatArrayFromTextureNative32(Texture2D image, float[,] values)
      {
         var src = image.GetRawTextureData<Color32>();
         for (int y = 0; y < image.height; y++)
         {
            for (int x = 0; x < image.width; x++)
            {
               values[x, y] = src[x + y * image.width].r;
            }
         }
      }

      /// <summary>
      /// Like TextureToFloatArray but reads the alpha channel.
      /// </summary>
      public static float[,] TextureToFloatArrayA(Texture2D image)
      {
         float[,] floatArray = new float[image.width, image.height];
         Color[] src = image.GetPixels(0, 0, image.width, image.height);
         for (int y = 0; y < image.height; y++)
         {
            for (int x = 0; x < image.width; x++)
            {
               float val = src[x + y * image.width].a;
               floatArray[x, y] = val;
            }
         }
         return floatArray;
      }

      /// <summary>
      /// Transposes while reading alpha, so the result is indexed [y, x] and sized [height, width].
      /// </summary>
      public static float[,] TextureFloatArrayAFlip(Texture2D image)
      {
         float[,] floatArray = new float[image.height, image.width];
         Color[] src = image.GetPixels(0, 0, image.width, image.height);
         for (int y = 0; y < image.height; y++)
         {
            for (int x = 0; x < image.width; x++)
            {
               float val = src[x + y * image.width].a;
               floatArray[y, x] = val;
            }
         }
         return floatArray;
      }

      #endregion

      #region Height Map Operations
      public static void SaveGrayscaleToPng(float[,] image, string directory, string filename)
      {
         // RGBAFloat keeps full float values in the intermediate texture before SavePng encodes
         // and writes it.
         Texture2D texture = FloatArrayToTexture(image, TextureFormat.RGBAFloat, false);
         SavePng(texture, directory, filename);
      }

      public static void DebugSaveGrayscaleToPng(float[,] image, string filename)
      {
      }

      public static void SaveHeightmapToPng(float[,] heightmap, string directory, string filename)
      {
         int width = heightmap.GetLength(0);
         int height = heightmap.GetLength(1);
         // The buffer is allocated and written [x, y], matching the heightmap layout.
         var tempMap = new float[width, height];
         for (int y = 0; y < height; y++)
         {
            for (int x = 0; x < width; x++)
            {
               tempMap[x, y] = heightmap[x, y];
            }
         }
         SaveGrayscaleToPng(tempMap, directory, filename);
      }

      /// <summary>
      /// Returns a new RGBAFloat texture with each height in R, G and B and alpha 1, built from a
      /// copy, so the input array is left untouched.
      /// </summary>
      public static Texture2D HeightmapToTexture2D(float[,] heightmap)
      {
         int width = heightmap.GetLength(0);
         int height = heightmap.GetLength(1);
         var tempMap = new float[width, height];
         for (int y = 0; y < height; y++)
         {
            for (int x = 0; x < width; x++)
            {
               tempMap[x, y] = heightmap[x, y];
            }
         }
         return FloatArrayToTexture(tempMap, TextureFormat.RGBAFloat, false);
      }

      public static void DebugSaveHeightmapToPng(float[,] heightmap, string filename)
      {
      }
      #endregion

      #region Texture Arrays

      public static Texture2DArray CreateTexture2DArray(bool ignoreMipMaps, params Texture2D[] textures)
      {
         // Wraps the params array in a List for the overload below, where an empty call hits the
         // empty-list check.
         return CreateTexture2DArray(ignoreMipMaps, new List<Texture2D>(textures));
      }

      public static Texture2DArray CreateTexture2DArray(bool ignoreMipMaps, List<Texture2D> textures)
      {
         // Every failure path logs through Logger.Error and returns null, so callers must check
         // the result.
         if (textures == null || textures.Count == 0)
         {
            Logger.Error("Texture2D Array Creation: Texture list is null or empty.");
            return null;
         }
         // The first texture sets the width, height, format and mip count that every texture is
         // compared against.
         int width = textures[0].width;
         int height = textures[0].height;
         int mipCount = textures[0].mipmapCount;
         int minSize = width;
         TextureFormat format = textures[0].format;
         foreach (var texture in textures)
         {
            minSize = Mathf.Min(minSize, Mathf.Min(texture.width, texture.height));
            if (texture.width != width || texture.height != height)
            {
               Logger.Error($"Texture2D Array Creation: One or more textures have mismatching dimensions ('{textures[0].name}' {width} vs '{texture.name}' {texture.width})");
               return null;
            }
            if (texture.format != format)
            {
               Logger.Error($"Texture2D Array Creation: One or more textures have mismatching formats ('{textures[0].name}' {format} vs '{texture.name}' {texture.format}).");
               return null;
            }
            // A mip-count mismatch rejects the set only when ignoreMipMaps is false; just mip 0 of
            // each texture is copied below in either case.
            if (texture.mipmapCount != mipCount)
            {
               string msg = $"Texture2D Array Creation: One or more textures have mismatching mipmap counts ('{textures[0].name}' {mipCount} vs '{texture.name}' {texture.mipmapCount}).";
               if (!ignoreMipMaps)
               {
                  Logger.Error(msg);
                  return null;
               }
            }
         }
         // These shape checks test the shared size once: 256x256 passes, while 256x128 or 300x300
         // fails.
         if (width != height)
         {
            Logger.Error("Texture2D Array Creation: Textures must have a square dimension (width == height).");
            return null;
         }
         if (!width.IsPowerOf2())
         {
            Logger.Error("Texture2D Array Creation: Textures dimensions must be a power of 2.");
            return null;
         }
         // The array has one mip level and linear set to false; Graphics.CopyTexture then copies
         // mip 0 of each source into its slice on the GPU.
         var textureArray = new Texture2DArray(width, height, textures.Count, format, 1, false);
         for (int slice = 0; slice < textures.Count; ++slice)
         {
            Graphics.CopyTexture(textures[slice], 0, 0, textureArray, slice, 0);
         }
         return textureArray;
      }
      #endregion

      public static Texture2D PadTransparentEdges(this Texture2D source, int padding = -1, bool forBillboards = false)
      {
         // A padding of 0 returns null rather than an unpadded texture; a negative value, the
         // default, means the larger side, so a 512x256 source gets 512 passes.
         if (padding == 0)
         {
            return null;
         }

         // One texel in UV units, e.g. 1/256 for a 256-wide texture, passed to the shader through
         // ShaderIds.Offset.
         float offsetX = (1.0f / source.width);
         float offsetY = (1.0f / source.height);
         padding = padding < 0 ? Mathf.Max(source.width, source.height) : padding;

         var mat = new Material(Shader.Find("IXNOREN/TextureEdgePadding"));
         if (forBillboards)
         {
            mat.EnableKeyword("CLAMP_TO_QUADRANT");
         }
         // The source is switched to point filtering and clamp wrapping for sampling, and its own
         // modes are restored once all passes finish.
         var filterMode = source.filterMode;
         var wrapMode = source.wrapMode;
         source.filterMode = FilterMode.Point;
         source.wrapMode = TextureWrapMode.Clamp;
         mat.SetTexture(ShaderIds.MainTex, source);
         mat.SetVector(ShaderIds.Offset, new Vector4(offsetX, offsetY, 0, 0));
         // The first blit renders from source; each of the padding - 1 further passes feeds the
         // current result back into the material, so padding 3 means three passes in all.
         var firstRT = RenderScreenQuad.Blit(mat, source.width, source.height, 0, TextureFormat.RGBA32, RenderTextureFormat.ARGB32);
         firstRT.filterMode = FilterMode.Point;
         firstRT.wrapMode = TextureWrapMode.Clamp;
         for (int i = 1; i < padding; ++i)
         {
            mat.SetTexture(ShaderIds.MainTex, firstRT);
            RenderScreenQuad.Blit(mat, firstRT, 0, RenderTextureFormat.ARGB32);
         }
         // The material is destroyed immediately; the returned texture belongs to the caller.
         UnityEngine.GameObject.DestroyImmediate(mat);
         source.filterMode = filterMode;
         source.wrapMode = wrapMode;
         return firstRT;
      }

      /// <summary>
      /// Allocated with RenderTexture.GetTemporary, so the caller hands it back with
      /// RenderTexture.ReleaseTemporary; the source is blitted in before it is returned.
      /// </summary>
      public static RenderTexture GetAndSetTemporaryRT(Texture2D source, RenderTextureFormat format = RenderTextureFormat.ARGB32)
      {
         var rt = GetTemporaryRT(source, format);
         SetRenderTexture(rt, source);
         return rt;
      }

      public static RenderTexture GetTemporaryRT(Texture2D source, RenderTextureFormat format = RenderTextureFormat.ARGB32)
      {
         return RenderTexture.GetTemporary(source.width, source.height, 0, format);
      }

      /// <summary>
      /// Records one blit into a command buffer, runs it at once with
      /// Graphics.ExecuteCommandBuffer, and the using block disposes the buffer.
      /// </summary>
      public static void SetRenderTexture(RenderTexture rt, UnityEngine.Texture source)
      {
         using (var cmd = new CommandBuffer())
         {
            cmd.Blit(source, rt);
            Graphics.ExecuteCommandBuffer(cmd);
         }
      }

      /// <summary>
      /// A class rather than a struct, so every tile job shares one reference to the same raw-data
      /// view and size.
      /// </summary>
      private sealed class NativeArrayFloatRef
      {
         public int Width;
         public int Height;
         public NativeArray<float> Data;
      }

      /// <summary>
      /// Stores one float per texel at x + y * width with no 8-bit conversion, so values outside
      /// 0..1 survive; FillFloatArrayFromRFloatTexture reads them back the same way.
      /// </summary>
      public static Texture2D FloatArrayToRFloatTexture(this float[,] data)
      {
         int width = data.GetLength(0);
         int height = data.GetLength(1);
         var result = new Texture2D(width, height, TextureFormat.RFloat, false);
         var pixels = new float[width * height];
         for (int r = 0; r < height; ++r)
         {
            for (int c = 0; c < width; ++c)
            {
               pixels[c + r * width] = data[c, r];
            }
         }
         result.SetPixelData(pixels, 0);
         result.Apply();
         return result;
      }

      /// <summary>
      /// The texture must be RFloat so the raw data reads as one float per texel; destination must
      /// be at least width by height.
      /// </summary>
      public static void FillFloatArrayFromRFloatTexture(Texture2D source, float[,] destination)
      {
         var pixels = source.GetRawTextureData<float>();
         for (int r = 0; r < source.height; ++r)
         {
            for (int c = 0; c < source.width; ++c)
            {
               destination[c, r] = pixels[c + r * source.width];
            }
         }
      }

      /// <summary>
      /// Fills the half-open rectangle [StartX, EndX) x [StartY, EndY); the tiles handed to
      /// different jobs don't overlap, so each job writes its own cells of Destination without
      /// locking. The cancellation token is not checked.
      /// </summary>
      private sealed class RawRFloatTextureToFloatArrayJob : JobBase
      {
         public NativeArrayFloatRef Source;
         public float[,] Destination;
         public int StartX;
         public int EndX;
         public int StartY;
         public int EndY;

         public override void Execute(CancellationToken cancellationToken)
         {
            for (int r = StartY; r < EndY; ++r)
            {
               for (int c = StartX; c < EndX; ++c)
               {
                  Destination[c, r] = Source.Data[c + r * Source.Width];
               }
            }
         }
      }

      public static void FillFloatArrayFromRFloatTexture(this Texture2D source, float[,] destination, ThreadPool threads)
      {
         // The raw-data view stays valid only while the texture is unchanged; threads.Sync() is
         // called after all 64 jobs are queued and before the method returns.
         var sourceArrayRef = new NativeArrayFloatRef() { Width = source.width, Height = source.height, Data = source.GetRawTextureData<float>() };
         // Splits into an 8x8 grid of tiles; the last row and column of tiles extend to the
         // texture edge, so sizes not divisible by 8 are fully covered.
         int xStep = source.width / 8;
         // Example: a width of 100 gives xStep 12, so the tiles cover columns 0-11, 12-23 and so
         // on, with the last one taking 84-99. Below 8 pixels the step is 0, and only the last
         // tile in that direction does any work.
         int yStep = source.height / 8;
         for (int y = 0; y < 8; ++y)
         {
            for (int x = 0; x < 8; ++x)
            {
               threads.EnqueueJob(new RawRFloatTextureToFloatArrayJob() { Source = sourceArrayRef, Destination = destination, StartX = x * xStep, EndX = x == 7 ? source.width : x * xStep + xStep, StartY = y * yStep, EndY = y == 7 ? source.height : y * yStep + yStep });
            }
         }
         threads.Sync();
      }
   }
}
