/*
 * Looks up crown results from earlier cloud jobs for the same project and scan data, then either
 * stops there or starts a new crown calculation for the teeth that are still missing. One
 * `RunningTaskInformation` object carries the request's flags, jaw data, cancellation sources and
 * the shared result object `r`, and both phases read and write it. The lookup phase can rewrite
 * entries of the caller's `apiToothConfigs` list in place, swapping a prepared tooth for an
 * existing crown mesh. That list is then passed to the V2 `GenerateCrown` call, so the lookup must
 * finish before the calculation starts. The service version is chosen by `TaskAPIVersion`: version
 * 2 or higher sends all tooth configs in one call, and lower versions send only the primary tooth.
 */
using DentalBaseDotNet.Vector;
using DentalConfig;
using DentalConfig.Configs;
using DentalConfig.Extensions;
using DentalData;
using DentalData.Config;
using DentalData.SessionEvent;
using DentalGUIHelper;
using DentalServices.ViewModel;
using EnumerableExtensions;
using exocad.Core.Aware;
using exocad.Maintenance;
using exocadRpcAi.AutomaticMarginLine;
using SolverenForRpcAdapter.AutomaticMarginLine;
using Grpc.Net.Client;
using Ocsp;
using StringExtensions;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;
using Solveren.Rpc.Ai.Crowngeneration.V2;

