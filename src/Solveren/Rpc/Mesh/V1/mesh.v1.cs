/*
 * Builds and exposes the protobuf file descriptor for the mesh RPC schema, so its message and enum
 * types can be inspected through protobuf reflection at run time. A static constructor decodes an
 * embedded base64 descriptor and links it to the FieldMask and Solveren.Rpc root descriptors it
 * depends on. It then registers the CLR types for two enums and ten message classes, each with its
 * parser and property names. The Descriptor property hands out the finished result, and the
 * runtime builds it before that property is first read.
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Solveren.Rpc.Mesh.V1 {

  /// <summary>Holder for reflection information generated from solveren/rpc/mesh.v1.proto</summary>
  public static class MeshV1Reflection {

    #region Descriptor
    /// <summary>File descriptor for solveren/rpc/mesh.v1.proto</summary>
    public static pbr::FileDescriptor Descriptor {
      // The static constructor has already run by the time this getter executes, so the value is
      // never null here unless construction threw.
      get { return descriptor; }
    }
    /// <summary>
    /// Assigned only in the static constructor below, once per application domain.
    /// </summary>
    private static pbr::FileDescriptor descriptor;

    /// <summary>
    /// The runtime runs this once, thread-safely, before the first use of any static member. If any
    /// step throws, every later access to the class raises TypeInitializationException instead of
    /// retrying.
    /// </summary>
    static MeshV1Reflection() {
      // The chunks are concatenated in order into a single base64 string before decoding.
      // FromBase64String throws FormatException if the characters or the length are invalid.
      // Changing, reordering or dropping any chunk changes the serialized descriptor the library
      // parses next.
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
            "ChVleG8vcnBjL21lc2gudjEucHJvdG8SD2V4by5ycGMubWVzaC52MRogZ29v",
            "Z2xlL3Byb3RvYnVmL2ZpZWxkX21hc2sucHJvdG8aEmV4by9ycGMvcm9vdC5w",
            "cm90byJ9ChJQdXNoVGV4dHVyZVJlcXVlc3QSFwoPaW1hZ2VfZGF0YV9wYXJ0",
            "GAEgASgMEiIKCG1lc2hfa2V5GAIgASgLMhAuZXhvLnJwYy5NZXNoS2V5EioK",
            "DGltYWdlX2Zvcm1hdBgDIAEoDjIULmV4by5ycGMuSW1hZ2VGb3JtYXQiLAoT",
            "UHVzaFRleHR1cmVSZXNwb25zZRIVCg10ZXh0dXJlX2NvdW50GAEgASgFIk8K",
            "ElB1bGxUZXh0dXJlUmVxdWVzdBIiCghtZXNoX2tleRgBIAEoCzIQLmV4by5y",
            "cGMuTWVzaEtleRIVCg10ZXh0dXJlX2luZGV4GAIgASgFIlQKE1B1bGxUZXh0",
            "dXJlUmVzcG9uc2USFwoPaW1hZ2VfZGF0YV9wYXJ0GAEgASgMEiQKBmZvcm1h",
            "dBgCIAEoDjIULmV4by5ycGMuSW1hZ2VGb3JtYXQi7AEKD1B1c2hNZXNoUmVx",
            "dWVzdBIRCglibG9iX3BhcnQYASABKAwSHQoDa2V5GAIgASgLMhAuZXhvLnJw",
            "Yy5NZXNoS2V5EhEKCW1lc2hfa2luZBgDIAEoCRIRCglmaWxlX25hbWUYBCAB",
            "KAkSIQoDdHRsGAUgASgOMhQuZXhvLnJwYy5tZXNoLnYxLlRUTBIaCg1tZXRh",
            "ZGF0YV9wYXJ0GAYgASgMSACIAQESMAoLbWVzaF9mb3JtYXQYByABKA4yGy5l",
            "eG8ucnBjLm1lc2gudjEuTWVzaEZvcm1hdEIQCg5fbWV0YWRhdGFfcGFydCIx",
            "ChBQdXNoTWVzaFJlc3BvbnNlEh0KA2tleRgBIAEoCzIQLmV4by5ycGMuTWVz",
            "aEtleSKmAQoPUHVsbE1lc2hSZXF1ZXN0Eh0KA2tleRgBIAEoCzIQLmV4by5y",
            "cGMuTWVzaEtleRIzCgpmaWVsZF9tYXNrGAIgASgLMhouZ29vZ2xlLnByb3Rv",
            "YnVmLkZpZWxkTWFza0gAiAEBEjAKC21lc2hfZm9ybWF0GAcgASgOMhsuZXhv",
            "LnJwYy5tZXNoLnYxLk1lc2hGb3JtYXRCDQoLX2ZpZWxkX21hc2siqwEKEFB1",
            "bGxNZXNoUmVzcG9uc2USEQoJYmxvYl9wYXJ0GAEgASgMEhEKCW1lc2hfa2lu",
            "ZBgCIAEoCRIRCglmaWxlX25hbWUYAyABKAkSFQoNbWV0YWRhdGFfcGFydBgE",
            "IAEoDBIwCgttZXNoX2Zvcm1hdBgFIAEoDjIbLmV4by5ycGMubWVzaC52MS5N",
            "ZXNoRm9ybWF0EhUKDXRleHR1cmVfY291bnQYBiABKAUiMAoPRmluZE1lc2hS",
            "ZXF1ZXN0Eh0KA2tleRgBIAEoCzIQLmV4by5ycGMuTWVzaEtleSI+ChBGaW5k",
            "TWVzaFJlc3BvbnNlEhIKCm1lc2hfZm91bmQYASABKAgSFgoObWVzaF9mb3Ji",
            "aWRkZW4YAiABKAgqXAoKTWVzaEZvcm1hdBIXChNNRVNIX0ZPUk1BVF9ERUZB",
            "VUxUEAASGgoWTUVTSF9GT1JNQVRfUExZX0JJTkFSWRABEhkKFU1FU0hfRk9S",
            "TUFUX09CSl9BU0NJSRACKi4KA1RUTBIPCgtUVExfREVGQVVMVBAAEhAKDFRU",
            "TF9FWFRFTkRFRBABIgQIAhACMrwDCgtNZXNoU2VydmljZRJRCghQdXNoTWVz",
            "aBIgLmV4by5ycGMubWVzaC52MS5QdXNoTWVzaFJlcXVlc3QaIS5leG8ucnBj",
            "Lm1lc2gudjEuUHVzaE1lc2hSZXNwb25zZSgBElEKCFB1bGxNZXNoEiAuZXhv",
            "LnJwYy5tZXNoLnYxLlB1bGxNZXNoUmVxdWVzdBohLmV4by5ycGMubWVzaC52",
            "MS5QdWxsTWVzaFJlc3BvbnNlMAESTwoIRmluZE1lc2gSIC5leG8ucnBjLm1l",
            "c2gudjEuRmluZE1lc2hSZXF1ZXN0GiEuZXhvLnJwYy5tZXNoLnYxLkZpbmRN",
            "ZXNoUmVzcG9uc2USWgoLUHVzaFRleHR1cmUSIy5leG8ucnBjLm1lc2gudjEu",
            "UHVzaFRleHR1cmVSZXF1ZXN0GiQuZXhvLnJwYy5tZXNoLnYxLlB1c2hUZXh0",
            "dXJlUmVzcG9uc2UoARJaCgtQdWxsVGV4dHVyZRIjLmV4by5ycGMubWVzaC52",
            "MS5QdWxsVGV4dHVyZVJlcXVlc3QaJC5leG8ucnBjLm1lc2gudjEuUHVsbFRl",
            "eHR1cmVSZXNwb25zZTABYgZwcm90bzM="));
      // FromGeneratedCode parses the bytes and resolves them against the dependency descriptors
      // passed in the array. Reading those Descriptor properties triggers their own static
      // constructors first. The type info lists the two enums first, then one entry per message
      // with its parser and CLR property names. The library pairs these entries with the
      // descriptor's messages by position, so their order must match the schema's declaration
      // order. Property names must match the message classes exactly, because reflection accessors
      // are looked up by those names. The fourth argument names oneofs: MetadataPart for
      // PushMeshRequest and FieldMask for PullMeshRequest. The other entries pass null, meaning
      // they declare no oneofs, nested types or extensions.
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { global::Google.Protobuf.WellKnownTypes.FieldMaskReflection.Descriptor, global::Solveren.Rpc.RootReflection.Descriptor, },
          new pbr::GeneratedClrTypeInfo(new[] {typeof(global::Solveren.Rpc.Mesh.V1.MeshFormat), typeof(global::Solveren.Rpc.Mesh.V1.TTL), }, null, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::Solveren.Rpc.Mesh.V1.PushTextureRequest), global::Solveren.Rpc.Mesh.V1.PushTextureRequest.Parser, new[]{ "ImageDataPart", "MeshKey", "ImageFormat" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Solveren.Rpc.Mesh.V1.PushTextureResponse), global::Solveren.Rpc.Mesh.V1.PushTextureResponse.Parser, new[]{ "TextureCount" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Solveren.Rpc.Mesh.V1.PullTextureRequest), global::Solveren.Rpc.Mesh.V1.PullTextureRequest.Parser, new[]{ "MeshKey", "TextureIndex" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Solveren.Rpc.Mesh.V1.PullTextureResponse), global::Solveren.Rpc.Mesh.V1.PullTextureResponse.Parser, new[]{ "ImageDataPart", "Format" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Solveren.Rpc.Mesh.V1.PushMeshRequest), global::Solveren.Rpc.Mesh.V1.PushMeshRequest.Parser, new[]{ "BlobPart", "Key", "MeshKind", "FileName", "Ttl", "MetadataPart", "MeshFormat" }, new[]{ "MetadataPart" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Solveren.Rpc.Mesh.V1.PushMeshResponse), global::Solveren.Rpc.Mesh.V1.PushMeshResponse.Parser, new[]{ "Key" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Solveren.Rpc.Mesh.V1.PullMeshRequest), global::Solveren.Rpc.Mesh.V1.PullMeshRequest.Parser, new[]{ "Key", "FieldMask", "MeshFormat" }, new[]{ "FieldMask" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Solveren.Rpc.Mesh.V1.PullMeshResponse), global::Solveren.Rpc.Mesh.V1.PullMeshResponse.Parser, new[]{ "BlobPart", "MeshKind", "FileName", "MetadataPart", "MeshFormat", "TextureCount" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Solveren.Rpc.Mesh.V1.FindMeshRequest), global::Solveren.Rpc.Mesh.V1.FindMeshRequest.Parser, new[]{ "Key" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Solveren.Rpc.Mesh.V1.FindMeshResponse), global::Solveren.Rpc.Mesh.V1.FindMeshResponse.Parser, new[]{ "MeshFound", "MeshForbidden" }, null, null, null, null)
          }));
    }
    #endregion

  }
}

#endregion Designer generated code
