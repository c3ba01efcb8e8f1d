using pbr = global::Google.Protobuf.Reflection;

namespace Solveren.Rpc.Ai.Alignmidassegmentation.V1 {

  /// <summary>
  /// CacheControl defines whether the server may use cached results.
  /// </summary>
  public enum CacheControl {
    /// <summary>
    /// Default is 0, so a message that never sets this field allows cached results; only Disable
    /// turns caching off. This CacheControl is separate from the one in
    /// Solveren.Rpc.Ai.Crowngeneration.Common, where 1 is SegmentationOnly and Disable is 2.
    /// Converting between the two by numeric cast would turn Disable here into SegmentationOnly
    /// there.
    /// </summary>
    [pbr::OriginalName("CACHE_CONTROL_DEFAULT")] Default = 0,
    [pbr::OriginalName("CACHE_CONTROL_DISABLE")] Disable = 1,
  }

  /// <summary>
  /// SegmentationOutputMode defines how the output of the segmentation should look like.
  /// </summary>
  public enum SegmentationOutputMode {
    /// <summary>
    /// Asks the server to provide artifacts in the .ALF format (see "SingleBiteFileFormat" enum later in this file)
    /// </summary>
    [pbr::OriginalName("SEGMENTATION_OUTPUT_MODE_ALF")] Alf = 0,
    /// <summary>
    /// Asks the server to provide artifacts in the .STL format
    /// </summary>
    [pbr::OriginalName("SEGMENTATION_OUTPUT_MODE_MESHES")] Meshes = 1,
    /// <summary>
    /// Asks the server to provide artifacts in the .ALF + .STL format
    /// </summary>
    [pbr::OriginalName("SEGMENTATION_OUTPUT_MODE_ALF_AND_MESHES")] AlfAndMeshes = 2,
    /// <summary>
    /// Asks the server to provide artifacts in the low-res .STL, low-res .PLY format.
    /// Results do not include artifacts in the .ALF, high-resolution .STL format.
    /// </summary>
    [pbr::OriginalName("SEGMENTATION_OUTPUT_MODE_LOW_RES_MESHES")] LowResMeshes = 3,
    /// <summary>
    /// Asks the server to provide artifacts in the low-res .STL, low-res .PLY format, and .ALF format.
    /// Results do not include artifacts in the high-resolution .STL format.
    /// </summary>
    [pbr::OriginalName("SEGMENTATION_OUTPUT_MODE_ALF_AND_LOW_RES_MESHES")] AlfAndLowResMeshes = 4,
  }

  /// <summary>
  /// SingleBiteFileFormat enumerates legacy lower-level file formats.
  /// If the client prefers a legacy lower-level file format, the responding server is told in the requests about the targeted file format.
  /// Servers need to cache segmentation results as-of-when the artifacts were served, naturally.
  /// However, the newly optional use of SegmentationOutputMode forced the server's final response to *not* include a fully populated SegmentationResult artifact last.
  /// For that reason we need to answer now explicitly in which format a Single Bite was stored in the server's cache.
  /// </summary>
  public enum SingleBiteFileFormat {
    /// <summary>
    /// Unknown is 0, so a cached result whose format was never set reads as Unknown rather than Adf
    /// or Alf. Callers have to handle it as its own case.
    /// </summary>
    [pbr::OriginalName("SINGLE_BITE_FILE_FORMAT_UNKNOWN")] Unknown = 0,
    [pbr::OriginalName("SINGLE_BITE_FILE_FORMAT_ADF")] Adf = 1,
    [pbr::OriginalName("SINGLE_BITE_FILE_FORMAT_ALF")] Alf = 2,
  }

  /// <summary>
  /// TeethSearchType defines how teeth should be searched in the input jaw scans.
  /// </summary>
  public enum TeethSearchType {
    /// <summary>
    /// Let the server decide what strategy to use.
    /// </summary>
    [pbr::OriginalName("TEETH_SEARCH_TYPE_DEFAULT")] Default = 0,
    /// <summary>
    /// Executes some teeth classification on a per tooth level to decide
    /// if the segmentation should search molars or front teeth.
    /// </summary>
    [pbr::OriginalName("TEETH_SEARCH_TYPE_AUTO_JAW_CHAR")] AutoJawChar = 1,
    /// <summary>
    /// Executes the segmentation as a fallback again, based on the previously
    /// computed crowns for that jaw, if the default mode did not find sufficient
    /// real teeth. (Missing teeth are filled with crowns based on other teeth by the
    /// crown generation service.)
    /// </summary>
    [pbr::OriginalName("TEETH_SEARCH_TYPE_MATCHING_TO_PREDICTED_CROWNS")] MatchingToPredictedCrowns = 2,
  }

}