namespace DentalServices
{
    public partial class CrownGeneration
    {
        /// <summary>
        /// Runs the optional existing-job lookup, then the calculation. It returns without
        /// calculating when the lookup alone satisfies the request. It throws
        /// `OperationCanceledException` on cancellation, or when `FindExistingJobResultsOnly`
        /// cannot be satisfied. It throws `ArgumentException` when a lookup is requested but
        /// disabled by settings or by an API version below 2. `apiToothConfigs` is modified in
        /// place.
        /// </summary>
        private static async Task AwaitedFindExistingJobsAndStartCalculationForTeethThatWereNotFoundAsyncExtracted(RunningTaskInformation information, List<CrownGenerationToothConfig> apiToothConfigs, string crownGenerationCaseLabels, string scanDataOriginalFilesHash)
        {
            // The lookup runs if either find flag is set. `FindExistingJobResultsOnly` means the
            // caller wants downloaded results and never a new calculation.
            // `FindExistingJobResultsAllowed` means found results are used first and anything left
            // is calculated.
            if (information.startCrownGenerationFlags.HasFlag(StartCrownGenerationFlags.FindExistingJobResultsOnly)
                || information.startCrownGenerationFlags.HasFlag(StartCrownGenerationFlags.FindExistingJobResultsAllowed))
            {
                // Both preconditions are checked before any logging or network call, so a rejected
                // request leaves no session events or usage statistics behind.
                if (!ApplicationSettings.CloudBackendCrownGenerationFindExistingJobResults)
                {
                    throw new ArgumentException("FindExistingJobResults not supported by setting CloudBackendCrownGenerationFindExistingJobResults");
                }

                if (information.TaskAPIVersion < 2)
                {
                    throw new ArgumentException("FindExistingJobResults not supported by TaskAPIVersion=" + information.TaskAPIVersion);
                }

                ErrorReporting.AddSessionEvent(
                    $"CrownGenerationFindExistingJobs(ToothNumbers={information.ToothNumbers}, StartTimeUtc={information.st.ToString(LogDateTimeFormat, System.Globalization.CultureInfo.InvariantCulture)}, FeatureFlags=\"{information.crownGenerationFeatureFlagString}\", CacheControl={information.cacheControl}, StartCrownGenerationFlags={information.startCrownGenerationFlags}, RequestReason={information.RequestReason?.ToSessionEventString()}, CaseLabels=\"{crownGenerationCaseLabels}\")");

                // The general usage counter is always logged, and one of the two branch counters
                // below is logged as well. This lets the statistics tell lookup-only requests
                // apart from lookup-then-calculate requests.
                SolverenAppInfo.StatisticsLogUsage("CrownGenerationFindExistingJobs");

                if (information.startCrownGenerationFlags.HasFlag(StartCrownGenerationFlags.FindExistingJobResultsOnly))
                {
                    SolverenAppInfo.StatisticsLogUsage("CrownGenerationFindExistingJobs.CalculationFindExistingJobResultsOnly");
                }
                else
                {
                    SolverenAppInfo.StatisticsLogUsage("CrownGenerationFindExistingJobs.CalculationFindExistingJobResultsOrCalculateNew");
                }

                // `Invoke` may return null, and the `?.ConfigureAwait(false)` keeps that null. So
                // `task` is a nullable configured awaitable, and it is awaited through `.Value`
                // once it is known to be non-null. The lookup is keyed by project GUID and the
                // combined upper/lower scan-data hash.
                var task = DentalService.Invoke<ICrownGenerationServiceV2, IReadOnlyCollection<CrownGenerationResult>>(
                            factory => factory.CreateCrownGenerationServiceV2(),
                            async service => await service.FindExistingJobResultsAndDownloadThem(information.jaw.ProjectGUID, information.jawScanCaseDataHashAlwaysUpperLower),
                            "FindExistingJobResultsAndDownloadThem", information.r.RequestReason, information.cancelToken)?.ConfigureAwait(false);

                // When no task could be created, only the `Allowed` flag throws here. A request
                // with only the `Only` flag falls through to the check after this block, which
                // turns it into an `OperationCanceledException`.
                if (task == null)
                {
                    ErrorReporting.AddSessionEvent(
                        $"CrownGenerationFindExistingJobsErrorCreatingTask(ToothNumbers={information.ToothNumbers}, StartTimeUtc={information.st.ToString(LogDateTimeFormat, System.Globalization.CultureInfo.InvariantCulture)}, FeatureFlags=\"{information.crownGenerationFeatureFlagString}\", CacheControl={information.cacheControl}, StartCrownGenerationFlags={information.startCrownGenerationFlags}, RequestReason={information.RequestReason?.ToSessionEventString()}, CaseLabels=\"{crownGenerationCaseLabels}\")");

                    if (information.startCrownGenerationFlags.HasFlag(StartCrownGenerationFlags.FindExistingJobResultsAllowed))
                    {
                        throw new Exception("Task generation for FindExistingJob failed");
                    }
                }
                else
                {
                    IReadOnlyCollection<CrownGenerationResult> jobResults;
                    {
                        // The downloading state and its case labels are set on the shared result
                        // object before the await, so they are visible for the whole wait. This
                        // flag is cleared further down only on the path that continues to a new
                        // calculation. The early returns for `FindExistingJobResultsOnly`, or when
                        // every tooth already has a result, do not clear it.
                        information.r.IsDownloadingExistingJobCrownsRightNow_CaseLabels = crownGenerationCaseLabels;
                        information.r.IsDownloadingExistingJobCrownsRightNow = true;

                        ErrorReporting.AddSessionEvent(
                            $"CrownGenerationFindExistingJobsWaitingForTask(ToothNumbers={information.ToothNumbers}, StartTimeUtc={information.st.ToString(LogDateTimeFormat, System.Globalization.CultureInfo.InvariantCulture)}, FeatureFlags=\"{information.crownGenerationFeatureFlagString}\", CacheControl={information.cacheControl}, StartCrownGenerationFlags={information.startCrownGenerationFlags}, RequestReason={information.RequestReason?.ToSessionEventString()}, CaseLabels=\"{crownGenerationCaseLabels}\")");

                        // A null service result becomes an empty array. This lets the code below
                        // use `Count`, `Any` and `Select` without null checks.
                        jobResults = await task.Value ?? Array.Empty<CrownGenerationResult>();
                    }

                    // Cancellation is checked after the possibly long download, against both the
                    // watchdog and the token. A cancelled request therefore never reaches the mesh
                    // substitution or the new calculation.
                    if (information.watchDog.CancellationPending || information.cancelToken.IsCancellationRequested)
                    {
                        throw new OperationCanceledException();
                    }

                    if (jobResults.IsNullOrEmpty())
                    {
                        SolverenAppInfo.StatisticsLogUsage("CrownGenerationFindExistingJobs.NoExistingJobs");

                        ErrorReporting.AddSessionEvent(
                                                    $"CrownGenerationFindExistingJobsFoundNoResults(ToothNumbers={information.ToothNumbers}, StartTimeUtc={information.st.ToString(LogDateTimeFormat, System.Globalization.CultureInfo.InvariantCulture)}, FeatureFlags=\"{information.crownGenerationFeatureFlagString}\", CacheControl={information.cacheControl}, StartCrownGenerationFlags={information.startCrownGenerationFlags}, RequestReason={information.RequestReason?.ToSessionEventString()}, CaseLabels=\"{crownGenerationCaseLabels}\")");

                        // With no results found, the `Only` mode has nothing to deliver and ends
                        // as cancelled. The `Allowed` mode continues and calculates every prepared
                        // tooth.
                        if (information.startCrownGenerationFlags.HasFlag(StartCrownGenerationFlags.FindExistingJobResultsOnly))
                        {
                            throw new OperationCanceledException("No existing crowns found for StartCrownGenerationFlags.FindExistingJobResultsOnly");
                        }
                    }
                    else
                    {
                        SolverenAppInfo.StatisticsLogUsage("CrownGenerationFindExistingJobs.FoundExistingJobs");
                        SolverenAppInfo.StatisticsLogUsage("CrownGenerationFindExistingJobs.CalculationFoundExistingJobs");

                        // Joins the distinct tooth ids that have results, purely for the log
                        // entry. For example, results for teeth 14, 14 and 16 give "14,16".
                        var toothNumbersInResult =
                            string.Join(",", jobResults.Select(x => x.MissingToothId).Distinct());
                        ErrorReporting.AddSessionEvent(
                            $"CrownGenerationFindExistingJobsFoundResults(ResultCount={jobResults.Count}, ToothNumbersOfResults={toothNumbersInResult}, ToothNumbers={information.ToothNumbers}, StartTimeUtc={information.st.ToString(LogDateTimeFormat, System.Globalization.CultureInfo.InvariantCulture)}, FeatureFlags=\"{information.crownGenerationFeatureFlagString}\", CacheControl={information.cacheControl}, StartCrownGenerationFlags={information.startCrownGenerationFlags}, RequestReason={information.RequestReason?.ToSessionEventString()}, CaseLabels=\"{crownGenerationCaseLabels}\")");
                    }

                    // In `Only` mode this path ends here once at least one result was found. The
                    // downloaded results are whatever the service call delivered, and no
                    // calculation is started.
                    if (information.startCrownGenerationFlags.HasFlag(StartCrownGenerationFlags.FindExistingJobResultsOnly))
                    {
                        ErrorReporting.AddSessionEvent(
                            $"CrownGenerationFindExistingJobResultsOnlyEnded(ResultCount={jobResults.Count}, ToothNumbers={information.ToothNumbers}, StartTimeUtc={information.st.ToString(LogDateTimeFormat, System.Globalization.CultureInfo.InvariantCulture)}, FeatureFlags=\"{information.crownGenerationFeatureFlagString}\", CacheControl={information.cacheControl}, StartCrownGenerationFlags={information.startCrownGenerationFlags}, RequestReason={information.RequestReason?.ToSessionEventString()}, CaseLabels=\"{crownGenerationCaseLabels}\")");
                        return;
                    }

                    {
                        // A tooth is still pending if its config is `Prepared` and no job result
                        // carries its FDI number. For example, with prepared teeth 14, 15 and 16
                        // and results for 14 and 16, only 15 stays pending. If nothing is pending,
                        // the calculation is skipped entirely.
                        var notYetDownloadedToothConfigs = apiToothConfigs.Where(atc =>
                                                        atc.MissingToothType == MissingToothType.Prepared
                                                        && !jobResults.Any(jr => jr.MissingToothId == atc.MissingToothFdiNo)).
                                                ToList();

                        if (!notYetDownloadedToothConfigs.Any())
                        {
                            ErrorReporting.AddSessionEvent(
                                $"CrownGenerationFindExistingJobResultsStoppedCalculationBecauseAllRequestedCrownsHadResult(ResultCount={jobResults.Count}, ToothNumbers={information.ToothNumbers}, StartTimeUtc={information.st.ToString(LogDateTimeFormat, System.Globalization.CultureInfo.InvariantCulture)}, FeatureFlags=\"{information.crownGenerationFeatureFlagString}\", CacheControl={information.cacheControl}, StartCrownGenerationFlags={information.startCrownGenerationFlags}, RequestReason={information.RequestReason?.ToSessionEventString()}, CaseLabels=\"{crownGenerationCaseLabels}\")");
                            return;
                        }
                    }

                    // For every downloaded result with a non-empty output mesh, this loop tries to
                    // replace the matching prepared config with an existing-crown config. The
                    // replacement uses the tooth's current design mesh, so the later calculation
                    // works from that restoration.
                    foreach (var jr in jobResults)
                    {
                        // The property pattern needs `OutputMesh` to be non-null and to have at
                        // least one triangle. Results without geometry are skipped.
                        if (jr.OutputMesh is { TriangleCount: > 0 })
                        {
                            // The result's tooth id is mapped back to the tooth object of this
                            // task. The substitution happens only if that tooth is part of this
                            // calculation and has per-tooth state in `r.TeethInformation`.
                            var t = information.teethToCalculateInOneTask.Where(to => to.ToothNumber == jr.MissingToothId).FirstOrDefault();
                            if (t != null && information.r.TeethInformation.ContainsKey(t))
                            {
                                var rTooth = information.r.TeethInformation[t];

                                // Uses an index loop rather than `foreach` because matching
                                // entries are replaced in the list by position.
                                for (var id = 0; id < apiToothConfigs.Count; id++)
                                {
                                    var cast = apiToothConfigs[id];
                                    // The check for a null `existingCrownDesignMeshCopy` makes the
                                    // substitution happen at most once per tooth. After the first
                                    // match sets the copy, later configs with the same FDI number
                                    // are left unchanged.
                                    if (cast.MissingToothFdiNo == jr.MissingToothId &&
                                         cast.MissingToothType == MissingToothType.Prepared
                                        && rTooth.existingCrownDesignMeshCopy == null)
                                    {
                                        // Picks the mesh to use as the existing crown, trying the
                                        // tooth parts in a fixed order. The order is: the
                                        // predefined antagonist, then the predefined stump, then
                                        // the first anatomic part that belongs to exactly one
                                        // tooth, then the original antagonist part. The first
                                        // non-null candidate wins, even if it has no triangles, in
                                        // which case the check below skips the tooth.
                                        var toothPartType = t[ToothPartType.PREDEFINED_Antagonist]
                                            ?? t[ToothPartType.PREDEFINED_Stump]
                                            ?? t.GetPartsOfTypes(ToothPartTypeCollection.AnatomicParts).Where(tp => tp.Teeth.Count == 1).FirstOrDefault()
                                            ?? t[ToothPartType.ORIGINAL_AntagonistForExocad];

                                        if (toothPartType != null && toothPartType.TriangleCount > 0)
                                        {
                                            // The part is copied into the scan-data coordinate
                                            // system with the task's transform, so it lines up
                                            // with the jaw meshes sent to the service.
                                            var toothPartCopy =
                                                CreateToothPartCopyInScanDataCoordinateSystem(toothPartType, information.matrixfromScanDataToApplyForOtherParts);

                                            if (toothPartCopy != null)
                                            {
                                                // The copy is registered with the shared result
                                                // object for disposal, which makes `r` responsible
                                                // for cleaning it up.
                                                information.r.TemporaryMeshCopyRegisterForDispose(toothPartCopy);
                                                rTooth.existingCrownDesignMeshCopy = ToothPartMesh.FromToothPart(toothPartCopy);
                                                // Records the source part type as a string next to
                                                // the mesh, for later reference to where the
                                                // existing crown came from.
                                                rTooth.existingCrownDesignMeshCopyPartTypeString = toothPartType.PartType.ToString();

                                                // Force the job to use the existing restoration
                                                apiToothConfigs[id] = cast with
                                                {
                                                    MissingToothType = MissingToothType.ExistingCrown,
                                                    PreExistingCrown = rTooth.existingCrownDesignMeshCopy
                                                };
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }

                    {
                        // The pending set is computed again after the substitution loop, and the
                        // request stops here if every requested prepared tooth already has a
                        // result. Otherwise it logs which teeth are still pending and continues.
                        var notYetDownloadedToothConfigs = apiToothConfigs.Where(atc =>
                                                        atc.MissingToothType == MissingToothType.Prepared
                                                        && !jobResults.Any(jr => jr.MissingToothId == atc.MissingToothFdiNo)).
                                                ToList();

                        if (!notYetDownloadedToothConfigs.Any())
                        {
                            ErrorReporting.AddSessionEvent(
                                $"CrownGenerationFindExistingJobResultsStoppedCalculationBecauseAllRequestedCrownsHadResult(ResultCount={jobResults.Count}, ToothNumbers={information.ToothNumbers}, StartTimeUtc={information.st.ToString(LogDateTimeFormat, System.Globalization.CultureInfo.InvariantCulture)}, FeatureFlags=\"{information.crownGenerationFeatureFlagString}\", CacheControl={information.cacheControl}, StartCrownGenerationFlags={information.startCrownGenerationFlags}, RequestReason={information.RequestReason?.ToSessionEventString()}, CaseLabels=\"{crownGenerationCaseLabels}\")");
                            return;
                        }

                        {
                            // Lists the distinct FDI numbers still pending for the log entry. In
                            // the earlier example this is "15".
                            var toothNumbersNotYetDownloaded = string.Join(",", notYetDownloadedToothConfigs.Select(x => x.MissingToothFdiNo).Distinct());
                            ErrorReporting.AddSessionEvent(
                                $"CrownGenerationFindExistingJobResultsContinueCalculationForPendingTeeth(ResultCount={jobResults.Count}, ToothNumbers={information.ToothNumbers}, ToothNumbersPending={toothNumbersNotYetDownloaded}, StartTimeUtc={information.st.ToString(LogDateTimeFormat, System.Globalization.CultureInfo.InvariantCulture)}, FeatureFlags=\"{information.crownGenerationFeatureFlagString}\", CacheControl={information.cacheControl}, StartCrownGenerationFlags={information.startCrownGenerationFlags}, RequestReason={information.RequestReason?.ToSessionEventString()}, CaseLabels=\"{crownGenerationCaseLabels}\")");
                        }
                    }

                    // The downloading state is cleared only here, just before continuing to the
                    // new calculation.
                    information.r.IsDownloadingExistingJobCrownsRightNow = false;
                    
                    // ensure that for continue new calculation the UI for 'completed teeth' is showing up
                    if (ApplicationSettings.CloudBackendCrownGenerationShowProgressAsNotifications)
                    {
                        // The notification tag includes the request reason's GUID. Repeated
                        // updates for the same request replace one notification instead of
                        // stacking new ones. The tooth list shown is the same pending filter as
                        // above.
                        SolverenNotification.ShowOrConsolidate(
                            ConfigBase.Translation.StringFormat("DentalServices.CrownGeneration.StartingForToothRemainingAfterDownload", ToothList.ToothNumbersForDisplay(apiToothConfigs.Where(
                                atc =>
                                    atc.MissingToothType == MissingToothType.Prepared
                                    && !jobResults.Any(jr => jr.MissingToothId == atc.MissingToothFdiNo)).Select(x => x.MissingToothFdiNo).Distinct())),
                            ConfigBase.Translation["DentalServices.CrownGeneration.Title"],
                            "DentalServices.CrownGeneration.StartingForTooth",
                            "DentalServices.CrownGeneration.StartingForToothRemainingAfterDownload.ForRequestReasonGuid." + information.RequestReason?.GuidString,
                            SolverenNotification.ConsolidationMode.UpdateExistingNotificationByTag,
                            null); // no buttons, notification is easier for hiding
                    }
                }
            }

            // Requests that reach this point with `FindExistingJobResultsOnly` set did not get a
            // lookup task. Every other `Only` path has already returned or thrown. They end as
            // cancelled instead of starting a calculation.
            if (information.startCrownGenerationFlags.HasFlag(StartCrownGenerationFlags.FindExistingJobResultsOnly))
            {
                throw new OperationCanceledException("No existing crowns found for StartCrownGenerationFlags.FindExistingJobResultsOnly");
            }

            // Version 2 sends every tooth config, including any substituted existing crowns, in
            // one multi-crown call. Lower versions use the single-tooth V1 service with the
            // primary tooth's meshes.
            if (information.TaskAPIVersion >= 2)
            {
                // Case labels stay null unless registering new calculations is enabled. When they
                // are null, the V2 call receives no labels for this calculation.
                CrownGenerationCaseLabels crownGenerationCaseLabelsToStore = null;

                if (ApplicationSettings.CloudBackendCrownGenerationFindExistingJobResultsRegisterNewCalculation)
                {
                    crownGenerationCaseLabelsToStore = new CrownGenerationCaseLabels
                    {
                        PatientGuid = information.jaw.PatientIdForCloudDesignBackend,
                        ProjectGuid = information.jaw.ProjectGUID,
                        ProjectName = information.jaw.ProjectName,
                        OrderId = information.jaw.ImportedOrderId,
                        ScanDataOriginalFilesHash = scanDataOriginalFilesHash
                    };
                }

                ErrorReporting.AddSessionEvent(
                    $"CrownGenerationAsyncCreatingTaskForServiceV2GenerateMultiCrown(ToothNumbers={information.ToothNumbers}, StartTimeUtc={information.st.ToString(LogDateTimeFormat, System.Globalization.CultureInfo.InvariantCulture)}, UpperJaw=\"{information.jawScanUpper?.Name}\", LowerJaw=\"{information.jawScanLower?.Name}\", {information.configSetsDebugString}, RequestReason={information.RequestReason?.ToSessionEventString()}, EstimatedOperationDuration={information.estimatedDurationOfOperationWithoutUploadDownload}s, APIVersion={information.TaskAPIVersion}, CaseLabels=\"{crownGenerationCaseLabels}\")");

                // Maps the numeric export setting to a behaviour. Zero or less gives `Disabled`,
                // exactly 1 gives `WithoutUserNotification`, and any value of 2 or more gives
                // `Enabled`. For example, a setting of 3 selects `Enabled`.
                var exportBehavior = CrownGenerationExportBehavior.Disabled;

                if (DentalData.Config.ApplicationSettings.CloudBackendCrownGenerationExportToWeb > 0)
                {
                    if (DentalData.Config.ApplicationSettings.CloudBackendCrownGenerationExportToWeb == 1)
                    {
                        exportBehavior = CrownGenerationExportBehavior.WithoutUserNotification;
                    }
                    else
                    {
                        exportBehavior = CrownGenerationExportBehavior.Enabled;
                    }
                }

                // The V2 call receives the shared jaw meshes from `r` and the possibly rewritten
                // `apiToothConfigs`. It also receives the task's status, result, progress and
                // change callbacks, so its results reach the caller through these callbacks rather
                // than through a return value.
                var taskV2 = DentalService.Invoke<ICrownGenerationServiceV2>(
                    factory => factory.CreateCrownGenerationServiceV2(),
                    service => service.GenerateCrown(exportBehavior, information.r.toothPartMeshLowerJaw,
                    information.r.toothPartMeshUpperJaw, information.metaData, information.configSets,
                    apiToothConfigs, information.cacheControl, information.creditUsageDisabled, DentalData.Config.ApplicationSettings.CloudBackendCrownGenerationMockModeForTesting, information.watchDog,
                    information.SetStatusText, information.SetResult,
                    information.progress,
                    x =>
                    {
                        // In the multi-tooth call, service errors are recorded against
                        // `toothNumberToUseForDesignAreaDefinition`, or against
                        // `Tooth.InvalidToothNumber` when that is null. They are not recorded per
                        // individual tooth.
                        information.r.ComputingErrorsPerTooth.Add((information.toothNumberToUseForDesignAreaDefinition == null ? Tooth.InvalidToothNumber : information.toothNumberToUseForDesignAreaDefinition.Value, DentalService.ExtractProblemDetails(x)));
                        return Task.CompletedTask;
                    }, information.onChange, crownGenerationCaseLabelsToStore), "GenerateCrown", information.RequestReason, information.cancelToken)?.ConfigureAwait(false);

                // A null from `Invoke` means no task could be created. Unlike the lookup phase,
                // this always throws.
                if (taskV2 == null)
                    throw new Exception("Task generation failed");

                // Awaiting the configured task lets service exceptions propagate to the caller of
                // this method.
                await taskV2.Value;
            }
            else
            {
                ErrorReporting.AddSessionEvent(
                    $"CrownGenerationAsyncCreatingTaskForServiceV1(ToothNumbers={information.ToothNumbers}, StartTimeUtc={information.st.ToString(LogDateTimeFormat, System.Globalization.CultureInfo.InvariantCulture)}, UpperJaw=\"{information.jawScanUpper?.Name}\", LowerJaw=\"{information.jawScanLower?.Name}\", {information.configSetsDebugString}, RequestReason={information.RequestReason?.ToSessionEventString()}, EstimatedOperationDuration={information.estimatedDurationOfOperationWithoutUploadDownload}s, APIVersion={information.TaskAPIVersion}, CaseLabels=\"{crownGenerationCaseLabels}\")");

                // The V1 path handles only the primary tooth. Its preparation, crown-bottom,
                // minimum-thickness meshes and margin line come from that tooth's entry in
                // `r.TeethInformation`.
                var rTooth = information.r.TeethInformation[information.primaryTooth];

                var taskV1 = DentalService.Invoke<ICrownGenerationService>(
                    factory => factory.CreateCrownGenerationServiceV1(),
                    service =>
                        service.GenerateCrown(information.r.toothPartMeshLowerJaw,
                            information.r.toothPartMeshUpperJaw, rTooth.ToothNumber, information.metaData, information.configSets,
                            rTooth.preparationMeshCopy, rTooth.crownBottomMeshCopy, rTooth.minimumThicknessMeshCopy,
                            rTooth.marginLineImportedOrUserDefined, rTooth.RecoTypeString, rTooth.ImplantTypeString,
                            information.cacheControl, DentalData.Config.ApplicationSettings.CloudBackendCrownGenerationMockModeForTesting, information.watchDog, information.SetStatusText, information.SetResult,
                            information.progress,
                            x =>
                            {
                                // V1 errors are recorded against the primary tooth, since this
                                // call covers only that tooth.
                                information.r.ComputingErrorsPerTooth.Add((information.primaryTooth,
                                    DentalService.ExtractProblemDetails(x)));
                                return Task.CompletedTask;
                            }), "GenerateCrown", information.RequestReason, information.cancelToken)?.ConfigureAwait(false);

                // As in the V2 branch, failing to create the task is turned into an exception
                // instead of being silently skipped.
                if (taskV1 == null)
                {
                    throw new Exception("Task generation failed");
                }

                await taskV1.Value;
            }
        }
    }
}
