/*
 * Builds the protobuf reflection descriptor for the jaw and single-bite segmentation RPC contract,
 * and does so once, when the type is first touched. The static constructor decodes a serialized
 * descriptor embedded as base64 and links it to the root and common-segmentation descriptors it
 * imports. It then binds four enum types and four message classes to the descriptor's
 * declarations. `Descriptor` is the single public entry point, and message reflection such as
 * field lookup and parsing depends on this binding.
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Solveren.Rpc.Ai.Alignmidassegmentation.V1 {

  /// <summary>Holder for reflection information generated from solveren/rpc/ai/alignmidassegmentation.v1.proto</summary>
  public static class AlignmidassegmentationV1Reflection {

    #region Descriptor
    /// <summary>File descriptor for solveren/rpc/ai/alignmidassegmentation.v1.proto</summary>
    public static pbr::FileDescriptor Descriptor {
      // The CLR runs the static constructor before this getter first executes, so a successful
      // initialization never returns null here. If that constructor threw, every later access
      // raises TypeInitializationException instead.
      get { return descriptor; }
    }
    /// <summary>
    /// Assigned only inside the static constructor and read only through `Descriptor`.
    /// </summary>
    private static pbr::FileDescriptor descriptor;

    /// <summary>
    /// The CLR runs this at most once per application domain and makes it thread-safe. Reading the
    /// two dependency `Descriptor` properties below forces their own static initialization first,
    /// so they are ready before this file's descriptor is built.
    /// </summary>
    static AlignmidassegmentationV1Reflection() {
      // The string pieces are joined and decoded into a serialized descriptor. A malformed string
      // makes Convert.FromBase64String throw FormatException, which surfaces as a failed type
      // initialization. Any change to these bytes must keep them consistent with the type and
      // property lists passed below.
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
            "CipleG8vcnBjL2FpL2FsaWdubWlkYXNzZWdtZW50YXRpb24udjEucHJvdG8S",
            "JGV4by5ycGMuYWkuYWxpZ25taWRhc3NlZ21lbnRhdGlvbi52MRoSZXhvL3Jw",
            "Yy9yb290LnByb3RvGiRleG8vcnBjL2FpL3NlZ21lbnRhdGlvbi5jb21tb24u",
            "cHJvdG8ioAMKElNlZ21lbnRKYXdzUmVxdWVzdBIsChJ1cHBlcl9qYXdfbWVz",
            "aF9rZXkYASABKAsyEC5leG8ucnBjLk1lc2hLZXkSLAoSbG93ZXJfamF3X21l",
            "c2hfa2V5GAIgASgLMhAuZXhvLnJwYy5NZXNoS2V5Ej4KCG1ldGFkYXRhGAMg",
            "ASgLMiwuZXhvLnJwYy5haS5zZWdtZW50YXRpb24uY29tbW9uLlNjYW5NZXRh",
            "ZGF0YRJQChF0ZWV0aF9zZWFyY2hfdHlwZRgEIAEoDjI1LmV4by5ycGMuYWku",
            "YWxpZ25taWRhc3NlZ21lbnRhdGlvbi52MS5UZWV0aFNlYXJjaFR5cGUSSQoN",
            "Y2FjaGVfY29udHJvbBgFIAEoDjIyLmV4by5ycGMuYWkuYWxpZ25taWRhc3Nl",
            "Z21lbnRhdGlvbi52MS5DYWNoZUNvbnRyb2wSUQoLb3V0cHV0X21vZGUYBiAB",
            "KA4yPC5leG8ucnBjLmFpLmFsaWdubWlkYXNzZWdtZW50YXRpb24udjEuU2Vn",
            "bWVudGF0aW9uT3V0cHV0TW9kZSLqAQoYU2VnbWVudFNpbmdsZUJpdGVSZXF1",
            "ZXN0Eh0KFXNpbmdsZV9iaXRlX2ZpbGVfcGFydBgBIAEoDBIdChVzaW5nbGVf",
            "Yml0ZV9maWxlX25hbWUYAiABKAkSPgoIbWV0YWRhdGEYAyABKAsyLC5leG8u",
            "cnBjLmFpLnNlZ21lbnRhdGlvbi5jb21tb24uU2Nhbk1ldGFkYXRhElAKEXRl",
            "ZXRoX3NlYXJjaF90eXBlGAQgASgOMjUuZXhvLnJwYy5haS5hbGlnbm1pZGFz",
            "c2VnbWVudGF0aW9uLnYxLlRlZXRoU2VhcmNoVHlwZSKnAQoUU2VnbWVudGF0",
            "aW9uUmVzcG9uc2USOAoSb3BlcmF0aW9uX3Byb2dyZXNzGAEgASgLMhouZXhv",
            "LnJwYy5PcGVyYXRpb25Qcm9ncmVzc0gAEkoKBnJlc3VsdBgCIAEoCzI4LmV4",
            "by5ycGMuYWkuYWxpZ25taWRhc3NlZ21lbnRhdGlvbi52MS5TZWdtZW50YXRp",
            "b25SZXN1bHRIAEIJCgdjb250ZW50IqICChJTZWdtZW50YXRpb25SZXN1bHQS",
            "GAoQb3V0cHV0X2ZpbGVfcGFydBgBIAEoDBJWChJvdXRwdXRfZmlsZV9mb3Jt",
            "YXQYAiABKA4yOi5leG8ucnBjLmFpLmFsaWdubWlkYXNzZWdtZW50YXRpb24u",
            "djEuU2luZ2xlQml0ZUZpbGVGb3JtYXQSIAoYc2VnbWVudGF0aW9uX291dHB1",
            "dF9qc29uGAMgASgJElkKGnNlZ21lbnRhdGlvbl9vdXRwdXRfbWVzaGVzGAQg",
            "ASgLMjAuZXhvLnJwYy5haS5zZWdtZW50YXRpb24uY29tbW9uLlNlZ21lbnRl",
            "ZEphd1BhaXJIAIgBAUIdChtfc2VnbWVudGF0aW9uX291dHB1dF9tZXNoZXMq",
            "RAoMQ2FjaGVDb250cm9sEhkKFUNBQ0hFX0NPTlRST0xfREVGQVVMVBAAEhkK",
            "FUNBQ0hFX0NPTlRST0xfRElTQUJMRRABKu4BChZTZWdtZW50YXRpb25PdXRw",
            "dXRNb2RlEiAKHFNFR01FTlRBVElPTl9PVVRQVVRfTU9ERV9BTEYQABIjCh9T",
            "RUdNRU5UQVRJT05fT1VUUFVUX01PREVfTUVTSEVTEAESKwonU0VHTUVOVEFU",
            "SU9OX09VVFBVVF9NT0RFX0FMRl9BTkRfTUVTSEVTEAISKwonU0VHTUVOVEFU",
            "SU9OX09VVFBVVF9NT0RFX0xPV19SRVNfTUVTSEVTEAMSMwovU0VHTUVOVEFU",
            "SU9OX09VVFBVVF9NT0RFX0FMRl9BTkRfTE9XX1JFU19NRVNIRVMQBCp9ChRT",
            "aW5nbGVCaXRlRmlsZUZvcm1hdBIjCh9TSU5HTEVfQklURV9GSUxFX0ZPUk1B",
            "VF9VTktOT1dOEAASHwobU0lOR0xFX0JJVEVfRklMRV9GT1JNQVRfQURGEAES",
            "HwobU0lOR0xFX0JJVEVfRklMRV9GT1JNQVRfQUxGEAIqiQEKD1RlZXRoU2Vh",
            "cmNoVHlwZRIdChlURUVUSF9TRUFSQ0hfVFlQRV9ERUZBVUxUEAASIwofVEVF",
            "VEhfU0VBUkNIX1RZUEVfQVVUT19KQVdfQ0hBUhABEjIKLlRFRVRIX1NFQVJD",
            "SF9UWVBFX01BVENISU5HX1RPX1BSRURJQ1RFRF9DUk9XTlMQAjK9AgodQWxp",
            "Z25NaWRhc1NlZ21lbnRhdGlvblNlcnZpY2UShQEKC1NlZ21lbnRKYXdzEjgu",
            "ZXhvLnJwYy5haS5hbGlnbm1pZGFzc2VnbWVudGF0aW9uLnYxLlNlZ21lbnRK",
            "YXdzUmVxdWVzdBo6LmV4by5ycGMuYWkuYWxpZ25taWRhc3NlZ21lbnRhdGlv",
            "bi52MS5TZWdtZW50YXRpb25SZXNwb25zZTABEpMBChFTZWdtZW50U2luZ2xl",
            "Qml0ZRI+LmV4by5ycGMuYWkuYWxpZ25taWRhc3NlZ21lbnRhdGlvbi52MS5T",
            "ZWdtZW50U2luZ2xlQml0ZVJlcXVlc3QaOi5leG8ucnBjLmFpLmFsaWdubWlk",
            "YXNzZWdtZW50YXRpb24udjEuU2VnbWVudGF0aW9uUmVzcG9uc2UoATABYgZw",
            "cm90bzM="));
      // FromGeneratedCode parses the bytes and resolves the file's imports against the dependency
      // array, which must contain every file the bytes import. The first type array pairs the
      // enums with the descriptor's enum declarations, and null means the file has no extensions.
      // Each message entry supplies its CLR type, parser, property names in field order, and oneof
      // names. `SegmentationResponse` groups `OperationProgress` and `Result` under the oneof
      // `Content`, so at most one of them is set. The `SegmentationOutputMeshes` oneof on
      // `SegmentationResult` is the synthetic oneof that protobuf uses to track presence for a
      // proto3 optional field. Names or order that disagree with the bytes make initialization
      // fail.
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { global::Solveren.Rpc.RootReflection.Descriptor, global::Solveren.Rpc.Ai.Segmentation.Common.SegmentationCommonReflection.Descriptor, },
          new pbr::GeneratedClrTypeInfo(new[] {typeof(global::Solveren.Rpc.Ai.Alignmidassegmentation.V1.CacheControl), typeof(global::Solveren.Rpc.Ai.Alignmidassegmentation.V1.SegmentationOutputMode), typeof(global::Solveren.Rpc.Ai.Alignmidassegmentation.V1.SingleBiteFileFormat), typeof(global::Solveren.Rpc.Ai.Alignmidassegmentation.V1.TeethSearchType), }, null, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::Solveren.Rpc.Ai.Alignmidassegmentation.V1.SegmentJawsRequest), global::Solveren.Rpc.Ai.Alignmidassegmentation.V1.SegmentJawsRequest.Parser, new[]{ "UpperJawMeshKey", "LowerJawMeshKey", "Metadata", "TeethSearchType", "CacheControl", "OutputMode" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Solveren.Rpc.Ai.Alignmidassegmentation.V1.SegmentSingleBiteRequest), global::Solveren.Rpc.Ai.Alignmidassegmentation.V1.SegmentSingleBiteRequest.Parser, new[]{ "SingleBiteFilePart", "SingleBiteFileName", "Metadata", "TeethSearchType" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Solveren.Rpc.Ai.Alignmidassegmentation.V1.SegmentationResponse), global::Solveren.Rpc.Ai.Alignmidassegmentation.V1.SegmentationResponse.Parser, new[]{ "OperationProgress", "Result" }, new[]{ "Content" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Solveren.Rpc.Ai.Alignmidassegmentation.V1.SegmentationResult), global::Solveren.Rpc.Ai.Alignmidassegmentation.V1.SegmentationResult.Parser, new[]{ "OutputFilePart", "OutputFileFormat", "SegmentationOutputJson", "SegmentationOutputMeshes" }, new[]{ "SegmentationOutputMeshes" }, null, null, null)
          }));
    }
    #endregion
  }
}

#endregion Designer generated code
