/*
 * Extends the crown generation service with two ways of getting crowns. One call runs a
 * multi-crown generation and delivers its outcome through callbacks. The other way creates a job
 * and then checks its status by ID. Further calls look up results of earlier jobs, either as
 * numbers with a status or as downloaded results, and send feedback on a past request.
 */
using DentalBaseDotNet;

using Solveren.Rpc.Ai.Crowngeneration.Common;
using Solveren.Rpc.Ai.Crowngeneration.V2;

namespace DentalServices;

public interface ICrownGenerationServiceV2 : ICrownGenerationService
{
	/// <summary>
	/// Returns a plain Task, and results, progress and failure or cancellation arrive only through
	/// the callbacks. If exportBehavior is omitted, it defaults to Disabled.
	/// </summary>
	Task GenerateMultiCrown(
		ToothPartMesh lowerJawMesh,
		ToothPartMesh upperJawMesh,
		CacheControl cacheControl,
		bool mockMode,
		IReadOnlyCollection<CrownGenerationToothConfig> toothConfigs,
		AsyncOperationWatchDog watchDog,
		Action<string> callerGetYourUseCaseId,
		Func<CrownGenerationResult, Task> resultCallback,
		Action<Tuple<int, CrownGenerationProgress, TimeSpan>> progressCallback,
		Func<Exception, Task> endedWithErrorOrCancelCallback,
		PatientId? caseId,
		IReadOnlyCollection<CrownGenerationFeatureFlag> crownGenerationFeatureFlags,
		CrownGenerationCaseLabels caseLabels,
		CrownGenerationExportBehavior exportBehavior = CrownGenerationExportBehavior.Disabled
	);

	/// <summary>
	/// Names the earlier request by its ID string and passes both jaw meshes again along with
	/// per-tooth feedback.
	/// </summary>
	Task ReportMultiCrownGenerationFeedback(
		string crownGenerationRequestId,
		ToothPartMesh lowerJawMesh,
		ToothPartMesh upperJawMesh,
		IReadOnlyCollection<CrownGenerationToothFeedback> feedbacks,
		string originalUseCaseId,
		string originalRequestReason,
		string additionalFeedback
	);

	/// <summary>
	/// Takes the same inputs as GenerateMultiCrown but no mock flag, watchdog or callbacks, and
	/// returns a string.
	/// </summary>
	Task<string> CreateJob(
		ToothPartMesh lowerJawMesh,
		ToothPartMesh upperJawMesh,
		CacheControl cacheControl,
		IReadOnlyCollection<CrownGenerationToothConfig> toothConfigs,
		PatientId? caseId,
		IReadOnlyCollection<CrownGenerationFeatureFlag> crownGenerationFeatureFlags,
		CrownGenerationCaseLabels caseLabels
	);

	Task<CrownGenerationJobStatusResult> GetJobStatus(string jobId);

	/// <summary>
	/// Returns a collection of ints paired with a nullable job status, and takes no meshes or
	/// callbacks. Results listed in the ignore collection are passed in to be excluded.
	/// </summary>
	Task<Tuple<IReadOnlyCollection<int>, CrownGenerationJobStatus?>> FindExistingJobResultsToothNumberOnly(
		CrownGenerationCaseLabels caseLabels,
		IReadOnlyCollection<CrownGenerationToothConfig> toothConfigs,
		IReadOnlyCollection<CrownGenerationAlreadyDownloadedCrown> ignoreTheseResultsBecauseTheyWereAlreadyDownloaded
	);

	/// <summary>
	/// Takes the same labels, configs and ignore list as the lookup above, plus jaws, watchdog and
	/// callbacks. Here the jaws come upper first, then lower, which is the reverse of the other
	/// methods.
	/// </summary>
	Task<IReadOnlyCollection<CrownGenerationResult>> FindExistingJobResultsAndDownloadThem(
		CrownGenerationCaseLabels caseLabels,
		ToothPartMesh upperJaw,
		ToothPartMesh lowerJaw,
		IReadOnlyCollection<CrownGenerationToothConfig> toothConfigs,
		IReadOnlyCollection<CrownGenerationAlreadyDownloadedCrown> ignoreTheseResultsBecauseTheyWereAlreadyDownloaded,
		AsyncOperationWatchDog watchDog,
		Action<string> callerGetYourUseCaseId,
		Func<CrownGenerationResult, Task> resultCallback,
		Action<Tuple<int, CrownGenerationProgress, TimeSpan>> progressCallback,
		Func<Exception, Task> endedWithErrorOrCancelCallback,
		PatientId? caseId
	);
}
