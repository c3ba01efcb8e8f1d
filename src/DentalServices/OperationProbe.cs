/*
 * Asks a cloud backend which operations apply to a scene of teeth, and returns the available
 * operation ids as a set, or null when they cannot be determined. Candidate operations come from
 * the monitoring service's cached features. Only when that yields none does it call the web portal
 * status endpoint, whose entries pass through FilterAvailableOperations. The candidates and the
 * scene are posted as JSON, and entries marked Available become the result. Each outcome is
 * recorded as a session event with sendNow false.
 */
using System.Net.Http.Json;
using System.Text.Json;
using DentalConfig;
using DentalData.Config;

namespace DentalServices;

/// <summary>
/// Queries the cloud backend for the operations available for a scene.
/// </summary>
public class OperationProbe
{
	public record OperationInfo(string OperationId);

	public record AvailableOperationsRequest(IReadOnlyCollection<OperationInfo> Operations, SceneInfo Scene);


	public record SceneInfo(IReadOnlyCollection<ToothInfo> Teeth)
	{
		/// <summary>
		/// Record equality would compare the Teeth collection by reference, so this compares the
		/// teeth element by element and in order: the same teeth listed in a different order make
		/// the scenes unequal.
		/// </summary>
		public virtual bool Equals(SceneInfo? other)
		{
			return other is not null && Teeth.SequenceEqual(other.Teeth);
		}

		public override int GetHashCode()
		{
			// The hash adds each tooth in sequence order, matching Equals, so equal scenes hash
			// alike.
			HashCode hash = default;
			foreach (ToothInfo tooth in Teeth)
			{
				hash.Add(tooth);
			}
			return hash.ToHashCode();
		}
	}


	public record ToothInfo(
		int Fdi,
		string ReconstructionType,
		string ImplantType,
		bool HasMesialConnector,
		string ResidualDentitionType,
		DesignStatus DesignStatus,
		string VirtualToothExtractionType);

	public enum DesignStatus
	{
		None,
		DesignRequested,
		DesignAlreadyExists,
	}

	public record AvailableOperationsResponse(IReadOnlyCollection<OperationStatusInfo> Operations)
	{
		public static readonly AvailableOperationsResponse Empty = new(Array.Empty<OperationStatusInfo>());
	}

	public record OperationStatusInfo(string OperationId, OperationStatus Status);

	public enum OperationStatus
	{
		Unspecified, // 0
		Available,   // 1
		Unavailable, // 2
	}



	/// <summary>
	/// Returns the set of operations available for the given scene,
	/// or null if we cannot determine the set.
	/// </summary>
	public async Task<IReadOnlySet<OperationId>?> GetOperationsAvailableForScene(SceneInfo? sceneInfo, IMonitoringService? monitoringService, ServiceRequestReason requestReason, string useCaseId, CancellationToken cancellationToken)
	{
		OperationInfo[]? operationInfos = await CollectOperationInfos(monitoringService, requestReason, useCaseId, cancellationToken).ConfigureAwait(false);

		// Null means the portal lookup failed and an empty array means no candidates. In both
		// cases no backend request is made.
		if (operationInfos == null || operationInfos.Length == 0)
		{
			ErrorReporting.AddSessionEventForDentalCADRPC("GetOperationsAvailableForSceneFailed(NoOperationsForUserAtAll)", sendNow: false, useCaseId: useCaseId, requestReason: requestReason.Reason);
			return null;
		}

		HttpClient client = AuthenticationUtils.HttpClient;
		string url = ApplicationSettings.CloudBackendAddress + "/available-operations";
		// sceneInfo may be null and is serialized as given.
		AvailableOperationsRequest requestContent = new AvailableOperationsRequest(operationInfos, sceneInfo);
		HttpRequestMessage requestMessage = await AuthenticationUtils.CreateAuthenticationRequestMessage(HttpMethod.Post, url, useCaseId, requestReason).ConfigureAwait(false);
		requestMessage.Content = JsonContent.Create(requestContent);

		using HttpResponseMessage httpResponse = await client.SendAsync(requestMessage, cancellationToken).ConfigureAwait(false);

		// A failure status returns null instead of throwing. Exceptions from SendAsync itself,
		// such as cancellation, still propagate to the caller.
		if (!httpResponse.IsSuccessStatusCode)
		{
			ErrorReporting.AddSessionEventForDentalCADRPC($"GetOperationsAvailableForSceneFailed(HttpStatusCode={httpResponse.StatusCode})", sendNow: false, useCaseId: useCaseId, requestReason: requestReason.Reason);
			return null;
		}

		AvailableOperationsResponse? response = await httpResponse.Content.ReadFromJsonAsync<AvailableOperationsResponse>(cancellationToken).ConfigureAwait(false);

		if (response == null || response.Operations == null)
		{
			ErrorReporting.AddSessionEventForDentalCADRPC("GetOperationsAvailableForSceneFailed(EmptyOperationsContentFromJSON)", sendNow: false, useCaseId: useCaseId, requestReason: requestReason.Reason);
			return null;
		}

		// Only Available entries are kept, so Unspecified and Unavailable are both dropped.
		// Duplicate ids collapse in the hash set.
		var result = response.Operations
			.Where(o => o.Status == OperationStatus.Available)
			.Select(o => new OperationId(o.OperationId))
			.ToHashSet();

		// An empty set is still returned rather than null, so callers can tell "nothing available
		// for this scene" apart from "could not determine".
		if (result.Count == 0)
		{
			ErrorReporting.AddSessionEventForDentalCADRPC("GetOperationsAvailableForSceneFailed(NoOperationsForCurrentScene)", sendNow: false, useCaseId: useCaseId, requestReason: requestReason.Reason);
		}
		else
		{
			// Ids are ordered by Value so the logged list does not depend on hash set iteration
			// order.
			ErrorReporting.AddSessionEventForDentalCADRPC($"GetOperationsAvailableForSceneSucceeded(Count={result.Count}, Operations=\"{string.Join(',', result.OrderBy(x => x.Value))}\")", sendNow: false, useCaseId: useCaseId, requestReason: requestReason.Reason);
		}

		return result;
	}

