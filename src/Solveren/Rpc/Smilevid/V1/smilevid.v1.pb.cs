#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Solveren.Rpc.Smilevid.V1 {

  #region Messages

  /// <summary>
  /// Holds the only reference to the built file descriptor; being static, the class cannot be
  /// instantiated and has no state besides that one field. Its explicit static constructor means
  /// the descriptor is built lazily, the first time any member of the class is touched, rather than
  /// when the assembly loads. The build reads three other descriptor classes, so touching this
  /// class also initializes those. If any of them fails to initialize, this class fails to
  /// initialize as well.
  /// </summary>
  public static class SmilevidV1Reflection {

    #region Descriptor
    /// <summary>
    /// Assigned only by the static constructor, and only after the library call has fully returned.
    /// Callers never see it null through the property, because C# runs the static constructor
    /// before the getter can execute. If the constructor throws, the getter is never reached and
    /// every access raises TypeInitializationException instead. Keep any assignment confined to the
    /// constructor, so every reader in the process keeps getting the same instance and nothing can
    /// observe a half-built state.
    /// </summary>
    private static pbr::FileDescriptor descriptor;
    /// <summary>
    /// Returns the cached descriptor without rebuilding it, so repeated reads are cheap and all
    /// return the same object, which lets callers compare descriptors by reference. The first read
    /// anywhere in the process triggers the static constructor, so that one read pays for decoding
    /// the payload and linking the dependencies. If construction failed, the runtime remembers the
    /// failure and this getter throws TypeInitializationException on every call for the life of the
    /// process; nothing here retries.
    /// </summary>
    public static pbr::FileDescriptor Descriptor {
      get { return descriptor; }
    }
    #endregion

    #region Constructor
    /// <summary>
    /// Runs once, on first access, before any other member of the class can be used. The order
    /// inside matters: the byte array must be decoded first because the descriptor build consumes
    /// it. The three dependency descriptors are read while the argument list is evaluated, which
    /// forces their classes to initialize before this descriptor is linked against them. Only after
    /// the library call returns is the field assigned, so a throw anywhere here leaves it unset and
    /// the class permanently unusable in this process.
    /// </summary>
    static SmilevidV1Reflection() {
      // Joins the base64 chunks with string.Concat and decodes them into one byte array holding a
      // serialized FileDescriptorProto, the standard protobuf self-description of a file. The
      // split points between chunks carry no meaning; only the joined string has to be valid
      // base64, so no single chunk can be edited on its own. Convert.FromBase64String throws
      // FormatException on malformed input, which would surface as TypeInitializationException on
      // the first access to Descriptor. The payload and the type-info tree below are read against
      // each other, so any change to the messages must replace both together.
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
        "ChlleG8vcnBjL3NtaWxldmlkLnYxLnByb3RvEhNleG8ucnBjLnNtaWxldmlk",
        "LnYxGhtnb29nbGUvcHJvdG9idWYvZW1wdHkucHJvdG8aEmV4by9ycGMvcm9v",
        "dC5wcm90bxoXZXhvL3JwYy9yZXN0b3BsYW4ucHJvdG8itAEKElVwbG9hZFZp",
        "ZGVvUmVxdWVzdBIjCgNpaWQYASABKAsyFi5leG8ucnBjLnJlc3RvcGxhbi5J",
        "aWQSEQoJYmxvYl9wYXJ0GAIgASgMEhMKC2Jsb2JfbGVuZ3RoGAQgASgFEh0K",
        "FXBhdGllbnRfZW1haWxfYWRkcmVzcxgFIAEoCRIcChRwYXRpZW50X2NvbnRh",
        "Y3RfaW5mbxgGIAEoCRIUCgxjb250ZW50X3R5cGUYByABKAkiJwoTVXBsb2Fk",
        "VmlkZW9SZXNwb25zZRIQCgh2aWRlb19pZBgBIAEoCSK5EQoUR2VuZXJhdGVW",
        "aWRlb1JlcXVlc3QSIwoDaWlkGAEgASgLMhYuZXhvLnJwYy5yZXN0b3BsYW4u",
        "SWlkEhUKCHZpZGVvX2lkGAIgASgJSACIAQESNwoIYml0ZVN0ZXAYAyABKA4y",
        "IC5leG8ucnBjLnJlc3RvcGxhbi5PcGVyYXRpb25TdGVwSAGIAQESGwoTZGlz",
        "Y2xhaW1lcl9sYW5ndWFnZRgEIAEoCRJQCgpwYXJhbWV0ZXJzGAUgASgLMjwu",
        "ZXhvLnJwYy5zbWlsZXZpZC52MS5HZW5lcmF0ZVZpZGVvUmVxdWVzdC5QaXBl",
        "bGluZVBhcmFtZXRlcnMSIwoWdmlkZW9fZHVyYXRpb25fc2Vjb25kcxgGIAEo",
        "AkgCiAEBEjIKC3BsYW5uaW5nX2lkGAcgASgLMh0uZXhvLnJwYy5yZXN0b3Bs",
        "YW4uUGxhbm5pbmdJZBquDgoSUGlwZWxpbmVQYXJhbWV0ZXJzEhwKD3doaXRl",
        "bmluZ192YWx1ZRgBIAEoBUgAiAEBEiMKFnByb2Nlc3Nfb25seV9jdXRfdmlk",
        "ZW8YAiABKAhIAYgBARIhChRtaW5fZHVyYXRpb25fc2Vjb25kcxgDIAEoBUgC",
        "iAEBEiEKFG1heF9kdXJhdGlvbl9zZWNvbmRzGAQgASgFSAOIAQESHAoPZXhw",
        "b3J0X3JvdGF0aW9uGAUgASgFSASIAQESKAobdmlkZW9fc3RhYmlsaXphdGlv",
        "bl9lbmFibGVkGAYgASgISAWIAQESMAojdmlkZW9fc3RhYmlsaXphdGlvbl9t",
        "YXhfdHJhbnNsYXRpb24YByABKAJIBogBARItCiB2aWRlb19zdGFiaWxpemF0",
        "aW9uX21heF9yb3RhdGlvbhgIIAEoAkgHiAEBEigKG2NvbG9yX3Ntb290aGlu",
        "Z19rZXJuZWxfc2l6ZRgJIAEoBUgIiAEBEhsKDmJsZW5kaW5nX3dpZHRoGAog",
        "ASgFSAmIAQESGgoNbWluX3RocmVzaG9sZBgLIAEoBUgKiAEBEiAKE2RpbHV0",
        "aW9uX2l0ZXJhdGlvbnMYDCABKAVIC4gBARIfChJsaXBfbGluZV90aGlja25l",
        "c3MYDSABKAVIDIgBARIYCgtwb3N0cHJvY2VzcxgOIAEoCUgNiAEBEhsKDmZp",
        "dF9jb2xvcl9hcmNoGA8gASgISA6IAQESGgoNZGFya2VuX3Rpc3N1ZRgQIAEo",
        "CEgPiAEBEiIKFXNraXBfdmlkZW9fZ2VuZXJhdGlvbhgRIAEoCEgQiAEBEh8K",
        "Em1vZGVsX3R5cGVfcGl4MnBpeBgSIAEoCUgRiAEBEiEKFHZpZDJ2aWRfZGF0",
        "YXNldF9tb2RlGBMgASgJSBKIAQESHQoQdmlkMnZpZF9ob3dfbWFueRgUIAEo",
        "BUgTiAEBEhsKDm5fZG93bnNhbXBsZV9nGBUgASgFSBSIAQESGQoMdXNlX3Jl",
        "YWxfaW1nGBYgASgISBWIAQESHwoSbW9kZWxfdHlwZV92aWQydmlkGBcgASgJ",
        "SBaIAQESFQoIb25lc3R5bGUYGCABKAlIF4gBARIbCg51c2VfYWxwaGFibGVu",
        "ZBgZIAEoCEgYiAEBEjIKJWFscGhhX2JsZW5kaW5nX3JhdGlvX3JhbXBfdXBw",
        "ZXJfYm91bmQYGiABKAJIGYgBARIyCiVhbHBoYV9ibGVuZGluZ19yYXRpb19y",
        "YW1wX2xvd2VyX2JvdW5kGBsgASgCSBqIAQESHQoQcHJpbnRfZGlzY2xhaW1l",
        "chgcIAEoCEgbiAEBEhwKD2VuY29kaW5nX3ByZXNldBgdIAEoCUgciAEBEhgK",
        "C2N1c3RvbV90ZXh0GB4gASgJSB2IAQESKAobY3VzdG9tX3RleHRfb2Zmc2V0",
        "X2Zyb21fdG9wGB8gASgFSB6IAQFCEgoQX3doaXRlbmluZ192YWx1ZUIZChdf",
        "cHJvY2Vzc19vbmx5X2N1dF92aWRlb0IXChVfbWluX2R1cmF0aW9uX3NlY29u",
        "ZHNCFwoVX21heF9kdXJhdGlvbl9zZWNvbmRzQhIKEF9leHBvcnRfcm90YXRp",
        "b25CHgocX3ZpZGVvX3N0YWJpbGl6YXRpb25fZW5hYmxlZEImCiRfdmlkZW9f",
        "c3RhYmlsaXphdGlvbl9tYXhfdHJhbnNsYXRpb25CIwohX3ZpZGVvX3N0YWJp",
        "bGl6YXRpb25fbWF4X3JvdGF0aW9uQh4KHF9jb2xvcl9zbW9vdGhpbmdfa2Vy",
        "bmVsX3NpemVCEQoPX2JsZW5kaW5nX3dpZHRoQhAKDl9taW5fdGhyZXNob2xk",
        "QhYKFF9kaWx1dGlvbl9pdGVyYXRpb25zQhUKE19saXBfbGluZV90aGlja25l",
        "c3NCDgoMX3Bvc3Rwcm9jZXNzQhEKD19maXRfY29sb3JfYXJjaEIQCg5fZGFy",
        "a2VuX3Rpc3N1ZUIYChZfc2tpcF92aWRlb19nZW5lcmF0aW9uQhUKE19tb2Rl",
        "bF90eXBlX3BpeDJwaXhCFwoVX3ZpZDJ2aWRfZGF0YXNldF9tb2RlQhMKEV92",
        "aWQydmlkX2hvd19tYW55QhEKD19uX2Rvd25zYW1wbGVfZ0IPCg1fdXNlX3Jl",
        "YWxfaW1nQhUKE19tb2RlbF90eXBlX3ZpZDJ2aWRCCwoJX29uZXN0eWxlQhEK",
        "D191c2VfYWxwaGFibGVuZEIoCiZfYWxwaGFfYmxlbmRpbmdfcmF0aW9fcmFt",
        "cF91cHBlcl9ib3VuZEIoCiZfYWxwaGFfYmxlbmRpbmdfcmF0aW9fcmFtcF9s",
        "b3dlcl9ib3VuZEITChFfcHJpbnRfZGlzY2xhaW1lckISChBfZW5jb2Rpbmdf",
        "cHJlc2V0Qg4KDF9jdXN0b21fdGV4dEIeChxfY3VzdG9tX3RleHRfb2Zmc2V0",
        "X2Zyb21fdG9wQgsKCV92aWRlb19pZEILCglfYml0ZVN0ZXBCGQoXX3ZpZGVv",
        "X2R1cmF0aW9uX3NlY29uZHMiPgoVR2VuZXJhdGVWaWRlb1Jlc3BvbnNlEhIK",
        "CnJlcXVlc3RfaWQYASABKAkSEQoJdmlkZW9fdXJsGAIgASgJIoUCChRWYWxp",
        "ZGF0ZVZpZGVvUmVxdWVzdBITCgt2aWRlb193aWR0aBgBIAEoBRIUCgx2aWRl",
        "b19oZWlnaHQYAiABKAUSEQoJZmlsZV9zaXplGAMgASgFEhkKEXZpZGVvX2Zp",
        "bGVfZm9ybWF0GAQgASgJEgsKA2ZwcxgGIAEoBRIbChN2aWRlb19maWxlX2Vu",
        "Y29kaW5nGAcgASgJEh4KFnZpZGVvX2R1cmF0aW9uX3NlY29uZHMYCCABKAUS",
        "KQocdmlkZW9fZHVyYXRpb25fc2Vjb25kc19leGFjdBgJIAEoAkgAiAEBQh8K",
        "HV92aWRlb19kdXJhdGlvbl9zZWNvbmRzX2V4YWN0Il0KFVZhbGlkYXRlVmlk",
        "ZW9SZXNwb25zZRIQCghpc192YWxpZBgBIAEoCBIyCgZlcnJvcnMYAiADKAsy",
        "Ii5leG8ucnBjLnNtaWxldmlkLnYxLlByb3BlcnR5RXJyb3IitQMKDVByb3Bl",
        "cnR5RXJyb3ISFQoNcHJvcGVydHlfbmFtZRgBIAEoCRJECg1hbGxvd2VkX3Jh",
        "bmdlGAIgASgLMi0uZXhvLnJwYy5zbWlsZXZpZC52MS5Qcm9wZXJ0eUVycm9y",
        "LlZhbHVlUmFuZ2Ua1wEKClZhbHVlUmFuZ2USQgoHaW50ZWdlchgBIAEoCzIv",
        "LmV4by5ycGMuc21pbGV2aWQudjEuUHJvcGVydHlFcnJvci5JbnRlZ2VyUmFu",
        "Z2VIABI8CgRlbnVtGAIgASgLMiwuZXhvLnJwYy5zbWlsZXZpZC52MS5Qcm9w",
        "ZXJ0eUVycm9yLkVudW1SYW5nZUgAEj4KBWZsb2F0GAMgASgLMi0uZXhvLnJw",
        "Yy5zbWlsZXZpZC52MS5Qcm9wZXJ0eUVycm9yLkZsb2F0UmFuZ2VIAEIHCgVy",
        "YW5nZRooCgxJbnRlZ2VyUmFuZ2USCwoDbWluGAEgASgFEgsKA21heBgCIAEo",
        "BRobCglFbnVtUmFuZ2USDgoGdmFsdWVzGAEgAygJGiYKCkZsb2F0UmFuZ2US",
        "CwoDbWluGAEgASgCEgsKA21heBgCIAEoAiL6AwodUHVzaFJlc3RvcmF0aXZl",
        "T2JqZWN0c1JlcXVlc3QSIwoDaWlkGAEgASgLMhYuZXhvLnJwYy5yZXN0b3Bs",
        "YW4uSWlkEkEKE3Jlc3RvcmF0aXZlX29iamVjdHMYAiADKAsyJC5leG8ucnBj",
        "LnJlc3RvcGxhbi5SZXN0b3JhdGl2ZU9iamVjdBIvChFub25fbW92YWJsZV90",
        "ZWV0aBgDIAMoCzIULmV4by5ycGMuVG9vdGhOdW1iZXISOQoadXBwZXJfamF3",
        "X2dpbmdpdmFfbWVzaF9rZXkYBCABKAsyEC5leG8ucnBjLk1lc2hLZXlIAIgB",
        "ARI5Chpsb3dlcl9qYXdfZ2luZ2l2YV9tZXNoX2tleRgFIAEoCzIQLmV4by5y",
        "cGMuTWVzaEtleUgBiAEBEjcKCGJpdGVTdGVwGAYgASgOMiAuZXhvLnJwYy5y",
        "ZXN0b3BsYW4uT3BlcmF0aW9uU3RlcEgCiAEBEicKGnJlbW92ZV9zdXBlcm51",
        "bWVyYXJ5X3RlZXRoGAcgASgISAOIAQFCHQobX3VwcGVyX2phd19naW5naXZh",
        "X21lc2hfa2V5Qh0KG19sb3dlcl9qYXdfZ2luZ2l2YV9tZXNoX2tleUILCglf",
        "Yml0ZVN0ZXBCHQobX3JlbW92ZV9zdXBlcm51bWVyYXJ5X3RlZXRoIksKEEpv",
        "YlN0YXR1c1JlcXVlc3QSIwoDaWlkGAEgASgLMhYuZXhvLnJwYy5yZXN0b3Bs",
        "YW4uSWlkEhIKCnJlcXVlc3RfaWQYAiABKAkimgEKEUpvYlN0YXR1c1Jlc3Bv",
        "bnNlEkQKCmpvYl9zdGF0dXMYASABKA4yMC5leG8ucnBjLnNtaWxldmlkLnYx",
        "LkpvYlN0YXR1c1Jlc3BvbnNlLkpvYlN0YXR1cyI/CglKb2JTdGF0dXMSCwoH",
        "VU5LTk9XThAAEgsKB1JVTk5JTkcQARIMCghDT01QTEVURRACEgoKBkZBSUxF",
        "RBADIq8BChJDYXNlU3RhdHVzUmVzcG9uc2USQwoZY29tcGxldGVkX29wZXJh",
        "dGlvbl9zdGVwcxgBIAMoDjIgLmV4by5ycGMucmVzdG9wbGFuLk9wZXJhdGlv",
        "blN0ZXASGwoTbGF0ZXN0X3Jhd192aWRlb19pZBgCIAEoCRIcChRoYXNfc2lt",
        "dWxhdGlvbl92aWRlbxgDIAEoCBIZChFsYXRlc3RfcmVxdWVzdF9pZBgEIAEo",
        "CTL4CQoPU21pbGVWaWRTZXJ2aWNlEmIKC1VwbG9hZFZpZGVvEicuZXhvLnJw",
        "Yy5zbWlsZXZpZC52MS5VcGxvYWRWaWRlb1JlcXVlc3QaKC5leG8ucnBjLnNt",
        "aWxldmlkLnYxLlVwbG9hZFZpZGVvUmVzcG9uc2UoARJmCg1WYWxpZGF0ZVZp",
        "ZGVvEikuZXhvLnJwYy5zbWlsZXZpZC52MS5WYWxpZGF0ZVZpZGVvUmVxdWVz",
        "dBoqLmV4by5ycGMuc21pbGV2aWQudjEuVmFsaWRhdGVWaWRlb1Jlc3BvbnNl",
        "EmQKFlB1c2hSZXN0b3JhdGl2ZU9iamVjdHMSMi5leG8ucnBjLnNtaWxldmlk",
        "LnYxLlB1c2hSZXN0b3JhdGl2ZU9iamVjdHNSZXF1ZXN0GhYuZ29vZ2xlLnBy",
        "b3RvYnVmLkVtcHR5EmYKDUdlbmVyYXRlVmlkZW8SKS5leG8ucnBjLnNtaWxl",
        "dmlkLnYxLkdlbmVyYXRlVmlkZW9SZXF1ZXN0GiouZXhvLnJwYy5zbWlsZXZp",
        "ZC52MS5HZW5lcmF0ZVZpZGVvUmVzcG9uc2USVwoNR2V0Q2FzZVN0YXR1cxId",
        "LmV4by5ycGMucmVzdG9wbGFuLklpZE1lc3NhZ2UaJy5leG8ucnBjLnNtaWxl",
        "dmlkLnYxLkNhc2VTdGF0dXNSZXNwb25zZRJdCgxHZXRKb2JTdGF0dXMSJS5l",
        "eG8ucnBjLnNtaWxldmlkLnYxLkpvYlN0YXR1c1JlcXVlc3QaJi5leG8ucnBj",
        "LnNtaWxldmlkLnYxLkpvYlN0YXR1c1Jlc3BvbnNlElsKD1B1c2hJbml0aWFs",
        "Qml0ZRIpLmV4by5ycGMucmVzdG9wbGFuLlB1c2hJbml0aWFsQml0ZVJlcXVl",
        "c3QaHS5leG8ucnBjLnJlc3RvcGxhbi5JaWRNZXNzYWdlEkgKCFB1c2hCaXRl",
        "EiIuZXhvLnJwYy5yZXN0b3BsYW4uUHVzaEJpdGVSZXF1ZXN0GhYuZ29vZ2xl",
        "LnByb3RvYnVmLkVtcHR5KAESVAoPUHVzaEJpdGVDaGFuZ2VzEikuZXhvLnJw",
        "Yy5yZXN0b3BsYW4uUHVzaEJpdGVDaGFuZ2VzUmVxdWVzdBoWLmdvb2dsZS5w",
        "cm90b2J1Zi5FbXB0eRJVCghQdWxsQml0ZRIiLmV4by5ycGMucmVzdG9wbGFu",
        "LlB1bGxCaXRlUmVxdWVzdBojLmV4by5ycGMucmVzdG9wbGFuLlB1bGxCaXRl",
        "UmVzcG9uc2UwARJwChFQdWxsU2VnbWVudGVkQml0ZRIrLmV4by5ycGMucmVz",
        "dG9wbGFuLlB1bGxTZWdtZW50ZWRCaXRlUmVxdWVzdBosLmV4by5ycGMucmVz",
        "dG9wbGFuLlB1bGxTZWdtZW50ZWRCaXRlUmVzcG9uc2UwARJvChpHZXRDb21w",
        "bGV0ZWRPcGVyYXRpb25TdGVwcxIdLmV4by5ycGMucmVzdG9wbGFuLklpZE1l",
        "c3NhZ2UaMi5leG8ucnBjLnJlc3RvcGxhbi5Db21wbGV0ZWRPcGVyYXRpb25T",
        "dGVwc1Jlc3BvbnNlElwKC0ZpbmRQYXRpZW50EiUuZXhvLnJwYy5yZXN0b3Bs",
        "YW4uRmluZFBhdGllbnRSZXF1ZXN0GiYuZXhvLnJwYy5yZXN0b3BsYW4uRmlu",
        "ZFBhdGllbnRSZXNwb25zZWIGcHJvdG8z"));
      // Links the decoded bytes into a FileDescriptor. The library checks the dependency array
      // against the imports recorded in the payload, so it must list the same files in the same
      // order. The type-info tree pairs each top-level message, in payload order, with its CLR
      // type, parser and property names; the second name list gives oneof names.
      // GenerateVideoRequest lists VideoId, BiteStep and VideoDurationSeconds there, matching its
      // property names, which is how proto3 optional fields get presence tracking. Every
      // PipelineParameters property appears in both lists. PropertyError.ValueRange instead has a
      // real oneof, Range, over Integer, Enum and Float, and JobStatusResponse registers its
      // nested JobStatus enum.
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { global::Google.Protobuf.WellKnownTypes.EmptyReflection.Descriptor, RootReflection.Descriptor, global::Solveren.Rpc.Restoplan.RestoplanReflection.Descriptor, },
          new pbr::GeneratedClrTypeInfo(null, null, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::Solveren.Rpc.Smilevid.V1.UploadVideoRequest), global::Solveren.Rpc.Smilevid.V1.UploadVideoRequest.Parser, new[]{ "Iid", "BlobPart", "BlobLength", "PatientEmailAddress", "PatientContactInfo", "ContentType" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Solveren.Rpc.Smilevid.V1.UploadVideoResponse), global::Solveren.Rpc.Smilevid.V1.UploadVideoResponse.Parser, new[]{ "VideoId" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Solveren.Rpc.Smilevid.V1.GenerateVideoRequest), global::Solveren.Rpc.Smilevid.V1.GenerateVideoRequest.Parser, new[]{ "Iid", "VideoId", "BiteStep", "DisclaimerLanguage", "Parameters", "VideoDurationSeconds", "PlanningId" }, new[]{ "VideoId", "BiteStep", "VideoDurationSeconds" }, null, null, new pbr::GeneratedClrTypeInfo[] { new pbr::GeneratedClrTypeInfo(typeof(global::Solveren.Rpc.Smilevid.V1.GenerateVideoRequest.Types.PipelineParameters), global::Solveren.Rpc.Smilevid.V1.GenerateVideoRequest.Types.PipelineParameters.Parser, new[]{ "WhiteningValue", "ProcessOnlyCutVideo", "MinDurationSeconds", "MaxDurationSeconds", "ExportRotation", "VideoStabilizationEnabled", "VideoStabilizationMaxTranslation", "VideoStabilizationMaxRotation", "ColorSmoothingKernelSize", "BlendingWidth", "MinThreshold", "DilutionIterations", "LipLineThickness", "Postprocess", "FitColorArch", "DarkenTissue", "SkipVideoGeneration", "ModelTypePix2Pix", "Vid2VidDatasetMode", "Vid2VidHowMany", "NDownsampleG", "UseRealImg", "ModelTypeVid2Vid", "Onestyle", "UseAlphablend", "AlphaBlendingRatioRampUpperBound", "AlphaBlendingRatioRampLowerBound", "PrintDisclaimer", "EncodingPreset", "CustomText", "CustomTextOffsetFromTop" }, new[]{ "WhiteningValue", "ProcessOnlyCutVideo", "MinDurationSeconds", "MaxDurationSeconds", "ExportRotation", "VideoStabilizationEnabled", "VideoStabilizationMaxTranslation", "VideoStabilizationMaxRotation", "ColorSmoothingKernelSize", "BlendingWidth", "MinThreshold", "DilutionIterations", "LipLineThickness", "Postprocess", "FitColorArch", "DarkenTissue", "SkipVideoGeneration", "ModelTypePix2Pix", "Vid2VidDatasetMode", "Vid2VidHowMany", "NDownsampleG", "UseRealImg", "ModelTypeVid2Vid", "Onestyle", "UseAlphablend", "AlphaBlendingRatioRampUpperBound", "AlphaBlendingRatioRampLowerBound", "PrintDisclaimer", "EncodingPreset", "CustomText", "CustomTextOffsetFromTop" }, null, null, null)}),
            new pbr::GeneratedClrTypeInfo(typeof(global::Solveren.Rpc.Smilevid.V1.GenerateVideoResponse), global::Solveren.Rpc.Smilevid.V1.GenerateVideoResponse.Parser, new[]{ "RequestId", "VideoUrl" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Solveren.Rpc.Smilevid.V1.ValidateVideoRequest), global::Solveren.Rpc.Smilevid.V1.ValidateVideoRequest.Parser, new[]{ "VideoWidth", "VideoHeight", "FileSize", "VideoFileFormat", "Fps", "VideoFileEncoding", "VideoDurationSeconds", "VideoDurationSecondsExact" }, new[]{ "VideoDurationSecondsExact" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Solveren.Rpc.Smilevid.V1.ValidateVideoResponse), global::Solveren.Rpc.Smilevid.V1.ValidateVideoResponse.Parser, new[]{ "IsValid", "Errors" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Solveren.Rpc.Smilevid.V1.PropertyError), global::Solveren.Rpc.Smilevid.V1.PropertyError.Parser, new[]{ "PropertyName", "AllowedRange" }, null, null, null, new pbr::GeneratedClrTypeInfo[] { new pbr::GeneratedClrTypeInfo(typeof(global::Solveren.Rpc.Smilevid.V1.PropertyError.Types.ValueRange), global::Solveren.Rpc.Smilevid.V1.PropertyError.Types.ValueRange.Parser, new[]{ "Integer", "Enum", "Float" }, new[]{ "Range" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Solveren.Rpc.Smilevid.V1.PropertyError.Types.IntegerRange), global::Solveren.Rpc.Smilevid.V1.PropertyError.Types.IntegerRange.Parser, new[]{ "Min", "Max" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Solveren.Rpc.Smilevid.V1.PropertyError.Types.EnumRange), global::Solveren.Rpc.Smilevid.V1.PropertyError.Types.EnumRange.Parser, new[]{ "Values" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Solveren.Rpc.Smilevid.V1.PropertyError.Types.FloatRange), global::Solveren.Rpc.Smilevid.V1.PropertyError.Types.FloatRange.Parser, new[]{ "Min", "Max" }, null, null, null, null)}),
            new pbr::GeneratedClrTypeInfo(typeof(global::Solveren.Rpc.Smilevid.V1.PushRestorativeObjectsRequest), global::Solveren.Rpc.Smilevid.V1.PushRestorativeObjectsRequest.Parser, new[]{ "Iid", "RestorativeObjects", "NonMovableTeeth", "UpperJawGingivaMeshKey", "LowerJawGingivaMeshKey", "BiteStep", "RemoveSupernumeraryTeeth" }, new[]{ "UpperJawGingivaMeshKey", "LowerJawGingivaMeshKey", "BiteStep", "RemoveSupernumeraryTeeth" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Solveren.Rpc.Smilevid.V1.JobStatusRequest), global::Solveren.Rpc.Smilevid.V1.JobStatusRequest.Parser, new[]{ "Iid", "RequestId" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Solveren.Rpc.Smilevid.V1.JobStatusResponse), global::Solveren.Rpc.Smilevid.V1.JobStatusResponse.Parser, new[]{ "JobStatus" }, null, new[]{ typeof(global::Solveren.Rpc.Smilevid.V1.JobStatusResponse.Types.JobStatus) }, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Solveren.Rpc.Smilevid.V1.CaseStatusResponse), global::Solveren.Rpc.Smilevid.V1.CaseStatusResponse.Parser, new[]{ "CompletedOperationSteps", "LatestRawVideoId", "HasSimulationVideo", "LatestRequestId" }, null, null, null, null)
          }));
    }
    #endregion

  }
  #endregion Messages

}

#endregion Designer generated code
