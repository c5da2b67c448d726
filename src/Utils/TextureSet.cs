/*
 * Collects textures under their names and gives each distinct name a slot index, counting up from
 * 0 in order of first addition. The same name always maps back to that index. The set can be
 * packed into a Texture2DArray through TextureUtils, with mipmap-count mismatches tolerated.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace IXNOREN.Utils
{
   public sealed class TextureSet
   {
      private sealed class TextureRecord
      {
         public int index;
         public Texture2D texture;
      }

      private Dictionary<string, TextureRecord> textures = new Dictionary<string, TextureRecord>();

      /// <summary>
      /// A texture whose name is already known returns the existing index and is not stored, so the
      /// first texture added under a name is the one that gets packed. Example: adding A, then B,
      /// then another A gives 0, 1, 0.
      /// </summary>
      public int Add(Texture2D texture)
      {
         if (!TryGetIndex(texture, out int index))
         {
            index = textures.Count;
            textures[texture.name] = new TextureRecord() { index = index, texture = texture };
         }
         return index;
      }

      public bool TryGetIndex(Texture2D texture, out int index)
      {
         return TryGetIndex(texture?.name, out index);
      }

      public bool TryGetIndex(string name, out int index)
      {
         if (name != null && textures.TryGetValue(name, out var record))
         {
            index = record.index;
            return true;
         }

         index = -1;
         return false;
      }

      public Texture2DArray ToTexture2DArray()
      {
         return TextureUtils.CreateTexture2DArray(true, textures.Values.Select(r => r.texture).ToArray());
      }
   }
}
