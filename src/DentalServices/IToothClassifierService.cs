namespace DentalServices;

/// <summary>
/// ignoreCachedResults defaults to false, so callers get cached classifications unless they opt
/// out.
/// </summary>
public interface IToothClassifierService : IDentalService
{
	/// <summary>
	///     Executes a tooth classification
	/// </summary>
	/// <param name="meshes">The meshes to classify with the default classifier model</param>
	/// <param name="ignoreCachedResults">
	///     If true, ignore any cached results and execute the tooth classification again even if there are cached results
	/// </param>
	/// <returns>The probability belonging to that class for all teeth</returns>
	Task<double[]> ExecuteClassifier(IReadOnlyList<ToothPartMesh> meshes, bool ignoreCachedResults = false);
}
