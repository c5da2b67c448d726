/*
 * Saves a Unity mesh's vertices, normals, tangents, first UV channel and per-submesh indices to an
 * LZ4-compressed MessagePack file, and rebuilds a new Mesh from that file. OnSave checks that the
 * mesh is readable, copies its data into a MeshBinaryFile on the calling thread and queues a
 * background job to serialize and write it. OnLoad reads the file synchronously. FileFormat picks
 * both the extension and the reader or writer, and Binary is its only value.
 */
using System.IO;
using MessagePack;
using Newtonsoft.Json;
using UnityEngine;
using IXNOREN.Utils;

namespace IXNOREN.SaveLoad
{
    public sealed class SaveableMesh : SaveableObject
    {
        /// <summary>
        /// Excluded from JSON; mesh data is stored only in the separate file.
        /// </summary>
        [JsonIgnore] public Mesh Mesh;
        /// <summary>
        /// A plain public field, so it is written to JSON with Path and lets OnLoad choose the
        /// matching reader; its default is Binary, the first enum value.
        /// </summary>
        public MeshFileFormat FileFormat;
        
        public override SaveableObjectType ObjectType => SaveableObjectType.Mesh;
        
        public SaveableMesh(Mesh mesh, int slot, string sceneId, string name = null)
        {
            Mesh = mesh;
            // When no name is given, the mesh's own name becomes the file stem.
            Path = System.IO.Path.Combine(GameManager.Instance.Saves.GetSceneDirectory(slot, sceneId), name ?? Mesh.name);
        }

        /// <summary>
        /// Uses the given path as the file stem directly, without adding the scene save directory.
        /// </summary>
        public SaveableMesh(Mesh mesh, string path)
        {
            Mesh = mesh;
            Path = path;
        }
        
        public SaveableMesh()
        {
        }

        public enum MeshFileFormat { Binary }

        public override void OnSave()
        {
            // Unity only exposes vertex data for readable meshes, so an unreadable mesh is logged
            // and skipped, and no file is written.
            if (Mesh is {isReadable: false})
            {
                Logger.Error("Failed to save SaveableMesh. Mesh is not readable.");
                return;
            }

            string filename = Filename();
            if (FileFormat == MeshFileFormat.Binary)
            {
                OnSaveBinary(filename);
            }
        }

        public override void OnLoad()
        {
            string filename = Filename();
            if (!File.Exists(filename))
            {
                Logger.Error($"Failed to load SaveableMesh. File does not exist at '{filename}'");
                return;
            }
            
            if (FileFormat == MeshFileFormat.Binary)
            {
                OnLoadBinary(filename);
            }
        }

        public override string Filename()
        {
            return Path + FileExtension();
        }

        private string FileExtension()
        {
            // An unrecognised format gets no extension, so Filename then returns Path unchanged.
            return FileFormat switch
            {
                MeshFileFormat.Binary => ".bin",
                _ => ""
            };
        }
        
        #region Binary

        [MessagePackObject]
        public sealed class MeshBinaryFileSubmesh
        {
            [Key(0)] public int Topology;
            [Key(1)] public int[] Indices;
        }

        /// <summary>
        /// Key numbers identify fields inside stored files; changing or reusing one breaks reading
        /// files that are already saved.
        /// </summary>
        [MessagePackObject]
        public sealed class MeshBinaryFile
        {
            [Key(0)] public string Name;
            [Key(1)] public Vector3[] Vertices;
            [Key(2)] public Vector3[] Normals;
            [Key(3)] public Vector4[] Tangents;
            [Key(5)] public Vector2[] UVs;
            [Key(6)] public MeshBinaryFileSubmesh[] Submeshes;
        }

        private sealed class SerializeAndWriteMeshBinaryDataJob : JobBase
        {
            public string Path;
            public MeshBinaryFile File;
            
            public override void Execute(System.Threading.CancellationToken cancellationToken)
            {
                byte[] buffer = MessagePackSerializer.Serialize(File, CompressedSerializationOptions);
                new FileInfo(Path).Directory.Create();
                System.IO.File.WriteAllBytes(Path, buffer);
            }
        }

        private void OnSaveBinary(string fileName)
        {
            MeshBinaryFile data = new MeshBinaryFile
            {
                Name = Mesh.name,
                Vertices = Mesh.vertices,
                Normals = Mesh.normals,
                Tangents = Mesh.tangents,
                UVs = Mesh.uv,
                Submeshes = new MeshBinaryFileSubmesh[Mesh.subMeshCount],
            };
            
            // Topology is stored as its int value and cast back to MeshTopology on load, and each
            // submesh keeps its own index list.
            for (int i = 0; i < Mesh.subMeshCount; i++)
            {
                data.Submeshes[i] = new MeshBinaryFileSubmesh
                {
                    Topology = (int)Mesh.GetTopology(i),
                    Indices = Mesh.GetIndices(i)
                };
            }
            
            // All mesh arrays are fetched before queuing, so the background job works only on
            // plain arrays and never touches the Unity Mesh.
            GameManager.Instance.Threads.EnqueueJob(new SerializeAndWriteMeshBinaryDataJob
            {
                Path = fileName,
                File = data
            });
        }

        private void OnLoadBinary(string fileName)
        {
            // Reads synchronously and expects a file written with the same compressed options.
            MeshBinaryFile deserializedData = MessagePackSerializer.Deserialize<MeshBinaryFile>(File.ReadAllBytes(fileName), CompressedSerializationOptions);
            // A new Mesh replaces the field; any mesh that was assigned before is neither reused
            // nor destroyed here.
            Mesh = new Mesh();
            Mesh.name = deserializedData.Name;
            Mesh.SetVertices(deserializedData.Vertices);
            Mesh.SetNormals(deserializedData.Normals);
            Mesh.tangents = deserializedData.Tangents;
            Mesh.SetUVs(0, deserializedData.UVs);
            // The submesh count has to be set before SetIndices, because Unity rejects a submesh
            // index at or past the current count.
            Mesh.subMeshCount = deserializedData.Submeshes.Length;
            for (int i = 0; i < deserializedData.Submeshes.Length; i++)
            {
                Mesh.SetIndices(deserializedData.Submeshes[i].Indices, (MeshTopology)deserializedData.Submeshes[i].Topology, i);
            }
            
            // Passing true uploads the mesh and drops its CPU copy, which makes it unreadable, so
            // saving this loaded mesh again would hit the readability check in OnSave.
            Mesh.UploadMeshData(true);
        }
        
        #endregion
    }
}