	private static async Task<OperationInfo[]?> CollectOperationInfos(IMonitoringService? monitoringService, ServiceRequestReason requestReason, string useCaseId, CancellationToken cancellationToken)
	{
		OperationInfo[]? result = null;

		if (monitoringService != null)
		{
			result = monitoringService.GetCachedFeatures().AvailableOperations.Select(o => new OperationProbe.OperationInfo(o.Id.Value)).ToArray();
		}

		// An empty cached list counts the same as no monitoring service and falls through to the
		// web portal call.
		if (result != null && result.Length > 0)
		{
			return result;
		}

		ErrorReporting.AddSessionEventForDentalCADRPC($"GetOperationsAvailableForSceneProgress(Step=RetrievingUserAvailableFeatures)", sendNow: false, useCaseId: useCaseId, requestReason: requestReason.Reason);

		Exocad.WebPortalClient.Models.CloudOperationStatusResult webportalResult = await Exocad.WebPortalClient.WebPortalService.Current.CloudOperations.GetStatusAsync(cancellationToken).ConfigureAwait(false);
		if (!webportalResult.IsSuccess())
		{
			ErrorReporting.AddSessionEventForDentalCADRPC($"GetOperationsAvailableForSceneFailed(Step=RetrievingUserAvailableFeatures, HttpStatusCode={webportalResult.StatusCode})", sendNow: false, useCaseId: useCaseId, requestReason: requestReason.Reason);
			return null;
		}

		// Portal entries go through the same filtering that callers of FilterAvailableOperations
		// get.
		return FilterAvailableOperations(webportalResult.Operations).Select(o => new OperationProbe.OperationInfo(o.Id.Value)).ToArray();
	}

	/// <summary>
	/// This static predicate is shared by every caller of FilterAvailableOperations. When it is
	/// null, no operation is excluded by application.
	/// </summary>
	public static Func<OperationId, bool>? FilterAvailableOperationsByApplication { get; set; }

	public static IReadOnlyCollection<BackendFeatureOperation> FilterAvailableOperations(IEnumerable<Exocad.WebPortalClient.Models.CloudOperationInfo> operations)
	{
		// An operation survives only if it is allowed, its id resolves through OperationIds.Find,
		// the application predicate accepts it, and it passes the configured lists. A null
		// whitelist admits every id and a null blacklist blocks none. Both lists match on the id's
		// string Value, so an id present in both lists is excluded.
		return operations
			.Where(operationInfo => operationInfo.IsAllowed)
			.Select(operationInfo => new
			{
				operationId = OperationIds.Find(operationInfo.OperationId),
				operationInfo = operationInfo,
			})
			.Where(a => a.operationId.HasValue &&
						(FilterAvailableOperationsByApplication?.Invoke(a.operationId.Value) ?? true) &&
						(ApplicationSettings.CloudBackendListedServicesWhitelist == null || ApplicationSettings.CloudBackendListedServicesWhitelist.Any(allowedId => allowedId == a.operationId.Value.Value)) &&
						(ApplicationSettings.CloudBackendListedServicesBlacklist == null || !ApplicationSettings.CloudBackendListedServicesBlacklist.Any(disallowedId => disallowedId == a.operationId.Value.Value)))
			.Select(a => new BackendFeatureOperation(id: a.operationId!.Value, (a.operationInfo.IsHidden), a.operationInfo.ExpectedDuration))
			.ToArray();
	}
}
