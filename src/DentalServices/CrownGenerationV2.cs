/*
 * Starts a cloud crown-generation run for a group of teeth and wires its progress, results and
 * errors back into a shared RunningTaskInformation record. The method fills that record, tells
 * OnCalculationStarted listeners, and builds a comma-joined feature-flag string. It then collects
 * the jaw metadata, case labels and per-tooth configs from the upper jaw part. It hands these to
 * the V2 web-portal service through TaskUtil.RunTask without awaiting it, passing callbacks that
 * route results to ReceiveResult and errors to FinishCrownGeneration. A progress closure turns the
 * service's percentage, step and remaining time into upload-end and arrival estimates, optional
 * notifications and OnCalculationProgress events.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading.Tasks;
using System.Threading;
using System.Globalization;
using DentalBaseDotNet;
using DentalData;
using DentalConfig;
using DentalGUIHelper;
using Solveren.Rpc.Ai.Crowngeneration.Common;
using DentalBaseDotNet.RestApi16;
using System.Diagnostics;

namespace DentalServices
{
    public partial class CrownGeneration
    {
        /// <summary>
        /// Only the path where primaryTooth is null reaches the service; a non-null primaryTooth
        /// always ends in an exception. Whatever happens, the waiting-screen callback and callBack
        /// run in the finally block.
        /// </summary>
        public async Task StartCrownGeneration(List<Tooth> teethToCalculateInOneTask, DentalData.ToothPart jawScanUpper, DentalData.ToothPart jawScanLower, bool automaticRestoration, List<CrownGenerationFeatureFlag> crownGenerationFeatureFlags, Tooth primaryTooth, Action<string> GetWaitingScreenStopActionTrackerCallId, Action callBack)
        {
            // Declared before the try so the catch and finally blocks can pass it to
            // FinishCrownGeneration and read its tracker call id.
            RunningTaskInformation r = null;
            ServiceRequestReason RequestReason = CrownGenerationRequestReason;
            // A non-blank CrownGenerationTeethNumbers overrides the numbers derived from the teeth
            // list; surrounding whitespace is trimmed either way.
            string ToothNumbers = CrownGenerationTeethNumbers.Trim() == "" ? Tooth.ToThothNumberInformation(teethToCalculateInOneTask) : CrownGenerationTeethNumbers.Trim();
            // Appends the display numbers in parentheses only when they are non-blank, e.g. "11"
            // and "21" give "11 (21)", while "11" and "" stay "11".
            string ToothNumbersForDisplay = ToothNumbers + (CrownGenerationTeethNumbersForDisplay.Trim() != "" ? " (" + CrownGenerationTeethNumbersForDisplay.Trim() + ")" : "");
            // UTC start time, kept on r and used for log timestamps and for the elapsed-time part
            // of the time-based percentage.
            DateTime st = DateTime.UtcNow;
            int TaskAPIVersion = CrownGenerationServiceVersion;
            try
            {
                // Bitmap input is allowed only when a primary tooth is given, but that branch
                // currently throws before any service call.
                StartCrownGenerationFlags startCrownGenerationFlags = primaryTooth != null ? StartCrownGenerationFlags.AllowBitmapAsInput : StartCrownGenerationFlags.None;

                bool automaticRestorationCrownGeneration = automaticRestoration; // if restoration-tooth was set then with this variable true the restoration-tooth itself will be calculated not only its opponents.

                // Registers this run against the request reason by raising its use counter, so the
                // reason is counted as in use while r holds it.
                r = new RunningTaskInformation();
                r.RequestReason = RequestReason;
                if (RequestReason != null)
                    RequestReason.InUseCounter++;
                r.ToothNumbers = ToothNumbers;
                r.StartTime = st;
                r.toothPartMeshLowerJaw = jawScanLower;
                r.toothPartMeshUpperJaw = jawScanUpper;

                // The watchdog is created only when the cloud-backend setting asks for it;
                // otherwise null is passed on to the service.
                AsyncOperationWatchDog watchDog = null;
                if (DentalData.Config.ApplicationSettings.CloudBackendUseWatchdog)
                    watchDog = new AsyncOperationWatchDog();

                if (OnCalculationStarted != null)
                {
                    // A failing OnCalculationStarted listener must not stop the run, so its
                    // exception is reported wrapped and ignored; cancellation-like exceptions are
                    // not reported.
                    try
                    {
                        var toothNums = new List<int>();
                        foreach (var t in teethToCalculateInOneTask)
                            toothNums.Add(t.ToothNumber);
                        OnCalculationStarted(r, toothNums);
                    }
                    catch (Exception ex) when (!DentalService.IsOperationCancelledExceptionOrSimilarCause(ex))
                    {
                        ErrorReporting.HandleException(new Exception("OnCalculationStartedExceptionIgnored", ex));
                    }
                }

                // Uses r's cancellation source when one exists, otherwise a default token that can
                // never be cancelled.
                CancellationToken cancelToken;
                if (r.cancellationTokenSource != null)
                {
                    cancelToken = r.cancellationTokenSource.Token;
                }
                else
                {
                    cancelToken = new CancellationToken();
                }

                r.LogEvent("Creating new AsyncOperationSubwatch3");
                Debug.WriteLine("Creating new AsyncOperationSubwatch3");

                bool useKeepSameToothMetaDataUser = startCrownGenerationFlags.HasFlag(StartCrownGenerationFlags.KeepSameToothMetaDataUser);
                // Config sets are gathered only when progress-by-config-sets is enabled; otherwise
                // the array is empty and the debug string is just "ConfigSets=".
                object[] configSets = DentalData.Config.ApplicationSettings.CloudBackendCrownGenerationShowProgressByConfigSets ? DataBasic.GetAllImplementations(typeof(ICrownGenerationConfigSet)).ToArray() : new object[0];
                string configSetsDebugString = "ConfigSets=" + string.Join(";", configSets.Select(x => x.GetType().FullName + ":" + string.Join(",", ((ICrownGenerationConfigSet)x).GetCrownGenerationConfigSetOptions(jawScanUpper?.Patient, new List<int>(), true).Select(y => y.SettingsKey + ":" + y.IsEnabled))));
                // Resets the tracker's progress to zero and logs the change, but only when r
                // already has a tracker call id.
                if (r.AsyncOperationTrackerCallId != null)
                {
                    r.AsyncOperationTracker.ChangeProgress(r.AsyncOperationTrackerCallId, 0, null);
                    r.LogEvent("CalculationProgressChange", (0).ToString(), r.ProgressLast?.Item2.ToString(), "ctn=" + r.ToothNumbers);
                }

                string crownGenerationFeatureFlagString = null;
                // Joins the flags' API strings with commas, e.g. "a" and "b" give "a,b"; an empty
                // list leaves the string null.
                foreach (CrownGenerationFeatureFlag crownGenerationFeatureFlag in crownGenerationFeatureFlags)
                {
                    if (crownGenerationFeatureFlagString == null)
                        crownGenerationFeatureFlagString = crownGenerationFeatureFlag.ApiString;
                    else
                        crownGenerationFeatureFlagString += "," + crownGenerationFeatureFlag.ApiString;
                }

                if (primaryTooth == null)
                {
                    // Both jaw parts must belong to the same non-null patient and at least one
                    // tooth must be given; otherwise the else branch throws.
                    if (teethToCalculateInOneTask.Count > 0 && r.toothPartMeshUpperJaw?.Patient != null && r.toothPartMeshLowerJaw?.Patient != null && r.toothPartMeshUpperJaw.Patient == r.toothPartMeshLowerJaw.Patient)
                    {
                        List<int> loadExtraToothPartsForUpperAndLower = new List<int>();
                        // An automatic restoration of a single tooth marked Restoration leaves the
                        // extra-parts list empty; every other case lists all requested tooth
                        // numbers.
                        bool isAutomaticRestorationCrownGenerationForRestorationTooth = teethToCalculateInOneTask.Count == 1 && automaticRestorationCrownGeneration && teethToCalculateInOneTask[0].Status == ToothStatusEnum.Restoration;
                        if (!isAutomaticRestorationCrownGenerationForRestorationTooth)
                        {
                            foreach (Tooth t in teethToCalculateInOneTask)
                            {
                                loadExtraToothPartsForUpperAndLower.Add(t.ToothNumber);
                            }
                        }

                        // Loads the full patient data from the server first when it is known to be
                        // unavailable, so the metadata and label calls below see complete data.
                        if (jawScanUpper.Patient?.ActualPatientDataAvailable == false)
                            jawScanUpper.Patient.FullDownloadFromServerAndLoadData();

                        // A case id is sent only while the mesh setup is at the Segmentation step;
                        // otherwise the default value is passed.
                        PatientId caseId = MeshSetupStep == MeshSetupStep.Segmentation ? (PatientId)r.toothPartMeshUpperJaw.Patient : default;

                        r.CrownGenerationUploadCanceled = false;

                        // Supplies the hash of the original scan files and the scan metadata from
                        // the upper jaw part.
                        r.toothPartMeshUpperJaw.GetMetaDataToSendToCrownGeneration(out string scanDataOriginalFilesHash, out IScanMetadata metaData);

                        r.ProgressLastEstimatedTimeOfUploadingFinished = null;

                        // Estimated compute time in seconds, excluding upload and download, based
                        // on the lower jaw's triangle count. The progress closure subtracts it
                        // from the remaining time to estimate when the upload ends.
                        int estimatedDurationOfOperationWithoutUploadDownload = r.toothPartMeshUpperJaw.GetDurationEstimationAsSeconds(r.toothPartMeshLowerJaw.GetTriangleCount());

                        CrownGenerationCaseLabels crownGenerationCaseLabels = r.toothPartMeshUpperJaw.GetCrownGenerationCaseLabels(r.toothPartMeshLowerJaw.Jaw, new List<int>(), Tooth.ToNumberList(teethToCalculateInOneTask), crownGenerationFeatureFlagString, MDEnvironment.ToCrownGenerationInterface.AsProtoRequestServiceFlag(), MDEnvironment.ToCrownGenerationInterface.AsProtoRequestReason(RequestReason), r.DentalServiceUseCaseId, automaticRestoration);

                        List<CrownGenerationToothConfig> apiToothConfigs = r.toothPartMeshUpperJaw.GetApiToothConfig(r.toothPartMeshLowerJaw.Jaw, teethToCalculateInOneTask);

                        IReadOnlyCollection<CrownGenerationAlreadyDownloadedCrown> ignoreList;
                        // Already downloaded crowns are passed as an ignore list only when the
                        // KeepSameToothMetaDataUser flag is set; otherwise null is sent.
                        if (startCrownGenerationFlags.HasFlag(StartCrownGenerationFlags.KeepSameToothMetaDataUser))
                            ignoreList = r.toothPartMeshUpperJaw.GetAlreadyDownloadedCrowns(r.toothPartMeshLowerJaw, teethToCalculateInOneTask);
                        else
                            ignoreList = null;

                        Action<Tuple<int, CrownGenerationProgress, TimeSpan>> progress
                                  = (Tuple<int, CrownGenerationProgress, TimeSpan> percentageAndInfo) =>
                                  {
                                      try
                                      {
                                          // Progress arriving after the run has ended, with or
                                          // without a final result, is dropped so it cannot
                                          // overwrite the finished state.
                                          if (r.CalculationEndedWithFinalResult == true)
                                              return;

                                          if (r.CalculationEnded == true)
                                              return;

                                          int percentage = percentageAndInfo.Item1;
                                          CrownGenerationProgress step = percentageAndInfo.Item2;
                                          TimeSpan absoluteRemainingEstimatedDuration = percentageAndInfo.Item3;

                                          DateTime estimatedArrivalTime;
                                          // Any step past UploadingScan means the upload is over,
                                          // so the upload-end time is pinned to now and r records
                                          // how far the backend has come.
                                          if (step > CrownGenerationProgress.UploadingScan) // have been back to progress after upload was started.
                                          {
                                              r.ProgressLastEstimatedTimeOfUploadingFinished = DateTime.Now;
                                              r.IsCalculatingAfterDataUpload = true;
                                              if (step == CrownGenerationProgress.Segmented)
                                                  r.IsCalculatingAfterSegmentation = true;
                                              else if (step == CrownGenerationProgress.PreliminaryResult)
                                                  r.IsCalculatingAfterPreliminaryResults = true;
                                          }
                                          else if (r.IsCalculatingAfterDataUpload != true)
                                          {
                                              // Before the upload ends, its remaining time is the
                                              // total remaining time minus the compute estimate.
                                              // For example, 300 s remaining with a 120 s estimate
                                              // puts the upload end 180 s from now. A zero or
                                              // negative result is clamped to now.
                                              TimeSpan remainingEstimatedDurationOfUploadingFileToServer = absoluteRemainingEstimatedDuration - TimeSpan.FromSeconds(estimatedDurationOfOperationWithoutUploadDownload);
                                              if (remainingEstimatedDurationOfUploadingFileToServer.TotalSeconds > 0)
                                              {
                                                  r.ProgressLastEstimatedTimeOfUploadingFinished = DateTime.Now + remainingEstimatedDurationOfUploadingFileToServer;
                                              }
                                              else
                                              {
                                                  r.ProgressLastEstimatedTimeOfUploadingFinished = DateTime.Now;
                                              }
                                          }

                                          estimatedArrivalTime = DateTime.Now + absoluteRemainingEstimatedDuration;
                                          if (DentalData.Config.ApplicationSettings.CloudBackendCrownGenerationShowProgressPercentageByTime)
                                          {
                                              // We use this mathetmatical equation to show a progress bar for long running tasks:
                                              // Since we cannot know how long a task really takes, we go as far toward 100 percent progress, that it seems most probable at a certain point (but still aligned with the expected timestamp the operation will complete at)

                                              // 1 - T_Rest_Expected / T_Total_Expected = fraction gone 

                                              // We know T_Rest_Expected (from the WebPortal based V2.1 API).
                                              // We know T_Total_Expected since we know the time the estimated time of arrival (absoluteRemainingEstimatedDuration) and the time passed since DateTime.Now - r.StartTime.ToLocalTime() == T_Op_Already_For_X_Seconds with
                                              // T_Total_Expected = T_Op_Already_For_X_Seconds + T_Rest_Expected

                                              double percentageFinished = (1 - absoluteRemainingEstimatedDuration.TotalSeconds / (DateTime.Now + absoluteRemainingEstimatedDuration - r.StartTime.ToLocalTime()).TotalSeconds) * 100;
                                              // Worked example: started 60 s ago with 180 s
                                              // remaining gives 1 - 180/240 = 25 %. NaN arises
                                              // when the remaining and total times are both zero;
                                              // the result is clamped to the 0 to 100 range.
                                              if (double.IsNaN(percentageFinished) || percentageFinished <= 0) // (if less than 0, it might be a float rounding error)
                                                  percentageFinished = 0;
                                              else if (percentageFinished > 100)
                                                  percentageFinished = 100;

                                              percentage = (int)Math.Round(percentageFinished);

                                              // Rebuilds the tuple so ProgressLast stores the
                                              // time-based percentage rather than the one the
                                              // service reported.
                                              percentageAndInfo = new Tuple<int, CrownGenerationProgress, TimeSpan>(percentage, step, absoluteRemainingEstimatedDuration);
                                          }

                                          if (DentalData.Config.ApplicationSettings.CloudBackendCrownGenerationShowProgressAsNotifications)
                                          {
                                              // The consolidation keyword is built once per run
                                              // from the request reason and tooth numbers, so
                                              // later notifications of this run merge into one.
                                              if (r.ProgressNotificationConsolidationKeyword == null)
                                                  r.ProgressNotificationConsolidationKeyword = "DentalServices.CrownGeneration.Starting.ForRequestReasonGuid." + RequestReason?.GuidString + "_ProgressTooth_" + ToothNumbers;
                                              // The Finished step shows no progress notification,
                                              // but the session event below is still logged for
                                              // every step.
                                              if (step != CrownGenerationProgress.Finished)
                                                  SolverenNotification.ShowOrConsolidate(ConfigBase.Translation.StringFormat("DentalServices.CrownGeneration.RunningForTooth_" + step.ToString(), ToothNumbersForDisplay, percentage, (DateTime.Now + absoluteRemainingEstimatedDuration).ToString("T", CultureInfo.CurrentCulture)), ConfigBase.Translation["DentalServices.CrownGeneration.Title"], "DentalServices.CrownGeneration.RunningForTooth_" + step.ToString(), r.ProgressNotificationConsolidationKeyword, SolverenNotification.ConsolidationMode.Combine);
                                              ErrorReporting.AddSessionEvent($"CrownGenerationAsyncProgressTask(ToothNumbers={ToothNumbers}, StartTimeUtc={st.ToString(LogDateTimeFormat, CultureInfo.InvariantCulture)}, UpperJaw=\"{jawScanUpper?.Name}\", LowerJaw=\"{jawScanLower?.Name}\", {configSetsDebugString}, RequestReason={RequestReason?.ToSessionEventString()}, EstimatedOperationDuration={estimatedDurationOfOperationWithoutUploadDownload}s, ProgressPercentage={percentage}, ProgressStep={step}, RemainingDuration={absoluteRemainingEstimatedDuration}, APIVersion={TaskAPIVersion})");
                                          }

                                          // Stored on r so later readers see the latest progress
                                          // and arrival time, and listeners then get the same
                                          // values.
                                          r.ProgressLast = percentageAndInfo;
                                          r.ProgressLastEstimatedTimeOfArrival = estimatedArrivalTime;
                                          OnCalculationProgress?.Invoke(r, percentage, step, estimatedArrivalTime);
                                      }
                                      catch (Exception ex)
                                      {
                                          // Exceptions inside the progress callback are swallowed
                                          // so the service keeps running; only those not caused by
                                          // cancellation are reported.
                                          if (!DentalService.IsOperationCancelledExceptionOrSimilarCause(ex))
                                              ErrorReporting.HandleException(new Exception("CrownGenerationAsyncProgressTaskException", ex));
                                      }
                                  };

                        // The RunTask result is not awaited, so this method continues at once. The
                        // service sets the use case id on r, sends each result to ReceiveResult
                        // with its step, and sends errors to FinishCrownGeneration.
                        TaskUtil.RunTask(async () =>
                        {
                            await WebPortalServiceFactory.Instance.CreateCrownGenerationServiceV2().FindExistingJobResultsAndDownloadThem(crownGenerationCaseLabels, r.toothPartMeshUpperJaw, r.toothPartMeshLowerJaw, apiToothConfigs, ignoreList, watchDog, (useCaseId) => r.DentalServiceUseCaseId = useCaseId, async (A) => { await ReceiveResult(A, A.Step, r, false); }, progress, async (exc) => { await FinishCrownGeneration(r, true, exc); }, caseId);
                        }, "ExocadAiImaging.StartTask", View.MainWindow);

                        // Returns early when the run already ended, so no second search is started
                        // for a finished task.
                        if (r.CalculationEndedWithFinalResult == true)
                            return;

                        if (r.CalculationEnded == true)
                            return;

                        // This is true when the config list is null or every tooth config has a
                        // segmentation.
                        if (apiToothConfigs?.Any(x => x.ToothSegmentation == null) != true)
                        {
                            // For exactly one tooth, a further search and download call is started
                            // with the same arguments and its use case id is logged as a session
                            // event.
                            if (teethToCalculateInOneTask.Count == 1)
                            {
                                string useCaseId = teethToCalculateInOneTask[0].GetUseCaseIdInFdi(true);
                                ErrorReporting.AddSessionEvent($"CrownGenerationWaitingForTaskResult({useCaseId})");
                                TaskUtil.RunTask(async () =>
                                {
                                    await WebPortalServiceFactory.Instance.CreateCrownGenerationServiceV2().FindExistingJobResultsAndDownloadThem(crownGenerationCaseLabels, r.toothPartMeshUpperJaw, r.toothPartMeshLowerJaw, apiToothConfigs, ignoreList, watchDog, (useCaseIdFromOtherRequest) => r.DentalServiceUseCaseId = useCaseIdFromOtherRequest, async (A) => { await ReceiveResult(A, A.Step, r, false); }, progress, async (exc) => { await FinishCrownGeneration(r, true, exc); }, caseId);
                                }, "ExocadAiImaging.StartTask", View.MainWindow);
                            }
                        }
                    }
                    else
                    {
                        // Reached with no teeth, a jaw part without a patient, or jaws from
                        // different patients; the catch below still finishes the run before
                        // rethrowing.
                        throw new Exception("Cannot call CrownGeneration service.");
                    }
                }
                else if (primaryTooth.ToothPart != null)
                {
                    throw new NotSupportedException();
                }
                else
                {
                    throw new InvalidOperationException("Tooth has not Mesh based scan part.");
                }
            }
            catch (Exception ex)
            {
                // Marks the run as finished with the error so listeners and r leave the running
                // state, then rethrows to the caller.
                await FinishCrownGeneration(r, true, ex);
                throw;
            }
            finally
            {
                // Runs on success and on failure alike, handing over the tracker call id, which
                // may be null, so the waiting screen can stop it.
                GetWaitingScreenStopActionTrackerCallId?.Invoke(r.AsyncOperationTrackerCallId);

                callBack?.Invoke();
            }
        }
    }
}
