using System.Security.Cryptography;
using DentalBaseDotNet;

namespace Solveren.Rpc;

/// <summary>
/// The content key of a blob in the backend's caches (meshes, images): the lower-case hex SHA-256 of its bytes.
/// </summary>
public record Hash(string Value)
{
    public static readonly Hash Empty = new("");

    public static Hash Compute(UnmanagedMemory memory) => new(memory.Copy(bytes => Convert.ToHexStringLower(SHA256.HashData(bytes))));

    public MeshKey ToMeshKey() => new() { Hash = Value };

    public static implicit operator Hash(string value) => new(value);

    public static explicit operator string(Hash hash) => hash?.Value;

    public override string ToString() => Value;
}
