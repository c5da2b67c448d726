/*
 * Stores navigation data for each grid segment as a list of (X, Z, bytes) entries,
 * MessagePack-serialized with compression into one file in a given directory. Load reads that
 * file, or starts with an empty list if it is missing. UpdateSegmentSection adds or replaces an
 * entry and marks the data dirty, and Save writes only when something changed. The type carries
 * Obsolete with error set to true, so any code that references it fails to compile.
 */
using System;
using System.Collections.Generic;
using System.IO;
using MessagePack;
using IXNOREN.SaveLoad;

namespace IXNOREN.World
{   
    [Obsolete("Navigation graphs are no longer stored on disk. See documentation for more information.", true)]
    [MessagePackObject]
    public struct NavigationDataFile
    {
        public const string FileName = "NavGraphs.data";

        [Key(0)] public System.Collections.Generic.List<NavigationFileGridSegmentSection> Segments;

        private bool IsDirty;

        public void Load(string directory)
        {
            var path = Path.Combine(directory, FileName);
            if (!File.Exists(path))
            {
                Segments = new List<NavigationFileGridSegmentSection>();
                return;
            }

            var data = File.ReadAllBytes(path);
            // Only Segments is taken from the deserialized copy. The dirty flag of this instance
            // is left as it was.
            var loadedData = MessagePackSerializer.Deserialize<NavigationDataFile>(data, SaveableObject.CompressedSerializationOptions);
            Segments = loadedData.Segments;
        }

        public void Save(string directory)
        {
            // Nothing is written unless UpdateSegmentSection ran since the last Save.
            if (!IsDirty)
            {
                return;
            }

            IsDirty = false;
            var path = Path.Combine(directory, FileName);
            var data = MessagePackSerializer.Serialize(this, SaveableObject.CompressedSerializationOptions);
            File.WriteAllBytes(path, data);
        }

        public byte[] GetSegmentData(int x, int z)
        {
            if (Segments == null)
            {
                return null;
            }

            // A missing segment and an unloaded list both return null.
            int index = GetSegmentIndex(x, z);
            if (index != -1)
            {
                return Segments[index].Data;
            }

            return null;
        }

        /// <summary>
        /// Requires Segments to be non-null, which Load guarantees. Unlike GetSegmentData, this
        /// method has no null check.
        /// </summary>
        public void UpdateSegmentSection(int x, int z, byte[] data)
        {
            int index = GetSegmentIndex(x, z);
            if (index == -1)
            {
                index = Segments.Count;
                Segments.Add(new NavigationFileGridSegmentSection()
                {
                    X = x,
                    Z = z,
                    Data = data
                });
            }
            else
            {
                // List elements are struct copies, so the whole element is replaced rather than
                // changing fields on the copy.
                Segments[index] = new NavigationFileGridSegmentSection()
                {
                    X = x,
                    Z = z,
                    Data = data
                };
            }

            IsDirty = true;
        }

        /// <summary>
        /// Linear search that returns the first entry matching both coordinates, or -1 when there
        /// is none.
        /// </summary>
        private int GetSegmentIndex(int x, int z)
        {
            for (int i = 0; i < Segments.Count; i++)
            {
                var seg = Segments[i];
                if (seg.X == x && seg.Z == z)
                {
                    return i;
                }
            }

            return -1;
        }
    }

    /// <summary>
    /// One segment's grid coordinates and raw data. Keys 0 to 2 fix each field's position in the
    /// serialized form.
    /// </summary>
    [MessagePackObject]
    public struct NavigationFileGridSegmentSection
    {
        [Key(0)] public int X;
        [Key(1)] public int Z;
        [Key(2)] public byte[] Data;

        public void SetData(byte[] data)
        {
            Data = data;
        }
    }
}
