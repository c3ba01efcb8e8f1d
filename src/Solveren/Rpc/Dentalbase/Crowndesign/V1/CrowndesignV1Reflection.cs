#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Solveren.Rpc.Dentalbase.Crowndesign.V1 {
  /// <summary>
  /// Static holder with no instances and no mutable state beyond the one descriptor it builds; all
  /// of its work happens during type initialization.
  /// </summary>
  public static class CrowndesignV1Reflection {

    #region Descriptor
    /// <summary>
    /// Written only by the static constructor and never reassigned afterwards. Readers never see it
    /// null, because any access to the class completes type initialization first.
    /// </summary>
    private static pbr::FileDescriptor descriptor;

    /// <summary>
    /// Reading this property is what normally triggers the static constructor. If that constructor
    /// threw, for example on malformed Base64, every later access throws
    /// TypeInitializationException instead of returning a partial descriptor.
    /// </summary>
    public static pbr::FileDescriptor Descriptor {
      get { return descriptor; }
    }
    /// <summary>
    /// The CLR runs this at most once per application domain and blocks other threads until it
    /// finishes. That makes the decode-then-build sequence below free of races without explicit
    /// locking.
    /// </summary>
    static CrowndesignV1Reflection() {
      // The chunks are joined in order into one Base64 text before decoding, so the split points
      // carry no meaning. Any changed, dropped or reordered character alters the descriptor bytes.
      // If the text stops being valid Base64, FromBase64String throws FormatException, which
      // surfaces as a type-initialization failure.
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
            "CidleG8vcnBjL2RlbnRhbGJhc2UvY3Jvd25kZXNpZ24udjEucHJvdG8SIWV4",
            "by5ycGMuZGVudGFsYmFzZS5jcm93bmRlc2lnbi52MRoSZXhvL3JwYy9yb290",
            "LnByb3RvIuwHCh1Bc3N1cmVNaW5pbXVtVGhpY2tuZXNzUmVxdWVzdBIsChJt",
            "ZXNoX3RvX2RlZm9ybV9rZXkYASABKAsyEC5leG8ucnBjLk1lc2hLZXkSHQoG",
            "YXhpc19vGAIgASgLMg0uZXhvLnJwYy5WZWMzEh0KFWFsbG93X3JldHJpYW5n",
            "dWxhdGlvbhgDIAEoCBI7CiFtaW5pbXVtX3RoaWNrbmVzc19tYXJrZXJfbWVz",
            "aF9rZXkYBCABKAsyEC5leG8ucnBjLk1lc2hLZXkSKwojYWRkaXRpb25hbF90",
            "aGlja25lc3Nfb2ZfbWFya2VyX21lc2gYBSABKAISUAoXYXJlYV9uZWFyX21h",
            "cmtlcl9ib3JkZXIYBiABKAsyLy5leG8ucnBjLmRlbnRhbGJhc2UuY3Jvd25k",
            "ZXNpZ24udjEuQXJlYU9mRWZmZWN0EiMKG2lnbm9yZV90aGVzZV9mZWF0dXJl",
            "X2xhYmVscxgHIAEoBRIoCiByZXN0cmljdF90b190aGVzZV9mZWF0dXJlX2xh",
            "YmVscxgIIAEoBRItCiVtYXJrX21vdmVkX3ZlcnRpY2VzX3dpdGhfdGhpc19m",
            "ZWF0dXJlGAkgASgFEhUKDWZhc3RfYW5kX2xhenkYCiABKAgSIAoYZXh0cnVk",
            "ZV9tYXJrZXJfZG93bndhcmRzGAsgASgIElEKMmFkZGl0aW9uYWxfY29sbGlk",
            "ZXJfdG9fYXZvaWRfaW50ZXJzZWN0aW9uX3dpdGhfa2V5GAwgASgLMhAuZXhv",
            "LnJwYy5NZXNoS2V5SACIAQESJwofc2FmZXR5X3JhZGl1c193aGVuX2JlbG93",
            "X21hcmdpbhgNIAEoAhIdChVhc3N1cmVfdGhpY2tuZXNzX2ZsYWcYDiABKAUS",
            "Uwo0bWluaW11bV90aGlja25lc3NfbWFya2VyX21lc2hfb2ZfbWVzaWFsX25l",
            "aWdoYm9yX2tleRgPIAEoCzIQLmV4by5ycGMuTWVzaEtleUgBiAEBElMKNG1p",
            "bmltdW1fdGhpY2tuZXNzX21hcmtlcl9tZXNoX29mX2Rpc3RhbF9uZWlnaGJv",
            "cl9rZXkYECABKAsyEC5leG8ucnBjLk1lc2hLZXlIAogBAUI1CjNfYWRkaXRp",
            "b25hbF9jb2xsaWRlcl90b19hdm9pZF9pbnRlcnNlY3Rpb25fd2l0aF9rZXlC",
            "Nwo1X21pbmltdW1fdGhpY2tuZXNzX21hcmtlcl9tZXNoX29mX21lc2lhbF9u",
            "ZWlnaGJvcl9rZXlCNwo1X21pbmltdW1fdGhpY2tuZXNzX21hcmtlcl9tZXNo",
            "X29mX2Rpc3RhbF9uZWlnaGJvcl9rZXkiuAEKHkFzc3VyZU1pbmltdW1UaGlj",
            "a25lc3NSZXNwb25zZRI4ChJvcGVyYXRpb25fcHJvZ3Jlc3MYASABKAsyGi5l",
            "eG8ucnBjLk9wZXJhdGlvblByb2dyZXNzSAASUQoGcmVzdWx0GAIgASgLMj8u",
            "ZXhvLnJwYy5kZW50YWxiYXNlLmNyb3duZGVzaWduLnYxLkFzc3VyZU1pbmlt",
            "dW1UaGlja25lc3NSZXN1bHRIAEIJCgdjb250ZW50In4KHEFzc3VyZU1pbmlt",
            "dW1UaGlja25lc3NSZXN1bHQSFAoMcmV0dXJuX3ZhbHVlGAEgASgFEisKEWRl",
            "Zm9ybWVkX21lc2hfa2V5GAIgASgLMhAuZXhvLnJwYy5NZXNoS2V5EhsKE21h",
            "eF9yZW1haW5pbmdfZXJyb3IYAyABKAIiLQoOV2VpZ2h0RnVuY3Rpb24SGwoT",
            "YWJzdHJhY3RfcGFyYW1ldGVycxgBIAMoAiJ2CgxBcmVhT2ZFZmZlY3QSGgoD",
            "dmVjGAEgASgLMg0uZXhvLnJwYy5WZWMzEkoKD3dlaWdodF9mdW5jdGlvbhgC",
            "IAEoCzIxLmV4by5ycGMuZGVudGFsYmFzZS5jcm93bmRlc2lnbi52MS5XZWln",
            "aHRGdW5jdGlvbiKGBAoWQ3Jvd25BZGFwdGF0aW9uUmVxdWVzdBIoCg5tb2Rl",
            "bF9tZXNoX2tleRgBIAEoCzIQLmV4by5ycGMuTWVzaEtleRItChNhZGFwdGF0",
            "aW9uX21lc2hfa2V5GAIgASgLMhAuZXhvLnJwYy5NZXNoS2V5EkAKCnRvb3Ro",
            "X2luZm8YAyABKAsyLC5leG8ucnBjLmRlbnRhbGJhc2UuY3Jvd25kZXNpZ24u",
            "djEuVG9vdGhJbmZvEhwKFGFuYXRvbWljTWluVGhpY2tuZXNzGAQgASgCEg0K",
            "BWZsYWdzGAUgASgFEisKI2VuZm9yY2VfZHJhd19ub3dfYWZ0ZXJfZWFjaF9j",
            "aGFuZ2VkGAYgASgIEhMKC2RvX2NvbG9yaW5nGAcgASgIEjQKGm1pbmltdW1f",
            "dGhpY2tuZXNzX21lc2hfa2V5GAggASgLMhAuZXhvLnJwYy5NZXNoS2V5EiwK",
            "JGRvbnRfZXhwYW5kX21vZGVsc19iZWZvcmVfYWRhcHRhdGlvbhgJIAEoCBIb",
            "ChNhYm92ZV9jYXZpdHlfd2VpZ2h0GAogASgCEhYKDmhvbGRfdGhyZXNob2xk",
            "GAsgASgBEiIKGmFkdmFuY2VkX3NuYXBfdG9fcHJlcF9saW5lGAwgASgIEiUK",
            "HWlzX2NhbGN1bGF0aW9uX2RhdGFfcmVxdWVzdGVkGA0gASgIIokCCglUb290",
            "aEluZm8SIwoMbW9kZWxfYXhpc19tGAEgASgLMg0uZXhvLnJwYy5WZWMzEiMK",
            "DG1vZGVsX2F4aXNfYhgCIAEoCzINLmV4by5ycGMuVmVjMxIjCgxtb2RlbF9h",
            "eGlzX28YAyABKAsyDS5leG8ucnBjLlZlYzMSJAoNYm90dG9tX2F4aXNfbRgE",
            "IAEoCzINLmV4by5ycGMuVmVjMxIkCg1ib3R0b21fYXhpc19iGAUgASgLMg0u",
            "ZXhvLnJwYy5WZWMzEiQKDWJvdHRvbV9heGlzX28YBiABKAsyDS5leG8ucnBj",
            "LlZlYzMSGwoTYm90dG9tX3Rvb3RoX251bWJlchgHIAEoBSKSAQoeQ3Jvd25B",
            "ZGFwdGF0aW9uQ2FsY3VsYXRpb25EYXRhEicKEHByZXBfbWVzaF9jZW50ZXIY",
            "ASABKAsyDS5leG8ucnBjLlZlYzMSKAoRcHJlX21hcmdpbl9jZW50ZXIYAiAB",
            "KAsyDS5leG8ucnBjLlZlYzMSHQoGel9heGlzGAMgASgLMg0uZXhvLnJwYy5W",
            "ZWMzIqoBChdDcm93bkFkYXB0YXRpb25SZXNwb25zZRI4ChJvcGVyYXRpb25f",
            "cHJvZ3Jlc3MYASABKAsyGi5leG8ucnBjLk9wZXJhdGlvblByb2dyZXNzSAAS",
            "SgoGcmVzdWx0GAIgASgLMjguZXhvLnJwYy5kZW50YWxiYXNlLmNyb3duZGVz",
            "aWduLnYxLkNyb3duQWRhcHRhdGlvblJlc3VsdEgAQgkKB2NvbnRlbnQitAEK",
            "FUNyb3duQWRhcHRhdGlvblJlc3VsdBIUCgxyZXR1cm5fdmFsdWUYASABKAUS",
            "KAoObW9kZWxfbWVzaF9rZXkYAiABKAsyEC5leG8ucnBjLk1lc2hLZXkSWwoQ",
            "Y2FsY3VsYXRpb25fZGF0YRgDIAEoCzJBLmV4by5ycGMuZGVudGFsYmFzZS5j",
            "cm93bmRlc2lnbi52MS5Dcm93bkFkYXB0YXRpb25DYWxjdWxhdGlvbkRhdGEy",
            "ygIKEkNyb3duRGVzaWduU2VydmljZRKfAQoWQXNzdXJlTWluaW11bVRoaWNr",
            "bmVzcxJALmV4by5ycGMuZGVudGFsYmFzZS5jcm93bmRlc2lnbi52MS5Bc3N1",
            "cmVNaW5pbXVtVGhpY2tuZXNzUmVxdWVzdBpBLmV4by5ycGMuZGVudGFsYmFz",
            "ZS5jcm93bmRlc2lnbi52MS5Bc3N1cmVNaW5pbXVtVGhpY2tuZXNzUmVzcG9u",
            "c2UwARKRAQoWRXhlY3V0ZUNyb3duQWRhcHRhdGlvbhI5LmV4by5ycGMuZGVu",
            "dGFsYmFzZS5jcm93bmRlc2lnbi52MS5Dcm93bkFkYXB0YXRpb25SZXF1ZXN0",
            "GjouZXhvLnJwYy5kZW50YWxiYXNlLmNyb3duZGVzaWduLnYxLkNyb3duQWRh",
            "cHRhdGlvblJlc3BvbnNlMAFiBnByb3RvMw=="));
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { global::Solveren.Rpc.RootReflection.Descriptor, },
          new pbr::GeneratedClrTypeInfo(null, null, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::Solveren.Rpc.Dentalbase.Crowndesign.V1.AssureMinimumThicknessRequest), global::Solveren.Rpc.Dentalbase.Crowndesign.V1.AssureMinimumThicknessRequest.Parser, new[]{ "MeshToDeformKey", "AxisO", "AllowRetriangulation", "MinimumThicknessMarkerMeshKey", "AdditionalThicknessOfMarkerMesh", "AreaNearMarkerBorder", "IgnoreTheseFeatureLabels", "RestrictToTheseFeatureLabels", "MarkMovedVerticesWithThisFeature", "FastAndLazy", "ExtrudeMarkerDownwards", "AdditionalColliderToAvoidIntersectionWithKey", "SafetyRadiusWhenBelowMargin", "AssureThicknessFlag", "MinimumThicknessMarkerMeshOfMesialNeighborKey", "MinimumThicknessMarkerMeshOfDistalNeighborKey" }, new[]{ "AdditionalColliderToAvoidIntersectionWithKey", "MinimumThicknessMarkerMeshOfMesialNeighborKey", "MinimumThicknessMarkerMeshOfDistalNeighborKey" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Solveren.Rpc.Dentalbase.Crowndesign.V1.AssureMinimumThicknessResponse), global::Solveren.Rpc.Dentalbase.Crowndesign.V1.AssureMinimumThicknessResponse.Parser, new[]{ "OperationProgress", "Result" }, new[]{ "Content" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Solveren.Rpc.Dentalbase.Crowndesign.V1.AssureMinimumThicknessResult), global::Solveren.Rpc.Dentalbase.Crowndesign.V1.AssureMinimumThicknessResult.Parser, new[]{ "ReturnValue", "DeformedMeshKey", "MaxRemainingError" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Solveren.Rpc.Dentalbase.Crowndesign.V1.WeightFunction), global::Solveren.Rpc.Dentalbase.Crowndesign.V1.WeightFunction.Parser, new[]{ "AbstractParameters" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Solveren.Rpc.Dentalbase.Crowndesign.V1.AreaOfEffect), global::Solveren.Rpc.Dentalbase.Crowndesign.V1.AreaOfEffect.Parser, new[]{ "Vec", "WeightFunction" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Solveren.Rpc.Dentalbase.Crowndesign.V1.CrownAdaptationRequest), global::Solveren.Rpc.Dentalbase.Crowndesign.V1.CrownAdaptationRequest.Parser, new[]{ "ModelMeshKey", "AdaptationMeshKey", "ToothInfo", "AnatomicMinThickness", "Flags", "EnforceDrawNowAfterEachChanged", "DoColoring", "MinimumThicknessMeshKey", "DontExpandModelsBeforeAdaptation", "AboveCavityWeight", "HoldThreshold", "AdvancedSnapToPrepLine", "IsCalculationDataRequested" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Solveren.Rpc.Dentalbase.Crowndesign.V1.ToothInfo), global::Solveren.Rpc.Dentalbase.Crowndesign.V1.ToothInfo.Parser, new[]{ "ModelAxisM", "ModelAxisB", "ModelAxisO", "BottomAxisM", "BottomAxisB", "BottomAxisO", "BottomToothNumber" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Solveren.Rpc.Dentalbase.Crowndesign.V1.CrownAdaptationCalculationData), global::Solveren.Rpc.Dentalbase.Crowndesign.V1.CrownAdaptationCalculationData.Parser, new[]{ "PrepMeshCenter", "PreMarginCenter", "ZAxis" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Solveren.Rpc.Dentalbase.Crowndesign.V1.CrownAdaptationResponse), global::Solveren.Rpc.Dentalbase.Crowndesign.V1.CrownAdaptationResponse.Parser, new[]{ "OperationProgress", "Result" }, new[]{ "Content" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Solveren.Rpc.Dentalbase.Crowndesign.V1.CrownAdaptationResult), global::Solveren.Rpc.Dentalbase.Crowndesign.V1.CrownAdaptationResult.Parser, new[]{ "ReturnValue", "ModelMeshKey", "CalculationData" }, null, null, null, null)
          }));
    }
    #endregion
  }
}
#endregion Designer generated code
