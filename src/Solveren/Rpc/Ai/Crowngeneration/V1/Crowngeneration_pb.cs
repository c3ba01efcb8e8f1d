#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Solveren.Rpc.Ai.Crowngeneration.V1 {

  #region Enums
  /// <summary>
  /// Exomidas is 0, so it is the value read when the field is unset.
  /// </summary>
  public enum SegmentationMode {
    /// <summary>
    /// Exomidas
    /// </summary>
    [pbr::OriginalName("SEGMENTATION_MODE_EXOMIDAS")] Exomidas = 0,
    /// <summary>
    /// Alignmidas
    /// </summary>
    [pbr::OriginalName("SEGMENTATION_MODE_ALIGNMIDAS")] Alignmidas = 1,
  }

  /// <summary>
  /// Controls the caching behavior.
  /// </summary>
  public enum CacheControl {
    /// <summary>
    /// Zero value, so full caching is the default.
    /// </summary>
    [pbr::OriginalName("CACHE_CONTROL_FULL_CACHING")] FullCaching = 0,
    [pbr::OriginalName("CACHE_CONTROL_SEGMENTATION_ONLY")] SegmentationOnly = 1,
    [pbr::OriginalName("CACHE_CONTROL_DISABLE")] Disable = 2,
  }

  /// <summary>
  /// Controls the mocking behavior.
  /// </summary>
  public enum MockMode {
    /// <summary>
    /// Zero value, so Default applies when the field is unset.
    /// </summary>
    [pbr::OriginalName("MOCK_MODE_DEFAULT")] Default = 0,
    [pbr::OriginalName("MOCK_MODE_ENABLED")] Enabled = 1,
  }

  #endregion

}

#endregion Designer generated code
