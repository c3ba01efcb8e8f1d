/*
 * Builds the protobuf file descriptor for the common midas segmentation messages once per process
 * and exposes it through a read-only property. The static constructor decodes an embedded
 * serialized descriptor, resolves it against the root RPC descriptor it depends on, and binds four
 * message classes to their parsers and property names. The first access to Descriptor runs that
 * constructor, so the descriptor is complete before anyone reads it.
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Solveren.Rpc.Ai.Midassegmentation.Common {

  /// <summary>Holder for reflection information generated from rpc/ai/midassegmentation.common.proto</summary>
  public static partial class MidassegmentationCommonReflection {
    #region Descriptor
    /// <summary>File descriptor for rpc/ai/midassegmentation.common.proto</summary>
    public static pbr::FileDescriptor Descriptor {
      // The runtime runs the static constructor before this getter, so callers always see the
      // finished descriptor; if that constructor throws, every access raises
      // TypeInitializationException instead.
      get { return descriptor; }
    }
    /// <summary>
    /// Assigned only in the static constructor.
    /// </summary>
    private static pbr::FileDescriptor descriptor;

    static MidassegmentationCommonReflection() {
      // The Base64 chunks are concatenated into one string and decoded into the serialized
      // descriptor bytes; malformed text would throw a FormatException during type initialization.
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
            "CilleG8vcnBjL2FpL21pZGFzc2VnbWVudGF0aW9uLmNvbW1vbi5wcm90bxIj",
            "ZXhvLnJwYy5haS5taWRhc3NlZ21lbnRhdGlvbi5jb21tb24aEmV4by9ycGMv",
            "cm9vdC5wcm90byK4AQoPQWRkaXRpb25hbElucHV0ElEKEmtub3duX3ByZXBh",
            "cmF0aW9ucxgBIAMoCzI1LmV4by5ycGMuYWkubWlkYXNzZWdtZW50YXRpb24u",
            "Y29tbW9uLktub3duUHJlcGFyYXRpb24SUgoTa25vd25fZmVhdHVyZV9saW5l",
            "cxgCIAMoCzI1LmV4by5ycGMuYWkubWlkYXNzZWdtZW50YXRpb24uY29tbW9u",
            "Lktub3duRmVhdHVyZUxpbmUiZQoJVG9vdGhJbmZvEiYKCHRvb3RoX2lkGAEg",
            "ASgLMhQuZXhvLnJwYy5Ub290aE51bWJlchITCgtkYXRhX3NvdXJjZRgCIAEo",
            "CRIbChNyZWNvbnN0cnVjdGlvbl90eXBlGAMgASgJIlYKEEtub3duUHJlcGFy",
            "YXRpb24SQgoKdG9vdGhfaW5mbxgBIAEoCzIuLmV4by5ycGMuYWkubWlkYXNz",
            "ZWdtZW50YXRpb24uY29tbW9uLlRvb3RoSW5mbyKAAQoQS25vd25GZWF0dXJl",
            "TGluZRJCCgp0b290aF9pbmZvGAEgASgLMi4uZXhvLnJwYy5haS5taWRhc3Nl",
            "Z21lbnRhdGlvbi5jb21tb24uVG9vdGhJbmZvEigKC21hcmdpbl9saW5lGAIg",
            "ASgLMhMuZXhvLnJwYy5MaW5lU3RyaW5nYgZwcm90bzM="));
      // Reading RootReflection.Descriptor here initializes that dependency first. Each
      // GeneratedClrTypeInfo entry is matched by position to a message in the descriptor, and its
      // name array maps the message's fields, in order, to CLR properties.
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { global::Solveren.Rpc.RootReflection.Descriptor, },
          new pbr::GeneratedClrTypeInfo(null, null, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::Solveren.Rpc.Ai.Midassegmentation.Common.AdditionalInput), global::Solveren.Rpc.Ai.Midassegmentation.Common.AdditionalInput.Parser, new[]{ "KnownPreparations", "KnownFeatureLines" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Solveren.Rpc.Ai.Midassegmentation.Common.ToothInfo), global::Solveren.Rpc.Ai.Midassegmentation.Common.ToothInfo.Parser, new[]{ "ToothId", "DataSource", "ReconstructionType" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Solveren.Rpc.Ai.Midassegmentation.Common.KnownPreparation), global::Solveren.Rpc.Ai.Midassegmentation.Common.KnownPreparation.Parser, new[]{ "ToothInfo" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Solveren.Rpc.Ai.Midassegmentation.Common.KnownFeatureLine), global::Solveren.Rpc.Ai.Midassegmentation.Common.KnownFeatureLine.Parser, new[]{ "ToothInfo", "MarginLine" }, null, null, null, null)
          }));
    }
    #endregion

  }
}

#endregion Designer generated code
