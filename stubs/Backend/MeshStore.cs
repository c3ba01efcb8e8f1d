// Part of the cloud-backend stand-in: the in-memory mesh store the services share.
using System.Collections.Concurrent;
using System.Security.Cryptography;
using Grpc.Core;
using Solveren.Rpc;
using Solveren.Rpc.Mesh.V1;

namespace Backend;

/// <summary>
/// The backend's mesh cache, in memory and shared by all services: compressed meshes (the native library's format, see
/// <see cref="MeshCodec"/>) with their metadata and textures, under their key, the lower-case hex SHA-256 of the
/// compressed bytes.
/// </summary>
public static class MeshStore
{
    public sealed class Entry
    {
        public byte[] Blob { get; init; } = [];
        public byte[] Metadata { get; init; } = [];
        public string MeshKind { get; init; } = "";
        public string FileName { get; init; } = "";
        public TTL Ttl { get; init; }
        /// <summary> Lock the list to use it. </summary>
        public List<(byte[] Data, ImageFormat Format)> Textures { get; } = [];
    }

    static readonly ConcurrentDictionary<string, Entry> Meshes = new();

    /// <summary> The entry under the key, or null. </summary>
    public static Entry Find(string key) => key != null && Meshes.TryGetValue(key, out var entry) ? entry : null;

    /// <summary> Stores the entry under the key, replacing one stored before (and its textures). </summary>
    public static void Put(string key, Entry entry) => Meshes[key] = entry;

    /// <summary> Adds a texture to the mesh under the key; the mesh's texture count after it, 0 for an unknown mesh. </summary>
    public static int AddTexture(string key, byte[] data, ImageFormat format)
    {
        var entry = Find(key);
        if (entry == null)
            return 0;
        lock (entry.Textures)
        {
            entry.Textures.Add((data, format));
            return entry.Textures.Count;
        }
    }

    /// <summary> The entry under the key; NotFound for an unknown key. </summary>
    public static Entry Get(MeshKey key)
        => Find(key?.Hash) ?? throw new RpcException(new Status(StatusCode.NotFound, $"no mesh with key \"{key?.Hash}\""));

    /// <summary> The geometry of a stored mesh; NotFound for an unknown key. </summary>
    public static MeshData ReadMesh(MeshKey key) => MeshCodec.Decode(Get(key).Blob);

    /// <summary> Compresses a mesh, stores it (metadata part: the mesh's metadata) and returns its key. </summary>
    public static MeshKey StoreMesh(MeshData mesh, string meshKind = "", string fileName = "")
    {
        var blob = MeshCodec.Encode(mesh);
        var key = KeyOf(blob);
        Put(key, new Entry { Blob = blob, Metadata = mesh.Metadata, MeshKind = meshKind, FileName = fileName });
        return new MeshKey { Hash = key };
    }

    /// <summary> The key rule of the client (Solveren.Rpc.Hash.Compute). </summary>
    public static string KeyOf(byte[] blob) => Convert.ToHexStringLower(SHA256.HashData(blob));
}
