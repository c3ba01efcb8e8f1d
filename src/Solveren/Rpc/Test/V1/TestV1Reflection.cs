/*
 * Builds the protobuf file descriptor that ties the TestRequest and TestResponse message types to
 * their serialized schema, and exposes it through a read-only property. The static constructor
 * decodes an embedded Base64 schema, then registers each CLR type with its parser and property
 * names, so descriptor-based reflection can find their fields.
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Solveren.Rpc.Test.V1 {
#region Messages
/// <summary>Holder for reflection information generated from solveren/rpc/test.v1.proto</summary>
public static class TestV1Reflection {

    #region Descriptor
    /// <summary>
    /// Set only by the static constructor; callers read it through Descriptor.
    /// </summary>
    private static pbr::FileDescriptor descriptor;

    /// <summary>File descriptor for solveren/rpc/test.v1.proto</summary>
    public static pbr::FileDescriptor Descriptor {
      get { return descriptor; }
    }

    /// <summary>
    /// The runtime runs this before the first access to Descriptor, so the getter sees an already
    /// built descriptor.
    /// </summary>
    static TestV1Reflection() {
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
            "ChVleG8vcnBjL3Rlc3QudjEucHJvdG8SD2V4by5ycGMudGVzdC52MSIfCgtU",
            "ZXN0UmVxdWVzdBIQCghxdWVzdGlvbhgBIAEoCSIeCgxUZXN0UmVzcG9uc2US",
            "DgoGYW5zd2VyGAEgASgJMqoBCgtUZXN0U2VydmljZRJHCghUZXN0Q2FsbBIc",
            "LmV4by5ycGMudGVzdC52MS5UZXN0UmVxdWVzdBodLmV4by5ycGMudGVzdC52",
            "MS5UZXN0UmVzcG9uc2USUgoRU3RyZWFtaW5nVGVzdENhbGwSHC5leG8ucnBj",
            "LnRlc3QudjEuVGVzdFJlcXVlc3QaHS5leG8ucnBjLnRlc3QudjEuVGVzdFJl",
            "c3BvbnNlMAFiBnByb3RvMw=="));
      // The empty array means the schema imports no other files; the entries map TestRequest to
      // its Question property and TestResponse to its Answer property.
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { },
          new pbr::GeneratedClrTypeInfo(null, null, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::Solveren.Rpc.Test.V1.TestRequest), global::Solveren.Rpc.Test.V1.TestRequest.Parser, new[]{ "Question" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Solveren.Rpc.Test.V1.TestResponse), global::Solveren.Rpc.Test.V1.TestResponse.Parser, new[]{ "Answer" }, null, null, null, null)
          }));
    }
    #endregion

  }
}

#endregion

#endregion Designer generated code
