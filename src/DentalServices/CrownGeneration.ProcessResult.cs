/*
 * Processes one crown generation result, or the failure or end of a crown generation task, for a
 * running task `r`. It first checks and derives the timing, tooth and config values and the
 * session event text. Then, holding an async lock, it confirms that `r` is still enqueued. After
 * that the outcome takes one of several paths: service not available, cancelled, failed with an
 * exception, or carrying a result. A result may bring a margin line and a crown mesh, which become
 * tooth parts tagged with provenance mesh data. A final mesh is placed as a tooth model, pontic or
 * alternative and recorded in the per-tooth and service-wide lists. An intermediate mesh is kept
 * per config id. The `finally` block marks the calculation ended, raises
 * `OnCalculationEndedEvent`, and disposes or closes a final task.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using DentalBaseDotNet;
using DentalConfig;
using DentalData;
using EnumerableExtensions;

namespace DentalServices
{
    public partial class CrownGeneration
    {
        /// <summary>
        /// Returns false when the result is ignored, the service is not available, the task is
        /// cancelled, the intermediate shape is discarded, or no mesh or an empty mesh arrives. It
        /// returns true for an accepted result, for a feature-line step without a mesh, and for a
        /// forced final call after every tooth has a final result. The branch that only reports an
        /// exception also reaches the closing `return true`. `res` may be null; the call then
        /// carries only an exception or the end of the task.
        /// </summary>
        private async Task<bool> LockProcessCrownGenerationResult(CrownGenerationResult? res, RunningTaskInformation r, Exception? failedWithThisException, bool? isFinalTaskForced, CrownGenerationStep? step)
        {
            // A non-null result must name its tooth, because every later per-tooth lookup is keyed
            // by `MissingToothId`.
            if (res != null && res.MissingToothId == null)
            {
                throw new ArgumentException("res.MissingToothId doesnt have a value!");
            }
            // The check above guarantees that `MissingToothId` has a value whenever `res` is not
            // null. The `0` default is therefore never used for a real result, and a null `res`
            // leaves both `toothInformation` and `t` null.
            var toothInformation = res == null ? null : r.GetRunningTaskToothInformationForTooth(res.MissingToothId.GetValueOrDefault(0));
            var t = toothInformation?.Tooth;
            // A result for a tooth that the running task does not know is rejected before any
            // state is touched.
            if (res != null && t == null)
            {
                throw new Exception("t is null!");
            }

            // The times are logged and stored on the created parts. By default they cover the span
            // from the task's start until now.
            var startTime = r.StartTime;
            var endTime = DateTime.UtcNow;
            // If the request time is set and earlier than the task start, both times collapse to
            // it. Example: task start 10:00 UTC and request 09:00 UTC gives start = end = 09:00. A
            // request at 10:30 leaves start at 10:00 and end at now. `DateTimeOffset.MinValue`
            // counts as unset.
            if (res != null && res.RequestDateTimeOffset.HasValue && res.RequestDateTimeOffset.Value > DateTimeOffset.MinValue && res.RequestDateTimeOffset.Value.UtcDateTime < startTime)
            {
                startTime = res.RequestDateTimeOffset.Value.UtcDateTime;
                endTime = startTime;
            }

            var serviceRequestReason = r.RequestReason;
            var serviceRequestReasonAsString = serviceRequestReason.ToSessionEventString();

            // The use-case check is only asserted when the customer id is 0. Other customers skip
            // it.
            if (ApplicationSettingsProviderCAD.CustomerID == 0)
            {
                Trace.Assert(res == null || res.UseCaseId == r.DentalServiceUseCaseId, "res == null || res.UseCaseId == r.DentalServiceUseCaseId");
            }

            // The server's request id is kept on the task. Later results that carry no id fall
            // back to it when tagging margin and crown parts.
            if (!String.IsNullOrEmpty(res?.RequestId))
            {
                r.CrownGenerationRequestId = res.RequestId;
            }

            // A disposed scene or a cancelled task asks the task to cancel before any processing.
            // The cancellation checks inside the lock then read the task, watchdog and token
            // state.
            if (r.Scene == null || r.Scene.IsDisposed || (r.Task != null && r.Task.IsCanceled))
            {
                r.CancelAsync(false);
            }

            // When the caller passes no exception, an exception recorded on the task is used
            // instead, so a failure stored there is still reported.
            if (failedWithThisException == null && r.Exception != null)
            {
                failedWithThisException = r.Exception;
            }

            // `isFinalTask` is true only when forced, but the config check below may promote it. A
            // null step counts as `Final`. Example: step `FeatureLine` makes the call both
            // intermediate and a margin-line task; step `Final` or null makes it neither.
            var isFinalTask = isFinalTaskForced.GetValueOrDefault(false);
            var isIntermediateTask = (step.GetValueOrDefault(CrownGenerationStep.Final) != CrownGenerationStep.Final);
            var isMarginLineTask = step.GetValueOrDefault(CrownGenerationStep.Final) == CrownGenerationStep.FeatureLine;

            var configSets = toothInformation?.CrownConfigSets;
            // The config set is picked by index. Example: three sets and `ConfigId` 2 gives
            // `configSets[2]`; `ConfigId` 3 or -1 gives null.
            var configSet = res?.ConfigId >= 0 && configSets != null && configSets.Count > res.ConfigId ? configSets[res.ConfigId] : null;
            // A config id past the last set, on a final or step-less call with no postponed
            // results, makes this the final call. That removes the task from the queue inside the
            // lock and triggers disposal or closing in `finally`.
            if (res != null && configSets != null && res.ConfigId >= configSets.Count)
            {
                if (!step.HasValue || step.Value == CrownGenerationStep.Final)
                {
                    if (!r.ReceivedResultsPostponedPresent)
                    {
                        isFinalTask = true;
                    }
                }
            }

            // With a known tooth the log names that single tooth ("ToothNumber=…"). Without one it
            // names the task's whole tooth list ("ToothNumbers=…").
            var toothNumber = t == null ? r.ToothNumbers : t.ToothNumber.ToString();
            var toothNumberSessionEventString = t != null ? $"ToothNumber={toothNumber}" : $"ToothNumbers={toothNumber}";
            var toothNumberForDisplay = t != null ? t.ToothNumberForDisplay : r.ToothNumbersForDisplay;

            // The prefix is chosen in this order: margin line first, then final, then
            // intermediate. The opening parenthesis added next is closed by the ")" that every
            // `AddSessionEvent` call below appends after the details.
            var sessionEventString = (isMarginLineTask ? "CrownGenerationAsyncMarginLine" : (!isIntermediateTask ? "CrownGenerationAsyncFinal" : "CrownGenerationAsyncIntermediate"));
            sessionEventString += "(" + toothNumberSessionEventString;
            var sessionEventStringDetails = "";
            // Only config ids above zero are appended, so config 0 and negative ids leave no
            // `ConfigId` entry in the log.
            if (res != null && res.ConfigId >= 0 && res.ConfigId > 0)
            {
                sessionEventStringDetails += ", ConfigId=" + res.ConfigId;
            }

            // The invariant culture and `LogDateTimeFormat` keep the logged times independent of
            // the user's regional settings.
            sessionEventStringDetails += $", StartTimeUtc={startTime.ToString(LogDateTimeFormat, CultureInfo.InvariantCulture)}, FinishTimeUtc={endTime.ToString(LogDateTimeFormat, CultureInfo.InvariantCulture)}, Step={res?.Step}, CrownUseCasedId={r?.DentalServiceUseCaseId}, RequestReason={serviceRequestReasonAsString}, APIVersion={r.TaskAPIVersion}";

            // The property is a nullable bool, so `== true` treats null as not downloading.
            if (r.IsDownloadingExistingJobCrownsRightNow == true)
            {
                sessionEventStringDetails += ", DownloadingExistingJobCrownsForCaseLabelsRightNow=" + r.IsDownloadingExistingJobCrownsRightNow_CaseLabels?.ToString();
            }

            // This text is appended to the failure notifications. It names the backend environment
            // only when that environment is known and is not "Production"; otherwise it stays
            // empty.
            var solverenNotificationSessionEventNotchSpecialMessagesPure = "";
            // The environment recorded in the error reporting metadata takes precedence. The
            // application setting is only the fallback when that entry is blank.
            var lastEnviroment = DentalConfig.ErrorReporting.GetMetaData("DentalCADRPC_LastEnvironment");
            if (string.IsNullOrWhiteSpace(lastEnviroment))
            {
                lastEnviroment = DentalData.Config.ApplicationSettings.CloudBackendAddressEnvironment;
            }

            if (!String.IsNullOrWhiteSpace(lastEnviroment) && lastEnviroment != "Production")
            {
                solverenNotificationSessionEventNotchSpecialMessagesPure += Environment.NewLine + $"CloudBackend_Environment:{(string.IsNullOrWhiteSpace(lastEnviroment) ? "???" : lastEnviroment)}" + Environment.NewLine;
            }

            // This stays null unless a final result with a mesh is created. It is handed to
            // `OnCalculationEndedEvent` in `finally`, which runs on every return.
            CreatedResultInformation lastNewlyCreatedResult = null;

            // The async lock serializes result processing across calls. It is declared outside the
            // `try`, so it is released only after the `finally` block has finished.
            using var lockProcessCrownGenerationResult_LandMark = await this.GetLockProcessCrownGenerationResultRunOperationAsync();
            try
            {
                // A faulted task's own exception wins. An exception passed in directly is wrapped
                // in an `AggregateException`, so both cases expose `InnerExceptions` to the checks
                // below.
                var exception = r.Task?.Exception;
                if (exception == null && failedWithThisException != null)
                {
                    exception = new AggregateException(failedWithThisException);
                }

                // This is true when an exception exists and is not a cancellation-like cause. It
                // blocks three of the four cancellation conditions below, so a genuine failure is
                // still reported as a failure even if cancellation was also requested.
                var isOnlyCancellationException = exception != null && !DentalService.IsOperationCancelledExceptionOrSimilarCause(exception);


                // `_enqueuedTasks` is shared with the rest of the service. Membership checks and
                // removal happen under its lock, so two results for the same final task cannot
                // both pass.
                lock (this._enqueuedTasks)
                {
                    // A task that is no longer enqueued has already been finished or removed, so
                    // its late result is dropped. If its watchdog is already cancelling, the drop
                    // is silent. Otherwise the watchdog is cancelled and the drop is logged as
                    // `Ignored`. `finally` still runs for these returns.
                    if (!this._enqueuedTasks.Contains(r))
                    {
                        if (r.WatchDog?.CancellationPending == true)
                        {
                            return false;
                        }

                        r.WatchDog?.CancelAsync();
                        ErrorReporting.AddSessionEvent(sessionEventString + $", Status=Ignored{sessionEventStringDetails})");
                        return false;
                    }

                    // The final call marks the task ended and removes it while still under the
                    // lock. Any later result for the same task then takes the `Ignored` path
                    // above.
                    if (isFinalTask)
                    {
                        r.CalculationEnded = true;
                        this._enqueuedTasks.Remove(r);
                    }
                }

                if (exception != null && exception.InnerExceptions != null)
                {
                    // When the service is not available, the message is chosen in this order:
                    // forbidden first, then quota exceeded, and otherwise a generic message naming
                    // the tooth. The outage is logged in every case, and the path ends with false.
                    if (exception.InnerExceptions.Any(e => e is DentalServiceNotAvailableException))
                    {
                        var didShow = false;
                        if (exception.InnerExceptions.Any(e => e is DentalServiceOperationForbiddenException))
                        {
                            SolverenNotificationWithRelationToOnlinePortals.Show(ConfigBase.Translation["DentalServiceOperation.CloudOperationUserOutOfQuota.FailedBecauseUserIsForbidden"], ConfigBase.Translation["DentalServices.CrownGeneration.Title"], MessageBoxImage.Error, true, "CloudOperationForbidden", exception, OperationIds.CrownGenerationGenerateCrown.Value, $"CrownGenAPIVersion={r?.TaskAPIVersion}");
                            didShow = true;
                        }
                        else if (exception.InnerExceptions.Any(e => e is DentalServiceOperationQuotaExceededException))
                        {
                            SolverenNotificationWithRelationToOnlinePortals.Show(ConfigBase.Translation["DentalServices.CloudOperationUserOutOfQuota.AICloudCrown"], ConfigBase.Translation["DentalServices.CrownGeneration.Title"], MessageBoxImage.Error, true, "CloudOperationQuotaExceeded", exception, OperationIds.CrownGenerationGenerateCrown.Value, $"CrownGenAPIVersion={r?.TaskAPIVersion}");
                            didShow = true;
                        }
                        ErrorReporting.AddSessionEvent($"CrownGenerationAsyncCanceledBecauseServiceIsNotAvailable({toothNumberSessionEventString}, StartTimeUtc={startTime.ToString(LogDateTimeFormat, CultureInfo.InvariantCulture)}, Exception={DentalConfig.Utils.ExceptionHelper.GetExceptionMessageIncludingInnerExceptions(exception)})");
                        if (!didShow)
                        {
                            SolverenNotificationWithRelationToOnlinePortals.Show(ConfigBase.Translation.StringFormat("DentalServiceOperation.CrownGeneration.GenerateCrown.FailedBecauseServiceIsNotAvailable", toothNumberForDisplay), ConfigBase.Translation["DentalServices.CrownGeneration.Title"], MessageBoxImage.Error, true, "CloudOperationQuotaExceeded", exception, OperationIds.CrownGenerationGenerateCrown.Value, $"CrownGenAPIVersion={r?.TaskAPIVersion}");
                        }

                        // The task is disposed, and its ended task is handed to
                        // `AwaitEndedTaskInFutureWhichIsRequiredToAvoidUnhandledExceptionInFinalizer`
                        // so the helper awaits it later. The same pairing follows every disposal
                        // in this method.
                        r?.Dispose();
                        this.AwaitEndedTaskInFutureWhichIsRequiredToAvoidUnhandledExceptionInFinalizer(r);
                        return false;
                    }
                }

                // Cancellation wins when the task is cancelled, the watchdog is cancelling, or the
                // exceptions include a user break or task cancellation, but each of these only if
                // the exception is not a genuine failure. A cancelled token source counts
                // regardless. Example: a cancelled task with a real service error goes to the
                // failure branch below; a token with cancellation requested always lands here.
                if (((r.Task != null && r.Task.IsCanceled) && !isOnlyCancellationException) || (r.WatchDog != null && r.WatchDog.CancellationPending && !isOnlyCancellationException) || (r.CancellationTokenSource != null && r.CancellationTokenSource.IsCancellationRequested) || (exception != null && exception.InnerExceptions != null && exception.InnerExceptions.Any(e => e is UserBreakException or TaskCanceledException) && !isOnlyCancellationException))
                {
                    ErrorReporting.AddSessionEvent(sessionEventString + $", Status=Cancelled, Exception={DentalConfig.Utils.ExceptionHelper.GetExceptionMessageIncludingInnerExceptions(exception)}{sessionEventStringDetails})");
                    r?.Dispose();
                    this.AwaitEndedTaskInFutureWhichIsRequiredToAvoidUnhandledExceptionInFinalizer(r);
                    return false;
                }
                else if (exception != null)
                {
                    // The failure is logged and then shown to the user with a QR-code log string.
                    // The consolidation key contains the request reason GUID, so repeated failures
                    // for the same request collapse into the session's last message. After
                    // disposal, control continues to the closing `return true`.
                    ErrorReporting.AddSessionEvent(sessionEventString + $", Status=WithException{sessionEventStringDetails}, Exception={DentalConfig.Utils.ExceptionHelper.GetExceptionMessageIncludingInnerExceptions(exception)})");
                    var solverenNotificationSessionEventAdditionalLogMessagesPure = SolverenNotificationWithRelationToOnlinePortals.QRCodeGenerateSolverenNotificationString("DentalServices.CrownGeneration.FailedForTooth", "DentalServices.CrownGeneration.Title", "Error", $"CrownGenerationFailedInStepWithException_{res?.Step}_For{toothNumberSessionEventString}", exception, OperationIds.CrownGenerationGenerateCrown.Value, r?.DentalServiceUseCaseId, relatedRequestReason: r.RequestReason, additionalLogMessagesPure: $"CrownGenAPIVersion={r?.TaskAPIVersion}");
                    DentalGUIHelper.SolverenNotification.ShowOrConsolidate(ConfigBase.Translation.StringFormat("DentalServices.CrownGeneration.FailedForTooth", toothNumberForDisplay) + Environment.NewLine + ConfigBase.Translation.StringFormat("DentalServices.CrownGeneration.FailedForTooth.FurtherMessageAndDetails", DentalConfig.Utils.ExceptionHelper.GetExceptionMessageIncludingInnerExceptions(exception), serviceRequestReasonAsString, r.DentalServiceUseCaseId) + solverenNotificationSessionEventNotchSpecialMessagesPure, ConfigBase.Translation["DentalServices.CrownGeneration.Title"], "CloudService.Status.Error", "DentalServices.CrownGeneration.FailedForTooth.ForRequestReasonGuid." + serviceRequestReason?.GuidString, DentalGUIHelper.SolverenNotification.ConsolidationMode.ConsolidateToSessionLastMessage, solverenNotificationSessionEventAdditionalLogMessagesPure: solverenNotificationSessionEventAdditionalLogMessagesPure);

                    r?.Dispose();
                    this.AwaitEndedTaskInFutureWhichIsRequiredToAvoidUnhandledExceptionInFinalizer(r);
                }
                else
                {
                    // The margin line is imported only when the setting is on and the result
                    // carries at least one margin point. This happens before the mesh checks, so a
                    // feature-line step without a mesh can still deliver a margin.
                    if (DentalData.Config.ApplicationSettings.CloudBackendCrownGenerationImportMargins &&
                        res != null && res.MarginLine != null && res.MarginLine.Count() > 0)
                    {
                        // The bag is created on first use and collects the teeth that received a
                        // margin within this calculation. That membership drives the
                        // import-only-once rule below.
                        if (r.DownloadedPreparationMarginForTooth == null)
                        {
                            r.DownloadedPreparationMarginForTooth = new ConcurrentBag<Tooth>();
                        }
                        var didDownloadForThisToothBefore_WithThisCalculation = r.DownloadedPreparationMarginForTooth.Contains(t);
                        var preparationMargin = res.MarginLine.ToList();
                        if (preparationMargin != null && preparationMargin.Count > 0)
                        {
                            if (t != null)
                            {
                                // The margin is skipped when three things hold: the setting is on,
                                // the tooth has no AI margin yet, and a preparation part already
                                // exists. Example: a tooth with a scanned preparation and no AI
                                // margin keeps its preparation untouched.
                                if (DentalData.Config.ApplicationSettings.CloudBackendCrownGenerationImportMarginsIgnoreWhenImportedMarginOrPreparationAlreadyExists &&
                                    t[ToothPartType.LB_CloudCrownGeneration_MarginFromAI] == null &&
                                    (t[ToothPartType.Preparation] != null || t.GetPartByType(ToothPartTypeCollection.Preparations) != null))
                                {
                                    ErrorReporting.AddSessionEvent(sessionEventString + $", Status=IgnoringMarginLineBecauseImportedMarginOrPreparationAlreadyExists{sessionEventStringDetails})");
                                }
                                else if (didDownloadForThisToothBefore_WithThisCalculation && DentalData.Config.ApplicationSettings.CloudBackendCrownGenerationImportMarginsIgnoreWhenImportedMarginOrPreparationAlreadyExistsOnlyOnce)
                                {
                                    ErrorReporting.AddSessionEvent(sessionEventString + $", Status=IgnoringMarginLineBecauseSameCalculationAlreadyImportedOne{sessionEventStringDetails})");
                                }
                                else
                                {
                                    // The tooth is recorded before the part is built, so a later
                                    // margin from this calculation meets the only-once check.
                                    r.DownloadedPreparationMarginForTooth.Add(t);
                                    ErrorReporting.AddSessionEvent(sessionEventString + $", Status=ReceivingMarginLine{sessionEventStringDetails})");

                                    // Any earlier AI margin is removed first, so the tooth ends up
                                    // with at most one part of this type.
                                    var currentMarginFromAIPart = t[ToothPartType.LB_CloudCrownGeneration_MarginFromAI];
                                    if (currentMarginFromAIPart != null)
                                    {
                                        currentMarginFromAIPart.RemovePart();
                                    }
                                    var marginLineFromAIPart = new ToothPart(ToothPartType.LB_CloudCrownGeneration_MarginFromAI, r.Scene);

                                    if (toothInformation.MarginResults == null)
                                    {
                                        toothInformation.MarginResults = new List<KeyValuePair<ToothPart, int>>();
                                    }
                                    // Each margin part is stored together with the tooth number
                                    // from the task's tooth information.
                                    toothInformation.MarginResults.Add(new KeyValuePair<ToothPart, int>(marginLineFromAIPart, toothInformation.ToothNumber));
                                    // The margin is a point cloud that ignores mouse picking. It
                                    // starts at the identity matrix before the scan data transform
                                    // is applied.
                                    marginLineFromAIPart.SetMeshToPointCloud(preparationMargin, false);
                                    marginLineFromAIPart.IsMouseCollider = MouseColliderState.Off;
                                    marginLineFromAIPart.MatrixToWorld = Matrix4.Identity;
                                    var scanData = r.JawScanOfToothInScene;
                                    // The scan's load matrix is used first, then the project
                                    // reader's identity matrix. `Matrix4.Zero` marks that neither
                                    // is present.
                                    var scanDataMatrix = scanData?.GetMeshData_Matrix4("LoadToothPartMatrix") ?? scanData?.GetMeshData_Matrix4("DentalProjectFileReaderIdentityMatrix") ?? Matrix4.Zero;
                                    var scanDataInverseMatrix = Matrix4.Identity;
                                    // In scan data coordinates the scan matrix becomes the part's
                                    // matrix, unless that matrix is zero or NaN. Otherwise the
                                    // inverse of scan matrix × scan world matrix is computed and
                                    // stored below, so the result can be mapped back into scan
                                    // coordinates.
                                    if (r.RunningInScanDataCoordinateSystem)
                                    {
                                        if (!scanDataMatrix.isNaN_Or_Infinity && !scanDataMatrix.isZero)
                                        {
                                            marginLineFromAIPart.MatrixToWorld = scanDataMatrix;
                                        }
                                    }
                                    else if (scanData != null)
                                    {
                                        scanDataInverseMatrix = (scanDataMatrix * scanData.MatrixToWorld).Inverse();
                                    }
                                    // The scan's world matrix is composed in only when the scan
                                    // mesh has triangles.
                                    if (scanData != null && scanData.TriangleCount > 0)
                                    {
                                        marginLineFromAIPart.MatrixToWorld *= scanData.MatrixToWorld;
                                    }
                                    marginLineFromAIPart.Visible = true;
                                    marginLineFromAIPart.DrawStyle3D = DrawStyle3D.Surface_Front_Filled | DrawStyle3D.Surface_Color_ByPart | DrawStyle3D.Edge_On;
                                    marginLineFromAIPart.LineThickness = DentalData.Config.ApplicationSettings.ImportedMarginFromAILineThickness;
                                    marginLineFromAIPart.Lighting = false;

                                    // These mesh data entries record where the margin came from:
                                    // reason, client, times, use case, request id, API version,
                                    // feature flags and tooth. They are saved with the part.
                                    marginLineFromAIPart.SetMeshData_Int("CloudCrownGenerationResult", 1);
                                    marginLineFromAIPart.SetMeshData_String("CloudCrownGenerationServiceRequestReason", serviceRequestReason.Reason);
                                    marginLineFromAIPart.SetMeshData_String("CloudCrownGenerationServiceRequestReasonGuidString", serviceRequestReason.GuidString);

                                    marginLineFromAIPart.SetMeshData_String("CloudCrownGenerationServiceRequestClient", res.RequestClient);
                                    marginLineFromAIPart.SetMeshData_String("CloudCrownGenerationServiceRequestClientVersion", res.RequestClientVersion);
                                    marginLineFromAIPart.SetMeshData_String("CloudCrownGenerationResultStartTimeUtc", startTime.ToString(LogDateTimeFormat, CultureInfo.InvariantCulture));
                                    marginLineFromAIPart.SetMeshData_String("CloudCrownGenerationResultFinishTimeUtc", endTime.ToString(LogDateTimeFormat, CultureInfo.InvariantCulture));
                                    marginLineFromAIPart.SetMeshData_String("CloudCrownGenerationServiceUseCaseId", res.UseCaseId);
                                    marginLineFromAIPart.SetMeshData_String("CloudCrownGenerationServiceRequestId", res.RequestId ?? r.CrownGenerationRequestId);
                                    marginLineFromAIPart.SetMeshData_String("CloudCrownGenerationServiceAPIVersion", "v" + r.TaskAPIVersion.ToString());
                                    marginLineFromAIPart.SetMeshData_String("CloudCrownGenerationFeatureFlags", r.CrownGenerationFeatureFlags);

                                    marginLineFromAIPart.SetMeshData_Int("CloudCrownGenerationToothNumber", t.ToothNumber);
                                    marginLineFromAIPart.SetMeshData_Int("CloudCrownGenerationScanDataCoordinateSystemIsUsed", r.RunningInScanDataCoordinateSystem ? 1 : 0);
                                    marginLineFromAIPart.SetMeshData_Matrix4("CloudCrownGenerationScanDataCoordinateMatrix", scanDataInverseMatrix);
                                    // The scene matrix is read after all matrix changes above, so
                                    // it records the part's final placement.
                                    marginLineFromAIPart.SetMeshData_Matrix4("CloudCrownGenerationSceneMatrix", marginLineFromAIPart.MatrixFromWorld);
                                    if (r.IsDownloadingExistingJobCrownsRightNow == true)
                                    {
                                        marginLineFromAIPart.SetMeshData_String("CloudCrownGenerationDownloadedJob", "true");
                                        marginLineFromAIPart.SetMeshData_String("CloudCrownGenerationDownloadedJobRequestId", res.RequestId);
                                        marginLineFromAIPart.SetMeshData_String("CloudCrownGenerationDownloadedJobByCaseLabels", r.IsDownloadingExistingJobCrownsRightNow_CaseLabels?.ToString());
                                    }

                                    marginLineFromAIPart.SetColorAndOpacityByType();

                                    ErrorReporting.AddSessionEvent($"ImportedMarginFromAIForToothFromCrownGenerationService({t.ToothNumber})");
                                    // The same-type removal runs again right before adding the new
                                    // part. This keeps the one-AI-margin-per-tooth rule even if a
                                    // margin appeared meanwhile.
                                    t.RemovePartByType(ToothPartType.LB_CloudCrownGeneration_MarginFromAI);
                                    if (scanData != null && scanData.Tooth != null)
                                    {
                                        // The mesh itself is shifted by the scan's world matrix
                                        // only when the scan belongs to a tooth.
                                        marginLineFromAIPart.ApplyTransformationToMeshRelative(scanData.MatrixToWorld);
                                    }
                                    t.AddPart(marginLineFromAIPart);
                                    marginLineFromAIPart.IsAddedToViewer = true;
                                    marginLineFromAIPart.Visible = true;
                                }
                            }
                        }

                    }

                    // "No mesh" covers three cases: no result, no output, or an output with
                    // neither a tooth part nor a native mesh pointer.
                    if (res == null || res.OutputMesh == null || (res.OutputMesh.ToothPart == null && res.OutputMesh.MeshPtr.ToInt64() == 0))
                    {
                        // A feature-line step may legitimately deliver only a margin line, so the
                        // missing mesh counts as success.
                        if (res?.Step == CrownGenerationStep.FeatureLine)
                        {
                            ErrorReporting.AddSessionEvent(sessionEventString + $", Status=WithoutMeshResultFeatureLineStep{sessionEventStringDetails})");

                            return true;
                        }

                        // On a forced final call, a missing mesh is not an error if every tooth of
                        // the task already holds at least one final result. A tooth whose
                        // `FinalResults` list is null or empty blocks this.
                        if (isFinalTaskForced.HasValue && isFinalTaskForced.Value)
                        {
                            if (r.TeethInformation.Values.All(x =>
                            {
                                var v = x.FinalResults;
                                if (v == null) return false;
                                return v.Count() > 0;
                            }
                            ))
                            {
                                ErrorReporting.AddSessionEvent(sessionEventString + $", Status=WithoutResultFinishedAll{sessionEventStringDetails})");
                                return true;
                            }
                        }
                        // In every other case the missing mesh is logged and shown as a failure
                        // for the tooth, and the call ends with false.
                        ErrorReporting.AddSessionEvent(sessionEventString + $", Status=WithoutResult{sessionEventStringDetails})");

                        var solverenNotificationSessionEventAdditionalLogMessagesPure = SolverenNotificationWithRelationToOnlinePortals.QRCodeGenerateSolverenNotificationString("DentalServices.CrownGeneration.FailedForTooth", "DentalServices.CrownGeneration.Title", "Error", $"CrownGenerationFailedNoMeshResultReceivedInStep_{res?.Step}_For{toothNumberSessionEventString}", null, OperationIds.CrownGenerationGenerateCrown.Value, r?.DentalServiceUseCaseId, relatedRequestReason: r.RequestReason, additionalLogMessagesPure: $"CrownGenAPIVersion={r?.TaskAPIVersion}");
                        DentalGUIHelper.SolverenNotification.ShowOrConsolidate(ConfigBase.Translation.StringFormat("DentalServices.CrownGeneration.FailedForTooth", toothNumberForDisplay) + Environment.NewLine + ConfigBase.Translation.StringFormat("DentalServices.CrownGeneration.FailedForTooth.FurtherMessageAndDetails", ConfigBase.Translation["DentalServices.CrownGeneration.FailedForTooth.NoMeshResultReceived"], serviceRequestReasonAsString, r.DentalServiceUseCaseId) + solverenNotificationSessionEventNotchSpecialMessagesPure, ConfigBase.Translation["DentalServices.CrownGeneration.Title"], "CloudService.Status.Error", "DentalServices.CrownGeneration.FailedForTooth", DentalGUIHelper.SolverenNotification.ConsolidationMode.ConsolidateToSessionLastMessage, solverenNotificationSessionEventAdditionalLogMessagesPure: solverenNotificationSessionEventAdditionalLogMessagesPure);
                        return false;
                    }


                    var tooth = res.OutputMesh.ToothPart;

                    // With the discard setting on, intermediate shapes are dropped before any part
                    // is created. Only the native mesh is freed.
                    if (isIntermediateTask && DentalData.Config.ApplicationSettings.CloudBackendCrownGenerationDiscardIntermediateShapes)
                    {
                        if (res != null && res.OutputMesh != null)
                        {
                            res.OutputMesh.DeleteAndFreeMeshPtr();
                            ErrorReporting.AddSessionEvent(sessionEventString + $", Status=DiscardingIntermediateShape{sessionEventStringDetails})");
                        }
                        return false;
                    }

                    // Without a usable part, one is built from the native mesh as a hidden,
                    // unserialized intermediate part outside the viewer. An existing live part
                    // instead has the native mesh copied into it.
                    if (tooth == null || tooth.IsDisposedViewerObject)
                    {
                        if (res.OutputMesh.CreateToothPartFromMeshPointer(r.Scene, ToothPartType.LB_CloudCrownGeneration_IntermediateResult, false))
                        {
                            tooth = res.OutputMesh.ToothPart;
                            tooth.IsAddedToViewer = false;
                            tooth.Visible = false;
                            tooth.SerializationDisabled = true; // this is temporary until it gets accepted to show or discarded
                        }
                    }
                    else
                    {
                        ToothPartMesh.ToothPartCopyMeshFromIntPtr(tooth, res.OutputMesh.MeshPtr);
                    }

                    // An empty or missing mesh is disposed and detached from the output, so the
                    // result does not keep referring to a disposed part.
                    if (tooth == null || tooth.IsDisposedViewerObject || tooth.TriangleCount == 0)
                    {
                        tooth?.Dispose();
                        res.OutputMesh.ToothPart = null;

                        // An empty mesh is logged with the same `WithoutResult` status as a
                        // missing mesh. The notification text names the empty mesh as the cause.
                        ErrorReporting.AddSessionEvent(sessionEventString + $", Status=WithoutResult{sessionEventStringDetails})");
                        var solverenNotificationSessionEventAdditionalLogMessagesPure = SolverenNotificationWithRelationToOnlinePortals.QRCodeGenerateSolverenNotificationString("DentalServices.CrownGeneration.FailedForTooth", "DentalServices.CrownGeneration.Title", "Error", $"CrownGenerationFailedWithEmptyMeshInStep_{res?.Step}_For{toothNumberSessionEventString}", null, OperationIds.CrownGenerationGenerateCrown.Value, r?.DentalServiceUseCaseId, relatedRequestReason: r.RequestReason, additionalLogMessagesPure: $"CrownGenAPIVersion={r?.TaskAPIVersion}");
                        DentalGUIHelper.SolverenNotification.ShowOrConsolidate(ConfigBase.Translation.StringFormat("DentalServices.CrownGeneration.FailedForTooth", toothNumberForDisplay) + Environment.NewLine + ConfigBase.Translation.StringFormat("DentalServices.CrownGeneration.FailedForTooth.FurtherMessageAndDetails", ConfigBase.Translation["EmptyMesh"], serviceRequestReasonAsString, r.DentalServiceUseCaseId) + solverenNotificationSessionEventNotchSpecialMessagesPure, ConfigBase.Translation["DentalServices.CrownGeneration.Title"], "CloudService.Status.Error", "DentalServices.CrownGeneration.FailedForTooth.ForRequestReasonGuid." + serviceRequestReason?.GuidString, DentalGUIHelper.SolverenNotification.ConsolidationMode.ConsolidateToSessionLastMessage, solverenNotificationSessionEventAdditionalLogMessagesPure: solverenNotificationSessionEventAdditionalLogMessagesPure);
                        return false;
                    }

                    // The config set's JSON text is the key in `CrownConfigSetsAsStringUsed`, so
                    // identical sets share one entry. Without a config set the text stays empty
                    // and is stored that way on the part below.
                    var configSetAsString = "";
                    if (configSet != null)
                    {
                        configSetAsString = System.Text.Json.JsonSerializer.Serialize(configSet);
                        if (toothInformation.CrownConfigSetsAsStringUsed == null)
                        {
                            toothInformation.CrownConfigSetsAsStringUsed = new Dictionary<string, CrownConfigSet>();
                        }
                        toothInformation.CrownConfigSetsAsStringUsed[configSetAsString] = configSet;
                    }
                    ErrorReporting.AddSessionEvent(sessionEventString + $", Status=WithResult{sessionEventStringDetails})");
                    // This uses the same scan matrix lookup as the margin import. In scan
                    // coordinates, however, the matrix is multiplied into the tooth's existing
                    // matrix rather than replacing it.
                    var scanDataOfTooth = r.JawScanOfToothInScene;
                    var scanDataMatrix = scanDataOfTooth?.GetMeshData_Matrix4("LoadToothPartMatrix") ?? scanDataOfTooth?.GetMeshData_Matrix4("DentalProjectFileReaderIdentityMatrix") ?? Matrix4.Zero;
                    var scanDataInverseMatrix = Matrix4.Identity;
                    if (r.RunningInScanDataCoordinateSystem)
                    {
                        if (!scanDataMatrix.isNaN_Or_Infinity && !scanDataMatrix.isZero)
                        {
                            tooth.MatrixToWorld *= scanDataMatrix;
                        }
                    }
                    else if (scanDataOfTooth != null)
                    {
                        scanDataInverseMatrix = (scanDataMatrix * scanDataOfTooth.MatrixToWorld).Inverse();
                    }

                    tooth.IsAddedToViewer = true;
                    tooth.Visible = true;

                    if (DentalData.Config.ApplicationSettings.CloudBackendCrownGenerationForceWaxupAdaptation)
                    {
                        tooth.SetMeshData_Int("ToothModelRequiresWaxupAdaptationDueToMissingInformation", 1);
                    }
                    Matrix4 newMatrix;
                    // The relative mesh transform is skipped when the tooth's matrix already
                    // equals the scan's world matrix within single precision.
                    if (scanDataOfTooth != null && scanDataOfTooth.Tooth != null)
                    {
                        newMatrix = tooth.MatrixToWorld;
                        if (!newMatrix.isAlmostEqual_SinglePrecision(scanDataOfTooth.MatrixToWorld))
                        {
                            tooth.ApplyTransformationToMeshRelative(scanDataOfTooth.MatrixToWorld);
                        }
                    }

                    // Axes sent in the mesh data replace the tooth's axes only when they are
                    // finite and non-zero, and they are normalized first. A missing or broken axis
                    // leaves the current axis unchanged.
                    if (!DentalData.Config.ApplicationSettings.CloudBackendCrownGenerationIgnoreAxes)
                    {
                        var axisOcclusal = tooth.GetMeshData_Direction("ToothModelAxisOcclusal", true) ?? Vec3.Zero;
                        if (!axisOcclusal.isNaN_Or_Infinity && !axisOcclusal.isZeroVector)
                        {
                            tooth.AxisOcclusal = axisOcclusal.GetNormalized();
                        }
                        var axisMesial = tooth.GetMeshData_Direction("ToothModelAxisMesial", true) ?? Vec3.Zero;
                        if (!axisMesial.isNaN_Or_Infinity && !axisMesial.isZeroVector)
                        {
                            tooth.AxisMesial = axisMesial.GetNormalized();
                        }
                    }

                    tooth.SetMeshData_Int("ToothModelCloudCrownGenerationResult", 1);
                    tooth.SetMeshData_Int("CloudCrownGenerationResult", 1);
                    tooth.SetMeshData_String("CloudCrownGenerationResultStartTimeUtc", startTime.ToString(LogDateTimeFormat, CultureInfo.InvariantCulture));
                    tooth.SetMeshData_String("CloudCrownGenerationResultFinishTimeUtc", endTime.ToString(LogDateTimeFormat, CultureInfo.InvariantCulture));
                    // The intermediate flag is cleared on final results. This matters when a part
                    // that carried an intermediate result is reused for a final one.
                    if (isIntermediateTask)
                    {
                        tooth.SetMeshData_Int("CloudCrownGenerationResultIsIntermediateResult", 1);
                    }
                    else
                    {
                        tooth.ClearMeshData("CloudCrownGenerationResultIsIntermediateResult");
                    }

                    tooth.SetMeshData_String("CloudCrownGenerationResultIsCrownGenerationStep", step == null ? "Default" : step.Value.ToString());

                    // Normal results store the config set text from above. Downloaded existing
                    // jobs that carry `InfoJson` instead rebuild the config text from that JSON.
                    if (r.IsDownloadingExistingJobCrownsRightNow != true || string.IsNullOrWhiteSpace(res.InfoJson))
                    {
                        tooth.SetMeshData_String("CloudCrownGenerationConfigSet", configSetAsString);
                    }
                    else
                    {
                        try
                        {
                            var infoJsonString = res.InfoJson;
                            // When the setting is on and the result carries an input config with a
                            // style, that converted input config replaces `InfoJson`.
                            if (res.Config != null && !String.IsNullOrEmpty(res.Config.Style) && DentalData.Config.ApplicationSettings.CloudBackendCrownGenerationFindExistingJobResultsUseInputConfig)
                            {
                                infoJsonString = System.Text.Json.JsonSerializer.Serialize(DentalServices.Remote.RemoteCrownGenerationServiceV2.ToCrownConfigSet(res.Config));
                            }

                            var json = System.Text.Json.JsonSerializer.Deserialize<System.Text.Json.Nodes.JsonNode>(infoJsonString);
                            if (json == null)
                            {
                                throw new Exception("Could not parse InfoJson into JsonNode");
                            }

                            // A nested "config" object is read with web defaults (camelCase,
                            // case-insensitive) into `CrownConfigSet`. It is then written back
                            // with default options, which gives the property names of the class,
                            // including the "Style" key checked below.
                            if (json["config"] != null)
                            {
                                var configJsonNode = json["config"];
                                var configObject = System.Text.Json.JsonSerializer.Deserialize<CrownConfigSet>(configJsonNode, new System.Text.Json.JsonSerializerOptions(System.Text.Json.JsonSerializerDefaults.Web));
                                if (configObject == null)
                                {
                                    throw new Exception("Could not parse config out of InfoJson into JsonNode into CrownConfigSet");
                                }

                                // With the distance fallback on, a missing distance property is
                                // derived from the depths. Example: `MaxDepth` 0.3 gives
                                // `DistanceToAntagonist` -0.3, and `LeftDepth` 0.2 gives
                                // `DistanceToNeighbor` -0.2.
                                if (DentalData.Config.ApplicationSettings.CloudBackendCrownGenerationFindExistingJobResultsUseInputDistanceFallback)
                                {
                                    if (configJsonNode is System.Text.Json.Nodes.JsonObject jsonObject)
                                    {
                                        if (!CrownConfigSet_HasDistanceXJsonProperty(jsonObject, nameof(configObject.DistanceToAntagonist)))
                                        {
                                            configObject.DistanceToAntagonist = -configObject.MaxDepth;
                                        }

                                        if (!CrownConfigSet_HasDistanceXJsonProperty(jsonObject, nameof(configObject.DistanceToNeighbor)))
                                        {
                                            configObject.DistanceToNeighbor = -configObject.LeftDepth;
                                        }
                                    }
                                }

                                infoJsonString = System.Text.Json.JsonSerializer.Serialize(configObject);
                            }

                            // The final text must deserialize as a flat string dictionary with a
                            // "Style" key. Any parse failure or a missing key ends in the catch
                            // below.
                            if (Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, string>>(infoJsonString) is not Dictionary<string, string> resultObj || !resultObj.ContainsKey("Style"))
                            {
                                throw new Exception("'style' key not found in deserialized InfoJson");
                            }

                            tooth.SetMeshData_String("CloudCrownGenerationConfigSet", infoJsonString);
                        }
                        catch (Exception e)
                        {
                            // A failed parse is only traced. The part then gets a config set whose
                            // style "UnknownFromJobDownload" marks the unknown origin.
                            Trace.WriteLine($"CrownGenFindJobs for RequestId={res.RequestId} could not parse CloudCrownGenerationConfigSet from InfoJson: " + DentalConfig.Utils.ExceptionHelper.GetExceptionMessageIncludingInnerExceptions(e));
                            tooth.SetMeshData_String("CloudCrownGenerationConfigSet", System.Text.Json.JsonSerializer.Serialize(new CrownConfigSet { Style = "UnknownFromJobDownload" }));
                        }
                    }

                    // The config id and request reason are stored under both the plain name and
                    // the "ToothModel" name.
                    tooth.SetMeshData_Int("CloudCrownGenerationConfigSetId", res.ConfigId);
                    tooth.SetMeshData_Int("ToothModelCloudCrownGenerationConfigSetId", res.ConfigId);
                    tooth.SetMeshData_String("CloudCrownGenerationServiceRequestReason", serviceRequestReason?.Reason);
                    tooth.SetMeshData_String("CloudCrownGenerationServiceRequestClient", res.RequestClient);
                    tooth.SetMeshData_String("CloudCrownGenerationServiceRequestClientVersion", res.RequestClientVersion);
                    tooth.SetMeshData_String("ToothModelCloudCrownGenerationServiceRequestReasonGuidString", serviceRequestReason?.GuidString);
                    tooth.SetMeshData_String("CloudCrownGenerationServiceRequestReasonGuidString", serviceRequestReason?.GuidString);
                    tooth.SetMeshData_String("CloudCrownGenerationServiceUseCaseId", res.UseCaseId);
                    tooth.SetMeshData_String("CloudCrownGenerationServiceRequestId", res.RequestId ?? r.CrownGenerationRequestId);
                    tooth.SetMeshData_String("CloudCrownGenerationServiceAPIVersion", "v" + r.TaskAPIVersion.ToString());
                    tooth.SetMeshData_String("CloudCrownGenerationFeatureFlags", r.CrownGenerationFeatureFlags);
                    
                    tooth.SetMeshData_Int("CloudCrownGenerationToothNumber", t.ToothNumber);
                    // The tooth number known to the task's tooth information is stored separately
                    // from the scene tooth's own number.
                    tooth.SetMeshData_Int("CloudCrownGenerationToothNumberInCrownGen", toothInformation.ToothNumber);
                    tooth.SetMeshData_Int("CloudCrownGenerationScanDataCoordinateSystemIsUsed", r.RunningInScanDataCoordinateSystem ? 1 : 0);
                    tooth.SetMeshData_Matrix4("CloudCrownGenerationScanDataCoordinateMatrix", scanDataInverseMatrix);
                    tooth.SetMeshData_Matrix4("CloudCrownGenerationSceneMatrix", tooth.MatrixFromWorld);
                    if (r.IsDownloadingExistingJobCrownsRightNow == true)
                    {
                        tooth.SetMeshData_String("CloudCrownGenerationDownloadedJob", "true");
                        tooth.SetMeshData_String("CloudCrownGenerationDownloadedJobRequestId", res.RequestId);
                        tooth.SetMeshData_String("CloudCrownGenerationDownloadedJobByCaseLabels", r.IsDownloadingExistingJobCrownsRightNow_CaseLabels?.ToString());
                    }

                    // File name derivation: a stored name is made valid for the file system. A
                    // blank name or the unknown AI crown name becomes the tooth number plus the
                    // default suffix. An extension other than ".obj" or the configured one is
                    // replaced by the configured extension.
                    var toothModelFileName = tooth.GetMeshData_String("ToothModelFileName");
                    if (!String.IsNullOrWhiteSpace(toothModelFileName))
                    {
                        toothModelFileName = DentalConfig.Utils.FileUtil.MakeValidFileName(toothModelFileName);
                    }
                    if (String.IsNullOrWhiteSpace(toothModelFileName) || String.Equals(toothModelFileName, "AI-Crown-unknown.aicrown", StringComparison.InvariantCultureIgnoreCase))
                    {
                        toothModelFileName = toothInformation.ToothNumber.ToString() + DentalData.Config.ApplicationSettings.CloudBackendCrownGenerationSetFileNameDefault;
                    }
                    if (!toothModelFileName.ToLowerInvariant().EndsWith(".obj") && !toothModelFileName.ToLowerInvariant().EndsWith(DentalData.Config.ApplicationSettings.SaveToothModelsOpenFileExtension))
                    {
                        toothModelFileName = Path.ChangeExtension(toothModelFileName, DentalData.Config.ApplicationSettings.SaveToothModelsOpenFileExtension);
                    }
                    
                    // The crown is locked if the enforcing setting is on, if any of the
                    // lock-until-accept entries is set, or if the part is already marked
                    // confidential.
                    var isLockedCrown = DentalData.Config.ApplicationSettings.CloudBackendCrownGenerationLockedCrownWorkflowEnforceInClient;
                    if (tooth.GetMeshData_Int("CloudCrownGenerationLockCrownUntilAccept") > 0 ||
                        tooth.GetMeshData_Int("ToothModelCloudCrownGenerationLockCrownUntilAccept") > 0 || 
                        String.Equals(tooth.GetMeshData_String("ToothModelCloudCrownGenerationLockCrownUntilAccept")?.Trim(), "1"))
                    {
                        isLockedCrown = true;
                    }
                    else if (tooth.GetMeshData_Int("IsConfidentialActivated") > 0)
                    {
                        isLockedCrown = true;
                    }

                    // This flag starts from the file name setting. The drmsdfa branch below can
                    // also switch it on, and it decides whether the part gets a file path.
                    var applyDrmsDfaIfLockedCrown = DentalData.Config.ApplicationSettings.CloudBackendCrownGenerationSetFileName;
                    if (isLockedCrown)
                    {
                        // Each lock entry is cleared before being set to 1. The confidential flags
                        // are OR-ed with the locked-crown bit, so existing bits are kept, and
                        // saving is limited to crypto-only output.
                        tooth.ClearMeshData("CloudCrownGenerationLockCrownUntilAccept");
                        tooth.ClearMeshData("ToothModelCloudCrownGenerationLockCrownUntilAccept");
                        tooth.SetMeshData_Int("CloudCrownGenerationLockCrownUntilAccept", 1);
                        tooth.SetMeshData_Int("ToothModelCloudCrownGenerationLockCrownUntilAccept", 1);
                        tooth.SetMeshData_Int("IsConfidentialActivated", 1);
                        tooth.SetMeshData_Int("IsConfidentialActivatedFlags", tooth.GetMeshData_Int("IsConfidentialActivatedFlags").GetValueOrDefault(0) | IsLockedCrown_IsConfidentialActivatedFlags);
                        tooth.SetMeshData_Int("SubObject_SaveMeshToFileAllowCryptoOnly", 1);
                        tooth.SetMeshData_Int("SubObject_SaveMeshToFileAllowCryptoOnly_0", 1); // this is case for the whole ToothModel
                        tooth.SetMeshData_Int("SaveMeshToFileAllowCryptoOnly", 1);
                        // Suffix example: "14crown.ext" becomes
                        // "14crown.ext.drmsdfa.outputdisabled" with drmsdfa enforcement, or
                        // "14crown.ext.outputdisabled" without it. Names that already carry a
                        // suffix do not get it again.
                        if (DentalData.Config.ApplicationSettings.CloudBackendCrownGenerationLockedCrownWorkflowEnforceInClientDrmsdfa && !toothModelFileName.ToLowerInvariant().EndsWith(".drmsdfa") && !toothModelFileName.ToLowerInvariant().EndsWith(".drmsdfa.outputdisabled"))
                        {
                            toothModelFileName += ".drmsdfa.outputdisabled";
                            applyDrmsDfaIfLockedCrown = true;
                        }
                        if (!toothModelFileName.ToLowerInvariant().EndsWith(".outputdisabled"))
                        {
                            toothModelFileName += ".outputdisabled";
                        }
                    }

                    tooth.SetMeshData_String("ToothModelFileName", toothModelFileName);

                    if (applyDrmsDfaIfLockedCrown)
                    {
                        // With the flag set, the file path is the project directory plus "<project
                        // name>-<tooth model file name>". Otherwise any file name is cleared.
                        tooth.FileName = Path.Join(r.Jaw.ProjectDir, r.Jaw.ProjectName + "-" + toothModelFileName);
                    }
                    else
                    {
                        tooth.FileName = null;
                    }

                    // A new result starts with no stored acceptance, feedback or rating.
                    CrownGenerationToothPartInformation.StoreUserAcceptanceType(tooth, null);
                    CrownGenerationToothPartInformation.StoreUserUserFeedback(tooth, null);
                    CrownGenerationToothPartInformation.StoreUserUserRating(tooth, null);

                    if (!isIntermediateTask)
                    {
                        // A final result is appended for its config id. Intermediate results with
                        // the same config id are disposed and removed, so they cannot be shown
                        // beside it.
                        if (toothInformation.FinalResults == null)
                        {
                            toothInformation.FinalResults = new List<KeyValuePair<ToothPart, int>>();
                        }
                        toothInformation.FinalResults.Add(new KeyValuePair<ToothPart, int>(tooth, res.ConfigId));
                        if (toothInformation.IntermediateResults != null)
                        {
                            toothInformation.IntermediateResults
                                .Where(x => x.Value == res.ConfigId)
                                .ToList()
                                .ForEach(x => x.Key?.Dispose());
                            toothInformation.IntermediateResults.RemoveAll(x => x.Value == res.ConfigId);
                        }

                        // Config 0 is the candidate for the main tooth model. Any positive config
                        // id, or a part that is already an alternative, becomes an alternative.
                        var shallBecomeAlternativeToothModel = tooth.PartType == ToothPartType.LB_ToothModelAlternativeAdaptation || res.ConfigId > 0; 
                        tooth.SerializationDisabled = false;
                        if (!shallBecomeAlternativeToothModel)
                        {
                            // With no existing tooth model or pontic, a conflicting possibly
                            // adapted part forces an alternative. With an existing one, downloaded
                            // jobs always become alternatives, and may be hidden depending on a
                            // setting.
                            var existing = t[ToothPartType.ToothModel] ?? t[ToothPartType.Pontic];
                            if (existing == null)
                            {
                                if (t.GetPartByType(ToothPartTypesPossiblyAlreadyAdaptedAndConflict) != null)
                                {
                                    shallBecomeAlternativeToothModel = true;
                                }
                            }
                            else
                            {
                                if (r.IsDownloadingExistingJobCrownsRightNow == true)
                                {
                                    shallBecomeAlternativeToothModel = true;
                                    if (DentalData.Config.ApplicationSettings.CloudBackendCrownGenerationFindExistingJobResultsHideNewAlternativeCrowns)
                                    {
                                        tooth.Visible = false;
                                    }
                                }
                            }

                            bool isCrownGenerationToothModelExisting = existing != null && existing.GetMeshData_Int("CloudCrownGenerationResult") > 0;
                            if (existing != null && tooth != existing)
                            {
                                // A null overwrite setting means overwrite only when the existing
                                // part is itself a crown generation result, and a null backup
                                // setting means the opposite. Example: with both settings null, an
                                // existing generated crown is overwritten in place, while an
                                // existing non-generated model keeps its place and the new crown
                                // becomes an alternative.
                                if (DentalData.Config.ApplicationSettings.CloudBackendCrownGenerationOverwriteExistingCrownGenToothModel ?? isCrownGenerationToothModelExisting)
                                {
                                    if (DentalData.Config.ApplicationSettings.CloudBackendCrownGenerationOverwriteExistingBackupPreviousAsAlternative ?? !isCrownGenerationToothModelExisting)
                                    {
                                        ErrorReporting.AddSessionEvent(sessionEventString + $", Status=WithResult, TriangleCount={tooth.TriangleCount}, ChangingExistingPartToToothModelAlternative=\"{existing.Name}\"{sessionEventStringDetails})");
                                        // When the existing part is backed up, it is demoted to an
                                        // alternative and the new crown takes the main tooth model
                                        // role.
                                        existing.PartType = ToothPartType.LB_ToothModelAlternativeAdaptation;
                                        existing = null;
                                        shallBecomeAlternativeToothModel = false;
                                    }
                                    else
                                    {
                                        ErrorReporting.AddSessionEvent(sessionEventString + $", Status=WithResult, TriangleCount={tooth.TriangleCount}, OverwritingExistingPart=\"{existing.Name}\"{sessionEventStringDetails})");
                                        // When overwriting, the existing part is backed up and
                                        // receives the new mesh, mesh data and matrix. It also
                                        // replaces the new part in `FinalResults`, the new part is
                                        // removed, and processing continues on the existing part.
                                        existing.Backup_StoreData(true);
                                        existing.CopyMeshFrom(tooth);
                                        existing.SetMeshData_FromMesh(tooth, true);
                                        existing.MatrixToWorld = tooth.MatrixToWorld;
                                        if (toothInformation.FinalResults.RemoveAll(x => x.Key == tooth) > 0)
                                        {
                                            toothInformation.FinalResults.Add(new KeyValuePair<ToothPart, int>(existing, res.ConfigId));
                                        }
                                        tooth.RemovePart();    
                                        tooth = existing;
                                    }
                                }
                                else
                                { 
                                    shallBecomeAlternativeToothModel = true;
                                }
                            }
                        }

                        // For pontic reconstruction types the part becomes a pontic. The optional
                        // conversion records its success as 1 or 0 in the mesh data.
                        if (((List<ReconstructionType>)(ReconstructionTypeCollection.Pontics)).Contains(t.ReconstructionType))
                        {
                            tooth.PartType = ToothPartType.Pontic;
                            if (DentalData.Config.ApplicationSettings.CloudBackendCrownGenerationToothModelToPonticIfRequired)
                            {
                                if (DentalData.ToothLibrary.ToothModelToPontic(tooth))
                                {
                                    ErrorReporting.AddSessionEvent(sessionEventString + $", Status=ConvertedToothModelToPontic, TriangleCount={tooth.TriangleCount}{sessionEventStringDetails})");
                                    tooth.SetMeshData_Int("CloudCrownGenerationConvertedToPontic", 1);
                                }
                                else
                                {
                                    tooth.SetMeshData_Int("CloudCrownGenerationConvertedToPontic", 0);
                                }
                            }
                        }
                        else
                        {
                            if (DentalData.Config.ApplicationSettings.CloudBackendCrownGenerationToothModelToPonticIfRequired && DentalData.DentalProjectImporter.LoadToothModelAsPonticFunction != null)
                            {
                                // Other reconstruction types ask the importer's callback. Only
                                // `true` makes a pontic; `false` or null keeps a tooth model.
                                var shouldLoadAsPontic = DentalData.DentalProjectImporter.LoadToothModelAsPonticFunction(t);
                                if (shouldLoadAsPontic.GetValueOrDefault(false))
                                {
                                    tooth.PartType = ToothPartType.Pontic;
                                    if (DentalData.ToothLibrary.ToothModelToPontic(tooth))
                                    {
                                        ErrorReporting.AddSessionEvent(sessionEventString + $", Status=ConvertedToothModelToPontic, TriangleCount={tooth.TriangleCount}{sessionEventStringDetails})");
                                        tooth.SetMeshData_Int("CloudCrownGenerationConvertedToPontic", 1);
                                    }
                                    else
                                    {
                                        tooth.SetMeshData_Int("CloudCrownGenerationConvertedToPontic", 0);
                                    }
                                }
                                else
                                {
                                    tooth.PartType = ToothPartType.ToothModel;
                                    if (DentalData.Config.ApplicationSettings.CloudBackendCrownGenerationPonticToToothModelIfRequired)
                                    {
                                        // If converting a pontic into a tooth model fails, a plane
                                        // cut is forced. The axis comes from the new part first,
                                        // then from the tooth. The last fallback is +Z for a lower
                                        // jaw, a natural antagonist or an unknown jaw side, and −Z
                                        // otherwise.
                                        if (!DentalData.ToothLibrary.PonticToToothModel(tooth))
                                        {
                                            // this is forced cut off in that case, so there is at least some base which is removed and staff
                                            var newAxisForCut = tooth.AxisOcclusal;
                                            if (newAxisForCut.isNaN_Or_Infinity || newAxisForCut.isZeroVector)
                                            {
                                                newAxisForCut = t.AxisOcclusal;
                                            }
                                            if (newAxisForCut.isNaN_Or_Infinity || newAxisForCut.isZeroVector)
                                            {
                                                newAxisForCut = t.IsLower.GetValueOrDefault(true) || t.Jaw.AntagonistType == AntagonistType.Natural ? Vec3.AxisZ : -Vec3.AxisZ; // this is just for cut off since automatic calculation failed beforehand anyway
                                            }
                                            if (!newAxisForCut.isNaN_Or_Infinity && !newAxisForCut.isZeroVector)
                                            {
                                                // The plane lies on the bounding box side opposite
                                                // the axis, oriented by that axis. The cut marks its
                                                // result with the `Tooth_FromAI` feature label.
                                                var boundingBoxX = tooth.GetBoundingBoxO_XY(newAxisForCut);
                                                var planeAtBackX = boundingBoxX.GetPlane(-1 * newAxisForCut);
                                                planeAtBackX = planeAtBackX.GetTranslated(-2); // 2mm is the maximum gap of material on the opposite site, this is just to make sure no matter what that this is always kept (will be an issue when connecting to a bridge or something properly and scanned model has a lot of artefacts)

                                                MeshFactoryDotNet.CutMeshByPlane(tooth, planeAtBackX, true, FeatureLabel.Tooth_FromAI);

                                                ErrorReporting.AddSessionEvent(sessionEventString + $", Status=WithResultPonticToToothModelForcedPlaneCut, TriangleCount={tooth.TriangleCount}{sessionEventStringDetails})");
                                            }
                                        }
                                        else
                                        {
                                            ErrorReporting.AddSessionEvent(sessionEventString + $", Status=WithResultPonticToToothModelDone, TriangleCount={tooth.TriangleCount}{sessionEventStringDetails})");
                                        }
                                    }
                                }
                            }
                            else
                            {
                                tooth.PartType = ToothPartType.ToothModel;
                                if (DentalData.Config.ApplicationSettings.CloudBackendCrownGenerationPonticToToothModelIfRequired)
                                {
                                    // This is the same forced-cut fallback as above, used when no
                                    // importer callback is set.
                                    if (!DentalData.ToothLibrary.PonticToToothModel(tooth))
                                    {
                                        // this is forced cut off in that case, so there is at least some base which is removed and staff
                                        var newAxisForCut = tooth.AxisOcclusal;
                                        if (newAxisForCut.isNaN_Or_Infinity || newAxisForCut.isZeroVector)
                                        {
                                            newAxisForCut = t.AxisOcclusal;
                                        }
                                        if (newAxisForCut.isNaN_Or_Infinity || newAxisForCut.isZeroVector)
                                        {
                                            newAxisForCut = t.IsLower.GetValueOrDefault(true) || t.Jaw.AntagonistType == AntagonistType.Natural ? Vec3.AxisZ : -Vec3.AxisZ; // this is just for cut off since automatic calculation failed beforehand anyway
                                        }
                                        if (!newAxisForCut.isNaN_Or_Infinity && !newAxisForCut.isZeroVector)
                                        {
                                            var boundingBoxX = tooth.GetBoundingBoxO_XY(newAxisForCut);
                                            var planeAtBackX = boundingBoxX.GetPlane(-1 * newAxisForCut);
                                            planeAtBackX = planeAtBackX.GetTranslated(-2); // 2mm is the maximum gap of material on the opposite site, this is just to make sure no matter what that this is always kept (will be an issue when connecting to a bridge or something properly and scanned model has a lot of artefacts)

                                            MeshFactoryDotNet.CutMeshByPlane(tooth, planeAtBackX, true, FeatureLabel.Tooth_FromAI);

                                            ErrorReporting.AddSessionEvent(sessionEventString + $", Status=WithResultPonticToToothModelForcedPlaneCut, TriangleCount={tooth.TriangleCount}{sessionEventStringDetails})");
                                        }
                                    }
                                    else
                                    {
                                        ErrorReporting.AddSessionEvent(sessionEventString + $", Status=WithResultPonticToToothModelDone, TriangleCount={tooth.TriangleCount}{sessionEventStringDetails})");
                                    }
                                }
                            }
                        }
                        // An alternative overrides whatever tooth model or pontic type was
                        // assigned above, while any pontic conversion already done stays.
                        if (shallBecomeAlternativeToothModel)
                        {
                            tooth.PartType = ToothPartType.LB_ToothModelAlternativeAdaptation;
                        }

                        // The processor bookkeeping is updated so that later processing skips
                        // crown generation for this part and treats placement and loading as
                        // already done.
                        tooth.ClearMeshData("CloudCrownGenerationSkipCrownGenerationProcessor");
                        tooth.ClearProcessorsUsed("DentalProcessors.CloudBackendCrownGenerationProcessor");
                        tooth.SetProcessorsUsed("DentalProcessors.CorrectPlacementProcessor");
                        tooth.SetProcessorsUsed("DentalProcessors.CorrectPlacementProcessorNew");
                        tooth.SetProcessorsUsed("DentalProcessors.LoadSingleToothmodelProcessorNew");

                        // Each created result goes into both the service-wide list and the task's
                        // own list, each under its own lock.
                        lastNewlyCreatedResult = new CreatedResultInformation(r, t, tooth, serviceRequestReasonAsString);
                        lock (this._createdResultInformation)
                        {
                            this._createdResultInformation.Add(lastNewlyCreatedResult);
                        }
                        lock (r.CreatedResultInformationOfFinalResults)
                        {
                            r.CreatedResultInformationOfFinalResults.Add(lastNewlyCreatedResult);
                        }
                    }
                    else
                    {
                        // An intermediate part is never serialized. An existing live intermediate
                        // part for the same config id is reused: it takes over mesh, matrix and
                        // axes, and the new part is removed and disposed. Otherwise the new part
                        // is added to the list.
                        tooth.PartType = ToothPartType.LB_CloudCrownGeneration_IntermediateResult;
                        tooth.SerializationDisabled = true;
                        if (toothInformation.IntermediateResults == null)
                        {
                            toothInformation.IntermediateResults = new List<KeyValuePair<ToothPart, int>>();
                        }

                        var existingIntermediateResult = toothInformation.IntermediateResults.Where(x => x.Value == res.ConfigId).ToList().FirstOrNull(x => !x.Key.IsDisposedViewerObject && x.Key.Tooth != null);
                        var existingIntermediateResultTooth = existingIntermediateResult.HasValue ? existingIntermediateResult.GetValueOrDefault().Key : null;
                        if (existingIntermediateResultTooth != null)
                        {
                            existingIntermediateResultTooth.CopyMeshFrom(tooth);
                            existingIntermediateResultTooth.MatrixToWorld = tooth.MatrixToWorld;
                            existingIntermediateResultTooth.AxisOcclusal = tooth.AxisOcclusal;
                            existingIntermediateResultTooth.AxisMesial = tooth.AxisMesial;
                            var tempOldTooth = tooth;
                            tooth = existingIntermediateResultTooth;
                            tempOldTooth.RemovePart();
                            tempOldTooth.Dispose();
                        }
                        else
                        {
                            toothInformation.IntermediateResults.Add(new KeyValuePair<ToothPart, int>(tooth, res.ConfigId));
                        }
                    }

                    // Color and opacity follow the final part type. The part is attached to the
                    // tooth only if it is not already one of its parts, as happens for a reused or
                    // overwritten part.
                    tooth.SetColorAndOpacityByType();
                    if (!t.IsPart(tooth))
                    {
                        t.AddPart(tooth);
                    }
                    tooth.ReapplyRenderEffectOnNextDraw();

                    if (!isIntermediateTask)
                    {
                        // A final result sets the estimated time of arrival to now. The
                        // notification then depends on whether a job is being downloaded and
                        // whether progress notifications with a consolidation keyword are enabled.
                        r.ProgressLastEstimatedTimeOfArrival = DateTime.UtcNow;

                        if (r.IsDownloadingExistingJobCrownsRightNow == true)
                        {
                            if (DentalData.Config.ApplicationSettings.CloudBackendCrownGenerationShowProgressAsNotifications && !string.IsNullOrWhiteSpace(r.ProgressNotificationConsolidationKeyword))
                            {
                                DentalGUIHelper.SolverenNotification.ShowOrConsolidate(ConfigBase.Translation.StringFormat("DentalServices.CrownGeneration.SucceededForToothDownloadExisting", toothNumberForDisplay), ConfigBase.Translation["DentalServices.CrownGeneration.Title"], "DentalServices.CrownGeneration.SucceededForToothDownloadExisting", r.ProgressNotificationConsolidationKeyword + "DownloadExisting", DentalGUIHelper.SolverenNotification.ConsolidationMode.ConsolidateToSessionAllMessages);
                            }
                            else
                            {
                                DentalGUIHelper.SolverenNotification.ShowOrConsolidate(ConfigBase.Translation.StringFormat("DentalServices.CrownGeneration.SucceededForToothDownloadExisting", toothNumberForDisplay), ConfigBase.Translation["DentalServices.CrownGeneration.Title"], "DentalServices.CrownGeneration.SucceededForToothDownloadExisting", "DentalServices.CrownGeneration.SucceededForToothDownloadExisting.ForRequestReasonGuid." + serviceRequestReason?.GuidString, DentalGUIHelper.SolverenNotification.ConsolidationMode.ConsolidateToSessionLastMessage);
                            }
                        }
                        else if (DentalData.Config.ApplicationSettings.CloudBackendCrownGenerationShowProgressAsNotifications && !string.IsNullOrWhiteSpace(r.ProgressNotificationConsolidationKeyword))
                        {
                            DentalGUIHelper.SolverenNotification.ShowOrConsolidate(ConfigBase.Translation.StringFormat("DentalServices.CrownGeneration.SucceededForTooth", toothNumberForDisplay), ConfigBase.Translation["DentalServices.CrownGeneration.Title"], "CloudService.Status.Success", r.ProgressNotificationConsolidationKeyword, DentalGUIHelper.SolverenNotification.ConsolidationMode.ConsolidateToSessionAllMessages);
                        }
                        else
                        {
                            DentalGUIHelper.SolverenNotification.ShowOrConsolidate(ConfigBase.Translation.StringFormat("DentalServices.CrownGeneration.SucceededForTooth", toothNumberForDisplay), ConfigBase.Translation["DentalServices.CrownGeneration.Title"], "CloudService.Status.Success", "DentalServices.CrownGeneration.SucceededForTooth.ForRequestReasonGuid." + serviceRequestReason?.GuidString, DentalGUIHelper.SolverenNotification.ConsolidationMode.ConsolidateToSessionLastMessage);
                        }
                    }
                    else
                    {
                        // Intermediate results show an informational message consolidated per
                        // request reason GUID.
                        DentalGUIHelper.SolverenNotification.ShowOrConsolidate(ConfigBase.Translation.StringFormat("DentalServices.CrownGeneration.SucceededInterimForTooth", toothNumberForDisplay), ConfigBase.Translation["DentalServices.CrownGeneration.Title"], MessageBoxImage.Information, "DentalServices.CrownGeneration.SucceededInterimForTooth.ForRequestReasonGuid." + serviceRequestReason?.GuidString, DentalGUIHelper.SolverenNotification.ConsolidationMode.ConsolidateToSessionLastMessage);
                    }


                    // Listeners of the jaw learn that a tooth model was loaded for this tooth.
                    t.Jaw?.RaiseOnToothChanged(t, null, ToothChangedReason.LoadToothModel);

                    // save tooth model
                    if (DentalData.Config.ApplicationSettings.CloudBackendCrownGenerationAutoSaveToothModelToProjectFolder)
                    {
                        // Auto-save writes only this part and its type into the project directory.
                        // It skips alternatives and empty meshes, then files a cloud upload
                        // request for the saved files.
                        if (t.Jaw != null)
                        {
                            if (tooth.TriangleCount > 0)
                            {
                                if (!(tooth.PartType == ToothPartType.LB_ToothModelAlternativeAdaptation))
                                {
                                    string pathProjectName = null;
                                    string pathSubfolder = null;
                                    var allFilesSaved = DentalData.DentalProjectFileWriter.ExportToothModelsToProjectDir(t.Jaw, true, ref pathProjectName, ref pathSubfolder, new ToothPartTypeCollection {
                                        tooth.PartType
                                    }, false, new List<ToothPart>
                                    {
                                        tooth

                                    });
                                    DentalData.Services.CloudStorageAccessor.WriteCloudStorageUploadRequestIfEnabled(t.Jaw, "AutoSaveCrownGenerationToothModels", allFilesSaved.Values);
                                }
                            }
                        }
                    }
                }

                return true;
            }
            finally
            {
                // This also runs for every early return. The task is marked ended when it is
                // disposed, when this was the final call, or when a final result arrived and no
                // results are postponed.
                if (r != null && !r.CalculationEnded.GetValueOrDefault(false))
                {
                    if (r.IsDisposed.GetValueOrDefault(false) || isFinalTask || (r.CalculationEndedWithFinalResult.GetValueOrDefault(false) && !r.ReceivedResultsPostponedPresent))
                    {
                        r.CalculationEnded = true;
                    }
                }
                this.OnCalculationEndedEvent?.Invoke(r, lastNewlyCreatedResult); // after CalculationEnded = true only, otherwise might open different things or that UI for feedback gets blocked for this calculation
                // Without feedback collection a final task is disposed together with all its
                // parts. With it, the parts are kept and the task is only closed, so they stay
                // available for feedback.
                if (isFinalTask)
                {
                    if (this.CollectFinishedTasksForFeedback == false)
                    {
                        r.DisposeShallDestroyAllParts = true;
                        r.Dispose();
                        this.AwaitEndedTaskInFutureWhichIsRequiredToAvoidUnhandledExceptionInFinalizer(r);
                    }
                    else
                    {
                        r.DisposeShallDestroyAllParts = false;
                        r.CloseEverything(true);
                        this.AwaitEndedTaskInFutureWhichIsRequiredToAvoidUnhandledExceptionInFinalizer(r);
                    }
                }
            }
        }
    }
}
