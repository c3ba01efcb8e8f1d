using pbr = global::Google.Protobuf.Reflection;

namespace Solveren.Rpc.Ai.Crowngeneration.V1 {

  /// <summary>
  /// Crowngeneration only exposes a final version (with or without DCA), the existence
  /// of these steps, besides being purely informational, is mainly for debugging reasons meaning
  /// they will not be exposed in the solveren API service and thus are only accessible by backend services
  /// that call this AI service.
  ///
  /// This allows clients to only cache the needed steps.
  /// </summary>
  public enum CrownGenerationStep {
    /// <summary>
    /// Final is 0, so a request that names no step gets the final crown; the other two are the
    /// intermediate steps the summary describes.
    /// </summary>
    [pbr::OriginalName("CROWN_GENERATION_STEP_FINAL")] Final = 0,
    [pbr::OriginalName("CROWN_GENERATION_STEP_MISSING_TOOTH_PREDICTION")] MissingToothPrediction = 1,
    [pbr::OriginalName("CROWN_GENERATION_STEP_FEATURE_LINE")] FeatureLine = 2,
  }

}
