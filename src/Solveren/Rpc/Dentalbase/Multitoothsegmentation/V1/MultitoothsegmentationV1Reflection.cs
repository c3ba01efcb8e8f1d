#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Solveren.Rpc.Dentalbase.Multitoothsegmentation.V1 {

  /// <summary>Holder for reflection information generated from solveren/rpc/dentalbase/multitoothsegmentation.v1.proto</summary>
  public static partial class MultitoothsegmentationV1Reflection {

    #region Descriptor
    /// <summary>File descriptor for solveren/rpc/dentalbase/multitoothsegmentation.v1.proto</summary>
    public static pbr::FileDescriptor Descriptor {
      // Returns the cached field without rebuilding anything. The runtime runs the static
      // constructor before the first access to any static member of this class, so a caller
      // reading this property gets the descriptor the constructor assigned, never an unset field,
      // even when several threads make the first call at the same time.
      get { return descriptor; }
    }
    /// <summary>
    /// Holds the single descriptor instance built in the static constructor. Every read through
    /// Descriptor returns this same object, so identity comparisons against it stay stable for the
    /// life of the process.
    /// </summary>
    private static pbr::FileDescriptor descriptor;

    /// <summary>
    /// The steps must run in this order: decode the bytes first, then build the descriptor from
    /// them and the dependency descriptors. If either step throws, for example a FormatException
    /// from malformed Base64, the runtime wraps it in a TypeInitializationException, and every
    /// later access to this class fails the same way rather than retrying.
    /// </summary>
    static MultitoothsegmentationV1Reflection() {
      // The Base64 text is split into many literal chunks and joined with string.Concat before
      // decoding. The chunk boundaries carry no meaning of their own. Only the concatenated string
      // matters, so any edit has to keep the whole text a valid Base64 encoding, or decoding fails
      // as described above.
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
            "CjJleG8vcnBjL2RlbnRhbGJhc2UvbXVsdGl0b290aHNlZ21lbnRhdGlvbi52",
            "MS5wcm90bxIsZXhvLnJwYy5kZW50YWxiYXNlLm11bHRpdG9vdGhzZWdtZW50",
            "YXRpb24udjEaEmV4by9ycGMvcm9vdC5wcm90bxobZ29vZ2xlL3Byb3RvYnVm",
            "L2VtcHR5LnByb3RvGiRleG8vcnBjL2FpL3NlZ21lbnRhdGlvbi5jb21tb24u",
            "cHJvdG8inwMKG1BlcmZvcm1BdXRvRGV0ZWN0aW9uUmVxdWVzdBIoCg5pbnB1",
            "dF9tZXNoX2tleRgBIAEoCzIQLmV4by5ycGMuTWVzaEtleRI5CghqYXdfdHlw",
            "ZRgCIAEoDjInLmV4by5ycGMuYWkuc2VnbWVudGF0aW9uLmNvbW1vbi5KYXdU",
            "eXBlEicKCXRvb3RoX2lkcxgDIAMoCzIULmV4by5ycGMuVG9vdGhOdW1iZXIS",
            "ZQoNY2FjaGVfY29udHJvbBgEIAEoDjJOLmV4by5ycGMuZGVudGFsYmFzZS5t",
            "dWx0aXRvb3Roc2VnbWVudGF0aW9uLnYxLlBlcmZvcm1BdXRvRGV0ZWN0aW9u",
            "Q2FjaGVDb250cm9sEhkKDHNraXBfcGVuYWx0eRgFIAEoAkgAiAEBEl8KFHNl",
            "Z21lbnRhdGlvbl9jb250ZXh0GAYgASgOMkEuZXhvLnJwYy5kZW50YWxiYXNl",
            "Lm11bHRpdG9vdGhzZWdtZW50YXRpb24udjEuU2VnbWVudGF0aW9uQ29udGV4",
            "dEIPCg1fc2tpcF9wZW5hbHR5InQKHFBlcmZvcm1BdXRvRGV0ZWN0aW9uUmVz",
            "cG9uc2USVAoPdG9vdGhfbG9jYXRpb25zGAEgAygLMjsuZXhvLnJwYy5kZW50",
            "YWxiYXNlLm11bHRpdG9vdGhzZWdtZW50YXRpb24udjEuVG9vdGhMb2NhdGlv",
            "biJYCg1Ub290aExvY2F0aW9uEiYKCHRvb3RoX2lkGAEgASgLMhQuZXhvLnJw",
            "Yy5Ub290aE51bWJlchIfCghsb2NhdGlvbhgCIAEoCzINLmV4by5ycGMuVmVj",
            "MyKwAgoeUGVyZm9ybUF1dG9TZWdtZW50YXRpb25SZXF1ZXN0EigKDmlucHV0",
            "X21lc2hfa2V5GAEgASgLMhAuZXhvLnJwYy5NZXNoS2V5EjkKCGphd190eXBl",
            "GAIgASgOMicuZXhvLnJwYy5haS5zZWdtZW50YXRpb24uY29tbW9uLkphd1R5",
            "cGUSUwoQdG9vdGhfZXh0cmFjdGlvbhgDIAEoCzI5LmV4by5ycGMuYWkuc2Vn",
            "bWVudGF0aW9uLmNvbW1vbi5Ub290aEV4dHJhY3Rpb25QYXJhbWV0ZXJzElQK",
            "D3Rvb3RoX2xvY2F0aW9ucxgEIAMoCzI7LmV4by5ycGMuZGVudGFsYmFzZS5t",
            "dWx0aXRvb3Roc2VnbWVudGF0aW9uLnYxLlRvb3RoTG9jYXRpb24iYwofUGVy",
            "Zm9ybUF1dG9TZWdtZW50YXRpb25SZXNwb25zZRJACg1vdXRwdXRfbWVzaGVz",
            "GAEgAygLMikuZXhvLnJwYy5haS5zZWdtZW50YXRpb24uY29tbW9uLlRvb3Ro",
            "TWVzaCL2AQoTU2VnbWVudE11bHRpUmVxdWVzdBIoCg5pbnB1dF9tZXNoX2tl",
            "eRgBIAEoCzIQLmV4by5ycGMuTWVzaEtleRJUCg90b290aF9sb2NhdGlvbnMY",
            "AiADKAsyOy5leG8ucnBjLmRlbnRhbGJhc2UubXVsdGl0b290aHNlZ21lbnRh",
            "dGlvbi52MS5Ub290aExvY2F0aW9uEl8KFHNlZ21lbnRhdGlvbl9jb250ZXh0",
            "GAMgASgOMkEuZXhvLnJwYy5kZW50YWxiYXNlLm11bHRpdG9vdGhzZWdtZW50",
            "YXRpb24udjEuU2VnbWVudGF0aW9uQ29udGV4dCJBChRTZWdtZW50TXVsdGlS",
            "ZXNwb25zZRIpCg9vdXRwdXRfbWVzaF9rZXkYASABKAsyEC5leG8ucnBjLk1l",
            "c2hLZXkipAEKGFNldFVzZXJDb3JyZWN0aW9uUmVxdWVzdBIoCg5pbnB1dF9t",
            "ZXNoX2tleRgBIAEoCzIQLmV4by5ycGMuTWVzaEtleRJeChljb3JyZWN0ZWRf",
            "dG9vdGhfbG9jYXRpb25zGAIgAygLMjsuZXhvLnJwYy5kZW50YWxiYXNlLm11",
            "bHRpdG9vdGhzZWdtZW50YXRpb24udjEuVG9vdGhMb2NhdGlvbiJ5ChhHZXRV",
            "c2VyQ29ycmVjdGlvblJlcXVlc3QSIgoIbWVzaF9rZXkYASABKAsyEC5leG8u",
            "cnBjLk1lc2hLZXkSOQoIamF3X3R5cGUYAiABKA4yJy5leG8ucnBjLmFpLnNl",
            "Z21lbnRhdGlvbi5jb21tb24uSmF3VHlwZSLaAQoZR2V0VXNlckNvcnJlY3Rp",
            "b25SZXNwb25zZRJdChhvcmlnaW5hbF90b290aF9sb2NhdGlvbnMYASADKAsy",
            "Oy5leG8ucnBjLmRlbnRhbGJhc2UubXVsdGl0b290aHNlZ21lbnRhdGlvbi52",
            "MS5Ub290aExvY2F0aW9uEl4KGWNvcnJlY3RlZF90b290aF9sb2NhdGlvbnMY",
            "AiADKAsyOy5leG8ucnBjLmRlbnRhbGJhc2UubXVsdGl0b290aHNlZ21lbnRh",
            "dGlvbi52MS5Ub290aExvY2F0aW9uKocBCiBQZXJmb3JtQXV0b0RldGVjdGlv",
            "bkNhY2hlQ29udHJvbBIwCixQRVJGT1JNX0FVVE9fREVURUNUSU9OX0NBQ0hF",
            "X0NPTlRST0xfREVGQVVMVBAAEjEKLVBFUkZPUk1fQVVUT19ERVRFQ1RJT05f",
            "Q0FDSEVfQ09OVFJPTF9ESVNBQkxFRBABKvEBChNTZWdtZW50YXRpb25Db250",
            "ZXh0EiAKHFNFR01FTlRBVElPTl9DT05URVhUX0RFRkFVTFQQABIkCiBTRUdN",
            "RU5UQVRJT05fQ09OVEVYVF9CSVRFX1NQTElOVBABEioKJlNFR01FTlRBVElP",
            "Tl9DT05URVhUX0RVUExJQ0FURV9ERU5UVVJFEAISHgoaU0VHTUVOVEFUSU9O",
            "X0NPTlRFWFRfT1JUSE8QAxIlCiFTRUdNRU5UQVRJT05fQ09OVEVYVF9TTUlM",
            "RV9ERVNJR04QBBIfChtTRUdNRU5UQVRJT05fQ09OVEVYVF9XQVhfVVAQBTK8",
            "BgodTXVsdGlUb290aFNlZ21lbnRhdGlvblNlcnZpY2USrQEKFFBlcmZvcm1B",
            "dXRvRGV0ZWN0aW9uEkkuZXhvLnJwYy5kZW50YWxiYXNlLm11bHRpdG9vdGhz",
            "ZWdtZW50YXRpb24udjEuUGVyZm9ybUF1dG9EZXRlY3Rpb25SZXF1ZXN0Gkou",
            "ZXhvLnJwYy5kZW50YWxiYXNlLm11bHRpdG9vdGhzZWdtZW50YXRpb24udjEu",
            "UGVyZm9ybUF1dG9EZXRlY3Rpb25SZXNwb25zZRK2AQoXUGVyZm9ybUF1dG9T",
            "ZWdtZW50YXRpb24STC5leG8ucnBjLmRlbnRhbGJhc2UubXVsdGl0b290aHNl",
            "Z21lbnRhdGlvbi52MS5QZXJmb3JtQXV0b1NlZ21lbnRhdGlvblJlcXVlc3Qa",
            "TS5leG8ucnBjLmRlbnRhbGJhc2UubXVsdGl0b290aHNlZ21lbnRhdGlvbi52",
            "MS5QZXJmb3JtQXV0b1NlZ21lbnRhdGlvblJlc3BvbnNlEpUBCgxTZWdtZW50",
            "TXVsdGkSQS5leG8ucnBjLmRlbnRhbGJhc2UubXVsdGl0b290aHNlZ21lbnRh",
            "dGlvbi52MS5TZWdtZW50TXVsdGlSZXF1ZXN0GkIuZXhvLnJwYy5kZW50YWxi",
            "YXNlLm11bHRpdG9vdGhzZWdtZW50YXRpb24udjEuU2VnbWVudE11bHRpUmVz",
            "cG9uc2UScwoRU2V0VXNlckNvcnJlY3Rpb24SRi5leG8ucnBjLmRlbnRhbGJh",
            "c2UubXVsdGl0b290aHNlZ21lbnRhdGlvbi52MS5TZXRVc2VyQ29ycmVjdGlv",
            "blJlcXVlc3QaFi5nb29nbGUucHJvdG9idWYuRW1wdHkSpAEKEUdldFVzZXJD",
            "b3JyZWN0aW9uEkYuZXhvLnJwYy5kZW50YWxiYXNlLm11bHRpdG9vdGhzZWdt",
            "ZW50YXRpb24udjEuR2V0VXNlckNvcnJlY3Rpb25SZXF1ZXN0GkcuZXhvLnJw",
            "Yy5kZW50YWxiYXNlLm11bHRpdG9vdGhzZWdtZW50YXRpb24udjEuR2V0VXNl",
            "ckNvcnJlY3Rpb25SZXNwb25zZWIGcHJvdG8z"));
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { global::Solveren.Rpc.RootReflection.Descriptor, global::Google.Protobuf.WellKnownTypes.EmptyReflection.Descriptor, global::Solveren.Rpc.Ai.Segmentation.Common.SegmentationCommonReflection.Descriptor, },
          new pbr::GeneratedClrTypeInfo(new[] {typeof(global::Solveren.Rpc.Dentalbase.Multitoothsegmentation.V1.PerformAutoDetectionCacheControl), typeof(global::Solveren.Rpc.Dentalbase.Multitoothsegmentation.V1.SegmentationContext), }, null, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::Solveren.Rpc.Dentalbase.Multitoothsegmentation.V1.PerformAutoDetectionRequest), global::Solveren.Rpc.Dentalbase.Multitoothsegmentation.V1.PerformAutoDetectionRequest.Parser, new[]{ "InputMeshKey", "JawType", "ToothIds", "CacheControl", "SkipPenalty", "SegmentationContext" }, new[]{ "SkipPenalty" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Solveren.Rpc.Dentalbase.Multitoothsegmentation.V1.PerformAutoDetectionResponse), global::Solveren.Rpc.Dentalbase.Multitoothsegmentation.V1.PerformAutoDetectionResponse.Parser, new[]{ "ToothLocations" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Solveren.Rpc.Dentalbase.Multitoothsegmentation.V1.ToothLocation), global::Solveren.Rpc.Dentalbase.Multitoothsegmentation.V1.ToothLocation.Parser, new[]{ "ToothId", "Location" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Solveren.Rpc.Dentalbase.Multitoothsegmentation.V1.PerformAutoSegmentationRequest), global::Solveren.Rpc.Dentalbase.Multitoothsegmentation.V1.PerformAutoSegmentationRequest.Parser, new[]{ "InputMeshKey", "JawType", "ToothExtraction", "ToothLocations" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Solveren.Rpc.Dentalbase.Multitoothsegmentation.V1.PerformAutoSegmentationResponse), global::Solveren.Rpc.Dentalbase.Multitoothsegmentation.V1.PerformAutoSegmentationResponse.Parser, new[]{ "OutputMeshes" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Solveren.Rpc.Dentalbase.Multitoothsegmentation.V1.SegmentMultiRequest), global::Solveren.Rpc.Dentalbase.Multitoothsegmentation.V1.SegmentMultiRequest.Parser, new[]{ "InputMeshKey", "ToothLocations", "SegmentationContext" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Solveren.Rpc.Dentalbase.Multitoothsegmentation.V1.SegmentMultiResponse), global::Solveren.Rpc.Dentalbase.Multitoothsegmentation.V1.SegmentMultiResponse.Parser, new[]{ "OutputMeshKey" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Solveren.Rpc.Dentalbase.Multitoothsegmentation.V1.SetUserCorrectionRequest), global::Solveren.Rpc.Dentalbase.Multitoothsegmentation.V1.SetUserCorrectionRequest.Parser, new[]{ "InputMeshKey", "CorrectedToothLocations" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Solveren.Rpc.Dentalbase.Multitoothsegmentation.V1.GetUserCorrectionRequest), global::Solveren.Rpc.Dentalbase.Multitoothsegmentation.V1.GetUserCorrectionRequest.Parser, new[]{ "MeshKey", "JawType" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Solveren.Rpc.Dentalbase.Multitoothsegmentation.V1.GetUserCorrectionResponse), global::Solveren.Rpc.Dentalbase.Multitoothsegmentation.V1.GetUserCorrectionResponse.Parser, new[]{ "OriginalToothLocations", "CorrectedToothLocations" }, null, null, null, null)
          }));
    }
    #endregion
  }
}

#endregion Designer generated code
