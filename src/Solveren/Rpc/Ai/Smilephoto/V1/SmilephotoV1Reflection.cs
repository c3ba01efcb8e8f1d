#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Solveren.Rpc.Ai.Smilephoto.V1 {

  /// <summary>
  /// Static holder with no instances, whose only job is to own the shared descriptor. The type has
  /// an explicit static constructor, so the runtime initializes it at the first access to a static
  /// member rather than at an earlier point of its own choosing. The cost of parsing the schema is
  /// therefore paid on the first read of Descriptor, not at program start.
  /// </summary>
  public static class SmilephotoV1Reflection {

    #region Descriptor
    /// <summary>
    /// Returns the same FileDescriptor object on every read. Any lookup of a message or enum
    /// descriptor from this schema goes through this instance, so the tables passed in the static
    /// constructor decide what those lookups find. A read throws TypeInitializationException if the
    /// static constructor failed. Later reads keep throwing, because the runtime does not rerun a
    /// failed type initializer.
    /// </summary>
    public static pbr::FileDescriptor Descriptor {
      // No locking is needed here, because the runtime guarantees the static constructor has
      // finished before this getter can run. This holds on whichever thread first touched the
      // class.
      get { return descriptor; }
    }
    /// <summary>
    /// Written once, in the static constructor, and never reassigned afterwards. The field is not
    /// readonly, so the single assignment holds only because no other code in this class writes it.
    /// </summary>
    private static pbr::FileDescriptor descriptor;

    /// <summary>
    /// Order matters: the bytes are decoded first. The dependency descriptors are then evaluated as
    /// arguments before FromGeneratedCode runs, which makes their classes initialize first. That
    /// way the imported types already exist when this file is cross-linked. Any exception thrown
    /// here leaves the whole class unusable for the rest of the process. Examples are text that is
    /// not valid base64, or bytes that disagree with the type table.
    /// </summary>
    static SmilephotoV1Reflection() {
      // The string pieces are joined in order and decoded as standard base64 into the serialized
      // schema. Convert.FromBase64String throws FormatException if the joined text is not valid
      // base64. Splitting the text into pieces only keeps source lines short. The pieces must
      // still not be reordered, trimmed or edited by hand, because the decoded bytes have to agree
      // field for field with the type table below.
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
            "Ch5leG8vcnBjL2FpL3NtaWxlcGhvdG8udjEucHJvdG8SGGV4by5ycGMuYWku",
            "c21pbGVwaG90by52MRoSZXhvL3JwYy9yb290LnByb3RvGhdleG8vcnBjL3Jl",
            "c3RvcGxhbi5wcm90byI5ChBQdXNoSW1hZ2VSZXF1ZXN0EhIKCmltYWdlX3Bh",
            "cnQYASABKAwSEQoJZmlsZV9uYW1lGAIgASgJIiYKEVB1c2hJbWFnZVJlc3Bv",
            "bnNlEhEKCWltYWdlX2tleRgBIAEoCSLrAgoOU2VnbWVudGVkVG9vdGgSJgoI",
            "dG9vdGhfaWQYASABKAsyFC5leG8ucnBjLlRvb3RoTnVtYmVyEiIKCG1lc2hf",
            "a2V5GAIgASgLMhAuZXhvLnJwYy5NZXNoS2V5Ej0KEWxpbmVfYXJvdW5kX3Rv",
            "b3RoGAMgASgLMiIuZXhvLnJwYy5yZXN0b3BsYW4uTGluZUFyb3VuZFRvb3Ro",
            "EiMKDGNyb3duX2NlbnRlchgEIAEoCzINLmV4by5ycGMuVmVjMxIiCgtyb290",
            "X2NlbnRlchgFIAEoCzINLmV4by5ycGMuVmVjMxIkCg1heGlzX29jY2x1c2Fs",
            "GAYgASgLMg0uZXhvLnJwYy5WZWMzEiIKC2F4aXNfbWVzaWFsGAcgASgLMg0u",
            "ZXhvLnJwYy5WZWMzEiIKC2F4aXNfYnVjY2FsGAggASgLMg0uZXhvLnJwYy5W",
            "ZWMzEhcKD3Rvb3RoX3BhcnRfdHlwZRgJIAEoCSKoAwoQUGhvdG9JbnRlZ3Jh",
            "dGlvbhIiCgtsaXBzX3NwbGluZRgBIAMoCzINLmV4by5ycGMuVmVjMhIqChBj",
            "YW1lcmFfdHJhbnNmb3JtGAIgASgLMhAuZXhvLnJwYy5NYXRyaXg0EhEKCW5l",
            "YXJfY2xpcBgDIAEoAhIQCghmYXJfY2xpcBgEIAEoAhILCgNmb3YYBSABKAIS",
            "GAoQaG9yaXpvbnRhbF9zaGlmdBgGIAEoAhIWCg52ZXJ0aWNhbF9zaGlmdBgH",
            "IAEoAhIsChJqYXdfcGFpcl90cmFuc2Zvcm0YCCABKAsyEC5leG8ucnBjLk1h",
            "dHJpeDQSLQoTbG93ZXJfamF3X3RyYW5zZm9ybRgJIAEoCzIQLmV4by5ycGMu",
            "TWF0cml4NBItChN1cHBlcl9qYXdfdHJhbnNmb3JtGAogASgLMhAuZXhvLnJw",
            "Yy5NYXRyaXg0EikKD3Bob3RvX3RyYW5zZm9ybRgLIAEoCzIQLmV4by5ycGMu",
            "TWF0cml4NBITCgtwaG90b193aWR0aBgMIAEoAhIUCgxwaG90b19oZWlnaHQY",
            "DSABKAIi0wIKHUNyZWF0ZVBob3RvSW50ZWdyYXRpb25SZXF1ZXN0Eh0KFXNt",
            "aWxlX3Bob3RvX2ltYWdlX2tleRgBIAEoCRJJChdzZWdtZW50ZWRfdGVldGhf",
            "aW5pdGlhbBgCIAMoCzIoLmV4by5ycGMuYWkuc21pbGVwaG90by52MS5TZWdt",
            "ZW50ZWRUb290aBI7Cg9iYXNlX2xpbmVfdXBwZXIYAyABKAsyIi5leG8ucnBj",
            "LmFpLnNtaWxlcGhvdG8udjEuQmFzZUxpbmUSOwoPYmFzZV9saW5lX2xvd2Vy",
            "GAQgASgLMiIuZXhvLnJwYy5haS5zbWlsZXBob3RvLnYxLkJhc2VMaW5lEk4K",
            "FmdpbmdpdmFfc3VyZmFjZV9wYXJhbXMYBSABKAsyLi5leG8ucnBjLmFpLnNt",
            "aWxlcGhvdG8udjEuR2luZ2l2YVN1cmZhY2VQYXJhbXMiZwoeQ3JlYXRlUGhv",
            "dG9JbnRlZ3JhdGlvblJlc3BvbnNlEkUKEXBob3RvX2ludGVncmF0aW9uGAEg",
            "ASgLMiouZXhvLnJwYy5haS5zbWlsZXBob3RvLnYxLlBob3RvSW50ZWdyYXRp",
            "b24i2QYKH0NyZWF0ZVJlYWxpc3RpY1JlbmRlcmluZ1JlcXVlc3QSHQoVc21p",
            "bGVfcGhvdG9faW1hZ2Vfa2V5GAEgASgJEkUKEXBob3RvX2ludGVncmF0aW9u",
            "GAIgASgLMiouZXhvLnJwYy5haS5zbWlsZXBob3RvLnYxLlBob3RvSW50ZWdy",
            "YXRpb24SSQoXc2VnbWVudGVkX3RlZXRoX2luaXRpYWwYAyADKAsyKC5leG8u",
            "cnBjLmFpLnNtaWxlcGhvdG8udjEuU2VnbWVudGVkVG9vdGgSRwoVc2VnbWVu",
            "dGVkX3RlZXRoX2ZpbmFsGAQgAygLMiguZXhvLnJwYy5haS5zbWlsZXBob3Rv",
            "LnYxLlNlZ21lbnRlZFRvb3RoEjsKD2Jhc2VfbGluZV91cHBlchgFIAEoCzIi",
            "LmV4by5ycGMuYWkuc21pbGVwaG90by52MS5CYXNlTGluZRI7Cg9iYXNlX2xp",
            "bmVfbG93ZXIYBiABKAsyIi5leG8ucnBjLmFpLnNtaWxlcGhvdG8udjEuQmFz",
            "ZUxpbmUSTgoWZ2luZ2l2YV9zdXJmYWNlX3BhcmFtcxgHIAEoCzIuLmV4by5y",
            "cGMuYWkuc21pbGVwaG90by52MS5HaW5naXZhU3VyZmFjZVBhcmFtcxIbChNk",
            "aXNjbGFpbWVyX2xhbmd1YWdlGAggASgJEkAKEXNlZ21lbnRlZF9naW5naXZh",
            "GAkgASgLMiUuZXhvLnJwYy5haS5zbWlsZXBob3RvLnYxLkdpbmdpdmFJbmZv",
            "Ej8KEGRlc2lnbmVkX2dpbmdpdmEYCiABKAsyJS5leG8ucnBjLmFpLnNtaWxl",
            "cGhvdG8udjEuR2luZ2l2YUluZm8SJQoOamF3X2F4aXNfdXBwZXIYCyABKAsy",
            "DS5leG8ucnBjLlZlYzMSJQoOamF3X2F4aXNfbG93ZXIYDCABKAsyDS5leG8u",
            "cnBjLlZlYzMSIQoUc2NlbmVfcm90YXRpb25fYW5nbGUYDSABKAJIAIgBARJI",
            "ChZvdXRwdXRfaW1hZ2Vfc2VsZWN0aW9uGA4gASgOMiguZXhvLnJwYy5haS5z",
            "bWlsZXBob3RvLnYxLkltYWdlU2VsZWN0aW9uQhcKFV9zY2VuZV9yb3RhdGlv",
            "bl9hbmdsZSKqAQoIQmFzZUxpbmUSIgoLdHJhbnNsYXRpb24YASABKAsyDS5l",
            "eG8ucnBjLlZlYzMSIwoMcGxhbmVfbm9ybWFsGAIgASgLMg0uZXhvLnJwYy5W",
            "ZWMzEhYKDnBsYW5lX2Rpc3RhbmNlGAMgASgCEh0KBmxhYmlhbBgEIAMoCzIN",
            "LmV4by5ycGMuVmVjMxIeCgdsaW5ndWFsGAUgAygLMg0uZXhvLnJwYy5WZWMz",
            "IoABChRHaW5naXZhU3VyZmFjZVBhcmFtcxIVCg1sb3dfdGhpY2tuZXNzGAEg",
            "ASgCEhYKDmhpZ2hfdGhpY2tuZXNzGAIgASgCEhwKFGxvbmdpdHVkZV9yZXNv",
            "bHV0aW9uGAMgASgFEhsKE2xhdGl0dWRlX3Jlc29sdXRpb24YBCABKAUinwEK",
            "C0dpbmdpdmFJbmZvEigKDnVwcGVyX21lc2hfa2V5GAEgASgLMhAuZXhvLnJw",
            "Yy5NZXNoS2V5Eh0KFXVwcGVyX3Rvb3RoX3BhcnRfdHlwZRgCIAEoCRIoCg5s",
            "b3dlcl9tZXNoX2tleRgDIAEoCzIQLmV4by5ycGMuTWVzaEtleRIdChVsb3dl",
            "cl90b290aF9wYXJ0X3R5cGUYBCABKAkiYAogQ3JlYXRlUmVhbGlzdGljUmVu",
            "ZGVyaW5nUmVzcG9uc2USGAoQb3V0cHV0X2ltYWdlX2tleRgBIAEoCRIiChpz",
            "ZWNvbmRhcnlfb3V0cHV0X2ltYWdlX2tleRgCIAEoCSJRCglSZWN0YW5nbGUS",
            "HwoIdG9wX2xlZnQYASABKAsyDS5leG8ucnBjLlZlYzISIwoMYm90dG9tX3Jp",
            "Z2h0GAIgASgLMg0uZXhvLnJwYy5WZWMyIj4KCExpbmVJbmZvEhgKEHVwcGVy",
            "X3Bvc2l0aW9uX3kYASABKAISGAoQbG93ZXJfcG9zaXRpb25feRgCIAEoAiKp",
            "AQoIQ29udHJvbHMSQgoWaW50ZXJfY2FuaW5lX2xpbmVfaW5mbxgBIAEoCzIi",
            "LmV4by5ycGMuYWkuc21pbGVwaG90by52MS5MaW5lSW5mbxI4CgxtaWRsaW5l",
            "X2luZm8YAiABKAsyIi5leG8ucnBjLmFpLnNtaWxlcGhvdG8udjEuTGluZUlu",
            "Zm8SHwoXaW50ZXJfc21pbGVfZWRnZXNfd2lkdGgYAyABKAIiMAoLU3VwcG9y",
            "dExpbmUSEgoKcG9zaXRpb25feRgBIAEoAhINCgVhbmdsZRgCIAEoAiI4ChdD",
            "cmVhdGVTbWlsZUxpbmVzUmVxdWVzdBIdChVzbWlsZV9waG90b19pbWFnZV9r",
            "ZXkYASABKAkihQQKGENyZWF0ZVNtaWxlTGluZXNSZXNwb25zZRIbCgRleWVz",
            "GAEgAygLMg0uZXhvLnJwYy5WZWMyEhgKEG1pZGxpbmVfcm90YXRpb24YAiAB",
            "KAISGgoSaW50ZXJfY2FuaW5lX3dpZHRoGAMgASgCEh0KFWxhdGVyYWxfY2Vu",
            "dHJhbF9yYXRpbxgEIAEoAhIcChRjYW5pbmVfbGF0ZXJhbF9yYXRpbxgFIAEo",
            "AhIiChp3aWR0aF9oZWlnaHRfY2VudHJhbF9yYXRpbxgGIAEoAhIkCg13aWRn",
            "ZXRfY2VudGVyGAkgASgLMg0uZXhvLnJwYy5WZWMyEhQKDHdpZGdldF9zaGlm",
            "dBgKIAEoAhI0Cghjb250cm9scxgLIAEoCzIiLmV4by5ycGMuYWkuc21pbGVw",
            "aG90by52MS5Db250cm9scxIaChJzbWlsZV9jdXJ2ZV9oZWlnaHQYDCADKAIS",
            "HAoUZ2luZ2l2YV9jdXJ2ZV9oZWlnaHQYDSADKAISOwoMc3VwcG9ydF9saW5l",
            "GA4gASgLMiUuZXhvLnJwYy5haS5zbWlsZXBob3RvLnYxLlN1cHBvcnRMaW5l",
            "EjsKDmZhY2VfcmVjdGFuZ2xlGA8gASgLMiMuZXhvLnJwYy5haS5zbWlsZXBo",
            "b3RvLnYxLlJlY3RhbmdsZRIPCgd2ZXJzaW9uGBAgASgJImMKDFF1YWxpdHlJ",
            "c3N1ZRITCgtkZXNjcmlwdGlvbhgBIAEoCRI+Cgppc3N1ZV9jb2RlGAIgASgO",
            "MiouZXhvLnJwYy5haS5zbWlsZXBob3RvLnYxLlF1YWxpdHlJc3N1ZUNvZGUi",
            "NAoTQ2hlY2tQaWN0dXJlUmVxdWVzdBIdChVzbWlsZV9waG90b19pbWFnZV9r",
            "ZXkYASABKAkiVgoUQ2hlY2tQaWN0dXJlUmVzcG9uc2USPgoOcXVhbGl0eV9p",
            "c3N1ZXMYASADKAsyJi5leG8ucnBjLmFpLnNtaWxlcGhvdG8udjEuUXVhbGl0",
            "eUlzc3VlIiUKEFB1bGxJbWFnZVJlcXVlc3QSEQoJaW1hZ2Vfa2V5GAEgASgJ",
            "IjoKEVB1bGxJbWFnZVJlc3BvbnNlEhIKCmltYWdlX3BhcnQYASABKAwSEQoJ",
            "ZmlsZV9uYW1lGAIgASgJKkEKDkltYWdlU2VsZWN0aW9uEgsKB0RFRkFVTFQQ",
            "ABIRCg1OT19ESVNDTEFJTUVSEAESDwoLTVVMVElfSU1BR0UQAirHBgoQUXVh",
            "bGl0eUlzc3VlQ29kZRIeChpRVUFMSVRZX0lTU1VFX0NPREVfSU5WQUxJRBAA",
            "EigKJFFVQUxJVFlfSVNTVUVfQ09ERV9PVEhFUl9QSE9UT19FUlJPUhBkEiUK",
            "IVFVQUxJVFlfSVNTVUVfQ09ERV9GQUNFX05PVF9GT1VORBBlEiYKIlFVQUxJ",
            "VFlfSVNTVUVfQ09ERV9GQUNFX0lTX0NST1BQRUQQZhI+CjpRVUFMSVRZX0lT",
            "U1VFX0NPREVfTElQU19GQUlMRURfTElQX0NPTlRPVVJTX0JBUkVMWV9WSVNJ",
            "QkxFEGcSNQoxUVVBTElUWV9JU1NVRV9DT0RFX05PVF9FTk9VR0hfVVBQRVJf",
            "VEVFVEhfVklTSUJMRRBoEjQKMFFVQUxJVFlfSVNTVUVfQ09ERV9MSVBTX0ZB",
            "SUxFRF9XSURFTFlfT1BFTl9NT1VUSBBpEjEKLVFVQUxJVFlfSVNTVUVfQ09E",
            "RV9MSVBTX0ZBSUxFRF9MT1dfTU9VVEhfQVJFQRBqEiYKIVFVQUxJVFlfSVNT",
            "VUVfQ09ERV9MT1dfUkVTT0xVVElPThDJARIoCiNRVUFMSVRZX0lTU1VFX0NP",
            "REVfUEhPVE9fSVNfQkxVUlJFRBDKARImCiFRVUFMSVRZX0lTU1VFX0NPREVf",
            "TE9XX01PVVRIX0FSRUEQywESKwomUVVBTElUWV9JU1NVRV9DT0RFX1dJREVM",
            "WV9PUEVORURfTU9VVEgQzAESNgoxUVVBTElUWV9JU1NVRV9DT0RFX1VQUEVS",
            "X1RFRVRIX0FSRV9CQVJFTFlfVklTSUJMRRDNARItCihRVUFMSVRZX0lTU1VF",
            "X0NPREVfVEVFVEhfQVJFX09WRVJFWFBPU0VEEM4BEi4KKVFVQUxJVFlfSVNT",
            "VUVfQ09ERV9URUVUSF9BUkVfVU5ERVJFWFBPU0VEEM8BEjsKNlFVQUxJVFlf",
            "SVNTVUVfQ09ERV9VUFBFUl9URUVUSF9MRVNTX1ZJU0lCTEVfVEhBTl9MT1dF",
            "UhDQARI/CjpRVUFMSVRZX0lTU1VFX0NPREVfQ1JJVElDQUxfTk9UX0VOT1VH",
            "SF9VUFBFUl9URUVUSF9WSVNJQkxFENEBMu8FChFTbWlsZVBob3RvU2Vydmlj",
            "ZRJmCglQdXNoSW1hZ2USKi5leG8ucnBjLmFpLnNtaWxlcGhvdG8udjEuUHVz",
            "aEltYWdlUmVxdWVzdBorLmV4by5ycGMuYWkuc21pbGVwaG90by52MS5QdXNo",
            "SW1hZ2VSZXNwb25zZSgBEosBChZDcmVhdGVQaG90b0ludGVncmF0aW9uEjcu",
            "ZXhvLnJwYy5haS5zbWlsZXBob3RvLnYxLkNyZWF0ZVBob3RvSW50ZWdyYXRp",
            "b25SZXF1ZXN0GjguZXhvLnJwYy5haS5zbWlsZXBob3RvLnYxLkNyZWF0ZVBo",
            "b3RvSW50ZWdyYXRpb25SZXNwb25zZRKRAQoYQ3JlYXRlUmVhbGlzdGljUmVu",
            "ZGVyaW5nEjkuZXhvLnJwYy5haS5zbWlsZXBob3RvLnYxLkNyZWF0ZVJlYWxp",
            "c3RpY1JlbmRlcmluZ1JlcXVlc3QaOi5leG8ucnBjLmFpLnNtaWxlcGhvdG8u",
            "djEuQ3JlYXRlUmVhbGlzdGljUmVuZGVyaW5nUmVzcG9uc2USeQoQQ3JlYXRl",
            "U21pbGVMaW5lcxIxLmV4by5ycGMuYWkuc21pbGVwaG90by52MS5DcmVhdGVT",
            "bWlsZUxpbmVzUmVxdWVzdBoyLmV4by5ycGMuYWkuc21pbGVwaG90by52MS5D",
            "cmVhdGVTbWlsZUxpbmVzUmVzcG9uc2USbQoMQ2hlY2tQaWN0dXJlEi0uZXhv",
            "LnJwYy5haS5zbWlsZXBob3RvLnYxLkNoZWNrUGljdHVyZVJlcXVlc3QaLi5l",
            "eG8ucnBjLmFpLnNtaWxlcGhvdG8udjEuQ2hlY2tQaWN0dXJlUmVzcG9uc2US",
            "ZgoJUHVsbEltYWdlEiouZXhvLnJwYy5haS5zbWlsZXBob3RvLnYxLlB1bGxJ",
            "bWFnZVJlcXVlc3QaKy5leG8ucnBjLmFpLnNtaWxlcGhvdG8udjEuUHVsbElt",
            "YWdlUmVzcG9uc2UwAWIGcHJvdG8z"));
      // Arguments line up by position with the schema. The dependency array lists the imported
      // files. The first array lists the top-level enums ImageSelection and QualityIssueCode, and
      // the null means there are no file-level extensions. The last array lists the 22 message
      // types, which the runtime pairs with the schema's messages by index. Each entry's name
      // array must follow field order so each field binds to the right C# property; for example,
      // SegmentedTooth binds its first field to ToothId. Only CreateRealisticRenderingRequest
      // fills the oneof slot, with SceneRotationAngle. Every entry passes null for nested enums,
      // extensions and nested messages.
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { RootReflection.Descriptor, global::Solveren.Rpc.Restoplan.RestoplanReflection.Descriptor, },
          new pbr::GeneratedClrTypeInfo(new[] { typeof(ImageSelection), typeof(QualityIssueCode), }, null, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(PushImageRequest), PushImageRequest.Parser, new[]{ "ImagePart", "FileName" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(PushImageResponse), PushImageResponse.Parser, new[]{ "ImageKey" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(SegmentedTooth), SegmentedTooth.Parser, new[]{ "ToothId", "MeshKey", "LineAroundTooth", "CrownCenter", "RootCenter", "AxisOcclusal", "AxisMesial", "AxisBuccal", "ToothPartType" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(PhotoIntegration), PhotoIntegration.Parser, new[]{ "LipsSpline", "CameraTransform", "NearClip", "FarClip", "Fov", "HorizontalShift", "VerticalShift", "JawPairTransform", "LowerJawTransform", "UpperJawTransform", "PhotoTransform", "PhotoWidth", "PhotoHeight" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(CreatePhotoIntegrationRequest), CreatePhotoIntegrationRequest.Parser, new[]{ "SmilePhotoImageKey", "SegmentedTeethInitial", "BaseLineUpper", "BaseLineLower", "GingivaSurfaceParams" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(CreatePhotoIntegrationResponse), CreatePhotoIntegrationResponse.Parser, new[]{ "PhotoIntegration" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(CreateRealisticRenderingRequest), CreateRealisticRenderingRequest.Parser, new[]{ "SmilePhotoImageKey", "PhotoIntegration", "SegmentedTeethInitial", "SegmentedTeethFinal", "BaseLineUpper", "BaseLineLower", "GingivaSurfaceParams", "DisclaimerLanguage", "SegmentedGingiva", "DesignedGingiva", "JawAxisUpper", "JawAxisLower", "SceneRotationAngle", "OutputImageSelection" }, new[]{ "SceneRotationAngle" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(BaseLine), BaseLine.Parser, new[]{ "Translation", "PlaneNormal", "PlaneDistance", "Labial", "Lingual" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(GingivaSurfaceParams), GingivaSurfaceParams.Parser, new[]{ "LowThickness", "HighThickness", "LongitudeResolution", "LatitudeResolution" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(GingivaInfo), GingivaInfo.Parser, new[]{ "UpperMeshKey", "UpperToothPartType", "LowerMeshKey", "LowerToothPartType" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(CreateRealisticRenderingResponse), CreateRealisticRenderingResponse.Parser, new[]{ "OutputImageKey", "SecondaryOutputImageKey" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(Rectangle), Rectangle.Parser, new[]{ "TopLeft", "BottomRight" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(LineInfo), LineInfo.Parser, new[]{ "UpperPositionY", "LowerPositionY" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(Controls), Controls.Parser, new[]{ "InterCanineLineInfo", "MidlineInfo", "InterSmileEdgesWidth" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(SupportLine), SupportLine.Parser, new[]{ "PositionY", "Angle" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(CreateSmileLinesRequest), CreateSmileLinesRequest.Parser, new[]{ "SmilePhotoImageKey" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(CreateSmileLinesResponse), CreateSmileLinesResponse.Parser, new[]{ "Eyes", "MidlineRotation", "InterCanineWidth", "LateralCentralRatio", "CanineLateralRatio", "WidthHeightCentralRatio", "WidgetCenter", "WidgetShift", "Controls", "SmileCurveHeight", "GingivaCurveHeight", "SupportLine", "FaceRectangle", "Version" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(QualityIssue), QualityIssue.Parser, new[]{ "Description", "IssueCode" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(CheckPictureRequest), CheckPictureRequest.Parser, new[]{ "SmilePhotoImageKey" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(CheckPictureResponse), CheckPictureResponse.Parser, new[]{ "QualityIssues" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(PullImageRequest), PullImageRequest.Parser, new[]{ "ImageKey" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(PullImageResponse), PullImageResponse.Parser, new[]{ "ImagePart", "FileName" }, null, null, null, null)
          }));
    }
    #endregion

  }
}

#endregion Designer generated code
