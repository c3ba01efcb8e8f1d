namespace DentalServices;

/// <summary>
/// Only the CT-to-mesh alignment pull returns a single byte buffer and has no extract flag; the
/// other two return BlobPart lists. All three share one version rule: digit-only strings are read
/// as version numbers, so "12" is newer than "9". Passing no version or "latest" selects the
/// highest number.
/// </summary>
public interface IModelRepoService : IDentalService
{
	/// <summary>
	///     &gt;This function pulls a parameters blob from a model repo server
	/// </summary>
	/// <param name="modelName">The name of the model to pull. Examples:
	/// <list type="bullet">
	///     <item>
	///         <term>welnodor-midas</term>
	///     </item>
	///     <item>
	///         <term>alignmidas</term>
	///     </item>
	///     <item>
	///         <term>exocrown</term>
	///     </item>
	/// </list>
	/// </param>
	/// <param name="modelVersion">The model version. A model version can be any string, but strings that consist
	/// only of digits are interpreted as version numbers which are monotonic, i.e. newer model versions have higher
	/// version numbers, thus are preferred (if you don't specify a version at all, or "latest" you will get the
	/// highest numbered version)</param>
	/// <param name="extract">If true, the blob's .parts will each be a directory which contains the extracted .zip
	/// file. If false, .parts will contain a single blob which is the compressed file content of the .zip file</param>
	/// <returns></returns>
	Task<IReadOnlyList<BlobPart>> PullParametersBlob(string modelName, string modelVersion, bool extract);

	/// <summary>
	///     &gt;This function pulls parameters blob for ct to mesh registration from a model repo server
	/// </summary>
	/// <remarks>
	///     This version uses the ModelRepoClient directly, which works around some issues with the DentalServices HTTP
	///     proxy.
	/// </remarks>
	/// <param name="modelVersion">The model version. A model version can be any string, but strings that consist
	/// only of digits are interpreted as version numbers which are monotonic, i.e. newer model versions have higher
	/// version numbers, thus are preferred (if you don't specify a version at all, or "latest" you will get the
	/// highest numbered version)</param>
	/// <returns></returns>
	Task<ReadOnlyMemory<byte>> PullParametersBlobForCtToMeshAlignment(string modelVersion);

	/// <summary>
	///     &gt;This function pulls parameters blob for ct jawbone segmentation from a model repo server
	/// </summary>
	/// <remarks>
	///     This version uses the DentalServices-Host HTTP proxy
	/// </remarks>
	/// <param name="modelVersion">The model version. A model version can be any string, but strings that consist
	/// only of digits are interpreted as version numbers which are monotonic, i.e. newer model versions have higher
	/// version numbers, thus are preferred (if you don't specify a version at all, or "latest" you will get the
	/// highest numbered version)</param>
	/// <returns></returns>
	Task<IReadOnlyList<BlobPart>> PullParametersBlobForCtJawboneSegmentation(string modelVersion);
}
