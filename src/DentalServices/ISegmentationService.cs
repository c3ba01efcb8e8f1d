using Solveren.Rpc.Segmentation.V1;

namespace DentalServices;

/// <summary>
/// Each jaw goes with its own extraction parameters, upper with upper and lower with lower;
/// swapping them applies one jaw's parameters to the other. Whether the result's ToothParts holds
/// meshes depends on outputType: with AlfAndLowResMeshes it is empty, and the meshes sit next to
/// the .alf file instead.
/// </summary>
public interface ISegmentationService : IDentalService
{
	/// <summary>
	///     Executes a segmentation alignment
	/// </summary>
	/// <param name="inputMeshUpper">The upper jaw scan to segment</param>
	/// <param name="inputMeshLower">The lower jaw scan to segment</param>
	/// <param name="extractionParametersUpper">The parameters to use when extracting teeth from the upper jaw</param>
	/// <param name="extractionParametersLower">The parameters to use when extracting teeth from the lower jaw</param>
	/// <param name="method">The segmentation method to use</param>
	/// <param name="outputType">
	///     The output type the segmentation result should have:
	///     Alf: An .alf file that references the meshes in toothMeshes directory next to the .alf file
	///     Meshes: individual meshes, but no alf file
	///     LowResMeshes: Low-resolution individual meshes, but no alf file
	///     AlfAndLowResMeshes: Both the .alf file and the low-res meshes, with .alf references to the directory.
	///     ToothParts is empty in the results since the directory of the .alf file has the meshes.
	///     Low res meshes are less than 2% the size of full-resolution meshes.
	///     If you request low res meshes it's recommended to have enough processors and RAM in the backend
	///     to execute the segmentation pipeline at once.
	///     AlfAndMeshes: Both the .alf and the individual meshes.
	///     ToothParts contains individual meshes and the .alf file references them
	/// </param>
	/// <param name="ignoreCachedResults">
	///     If true, ignore any cached results and execute the segmentation pipeline
	///     again even if there are cached results
	/// </param>
	/// <returns></returns>
	Task<SegmentationResult> ExecuteSegmentationAsync(
			ToothPartMesh inputMeshUpper,
			ToothPartMesh inputMeshLower,
			MidasToothExtractionParameters extractionParametersUpper,
			MidasToothExtractionParameters extractionParametersLower,
			SegmentationMethod method,
			SegmentationOutputType outputType,
			bool ignoreCachedResults
	);
}
