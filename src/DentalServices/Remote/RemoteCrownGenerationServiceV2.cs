/*
 * Client side of a remote crown-generation service reached over gRPC. It uploads jaw and per-tooth
 * meshes through a hash-keyed mesh cache, sends crown requests, and turns streamed or stored
 * results into CrownGenerationResult objects that are handed to caller callbacks.
 * GenerateMultiCrown is the streaming path: it authenticates, estimates durations from throughput,
 * uploads meshes, opens a server stream and consumes DownloadResults, which pulls output meshes
 * and yields results one at a time while progress is reported. CreateJob and GetJobStatus start
 * and poll a job. FindExistingJobResultsToothNumberOnly and FindExistingJobResultsAndDownloadThem
 * query stored results by case labels and share one ordering and filtering helper, while
 * ConvertToothConfig is the common step that turns a tooth config into its wire message. Instance
 * methods read the use case id, request reason and cancellation token from the base class, and
 * most of them write session events that carry APIVersion.
 */
using DentalBaseDotNet;
using DentalConfig;
using DentalData;
using DentalData.Config;
using EnumerableExtensions;
using Solveren.Rpc;
using Solveren.Rpc.Ai.Crowngeneration.Common;
using Solveren.Rpc.Ai.Crowngeneration.V2;
using Solveren.Rpc.Mesh.V1;
using Google.Protobuf;
using Google.Protobuf.Collections;
using Google.Protobuf.WellKnownTypes;
using Grpc.Core;
using Grpc.Net.Client;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

namespace DentalServices.Remote
{
    using MockingMethod = Solveren.Rpc.Ai.Crowngeneration.Common.MockMode;

    /// <summary>
    /// Implements ICrownGenerationServiceV2 on top of RemoteDentalService. The constructor is
    /// private, so instances come only from ForInvoker, and both gRPC clients it holds are built
    /// from the same invoker provider that the base class receives.
    /// </summary>
    internal class RemoteCrownGenerationServiceV2 : RemoteDentalService, ICrownGenerationServiceV2
    {
        /// <summary>
        /// Every mesh this class sends goes through Put, which returns a hash that is turned into a
        /// mesh key inside a request. Every result mesh comes back through PullMesh using the hash
        /// found in a response.
        /// </summary>
        private readonly RemoteMeshService _meshCache;

        /// <summary>
        /// Client for the crown RPCs: the streaming GenerateMultiCrown call, feedback reporting,
        /// job creation, job status and FindCrowns.
        /// </summary>
        private readonly CrownGenerationService.CrownGenerationServiceClient _client;

        private RemoteCrownGenerationServiceV2(Func<CallInvoker> invokerProvider, IDentalServiceOwner owner) : base(invokerProvider, owner)
        {
            // Both clients are created through the base class's CreateRpcClient, so they are bound
            // to whatever invoker the provider supplies.
            _client = CreateRpcClient(invoker => new CrownGenerationService.CrownGenerationServiceClient(invoker));
            // The use case id is passed as a lambda rather than a value, so the mesh service reads
            // CurrentUseCaseId each time it runs and does not keep the id that was current at
            // construction.
            _meshCache = new RemoteMeshService(
                CreateRpcClient(invoker => new Solveren.Rpc.Mesh.V1.MeshService.MeshServiceClient(invoker)), 
                useCaseIdAccessor: () => CurrentUseCaseId);
        }

        public override bool RemoteServiceRequiresCaseTracking => false;

        /// <summary>
        /// Fixed at 2 and written into nearly every session event and error text in this class, so
        /// log entries from this path can be told apart by the APIVersion field.
        /// </summary>
        public readonly int APIVersion = 2;

        /// <summary>
        /// Factory for this service. A null invokerProvider is rejected with ArgumentNullException
        /// before the base constructor runs; owner is passed on without a check here.
        /// </summary>
        public static RemoteCrownGenerationServiceV2 ForInvoker(Func<CallInvoker> invokerProvider, IDentalServiceOwner owner)
        {
            if (invokerProvider == null) throw new ArgumentNullException(nameof(invokerProvider));
            return new RemoteCrownGenerationServiceV2(invokerProvider, owner);
        }

        /// <summary>
        /// Streams crown generation for all configs whose MissingToothType is GenerateCrown,
        /// sending the remaining configs (neighbours, residuals) as context. Results arrive one by
        /// one through resultCallback and progress as (percent, stage, remaining time) tuples. On
        /// any failure the error is logged, endedWithErrorOrCancelCallback gets it if present, and
        /// an exception is then rethrown, either the original or a wrapper, depending on how far
        /// the call got. crownGenerationFeatureFlags must be non-null because it is enumerated
        /// directly.
        /// </summary>
        public async Task GenerateMultiCrown(ToothPartMesh lowerJawMesh, ToothPartMesh upperJawMesh, CacheControl cacheControl, bool mockMode, IReadOnlyCollection<CrownGenerationToothConfig> toothConfigsAllIncludingNeighborsAndRisiduals, AsyncOperationWatchDog watchDog, Action<string> callerGetYourUseCaseId, Func<CrownGenerationResult, Task> resultCallback, Action<Tuple<int, CrownGenerationProgress, TimeSpan>> progressCallback, Func<Exception, Task> endedWithErrorOrCancelCallback, PatientId? caseId, IReadOnlyCollection<CrownGenerationFeatureFlag> crownGenerationFeatureFlags, CrownGenerationCaseLabels caseLabels, CrownGenerationExportBehavior exportBehavior)
        {            
            // Token and request reason are read once, so every upload, the RPC and the result
            // stream all use the same values for the whole operation.
            var passCancelToken = CurrentCancellationToken;
            var requestReason = CurrentRequestReason;
            // True while the remote stream is open and no result is being delivered, false during
            // uploads and while resultCallback runs. The catch block reads it to decide whether a
            // non-cancel failure is wrapped as already handled or rethrown as is.
            bool callerCanStillReceiveResult = false;
            // Starts empty so that the catch block can still build its messages when the failure
            // happens before the counts below are known.
            string logInfoForCrownCount = "";
            try
            {
                // Only configs marked GenerateCrown count as requested crowns. An input with none
                // of them fails here, before authentication or any upload happens.
                var toothConfigs = toothConfigsAllIncludingNeighborsAndRisiduals.Where(x => x.MissingToothType == MissingToothType.GenerateCrown).ToList();
                var toothGenCount = toothConfigs.Count;
                if (toothGenCount == 0)
                    throw new DentalServiceException("NoMissingToothTypeGenerateCrown");
                // Example: 5 configs of which 2 are GenerateCrown give CrownsRequested=2 and
                // OtherTeeth=3. PreExistingCrowns counts only the non-generated teeth that carry a
                // pre-existing crown mesh.
                var toothHelpCount = toothConfigsAllIncludingNeighborsAndRisiduals.Count() - toothGenCount;
                var preExistingCrownCount = toothConfigsAllIncludingNeighborsAndRisiduals.Count(x => x.PreExistingCrown != null && x.MissingToothType != MissingToothType.GenerateCrown);
                logInfoForCrownCount = $", CrownsRequested={toothGenCount}, OtherTeeth={toothHelpCount}, PreExistingCrowns={preExistingCrownCount}";
                // The export behaviour appears in the log text only when it is not Disabled.
                if (exportBehavior != CrownGenerationExportBehavior.Disabled)
                    logInfoForCrownCount += $", ExportBehavior={exportBehavior}";
                // Authentication is passed the number of crowns to generate. The returned headers
                // are reused for every mesh upload and for the streaming call.
                var authHeaders = await AuthenticationUtils.AuthenticateOperation(OperationIds.CrownGenerationGenerateCrown,
                    Owner.RemoteAddress, toothGenCount, requestReason, CurrentUseCaseId, passCancelToken).ConfigureAwait(false);
                if (resultCallback == null)
                    throw new ArgumentNullException(nameof(resultCallback));
                // The invocation tag lists only the FDI numbers of the crowns to generate, not the
                // context teeth.
                SetInvocationTag(new InvocationTag.ToothNumbers([.. toothConfigs.Select(tc => tc.MissingToothFdiNo)]));
                // The caller gets the use case id before any upload starts, so it can correlate
                // later events even if the operation fails early.
                callerGetYourUseCaseId?.Invoke(CurrentUseCaseId);
                // MockMode maps the boolean onto Enabled or Default; Default is the value sent
                // when mocking is off.
                var requestData = new MultiCrownGenerationRequest
                {
                    Metadata = Messages.ToMessage(Messages.ScanMetadata()),
                    CacheControl = cacheControl,
                    MockMode = mockMode ? MockingMethod.Enabled : MockingMethod.Default,
                    ExportBehavior = exportBehavior,
                };
                // The case identifier is added only when one is given; without it the Iid field
                // stays unset.
                if (caseId != null)
                    requestData.Iid = caseId.Value.ToIid();

                // The server-side duration starts from a configured default. It is replaced by the
                // monitoring service's expected duration for this operation when that value is
                // above zero, plus a share for each tooth after the first. Example: expected 60 s,
                // factor 1, three crowns: 60 + 60*1*2 = 180 s.
                var calcTime = TimeSpan.FromSeconds(DentalData.Config.ApplicationSettings.CloudBackendCrownGenerationEstimatedDuration);
                var crownGenFeature = DentalServiceFactory.MonitoringServiceInstance?.GetCachedFeatures()?.AvailableOperations.FirstOrDefault(x => x.Id == OperationIds.CrownGenerationGenerateCrown);
                if (crownGenFeature != null && crownGenFeature.ExpectedDuration > 0)
                {
                    calcTime = TimeSpan.FromSeconds(crownGenFeature.ExpectedDuration);
                    if (toothConfigs?.Count > 1)
                        calcTime += TimeSpan.FromSeconds(crownGenFeature.ExpectedDuration * DentalData.Config.ApplicationSettings.CloudBackendCrownGenerationEstimatedDurationFactorPerAdditionalTooth * (toothConfigs.Count - 1));
                }
                // Snapshot of the server-only estimate before transfer times are added. It is used
                // again once the uploads are done.
                var calcTimeOperationOnly = calcTime;

                // make sure, we always have a value to work with and use the statistics only when they also make sense
                var uploadBytesPerSeconds = DentalServiceFactory.MonitoringServiceInstance?.LastThroughputMeasurement?.UploadBytesPerSecond ?? 0;
                // Upload rate comes from the last throughput measurement. If that is missing or
                // not positive, a fresh measurement is run when settings require it and a
                // monitoring service exists. If the rate is still not positive, the configured
                // fallback is used.
                if (uploadBytesPerSeconds <= 0 && DentalData.Config.ApplicationSettings.CloudBackendCrownGenerationMeasureThroughputRequired && DentalServiceFactory.MonitoringServiceInstance != null)
                {
                    await DentalServiceFactory.MonitoringServiceInstance.MeasureThroughput(true).ConfigureAwait(false);
                    uploadBytesPerSeconds = (int)(DentalServiceFactory.MonitoringServiceInstance?.LastThroughputMeasurement?.UploadBytesPerSecond ?? 0);
                }
                if (uploadBytesPerSeconds <= 0)
                    uploadBytesPerSeconds = DentalData.Config.ApplicationSettings.CloudBackendThroughputFallbackUploadBytesPerSecond;
                // Whichever source supplied it, the upload rate is floored at 10*1024 bytes per
                // second; a fallback of 4000 becomes 10240.
                uploadBytesPerSeconds = Math.Max(uploadBytesPerSeconds, 10 * 1024);
                // Download rate takes the measured value when a measurement exists, even if that
                // value is zero, and the fallback otherwise. It is then raised to at least the
                // upload rate, so a measured 0 with an upload rate of 10240 becomes 10240.
                var downloadBytesPerSeconds = DentalServiceFactory.MonitoringServiceInstance?.LastThroughputMeasurement?.DownloadBytesPerSecond ?? DentalData.Config.ApplicationSettings.CloudBackendThroughputFallbackDownloadBytesPerSecond;
                downloadBytesPerSeconds = Math.Max(downloadBytesPerSeconds, uploadBytesPerSeconds);

                // estimate with precalculated factor based on the triangle counts to get a better indication about progress
                calcTime += RemoteMeshService.StatisticsEstimateSecondsToUploadOrDownloadThisMesh(lowerJawMesh, uploadBytesPerSeconds);
                calcTime += RemoteMeshService.StatisticsEstimateSecondsToUploadOrDownloadThisMesh(upperJawMesh, uploadBytesPerSeconds);
                foreach (var tc in toothConfigsAllIncludingNeighborsAndRisiduals)
                {
                    if (tc.CrownBottomMesh != null)
                        calcTime += RemoteMeshService.StatisticsEstimateSecondsToUploadOrDownloadThisMesh(tc.CrownBottomMesh, uploadBytesPerSeconds);
                    if (tc.MinimumThicknessMesh != null)
                        calcTime += RemoteMeshService.StatisticsEstimateSecondsToUploadOrDownloadThisMesh(tc.MinimumThicknessMesh, uploadBytesPerSeconds);
                    if (tc.PreparationMesh != null)
                        calcTime += RemoteMeshService.StatisticsEstimateSecondsToUploadOrDownloadThisMesh(tc.PreparationMesh, uploadBytesPerSeconds);
                    if (tc.PreExistingCrown != null)
                        calcTime += RemoteMeshService.StatisticsEstimateSecondsToUploadOrDownloadThisMesh(tc.PreExistingCrown, uploadBytesPerSeconds);
                }
                // estimate download: factor 2: two triangle CrownBottom and Crown; we use an exemplary mesh to base the download time on
                var downloadTime = 2 * RemoteMeshService.StatisticsEstimateSecondsToUploadOrDownloadVertexAndTriangleCount(
                    DentalData.Config.ApplicationSettings.CloudBackendCrownGenEstimatedNumberOfTrianglesForCrown * 2,
                    DentalData.Config.ApplicationSettings.CloudBackendCrownGenEstimatedNumberOfTrianglesForCrown,
                    downloadBytesPerSeconds);
                // The download estimate is added last; estimatedDurationOrig freezes the full
                // total so that later log entries can compare it with the shrinking remaining
                // time.
                calcTime += downloadTime;
                var estimatedDurationOrig = calcTime;

                // Start time used only for the ActualDuration field in the finish event.
                var utcStart = DateTimeOffset.UtcNow;
                DentalConfig.ErrorReporting.AddSessionEventForDentalCADRPC($"GenerateCrownUploading(APIVersion={APIVersion}{logInfoForCrownCount}, EstimatedDurationOverall={estimatedDurationOrig.TotalSeconds:F0}s, EstimatedDurationOperationOnly={calcTimeOperationOnly.TotalSeconds:F0}s)", false, useCaseId: CurrentUseCaseId, requestReason: requestReason?.ToSessionEventString());

                // Percent trace with both jaws present: ++ gives 1, lower jaw ++ then +4 gives 6,
                // upper jaw ++ then +4 gives 11, and the later Math.Max lifts it to 20.
                double percentage = 0;
                progressCallback?.Invoke(Tuple.Create((int)Math.Round(++percentage), CrownGenerationProgress.Uploading, calcTime));
                // A jaw is uploaded only when its tooth part has triangles. A null mesh or null
                // tooth part makes the condition false and only logs a warning, so the request
                // goes out without that jaw key.
                if (lowerJawMesh?.ToothPart?.TriangleCount > 0) // Note mesh can be either too small, corrupt or empty
                {
                    progressCallback?.Invoke(Tuple.Create((int)Math.Round(++percentage), CrownGenerationProgress.Uploading, calcTime));
                    DentalConfig.ErrorReporting.AddSessionEventForDentalCADRPC("QueryMeshCacheForJawScan-Lower", false, useCaseId: CurrentUseCaseId, requestReason: requestReason?.ToSessionEventString());
                    // Put returns the content hash. The same hash names the debug dump file and
                    // becomes the request's mesh key.
                    var hash = await _meshCache.Put(lowerJawMesh, passCancelToken, requestReason, authHeaders).ConfigureAwait(false);
                    RemoteMeshService.CloudBackendMeshSaveToDebugFile(lowerJawMesh.MeshPtr, (string)hash, $"GenerateCrown-LowerJaw-{CurrentUseCaseId}", requestReason);
                    requestData.LowerJawMeshKey = hash.ToMeshKey();
                    // The remaining estimate shrinks by this mesh's share once it is uploaded, so
                    // later progress reports show less time left.
                    calcTime -= RemoteMeshService.StatisticsEstimateSecondsToUploadOrDownloadThisMesh(lowerJawMesh, uploadBytesPerSeconds);
                    progressCallback?.Invoke(Tuple.Create((int)Math.Round(percentage += 4), CrownGenerationProgress.Uploading, calcTime));
                }
                else
                {
                    // No key is set for a missing lower jaw; the event only records that the
                    // request was sent without it.
                    DentalConfig.ErrorReporting.AddSessionEventForDentalCADRPC("QueryMeshCacheForJawScan-Lower-MissingMeshWarning", false, useCaseId: CurrentUseCaseId, requestReason: requestReason?.ToSessionEventString());
                }

                // Same rules as the lower jaw: skipped with a warning when null or without
                // triangles, otherwise uploaded, keyed, and subtracted from the remaining
                // estimate.
                if (upperJawMesh?.ToothPart?.TriangleCount > 0) // Note mesh can be either too small, corrupt or empty
                {
                    progressCallback?.Invoke(Tuple.Create((int)Math.Round(++percentage), CrownGenerationProgress.Uploading, calcTime));
                    DentalConfig.ErrorReporting.AddSessionEventForDentalCADRPC("QueryMeshCacheForJawScan-Upper", false, useCaseId: CurrentUseCaseId, requestReason: requestReason?.ToSessionEventString());
                    var hash = await _meshCache.Put(upperJawMesh, passCancelToken, requestReason, authHeaders).ConfigureAwait(false);
                    RemoteMeshService.CloudBackendMeshSaveToDebugFile(upperJawMesh.MeshPtr, (string)hash, $"GenerateCrown-UpperJaw-{CurrentUseCaseId}", requestReason);
                    requestData.UpperJawMeshKey = hash.ToMeshKey();
                    calcTime -= RemoteMeshService.StatisticsEstimateSecondsToUploadOrDownloadThisMesh(upperJawMesh, uploadBytesPerSeconds);
                    progressCallback?.Invoke(Tuple.Create((int)Math.Round(percentage += 4), CrownGenerationProgress.Uploading, calcTime));
                }
                else
                {
                    DentalConfig.ErrorReporting.AddSessionEventForDentalCADRPC("QueryMeshCacheForJawScan-Upper-MissingMeshWarning", false, useCaseId: CurrentUseCaseId, requestReason: requestReason?.ToSessionEventString());
                }

                // Each config, context teeth included, is converted with its meshes uploaded. The
                // callback subtracts each mesh's estimated upload time just before that mesh's
                // upload starts.
                foreach (var gtc in toothConfigsAllIncludingNeighborsAndRisiduals)
                {
                    var tc = await ConvertToothConfig(gtc, authHeaders, uploadedMeshCallback: (_)=> calcTime -= RemoteMeshService.StatisticsEstimateSecondsToUploadOrDownloadThisMesh(_, uploadBytesPerSeconds)).ConfigureAwait(false);
                    requestData.ToothConfigs.Add(tc);
                }

                // Each flag becomes one FeatureFlag entry, in the caller's order; an empty
                // collection sends none.
                foreach (var flag in crownGenerationFeatureFlags)
                {
                    FeatureFlag featureFlag = new FeatureFlag
                    {
                        FeatureStatus = flag.FeatureStatus,
                        FeatureName = flag.FeatureName,
                    };
                    requestData.FeatureFlags.Add(featureFlag);
                }

                // Null label fields become empty strings because protobuf string setters reject
                // null. With no labels object at all, CaseLabels stays unset.
                if (caseLabels != null)
                {
                    requestData.CaseLabels = new CaseLabels
                    {
                        OrderId = caseLabels.OrderId ?? "",
                        PatientGuid = caseLabels.PatientGuid ?? "",
                        ProjectGuid = caseLabels.ProjectGuid ?? "",
                        ScanDataHashInMemory = caseLabels.ScanDataHash ?? "",
                        ScanDataHashOriginalFiles = caseLabels.ScanDataOriginalFilesHash ?? "",
                        ProjectName = caseLabels.ProjectName ?? "",
                    };
                }

                // Uploading ends at no less than 20 percent, whatever the upload steps reached; 11
                // becomes 20, and a value above 20 is kept.
                percentage = Math.Max(20, percentage);
                // use buffer values
                calcTime = calcTimeOperationOnly + downloadTime;

                // Local stage shared by the progress lambda and the result loop below. Both only
                // move it forward, so each stage jump is reported at most once.
                CrownGenerationProgress crownGenerationProgress = CrownGenerationProgress.Calculating;
                progressCallback?.Invoke(Tuple.Create((int)Math.Round(percentage), crownGenerationProgress, calcTime));

                welnodor.Maintenance.SolverenAppInfo.StatisticsLogUsage("DentalCADRPC_" + GetType().Name + "_GenerateMultiCrownAsyncStart");
                // Export usage is counted only for behaviors other than Disabled and
                // Default.
                if (exportBehavior != CrownGenerationExportBehavior.Disabled && exportBehavior != CrownGenerationExportBehavior.Default)
                    welnodor.Maintenance.SolverenAppInfo.StatisticsLogUsage("DentalCADRPC_" + GetType().Name + "_MultiCrownExport" + exportBehavior.ToString());
                DentalConfig.ErrorReporting.AddSessionEventForDentalCADRPC($"GenerateCrownCalculating(APIVersion={APIVersion}{logInfoForCrownCount}, EstimatedDuration={calcTime.TotalSeconds:F0}s, EstimatedDurationOriginal={estimatedDurationOrig.TotalSeconds:F0}s)", false, useCaseId: CurrentUseCaseId, requestReason: requestReason?.ToSessionEventString());

                // From here on the remote stream owns the operation. A non-cancel failure outside
                // a result callback is then wrapped as already handled if the error callback ran.
                callerCanStillReceiveResult = true;
                // Server-streaming call with the auth metadata and the standard deadline. The
                // using declaration disposes it when the method exits, on success or failure.
                using var call = _client.GenerateMultiCrown(requestData, Util.GenerateMetadata(authHeaders), Util.RpcDeadline(), passCancelToken);
                DentalConfig.ErrorReporting.AddSessionEventForDentalCADRPC($"GenerateCrownWaitingForDownloads(APIVersion={APIVersion}{logInfoForCrownCount}, EstimatedDuration={calcTime.TotalSeconds:F0}s, EstimatedDurationOriginal={estimatedDurationOrig.TotalSeconds:F0}s)", false, useCaseId: CurrentUseCaseId, requestReason: requestReason?.ToSessionEventString());

                // Reading is lazy: nothing is pulled from the stream until the await foreach below
                // enumerates crownsQuery.
                var responses = call.ResponseStream.ReadAllAsync(passCancelToken);
                // DownloadResults is a lazy iterator over the response stream. The lambda is its
                // remote-progress sink and updates percentage, stage and log events that this
                // method shares with the loop.
                var crownsQuery = DownloadResults(toothConfigs, responses, authHeaders, watchDog, passCancelToken, requestReason,
                (remoteProgress, remoteText, res) =>
                {
                    DentalConfig.ErrorReporting.AddSessionEventForDentalCADRPCProgress(remoteProgress, $"GenerateCrownRemoteProgress(APIVersion={APIVersion}{logInfoForCrownCount}, ProgressToothId={res?.MissingToothId}, ProgressStep={res?.Step}, RemoteProgress={remoteProgress}, RemoteProgressText=\"{remoteText}\", EstimatedDuration={calcTime.TotalSeconds:F0}s, EstimatedDurationOriginal={estimatedDurationOrig.TotalSeconds:F0}s)", "GenerateMultiCrown", CurrentUseCaseId, requestReason: requestReason?.ToSessionEventString());

                    // Each remote progress report adds one point. The first report with step 2 or
                    // more adds 10 and moves to Segmented, and the first with step 4 or more adds
                    // 10 more. Example: at 20 with stage Calculating, a report with step 4 gives
                    // 21, then 31 as Segmented, then 41 as CalculatingNow.
                    percentage++;
                    if (remoteProgress >= 2 && crownGenerationProgress < CrownGenerationProgress.Segmented)
                    {
                        crownGenerationProgress = CrownGenerationProgress.Segmented;
                        percentage += 10;
                        progressCallback?.Invoke(Tuple.Create((int)Math.Round(percentage), crownGenerationProgress, calcTime));
                    }
                    if (remoteProgress >= 4 && crownGenerationProgress < CrownGenerationProgress.CalculatingNow)
                    {
                        crownGenerationProgress = CrownGenerationProgress.CalculatingNow;
                        percentage += 10;
                        progressCallback?.Invoke(Tuple.Create((int)Math.Round(percentage), crownGenerationProgress, calcTime));
                    }
                });
                // The flag is false while a result is being handed over and true again afterwards,
                // so only failures between results or in the stream itself count as reachable by
                // the caller.
                await foreach (var crown in crownsQuery.WithCancellation(passCancelToken).ConfigureAwait(false))
                {
                    callerCanStillReceiveResult = false;
                    // A null result is still passed to the callback but is logged as NoResult and
                    // moves no percent.
                    var receivingInfo = crown != null ? $", ReceivingToothId={crown.MissingToothId}" : ", NoResult";
                    if (crown != null)
                    {
                        DentalConfig.ErrorReporting.AddSessionEventForDentalCADRPC($"GenerateCrownDownloadingStep_{crown.Step}(APIVersion={APIVersion}{receivingInfo}{logInfoForCrownCount}, EstimatedDuration={calcTime.TotalSeconds:F0}s, EstimatedDurationOriginal={estimatedDurationOrig.TotalSeconds:F0}s)", false, useCaseId: CurrentUseCaseId, requestReason: requestReason?.ToSessionEventString());
                        // A feature line result moves the stage to Segmented if remote progress
                        // has not done so already, adding 10 points once.
                        if (crown.Step == CrownGenerationStep.FeatureLine)
                        {
                            if (crownGenerationProgress < CrownGenerationProgress.Segmented)
                            {
                                crownGenerationProgress = CrownGenerationProgress.Segmented;
                                percentage += 10;
                                progressCallback?.Invoke(Tuple.Create((int)Math.Round(percentage), crownGenerationProgress, calcTime));
                            }
                        }
                        else if (crown.Step == CrownGenerationStep.Final)
                        {
                            // Integer division: with 3 crowns each final result adds 40/3 = 13
                            // points; with 1 crown it adds 40.
                            percentage += 40 / toothConfigs.Count;
                        }
                        else
                        {
                            percentage++;
                        }
                    }
                    // Exceptions from resultCallback are caught here, logged unless they are
                    // cancel-like, and then ignored, so the loop carries on with the next result
                    // and the outer catch never sees them.
                    try
                    {
                        await resultCallback(crown).ConfigureAwait(false);
                    }
                    catch (Exception ex)
                    {
                        if (!DentalService.IsOperationCancelledExceptionOrSimilarCause(ex))
                        {
                            DentalConfig.ErrorReporting.AddSessionEventForDentalCADRPCMissingResultError($"GenerateCrownFailedDueExceptionInResultCallback(APIVersion={APIVersion}{receivingInfo}{logInfoForCrownCount}, Exception=\"{DentalConfig.Utils.ExceptionHelper.GetExceptionMessageIncludingInnerExceptions(ex)}\")", "GenerateMultiCrown", CurrentUseCaseId, requestReason?.ToSessionEventString());
                        }
                    }
                    callerCanStillReceiveResult = true;
                }
                var duration = DateTimeOffset.UtcNow - utcStart;
                callerCanStillReceiveResult = false;
                // On success the caller always sees 100 percent, Finished and zero remaining time,
                // whatever the counted percentage reached.
                progressCallback?.Invoke(Tuple.Create(100, CrownGenerationProgress.Finished, TimeSpan.Zero));
                DentalConfig.ErrorReporting.AddSessionEventForDentalCADRPC($"GenerateCrownFinished(APIVersion={APIVersion}{logInfoForCrownCount}, EstimatedDurationOriginal={estimatedDurationOrig.TotalSeconds:F0}s, ActualDuration{duration.TotalSeconds:F0}s)", false, useCaseId: CurrentUseCaseId, requestReason: requestReason?.ToSessionEventString());
            }
            catch (Exception ex)
            {
                // Cancel-like failures and other exceptions are logged under separate event names;
                // the log info holds whatever counts were known when the failure happened.
                if (DentalService.IsOperationCancelledExceptionOrSimilarCause(ex))
                {
                    DentalConfig.ErrorReporting.AddSessionEventForDentalCADRPCMissingResultError($"GenerateCrownFailedDueToCancel(APIVersion={APIVersion}{logInfoForCrownCount})", "GenerateMultiCrown", CurrentUseCaseId, requestReason?.ToSessionEventString());
                }
                else
                {
                    DentalConfig.ErrorReporting.AddSessionEventForDentalCADRPCMissingResultError($"GenerateCrownFailedWithException(APIVersion={APIVersion}{logInfoForCrownCount}, Exception={DentalConfig.Utils.ExceptionHelper.GetExceptionMessageIncludingInnerExceptions(ex)})", "GenerateMultiCrown", CurrentUseCaseId, requestReason?.ToSessionEventString());
                }
                // The error callback gets the original exception. If the callback itself fails,
                // that second error is reported together with the first unless a hard shutdown has
                // started or it is cancel-like, and the original handling then continues.
                if (endedWithErrorOrCancelCallback != null)
                {
                    try
                    {
                        await endedWithErrorOrCancelCallback(ex).ConfigureAwait(false);
                    }
                    catch (Exception ex2)
                    {
                        if (!ConfigBase.HasHardShutdownStarted && !DentalService.IsOperationCancelledExceptionOrSimilarCause(ex2))
                        {
                            ErrorReporting.HandleException(new Exception("GenerateCrownFailedErrorHandlingAlsoFailedWithException", new AggregateException(ex, ex2)), true, $"CrownGenAPIVersion={APIVersion}{logInfoForCrownCount}");
                        }
                    }
                    // Cancellation is always rethrown unchanged. A non-cancel error is wrapped in
                    // DentalServiceExceptionThatWasAlreadyHandledByCustomHandler only when the
                    // flag was true; an upload failure, for example, is rethrown as is.
                    if (DentalService.IsOperationCancelledExceptionOrSimilarCause(ex))
                    {
                        throw;
                    }
                    else
                    {
                        if (callerCanStillReceiveResult)
                            throw new DentalServiceExceptionThatWasAlreadyHandledByCustomHandler(ex);
                        else
                            throw;
                    }
                }
                // Without an error callback, the original exception propagates unchanged in every
                // case.
                throw;
            }
        }

        /// <summary>
        /// Turns one CrownGenerationToothConfig into the wire ToothConfig; null strings become
        /// empty. With createMissingToothConfigOnly it returns the bare config before any upload.
        /// Otherwise it uploads each present mesh in the fixed order preparation, crown bottom,
        /// minimum thickness, pre-existing crown, and then adds margin line and implant detail.
        /// </summary>
        private async Task<ToothConfig> ConvertToothConfig(CrownGenerationToothConfig toothConfig, KeyValuePair<string, string>[] authHeaders, Action<ToothPartMesh> uploadedMeshCallback, bool createMissingToothConfigOnly = false)
        {
            var cTc = new ToothConfig
            {
                Config = toothConfig.Config,
                MissingToothNo = new ToothNumber { Fdi = toothConfig.MissingToothFdiNo },
                ImplantType = toothConfig.ImplantTypeString ?? "",
                ReconstructionType = toothConfig.RecoTypeString ?? "",
                MissingType = toothConfig.MissingToothType,
                HasMesialConnector = toothConfig.HasMesialConnector,
                ResidualDentitionType = toothConfig.ResidualDentitionType ?? "",
                VirtualToothExtractionType = toothConfig.VirtualToothExtractionType ?? "",
            };
            if (createMissingToothConfigOnly)
            {
                return cTc;
            }
            // Tooth suffix so that the upload events of different teeth can be told apart in the
            // session log.
            var additionalInfo = $"(ToothId={toothConfig.MissingToothFdiNo})";
            // Reason and token are read here from the base class rather than passed in, so they
            // reflect whatever is current when this method runs.
            var requestReason = CurrentRequestReason;
            var cancelToken = CurrentCancellationToken;

            if (toothConfig.PreparationMesh != null)
            {
                ErrorReporting.AddSessionEventForDentalCADRPC("QueryMeshCacheForJawScan-PreparationMesh" + additionalInfo, false, useCaseId: CurrentUseCaseId, requestReason: requestReason?.ToSessionEventString());
                // The callback fires before the upload starts, so a caller that subtracts
                // estimates sees the remaining time drop as each upload begins.
                uploadedMeshCallback?.Invoke(toothConfig.PreparationMesh);
                // PreparationDetail, including PreparationType, is set only when a preparation
                // mesh exists; without the mesh the type is not sent.
                cTc.PreparationDetail = new PreparationDetail
                {
                    PreparationMeshKey = (await _meshCache.Put(toothConfig.PreparationMesh, cancelToken, requestReason, authHeaders).ConfigureAwait(false)).ToMeshKey(),
                    PreparationType = toothConfig.PreparationType
                };
            }
            if (toothConfig.CrownBottomMesh != null)
            {
                ErrorReporting.AddSessionEventForDentalCADRPC("QueryMeshCacheForJawScan-CrownBottomMesh" + additionalInfo, false, useCaseId: CurrentUseCaseId, requestReason: requestReason?.ToSessionEventString());
                uploadedMeshCallback?.Invoke(toothConfig.CrownBottomMesh);
                cTc.CrownBottomMeshKey = (await _meshCache.Put(toothConfig.CrownBottomMesh, cancelToken, requestReason, authHeaders).ConfigureAwait(false)).ToMeshKey();
            }
            if (toothConfig.MinimumThicknessMesh != null)
            {
                ErrorReporting.AddSessionEventForDentalCADRPC("QueryMeshCacheForJawScan-MinimumThicknessMesh" + additionalInfo, false, useCaseId: CurrentUseCaseId, requestReason: requestReason?.ToSessionEventString());
                uploadedMeshCallback?.Invoke(toothConfig.MinimumThicknessMesh);
                cTc.MinimumThicknessMeshKey = (await _meshCache.Put(toothConfig.MinimumThicknessMesh, cancelToken, requestReason, authHeaders).ConfigureAwait(false)).ToMeshKey();
            }
            if (toothConfig.PreExistingCrown != null)
            {
                ErrorReporting.AddSessionEventForDentalCADRPC("QueryMeshCacheForJawScan-PreExistingCrown" + additionalInfo, false, useCaseId: CurrentUseCaseId, requestReason: requestReason?.ToSessionEventString());
                uploadedMeshCallback?.Invoke(toothConfig.PreExistingCrown);
                cTc.PreExistingCrown = (await _meshCache.Put(toothConfig.PreExistingCrown, cancelToken, requestReason, authHeaders).ConfigureAwait(false)).ToMeshKey();
            }
            // Margin line points are converted in order into the LineString coordinates; a null
            // margin line leaves the field unset.
            if (toothConfig.MarginLine != null)
            {
                cTc.MarginLine = new LineString()
                {
                    Coordinates = { toothConfig.MarginLine.Select(v => Util.ConvertVec3(v)) },
                };
            }
            // Implant detail is sent only when present, with its angle limit, insertion direction
            // and screw location converted.
            if (toothConfig.ImplantDetail is { } impl)
            {
                cTc.ImplantDetail = new ImplantDetailData
                {
                    AngleLimitRadians = impl.AngleLimitRadians,
                    InsertionDirection = Util.ConvertVec3(impl.InsertionDirection),
                    ScrewLocation = Util.ConvertVec3(impl.ScrewLocation),
                };
            }
            return cTc;
        }

        /// <summary>
        /// Lazy async iterator that turns the response stream into results. Progress messages go to
        /// remoteProgressReport; Crown results are downloaded from the mesh cache and yielded as
        /// PreviewMesh results; FeatureLine results are yielded with their margin line. The
        /// EnumeratorCancellation attribute also routes a token given through WithCancellation into
        /// cancelToken.
        /// </summary>
        private async IAsyncEnumerable<CrownGenerationResult> DownloadResults(
            IReadOnlyCollection<CrownGenerationToothConfig> toothConfigs,
            IAsyncEnumerable<MultiCrownGenerationResponse> responses,
            KeyValuePair<string, string>[] authHeaders,
            AsyncOperationWatchDog watchDog,
            [EnumeratorCancellation] CancellationToken cancelToken,
            ServiceRequestReason requestReason,
            Action<int, string, CrownGenerationResult> remoteProgressReport)
        {
            // Starts at 0, so the first progress message with a non-zero step counts as a finished
            // main step on the watchdog.
            int lastOperationProgressStep = 0;
            // Debug setting: when positive, the iterator waits that many seconds and then fails
            // with a DeadlineExceeded RpcException before reading any response.
            if (DentalData.Config.ApplicationSettings.CloudBackendCrownGenerationDebugSimulateCalculationFailureAfterSecondsInDownloadMeshes > 0)
            {
                await Task.Delay(1000 * DentalData.Config.ApplicationSettings.CloudBackendCrownGenerationDebugSimulateCalculationFailureAfterSecondsInDownloadMeshes).ConfigureAwait(false);
                throw new RpcException(new Grpc.Core.Status(Grpc.Core.StatusCode.DeadlineExceeded, nameof(DentalData.Config.ApplicationSettings.CloudBackendCrownGenerationDebugSimulateCalculationFailureAfterSecondsInDownloadMeshes)), nameof(DentalData.Config.ApplicationSettings.CloudBackendCrownGenerationDebugSimulateCalculationFailureAfterSecondsInDownloadMeshes));
            }

            // Client name and version attached to each result come from the configured version
            // assembly, or from this assembly when none is set. The version keeps
            // Major.Minor.Build and drops the revision, and is null when the assembly has no
            // version.
            var clientAssembly = DentalConfig.ConfigBase.ApplicationSettings.AssemblyForVersion ?? Assembly.GetExecutingAssembly();
            var clientAssemblyName = clientAssembly?.GetName();
            string clientName = clientAssemblyName?.Name;
            string clientVersion = clientAssemblyName?.Version is { } version ? $"{version.Major}.{version.Minor}.{version.Build}" : null;

            var responseQuery = responses.WithCancellation(cancelToken).ConfigureAwait(false);
            // await using disposes the stream enumerator even when the loop ends with an exception
            // or the consumer stops early.
            await using (var asyncResponseToothGen = responseQuery.GetAsyncEnumerator())
            {
                while (await asyncResponseToothGen.MoveNextAsync())
                {
                    var res = asyncResponseToothGen.Current;
                    // The watchdog is checked once per received message, so a cancellation request
                    // takes effect at the next message, not while waiting for one.
                    if (watchDog.CancellationPending)
                        throw new OperationCanceledException();
                    if (res.ContentCase == MultiCrownGenerationResponse.ContentOneofCase.OperationProgress)
                    {
                        // Only a change of step counts as a finished main step; repeated reports
                        // for the same step just reach the progress sink.
                        if (res.OperationProgress.Step != lastOperationProgressStep)
                        {
                            watchDog.ProgressMainStepDone();
                            lastOperationProgressStep = res.OperationProgress.Step;
                        }
                        // Plain progress messages are forwarded with a null result, so the sink
                        // logs no tooth id for them.
                        remoteProgressReport?.Invoke(res.OperationProgress.Step, res.OperationProgress.StepInfo, null);
                    }
                    else if (res.ContentCase == MultiCrownGenerationResponse.ContentOneofCase.Result)
                    {
                        switch (res.Result.GenerationStep)
                        {
                            // A Crown result marks a sub-step done, pulls the mesh by the output
                            // key's hash, and is yielded as the local PreviewMesh step. The
                            // request timestamp stays null because this is a live result rather
                            // than a stored one.
                            case Solveren.Rpc.Ai.Crowngeneration.V2.CrownGenerationStep.Crown:
                                {
                                    watchDog.ProgressSubStepDone();

                                    var t = await _meshCache.PullMesh((Hash)res.Result.OutputMeshKey.Hash, CurrentCancellationToken, CurrentRequestReason, authHeaders).ConfigureAwait(false);
                                        
                                    welnodor.Maintenance.SolverenAppInfo.StatisticsLogUsage("DentalCADRPC_" + GetType().Name + "_GenerateCrownResult");
                                    ErrorReporting.AddSessionEventForDentalCADRPCResult($"GenerateCrownResultProcessResult(APIVersion={APIVersion}, FileKey=\"{t}\")", "DownloadResults", CurrentUseCaseId, requestReason?.ToSessionEventString());

                                    var r = new CrownGenerationResult(
                                        errorCode: 0,
                                        config: res.Result.Config,
                                        step: CrownGenerationStep.PreviewMesh,
                                        outputMesh: new ToothPartMesh(t, null),
                                        outputInfoJson: res.Result.OutputInfoJson,
                                        marginLineSpline: null,
                                        currentUseCaseId: CurrentUseCaseId,
                                        currentRequestReason: CurrentRequestReason,
                                        requestId: res.Result.RequestId,
                                        missingToothFdiNo: res.Result.MissingToothNo?.Fdi,
                                        GenerationRequestTimeStampUtc: null,
                                        clientName,
                                        clientVersion
                                        );
                                    // Progress info that arrives inside a result message is
                                    // forwarded with the result, so its log entry includes the
                                    // tooth and step; blank step info is not forwarded.
                                    if (res.OperationProgress != null && !string.IsNullOrWhiteSpace(res.OperationProgress.StepInfo))
                                        remoteProgressReport?.Invoke(res.OperationProgress.Step, res.OperationProgress.StepInfo, r);
                                    yield return r;
                                }
                                break;

                            // The margin line is a lazy projection over the response coordinates.
                            // It is null when the spline or its coordinates are missing, and is
                            // only converted when the consumer enumerates it.
                            case Solveren.Rpc.Ai.Crowngeneration.V2.CrownGenerationStep.FeatureLine:
                                {
                                    watchDog.ProgressSubStepDone();
                                    var marginLine = res.Result.MarginLineSpline?.Coordinates?.Select(p => new DentalBaseDotNet.Vec3() { x = p.X, y = p.Y, z = p.Z });

                                    DentalConfig.ErrorReporting.AddSessionEventForDentalCADRPCResult($"CrownGenGenerationFeatureLine(APIVersion={APIVersion})", "DownloadResults", CurrentUseCaseId, requestReason?.ToSessionEventString());
                                    welnodor.Maintenance.SolverenAppInfo.StatisticsLogUsage("DentalCADRPC_" + GetType().Name + "_GenerateCrownResultFeatureLine");

                                    var r = new CrownGenerationResult(
                                        errorCode: 0,
                                        config: res.Result.Config,
                                        step: CrownGenerationStep.FeatureLine,
                                        outputMesh: null,
                                        outputInfoJson: res.Result.OutputInfoJson,
                                        marginLineSpline: marginLine,
                                        currentUseCaseId: CurrentUseCaseId,
                                        currentRequestReason: CurrentRequestReason,
                                        requestId: res.Result.RequestId,
                                        missingToothFdiNo: res.Result.MissingToothNo?.Fdi,
                                        GenerationRequestTimeStampUtc: null,
                                        clientName,
                                        clientVersion
                                        );
                                    if (res.OperationProgress != null && !string.IsNullOrWhiteSpace(res.OperationProgress.StepInfo))
                                        remoteProgressReport?.Invoke(res.OperationProgress.Step, res.OperationProgress.StepInfo, r);
                                    yield return r;
                                }
                                break;

                            // Unknown generation steps are logged and skipped; nothing is yielded
                            // for them and the stream continues.
                            default:
                                ErrorReporting.AddSessionEventForDentalCADRPC($"CrownGen-GotUnsupportedGenerationStep-{res.Result.GenerationStep}, APIVersion={APIVersion}", false, useCaseId: CurrentUseCaseId, requestReason: CurrentRequestReason?.ToSessionEventString());
                                break;
                        }
                    }
                    else
                    {
                        // Messages that are neither progress nor result are logged and skipped.
                        ErrorReporting.AddSessionEventForDentalCADRPC($"CrownGen-GotUnsupportedContentCase-{res.ContentCase}, APIVersion={APIVersion}", false, useCaseId: CurrentUseCaseId, requestReason: CurrentRequestReason?.ToSessionEventString());
                    }
                }
            }
        }

        /// <summary>
        /// Sends user feedback on generated crowns for an earlier request. It authenticates,
        /// uploads the jaws and each tooth's optional meshes, attaches axes, antagonist matrix and
        /// applied config, and makes one unary call. Exceptions propagate to the caller without
        /// extra handling.
        /// </summary>
        public async Task ReportMultiCrownGenerationFeedback(string crownGenerationRequestId, ToothPartMesh lowerJawMesh, ToothPartMesh upperJawMesh, IReadOnlyCollection<CrownGenerationToothFeedback> feedbacks, string originalUseCaseId, string originalRequestReason, string additionalFeedback)
        {
            var passCancelToken = CurrentCancellationToken;
            var requestReason = CurrentRequestReason;

            var authHeaders = await AuthenticationUtils.AuthenticateOperation(OperationIds.CrownGenerationReportAcceptedCrown, Owner.RemoteAddress, requestReason, CurrentUseCaseId, passCancelToken).ConfigureAwait(false);
            // Depending on a setting, the call is tagged with the feedback tooth numbers or marked
            // as a hidden service.
            if (DentalData.Config.ApplicationSettings.CloudBackendCrownGenerationReportAcceptedCrownShown)
            {
                SetInvocationTag(new InvocationTag.ToothNumbers([.. feedbacks.Select(tc => tc.MissingToothFdiNo)]));
            }
            else
            {
                SetInvocationTag(new InvocationTag.HiddenService());
            }

            DentalConfig.ErrorReporting.AddSessionEventForDentalCADRPC($"ReportMultiCrownGenerationFeedback-Starting(APIVersion={APIVersion})", false, useCaseId: CurrentUseCaseId, requestReason: requestReason?.ToSessionEventString());
            var request = new ReportCrownGenerationFeedbackRequestV2
            {
                CrownGenerationRequestId = crownGenerationRequestId,
                AdditionalFeedback = additionalFeedback,
                OriginalRequestReason = originalRequestReason,
                OriginalUseCaseId = originalUseCaseId,
            };

            // Jaws are uploaded whenever they are non-null; unlike GenerateMultiCrown, the
            // triangle count is not checked here.
            if (lowerJawMesh != null)
            {
                ErrorReporting.AddSessionEventForDentalCADRPC("QueryMeshCacheForJawScan-Lower", false, useCaseId: CurrentUseCaseId, requestReason: requestReason?.ToSessionEventString());
                var lowerJawMeshHash = await _meshCache.Put(lowerJawMesh, passCancelToken, requestReason, authHeaders).ConfigureAwait(false);
                request.LowerJawMeshKey = lowerJawMeshHash.ToMeshKey();
            }
            if (upperJawMesh != null)
            {
                ErrorReporting.AddSessionEventForDentalCADRPC("QueryMeshCacheForJawScan-Upper", false, useCaseId: CurrentUseCaseId, requestReason: requestReason?.ToSessionEventString());
                var upperJawMeshHash = await _meshCache.Put(upperJawMesh, passCancelToken, requestReason, authHeaders).ConfigureAwait(false);
                request.UpperJawMeshKey = upperJawMeshHash.ToMeshKey();
            }
            foreach (var feedback in feedbacks)
            {
                // The three axes are converted for every feedback entry; a mesh is added only when
                // the feedback carries it.
                CrownGenerationFeedbackPerTooth message = new CrownGenerationFeedbackPerTooth
                {
                    MissingToothNo = new ToothNumber { Fdi = feedback.MissingToothFdiNo },
                    OcclusalAxis = Util.ConvertVec3(feedback.OcclusalAxis),
                    MesialAxis = Util.ConvertVec3(feedback.MesialAxis),
                    BuccalAxis = Util.ConvertVec3(feedback.BuccalAxis),
                };
                // CrownGenerationFeedbackPerTooth accepts the following mesh parts. These may also be omitted (null)
                if (feedback.HandFinishedCrownMesh != null)
                {
                    ErrorReporting.AddSessionEventForDentalCADRPC("QueryMeshCacheForJawScan-HandFinishedCrownMesh", false, useCaseId: CurrentUseCaseId, requestReason: requestReason?.ToSessionEventString());
                    var meshHash = await _meshCache.Put(feedback.HandFinishedCrownMesh, passCancelToken, requestReason, authHeaders).ConfigureAwait(false);
                    message.HandFinishedCrownMeshKey = meshHash.ToMeshKey();
                }
                if (feedback.PreparationMesh != null)
                {
                    ErrorReporting.AddSessionEventForDentalCADRPC("QueryMeshCacheForJawScan-PreparationMesh", false, useCaseId: CurrentUseCaseId, requestReason: requestReason?.ToSessionEventString());
                    var meshHash = await _meshCache.Put(feedback.PreparationMesh, passCancelToken, requestReason, authHeaders).ConfigureAwait(false);
                    message.PreparationMeshKey = meshHash.ToMeshKey();
                }
                if (feedback.CrownBottomMesh != null)
                {
                    ErrorReporting.AddSessionEventForDentalCADRPC("QueryMeshCacheForJawScan-CrownBottomMesh", false, useCaseId: CurrentUseCaseId, requestReason: requestReason?.ToSessionEventString());
                    var meshHash = await _meshCache.Put(feedback.CrownBottomMesh, passCancelToken, requestReason, authHeaders).ConfigureAwait(false);
                    message.CrownBottomMeshKey = meshHash.ToMeshKey();
                }
                if (feedback.MinimumThicknessMesh != null)
                {
                    ErrorReporting.AddSessionEventForDentalCADRPC("QueryMeshCacheForJawScan-MinimumThicknessMesh", false, useCaseId: CurrentUseCaseId, requestReason: requestReason?.ToSessionEventString());
                    var meshHash = await _meshCache.Put(feedback.MinimumThicknessMesh, passCancelToken, requestReason, authHeaders).ConfigureAwait(false);
                    message.MinimumThicknessMeshKey = meshHash.ToMeshKey();
                }
                // The antagonist matrix is sent only when present and neither zero, exact
                // identity, nor identity within single-precision tolerance; otherwise the field
                // stays unset.
                if (feedback.AntagonistMatrix is { } mat && !mat.isZero && !mat.isIdentity && !mat.isAlmostEqual_SinglePrecision(DentalBaseDotNet.Matrix4.Identity))
                {
                    ErrorReporting.AddSessionEventForDentalCADRPC($"ReportCrownGenerationFeedback-AddAntagonistChangedMatrix(APIVersion={APIVersion}, Matrix4={feedback.AntagonistMatrix.Value.ToString()})", false, useCaseId: CurrentUseCaseId, requestReason: requestReason?.ToSessionEventString());
                    message.AntagonistMatrix = Util.ConvertMatrix4(feedback.AntagonistMatrix.Value);
                }
                // The applied config is copied as is when present.
                if (feedback.AppliedConfig != null)
                {
                    message.AppliedConfig = feedback.AppliedConfig;
                }

                request.FeedbackPerTooth.Add(message);
            }

            welnodor.Maintenance.SolverenAppInfo.StatisticsLogUsage("DentalCADRPC_" + GetType().Name + "_ReportMultiCrownFeedbackAsyncStart");
            DentalConfig.ErrorReporting.AddSessionEventForDentalCADRPC($"ReportMultiCrownGenerationFeedback-Executing(APIVersion={APIVersion})", false, useCaseId: CurrentUseCaseId, requestReason: requestReason?.ToSessionEventString());
            // Awaited unary call; the method finishes only after the server answers, and the
            // Finished event is written only on success.
            await _client.ReportCrownGenerationFeedbackAsync(request, Util.GenerateMetadata(authHeaders), Util.RpcDeadline(), passCancelToken).ConfigureAwait(false);
            DentalConfig.ErrorReporting.AddSessionEventForDentalCADRPC($"ReportMultiCrownGenerationFeedback-Finished(APIVersion={APIVersion})", false, useCaseId: CurrentUseCaseId, requestReason: requestReason?.ToSessionEventString());
        }

        /// <summary>
        /// Creates a server-side job for the given jaws and tooth configs and returns its id. The
        /// request carries cache control, case id, labels and converted tooth configs with their
        /// meshes; mock mode, feature flags and export behaviour are not set on it.
        /// </summary>
        public async Task<string> CreateJob(ToothPartMesh lowerJawMesh, ToothPartMesh upperJawMesh, CacheControl cacheControl,
            IReadOnlyCollection<CrownGenerationToothConfig> toothConfigs,
            PatientId? caseId,
            IReadOnlyCollection<CrownGenerationFeatureFlag> crownGenerationFeatureFlags,
            CrownGenerationCaseLabels caseLabels)
        {
            var requestReason = CurrentRequestReason;
            var cancelToken = CurrentCancellationToken;
            // The crown count passed to authentication counts only GenerateCrown configs; zero is
            // not rejected here.
            int toothGenCount = toothConfigs.Count(x => x.MissingToothType == MissingToothType.GenerateCrown);
            var authHeaders = await AuthenticationUtils.AuthenticateOperation(OperationIds.CrownGenerationGenerateCrown,
                Owner.RemoteAddress, toothGenCount, requestReason, CurrentUseCaseId, cancelToken).ConfigureAwait(false);

            var request = new CreateJobRequest
            {
                Request = new MultiCrownGenerationRequest()
                {
                    Metadata = Messages.ToMessage(Messages.ScanMetadata()),
                    CacheControl = cacheControl,
                }
            };
            if (caseId != null)
                request.Request.Iid = caseId.Value.ToIid();

            DentalConfig.ErrorReporting.AddSessionEventForDentalCADRPC($"CreateJob-Starting(APIVersion={APIVersion})", false, useCaseId: CurrentUseCaseId, requestReason: requestReason?.ToSessionEventString());
            // Upper jaw is uploaded before lower here, and each is skipped when null.
            if (upperJawMesh != null)
            {
                ErrorReporting.AddSessionEventForDentalCADRPC("CreateJob-QueryMeshCacheForJawScan-Upper", false, useCaseId: CurrentUseCaseId, requestReason: CurrentRequestReason?.ToSessionEventString());
                var upperJawMeshHash = await _meshCache.Put(upperJawMesh, cancelToken, requestReason, authHeaders).ConfigureAwait(false);
                request.Request.UpperJawMeshKey = upperJawMeshHash.ToMeshKey();
            }
            if (lowerJawMesh != null)
            {
                ErrorReporting.AddSessionEventForDentalCADRPC("CreateJob-QueryMeshCacheForJawScan-Lower", false, useCaseId: CurrentUseCaseId, requestReason: CurrentRequestReason?.ToSessionEventString());
                var lowerJawMeshHash = await _meshCache.Put(lowerJawMesh, cancelToken, requestReason, authHeaders).ConfigureAwait(false);
                request.Request.LowerJawMeshKey = lowerJawMeshHash.ToMeshKey();
            }

            // Every config is converted with mesh uploads; no progress callback is needed in this
            // path.
            foreach (var t in toothConfigs)
            {
                var cTc = await ConvertToothConfig(t, authHeaders, null, createMissingToothConfigOnly: false).ConfigureAwait(false);
                request.Request.ToothConfigs.Add(cTc);
            }

            if (caseLabels != null)
            {
                request.Request.CaseLabels = new CaseLabels
                {
                    OrderId = caseLabels.OrderId ?? "",
                    PatientGuid = caseLabels.PatientGuid ?? "",
                    ProjectGuid = caseLabels.ProjectGuid ?? "",
                    ScanDataHashInMemory = caseLabels.ScanDataHash ?? "",
                    ScanDataHashOriginalFiles = caseLabels.ScanDataOriginalFilesHash ?? "",
                    ProjectName = caseLabels.ProjectName ?? "",
                };
            }

            welnodor.Maintenance.SolverenAppInfo.StatisticsLogUsage("DentalCADRPC_" + GetType().Name + "_CreateJobStart");
            DentalConfig.ErrorReporting.AddSessionEventForDentalCADRPC($"CreateJob-Executing(APIVersion={APIVersion})", false, useCaseId: CurrentUseCaseId, requestReason: requestReason?.ToSessionEventString());
            // The returned id comes from the response's Job; the Finished event records it as
            // well.
            CreateJobResponse res = await _client.CreateJobAsync(request, Util.GenerateMetadata(authHeaders), Util.RpcDeadline(), cancelToken).ConfigureAwait(false);
            DentalConfig.ErrorReporting.AddSessionEventForDentalCADRPC($"CreateJob-Finished(APIVersion={APIVersion},JobId={res.Job.Id})", false, useCaseId: CurrentUseCaseId, requestReason: requestReason?.ToSessionEventString());
            return res.Job.Id;
        }

        /// <summary>
        /// Returns the id and status of one job. A null jobId throws ArgumentNullException, and an
        /// empty or whitespace one throws ArgumentException, before any authentication.
        /// </summary>
        public async Task<CrownGenerationJobStatusResult> GetJobStatus(string jobId)
        {
            ArgumentException.ThrowIfNullOrWhiteSpace(jobId);
            // Relay headers are requested with the flag false, the same as the download path and
            // unlike the tooth-number-only query.
            var auth = await AuthenticationUtils.GetRelayAuthenticationHeaders(CurrentRequestReason, CurrentUseCaseId, false).ConfigureAwait(false);
            var request = new GetJobRequest { JobId = jobId };

            ErrorReporting.AddSessionEventForDentalCADRPC("GetJobStatusStarting(Id=" + jobId + ")", false, useCaseId: CurrentUseCaseId, requestReason: CurrentRequestReason?.ToSessionEventString());
            var job = await _client.GetJobAsync(request, Util.GenerateMetadata(auth), Util.RpcDeadline(), CurrentCancellationToken).ConfigureAwait(false);
            ErrorReporting.AddSessionEventForDentalCADRPC($"GetJobStatusFinished(Id={jobId},Status={job?.Job?.Status})", false, useCaseId: CurrentUseCaseId, requestReason: CurrentRequestReason?.ToSessionEventString());

            // Both values come from the response's Job; no caching or polling happens here.
            return new CrownGenerationJobStatusResult(job.Job.Id, job.Job.Status);
        }

        /// <summary>
        /// Shared by both find methods. It flattens all case results, orders them by timestamp and
        /// then tooth, drops those already downloaded, and returns the remaining results, a map
        /// from each result to its case, the tooth numbers that were requested as crowns, and a log
        /// string.
        /// </summary>
        private static (List<MultiCrownGenerationResult>, Dictionary<MultiCrownGenerationResult, FindCrownsResponse.Types.CaseInfo>, List<int>, string) FindExistingJobResults_OrderResultsAndBuildLogInfo(IEnumerable<FindCrownsResponse.Types.CaseInfo> cases, IEnumerable<CrownGenerationToothConfig> toothConfigsToConsider, IReadOnlyCollection<CrownGenerationAlreadyDownloadedCrown> ignoreTheseResultsBecauseTheyWereAlreadyDownloaded)
        {
            // Results from every case are paired with their case before sorting. Example: tooth 36
            // at 5 s and tooth 14 at 5 s, tooth 21 at 3 s give the order 21, 14, 36.
            var resultsAndCases = cases.SelectMany(c => c.Results.Select(r => (r, c))).OrderBy(x => x.r.Timestamp).ThenBy(x => x.r.MissingToothNo.Fdi).ToList();
            var results = resultsAndCases.Select(x => x.r).ToList();
            // Filtering runs only when there are results and a non-empty ignore list.
            if (results.Any() && ignoreTheseResultsBecauseTheyWereAlreadyDownloaded != null && ignoreTheseResultsBecauseTheyWereAlreadyDownloaded.Any())
            {
                // ignore all that are already downloaded by checking request/response unique key pair: request id, tooth, timestamp
                results = results.Where(r =>
                {
                    var rTs = r.Timestamp?.ToDateTimeOffset();
                    // A result is dropped when tooth and request id match and either the start or
                    // the finish timestamp agrees within one second; a missing timestamp on either
                    // side counts as agreeing. Example: result at 12.4 s and stored start at 13.2
                    // s differ by 0.8 s, so the result is dropped.
                    return !ignoreTheseResultsBecauseTheyWereAlreadyDownloaded.Any(d => d.ToothNumberFdi == r.MissingToothNo.Fdi && d.RequestId == r.RequestId
                    && ((d.StartTimeStamp == null || rTs == null || Math.Abs((rTs.Value - d.StartTimeStamp.Value).TotalSeconds) <= 1) // tolerance sometimes needed when we get it from service and not from file and it got converted back and forth
                    || (d.FinishTimeStamp == null || rTs == null || Math.Abs((rTs.Value - d.FinishTimeStamp.Value).TotalSeconds) <= 1)));
                }).ToList();
            }
            // Built from the unfiltered pairs with the messages' own equality; results that
            // compare equal share one entry, which keeps the first case seen.
            var caseByResult = resultsAndCases.GroupBy(x => x.r).ToDictionary(g => g.Key, g => g.First().c);
            // Only tooth numbers configured as GenerateCrown are kept. Duplicates stay, which is
            // why callers apply Distinct in their logs.
            var toothNumbers = results.Select(r => r.MissingToothNo.Fdi).Where(tn => toothConfigsToConsider.Any(tc => tc.MissingToothFdiNo == tn && tc.MissingToothType == MissingToothType.GenerateCrown)).ToList();
            // Log form: {[ToothNumber=..., Timestamp=..., RequestId=..., RequestClient=...,
            // RequestClientVersion=...];...}, covering every remaining result, including teeth
            // that were not requested.
            var foundClientLogInfo = "{" + string.Join(";", results.Select(r =>
            {
                caseByResult.TryGetValue(r, out var c);
                return $"[ToothNumber={r.MissingToothNo.Fdi}, Timestamp={r.Timestamp?.ToDateTimeOffset():o}, RequestId=\"{r.RequestId}\", RequestClient=\"{c?.ClientAppName}\", RequestClientVersion=\"{c?.ClientAppVersion}\"]";
            })) + "}";
            return (results, caseByResult, toothNumbers, foundClientLogInfo);
        }

        /// <summary>
        /// Asks the server which requested teeth already have stored results, without uploading any
        /// mesh. It returns those tooth numbers with the status of an open job. When results exist
        /// but no job is open, the status is Completed; with no results and no open job, it is
        /// null.
        /// </summary>
        public async Task<Tuple<IReadOnlyCollection<int>, CrownGenerationJobStatus?>> FindExistingJobResultsToothNumberOnly(CrownGenerationCaseLabels caseLabels, IReadOnlyCollection<CrownGenerationToothConfig> toothConfigs, IReadOnlyCollection<CrownGenerationAlreadyDownloadedCrown> ignoreTheseResultsBecauseTheyWereAlreadyDownloaded)
        {
            // The query is tagged as a hidden service, so no tooth numbers go on the invocation
            // tag.
            SetInvocationTag(new InvocationTag.HiddenService());
            ArgumentNullException.ThrowIfNull(caseLabels);
            ArgumentNullException.ThrowIfNull(toothConfigs);
            var requestReason = CurrentRequestReason;
            var requestedCrownNumbers = toothConfigs.Where(x => x.MissingToothType == MissingToothType.GenerateCrown).Select(x => x.MissingToothFdiNo).ToList();
            var logInfoForCrownCount = $", RequestToothNumbers={string.Join(",", requestedCrownNumbers)}, CaseLabels=\"{caseLabels}\"";
            try
            {
                var passCancelToken = CurrentCancellationToken;

                // Relay headers are requested with the flag true here, unlike the download
                // variant.
                var authHeaders = await AuthenticationUtils.GetRelayAuthenticationHeaders(CurrentRequestReason, CurrentUseCaseId, true).ConfigureAwait(false);

                var request = new FindCrownsRequest
                {
                    CaseLabels = new CaseLabels
                    {
                        ProjectGuid = caseLabels.ProjectGuid ?? "",
                        OrderId = caseLabels.OrderId ?? "",
                        PatientGuid = caseLabels.PatientGuid ?? "",
                        ScanDataHashInMemory = caseLabels.ScanDataHash ?? "",
                        ScanDataHashOriginalFiles = caseLabels.ScanDataOriginalFilesHash ?? "",
                        ProjectName = caseLabels.ProjectName ?? "",
                    },
                };
                welnodor.Maintenance.SolverenAppInfo.StatisticsLogUsage("DentalCADRPC_" + GetType().Name + "_FindExistingJobResultsToothNumberOnly");
                DentalConfig.ErrorReporting.AddSessionEventForDentalCADRPC($"FindExistingJobResultsToothNumberOnly-Executing(APIVersion={APIVersion}{logInfoForCrownCount})", false, useCaseId: CurrentUseCaseId, requestReason: CurrentRequestReason?.ToSessionEventString());

                // createMissingToothConfigOnly: true returns each config before its mesh uploads,
                // so only the bare tooth descriptions are sent.
                foreach (var t in toothConfigs)
                {
                    var cTc = await ConvertToothConfig(t, authHeaders, null, createMissingToothConfigOnly: true).ConfigureAwait(false);
                    request.ToothConfigs.Add(cTc);
                }

                var found = await _client.FindCrownsAsync(request, Util.GenerateMetadata(authHeaders), Util.RpcDeadline(), passCancelToken).ConfigureAwait(false);
                // A null response is turned into a DentalServiceException, which the catch below
                // logs and rethrows.
                if (found == null)
                {
                    throw new DentalServiceException($"FindCrownsAsync returned null response, APIVersion={APIVersion}");
                }
                // Only Idle and Running jobs count as open. The filter is lazy and is evaluated
                // again by each use below.
                var jobs = found.Jobs?.Where(job => job.Status switch
                {
                    CrownGenerationJobStatus.Idle or CrownGenerationJobStatus.Running => true,
                    _ => false
                });
                var runningJobStatus = jobs?.FirstOrDefault()?.Status;
                // True only when jobs is non-null and has at least one entry.
                if (!(jobs?.IsNullOrEmpty() ?? true))
                {
                    DentalConfig.ErrorReporting.AddSessionEventForDentalCADRPC($"FindExistingJobResultsToothNumberOnly-FoundOpenJobs(APIVersion={APIVersion}{logInfoForCrownCount}, FoundToothNumbersWithRunningOrEnqueuedJobIds={string.Join(",", jobs.Select(job => job.Id))}, APIVersion={APIVersion})", false, useCaseId: CurrentUseCaseId, requestReason: CurrentRequestReason?.ToSessionEventString());
                }

                // Only the tooth numbers and the log string are needed here; the results and the
                // case map are discarded.
                var (_, _, toothNumbers, toothNumbersLogInfo) = FindExistingJobResults_OrderResultsAndBuildLogInfo(found.Cases, toothConfigs, ignoreTheseResultsBecauseTheyWereAlreadyDownloaded);
                if (toothNumbers.IsNullOrEmpty())
                {
                    DentalConfig.ErrorReporting.AddSessionEventForDentalCADRPC($"FindExistingJobResultsToothNumberOnly-NoResults(APIVersion={APIVersion}{logInfoForCrownCount}, APIVersion={APIVersion}, RunningJobStatus={runningJobStatus})", false, useCaseId: CurrentUseCaseId, requestReason: CurrentRequestReason?.ToSessionEventString());
                }
                else
                {
                    // Results found with no open job are reported as Completed; with an open job,
                    // its status is kept.
                    runningJobStatus ??= CrownGenerationJobStatus.Completed;
                    DentalConfig.ErrorReporting.AddSessionEventForDentalCADRPC($"FindExistingJobResultsToothNumberOnly-FinishedWithResults(APIVersion={APIVersion}{logInfoForCrownCount}, FoundToothNumbers={string.Join(",", toothNumbers.Distinct())}, FoundToothInformation={toothNumbersLogInfo}, APIVersion={APIVersion}, RunningJobStatus={runningJobStatus})", false, useCaseId: CurrentUseCaseId, requestReason: CurrentRequestReason?.ToSessionEventString());
                }
                return new Tuple<IReadOnlyCollection<int>, CrownGenerationJobStatus?>(toothNumbers, runningJobStatus);
            }
            catch (Exception ex)
            {
                // Failures are logged as cancel or exception and always rethrown; this method has
                // no error callback.
                if (DentalService.IsOperationCancelledExceptionOrSimilarCause(ex))
                {
                    DentalConfig.ErrorReporting.AddSessionEventForDentalCADRPCMissingResultError($"FindExistingJobResultsToothNumberOnlyFailedDueToCancel(APIVersion={APIVersion}{logInfoForCrownCount})", "FindExistingJobResultsToothNumberOnly", CurrentUseCaseId, requestReason?.ToSessionEventString());
                }
                else
                {
                    DentalConfig.ErrorReporting.AddSessionEventForDentalCADRPCMissingResultError($"FindExistingJobResultsToothNumberOnlyFailedWithException(APIVersion={APIVersion}{logInfoForCrownCount}, Exception={DentalConfig.Utils.ExceptionHelper.GetExceptionMessageIncludingInnerExceptions(ex)})", "FindExistingJobResultsToothNumberOnly", CurrentUseCaseId, requestReason?.ToSessionEventString());
                }
                throw;
            }
        }

        /// <summary>
        /// Finds stored results for the case labels after uploading the jaws and all tooth configs
        /// with meshes, downloads each requested crown or feature line in timestamp order, passes
        /// each to resultCallback, and returns those that the callback accepted. Failures follow
        /// the same error-callback and wrapping rules as GenerateMultiCrown.
        /// </summary>
        public async Task<IReadOnlyCollection<CrownGenerationResult>> FindExistingJobResultsAndDownloadThem(CrownGenerationCaseLabels caseLabels, ToothPartMesh upperJaw, ToothPartMesh lowerJaw, IReadOnlyCollection<CrownGenerationToothConfig> toothConfigsAllIncludingNeighborsAndRisiduals, IReadOnlyCollection<CrownGenerationAlreadyDownloadedCrown> ignoreTheseResultsBecauseTheyWereAlreadyDownloaded, AsyncOperationWatchDog watchDog, Action<string> callerGetYourUseCaseId, Func<CrownGenerationResult, Task> resultCallback, Action<Tuple<int, CrownGenerationProgress, TimeSpan>> progressCallback, Func<Exception, Task> endedWithErrorOrCancelCallback, PatientId? caseId)
        {
            ArgumentNullException.ThrowIfNull(caseLabels);
            ArgumentNullException.ThrowIfNull(toothConfigsAllIncludingNeighborsAndRisiduals);
            // At least one GenerateCrown config is required; the check runs before the try, so
            // this exception skips the error callback.
            var toothConfigs = toothConfigsAllIncludingNeighborsAndRisiduals.Where(x => x.MissingToothType == MissingToothType.GenerateCrown).ToList();
            if (toothConfigs.Count == 0)
                throw new DentalServiceException("NoMissingToothTypeGenerateCrown");

            // Set true just before FindCrowns. From then on, a non-cancel failure is wrapped as
            // already handled once the error callback has run.
            bool callerCanStillReceiveResult = false;
            string logInfoForCrownCount = $", RequestToothNumbers={string.Join(",", toothConfigs.Select(x => x.MissingToothFdiNo))}, CaseLabels=\"{caseLabels}\"";
            var requestReason = CurrentRequestReason;
            try
            {
                var passCancelToken = CurrentCancellationToken;

                // Relay headers are requested with the flag false.
                var authHeaders = await AuthenticationUtils.GetRelayAuthenticationHeaders(CurrentRequestReason, CurrentUseCaseId, false).ConfigureAwait(false);

                var request = new FindCrownsRequest
                {
                    CaseLabels = new CaseLabels
                    {
                        ProjectGuid = caseLabels.ProjectGuid ?? "",
                        OrderId = caseLabels.OrderId ?? "",
                        PatientGuid = caseLabels.PatientGuid ?? "",
                        ScanDataHashInMemory = caseLabels.ScanDataHash ?? "",
                        ScanDataHashOriginalFiles = caseLabels.ScanDataOriginalFilesHash ?? "",
                        ProjectName = caseLabels.ProjectName ?? "",
                    },
                };
                SetInvocationTag(new InvocationTag.ToothNumbers([.. toothConfigs.Select(tc => tc.MissingToothFdiNo)]));
                callerGetYourUseCaseId?.Invoke(CurrentUseCaseId);
                welnodor.Maintenance.SolverenAppInfo.StatisticsLogUsage("DentalCADRPC_" + GetType().Name + "_FindExistingJobResultsAndDownloadThem");
                if (upperJaw != null)
                {
                    ErrorReporting.AddSessionEventForDentalCADRPC("FindExistingJobResultsAndDownloadThem-QueryMeshCacheForJawScan-Upper", false, useCaseId: CurrentUseCaseId, requestReason: CurrentRequestReason?.ToSessionEventString());
                    var upperJawMeshHash = await _meshCache.Put(upperJaw, passCancelToken, CurrentRequestReason, authHeaders).ConfigureAwait(false);
                    request.UpperJaw = upperJawMeshHash.ToMeshKey();
                }
                // Cancellation is checked after each jaw upload, so a request is honoured between
                // uploads but not during one.
                if (watchDog.CancellationPending || passCancelToken.IsCancellationRequested)
                    throw new OperationCanceledException();
                if (lowerJaw != null)
                {
                    ErrorReporting.AddSessionEventForDentalCADRPC("FindExistingJobResultsAndDownloadThem-QueryMeshCacheForJawScan-Lower", false, useCaseId: CurrentUseCaseId, requestReason: CurrentRequestReason?.ToSessionEventString());
                    var lowerJawMeshHash = await _meshCache.Put(lowerJaw, passCancelToken, CurrentRequestReason, authHeaders).ConfigureAwait(false);
                    request.LowerJaw = lowerJawMeshHash.ToMeshKey();
                }
                if (watchDog.CancellationPending || passCancelToken.IsCancellationRequested)
                    throw new OperationCanceledException();

                // All configs, context teeth included, go with their meshes, as in the generation
                // request.
                foreach (var t in toothConfigsAllIncludingNeighborsAndRisiduals)
                {
                    var cTc = await ConvertToothConfig(t, authHeaders, null, createMissingToothConfigOnly: false).ConfigureAwait(false);
                    request.ToothConfigs.Add(cTc);
                }

                DentalConfig.ErrorReporting.AddSessionEventForDentalCADRPC($"FindExistingJobResultsAndDownloadThem-Executing(APIVersion={APIVersion})", false, useCaseId: CurrentUseCaseId, requestReason: CurrentRequestReason?.ToSessionEventString());
                callerCanStillReceiveResult = true;
                var found = await _client.FindCrownsAsync(request, Util.GenerateMetadata(authHeaders), Util.RpcDeadline(), passCancelToken).ConfigureAwait(false);
                if (found == null)
                {
                    throw new DentalServiceException($"FindCrownsAsync returned null response, APIVersion={APIVersion}");
                }
                var (results, caseByResult, toothNumbers, toothNumbersLogInfo) = FindExistingJobResults_OrderResultsAndBuildLogInfo(found.Cases, toothConfigs, ignoreTheseResultsBecauseTheyWereAlreadyDownloaded);
                // With no requested tooth among the results, an empty list is returned and
                // resultCallback is never called.
                if (toothNumbers.IsNullOrEmpty())
                {
                    DentalConfig.ErrorReporting.AddSessionEventForDentalCADRPC($"FindExistingJobResultsAndDownloadThem-NoResults(APIVersion={APIVersion}{logInfoForCrownCount})", false, useCaseId: CurrentUseCaseId, requestReason: CurrentRequestReason?.ToSessionEventString());
                    return new List<CrownGenerationResult>();
                }
                DentalConfig.ErrorReporting.AddSessionEventForDentalCADRPC($"FindExistingJobResultsAndDownloadThem-DownloadingResults(APIVersion={APIVersion}{logInfoForCrownCount}, FoundToothNumbers={string.Join(",", toothNumbers.Distinct())}, FoundToothInformation={toothNumbersLogInfo})", false, useCaseId: CurrentUseCaseId, requestReason: CurrentRequestReason?.ToSessionEventString());

                // Counts only downloaded crown meshes; feature lines are returned but not counted
                // here.
                int crownsDownloaded = 0;
                var crowns = new List<CrownGenerationResult>();

                // Results are handled in the helper's timestamp order, with a cancellation check
                // before each one.
                foreach (var r in results)
                {
                    if (watchDog.CancellationPending || passCancelToken.IsCancellationRequested)
                        throw new OperationCanceledException();
                    // Results for unknown teeth or for teeth not marked GenerateCrown are skipped
                    // without a log entry.
                    var tc = toothConfigsAllIncludingNeighborsAndRisiduals.FirstOrDefault(x => x.MissingToothFdiNo == r.MissingToothNo.Fdi);
                    if (tc == default || tc.MissingToothType != MissingToothType.GenerateCrown)
                    {
                        // continue in case a tooth is maybe transmitted that is not really wanted
                        continue;
                    }
                    // Tracking text for this result's log entries: tooth, the original request id
                    // when the result has a config and an id, the timestamp, the original client
                    // when known, any error message and the output info.
                    string requestInfoTracking = $"ToothId={r.MissingToothNo.Fdi}";
                    if (r.Config != null && !string.IsNullOrWhiteSpace(r.RequestId))
                        requestInfoTracking += ", OriginalRequestId=\"" + r.RequestId + "\"";
                    requestInfoTracking += $", OriginalRequestTimeStamp=\"{r.Timestamp?.ToDateTimeOffset():o}\"";
                    caseByResult.TryGetValue(r, out var c);
                    if (c != null && !string.IsNullOrWhiteSpace(c.ClientAppName))
                        requestInfoTracking += $", OriginalRequestClient=\"{c.ClientAppName}\", OriginalRequestClientVersion=\"{c.ClientAppVersion}\"";
                    if (r.ErrorInformation != null && !string.IsNullOrWhiteSpace(r.ErrorInformation.ErrorMessage))
                        requestInfoTracking += ", ErrorMessage=\"" + r.ErrorInformation.ErrorMessage + "\"";
                    if (r.OutputInfoJson != null)
                        requestInfoTracking += ", OutputInfoJson=\"" + r.OutputInfoJson + "\"";

                    CrownGenerationResult crown = null;
                    switch (r.GenerationStep)
                    {
                        // Feature line results need no download; they carry the original timestamp
                        // and the client name and version of the case that created them.
                        case Solveren.Rpc.Ai.Crowngeneration.V2.CrownGenerationStep.FeatureLine:
                            {
                                watchDog.ProgressSubStepDone();
                                var marginLine = r.MarginLineSpline?.Coordinates?.Select(p => new DentalBaseDotNet.Vec3() { x = p.X, y = p.Y, z = p.Z });

                                ErrorReporting.AddSessionEventForDentalCADRPCResult($"FindExistingJobResultsAndDownloadThem-ReceiveFeatureLine(APIVersion={APIVersion}{logInfoForCrownCount}{requestInfoTracking})", "FindExistingJobResultsAndDownloadThem", CurrentUseCaseId, requestReason?.ToSessionEventString());
                                welnodor.Maintenance.SolverenAppInfo.StatisticsLogUsage("DentalCADRPC_" + GetType().Name + "_FindExistingJobResultsAndDownloadFeatureLine");

                                crown = new CrownGenerationResult(
                                    errorCode: 0,
                                    config: r.Config,
                                    step: CrownGenerationStep.FeatureLine,
                                    outputMesh: null,
                                    outputInfoJson: r.OutputInfoJson,
                                    marginLineSpline: marginLine,
                                    currentUseCaseId: CurrentUseCaseId,
                                    currentRequestReason: CurrentRequestReason,
                                    requestId: r.RequestId,
                                    missingToothFdiNo: r.MissingToothNo?.Fdi,
                                    GenerationRequestTimeStampUtc: r.Timestamp?.ToDateTimeOffset(),
                                    jobStartedAddonClientName: c?.ClientAppName,
                                    jobStartedAddonClientVersion: c?.ClientAppVersion
                                    );
                            }
                            break;

                        // A crown is downloaded only when its output key has a non-empty hash;
                        // otherwise a missing-result error is logged and nothing is passed on for
                        // this entry.
                        case Solveren.Rpc.Ai.Crowngeneration.V2.CrownGenerationStep.Crown:
                            {
                                var key = r.OutputMeshKey?.Hash;
                                if (key != null && key.Length > 0)
                                {
                                    welnodor.Maintenance.SolverenAppInfo.StatisticsLogUsage("DentalCADRPC_" + GetType().Name + "_FindExistingJobResultsAndDownloadCrown");
                                    // download
                                    var fileResult = await _meshCache.PullMesh((Hash)key, CurrentCancellationToken, CurrentRequestReason, authHeaders).ConfigureAwait(false);
                                    new ToothPartMesh(fileResult, null); // check: if not readable, then this will to an exception
                                    ErrorReporting.AddSessionEventForDentalCADRPCResult($"FindExistingJobResultsAndDownloadThem-DownloadCrown(APIVersion={APIVersion}{logInfoForCrownCount}{requestInfoTracking}, FileKey=\"{fileResult}\")", "FindExistingJobResultsAndDownloadThem", CurrentUseCaseId, requestReason?.ToSessionEventString());
                                    // The sub-step counts as done only after the download and
                                    // readability check succeed.
                                    watchDog.ProgressSubStepDone();
                                    crown = new CrownGenerationResult(
                                        errorCode: 0,
                                        config: r.Config,
                                        step: CrownGenerationStep.PreviewMesh,
                                        outputMesh: new ToothPartMesh(fileResult, null),
                                        outputInfoJson: r.OutputInfoJson,
                                        marginLineSpline: null,
                                        currentUseCaseId: CurrentUseCaseId,
                                        currentRequestReason: CurrentRequestReason,
                                        requestId: r.RequestId,
                                        missingToothFdiNo: r.MissingToothNo?.Fdi,
                                        GenerationRequestTimeStampUtc: r.Timestamp?.ToDateTimeOffset(),
                                        jobStartedAddonClientName: c?.ClientAppName,
                                        jobStartedAddonClientVersion: c?.ClientAppVersion
                                        );
                                    crownsDownloaded++;
                                }
                                else
                                {
                                    ErrorReporting.AddSessionEventForDentalCADRPCMissingResultError($"FindExistingJobResultsAndDownloadThem-DownloadCrown-MissingCrown, APIVersion={APIVersion}{logInfoForCrownCount}{requestInfoTracking}",
                                        "FindExistingJobResultsAndDownloadThem", CurrentUseCaseId, CurrentRequestReason?.ToSessionEventString());
                                }
                            }
                            break;

                        default:
                            ErrorReporting.AddSessionEventForDentalCADRPC($"FindExistingJobResultsAndDownloadThem-GotUnsupportedGenerationStep-{r.GenerationStep}, APIVersion={APIVersion}{logInfoForCrownCount}{requestInfoTracking}", false, useCaseId: CurrentUseCaseId, requestReason: CurrentRequestReason?.ToSessionEventString());
                            break;
                    }

                    // A result is added to the returned list only when resultCallback finishes
                    // without throwing. Callback failures are logged unless cancel-like and then
                    // skipped, and processing goes on with the next result.
                    if (crown != null)
                    {
                        try
                        {
                            await resultCallback(crown).ConfigureAwait(false);
                            crowns.Add(crown);
                        }
                        catch (Exception ex)
                        {
                            if (!DentalService.IsOperationCancelledExceptionOrSimilarCause(ex))
                            {
                                DentalConfig.ErrorReporting.AddSessionEventForDentalCADRPCMissingResultError($"GenerateCrownFailedDueExceptionInResultCallback(APIVersion={APIVersion}{logInfoForCrownCount}{requestInfoTracking}, Exception=\"{DentalConfig.Utils.ExceptionHelper.GetExceptionMessageIncludingInnerExceptions(ex)}\")", "FindExistingJobResultsAndDownloadThem", CurrentUseCaseId, requestReason?.ToSessionEventString());
                            }
                        }
                    }
                }

                // Both branches return the same list and differ only in the logged event; an empty
                // list means results were found but none got through.
                if (crowns.IsNullOrEmpty())
                {
                    DentalConfig.ErrorReporting.AddSessionEventForDentalCADRPC($"FindExistingJobResultsAndDownloadThem-FinishedWithoutResults(APIVersion={APIVersion}{logInfoForCrownCount}, FoundToothNumbers={string.Join(",", toothNumbers)}, DownloadedToothNumbers={string.Join(",", crowns.Select(x => x.MissingToothId))}, CaseLabels=\"{request.CaseLabels}\", APIVersion={APIVersion})", false, useCaseId: CurrentUseCaseId, requestReason: CurrentRequestReason?.ToSessionEventString());
                    return crowns;
                }
                else
                {
                    DentalConfig.ErrorReporting.AddSessionEventForDentalCADRPC($"FindExistingJobResultsAndDownloadThem-FinishedWithResults(APIVersion={APIVersion}{logInfoForCrownCount}, FoundToothNumbers={string.Join(",", toothNumbers)}, DownloadedToothNumbers={string.Join(",", crowns.Select(x => x.MissingToothId).Distinct())}, CrownsDownloaded={crownsDownloaded}, CaseLabels=\"{request.CaseLabels}\", APIVersion={APIVersion})", false, useCaseId: CurrentUseCaseId, requestReason: CurrentRequestReason?.ToSessionEventString());
                    return crowns;
                }
            }
            catch (Exception ex)
            {
                // Same handling as GenerateMultiCrown: log cancel or exception, call the error
                // callback if present, then rethrow the original or the already-handled wrapper
                // depending on callerCanStillReceiveResult.
                if (DentalService.IsOperationCancelledExceptionOrSimilarCause(ex))
                {
                    DentalConfig.ErrorReporting.AddSessionEventForDentalCADRPCMissingResultError($"FindExistingJobResultsAndDownloadThemFailedDueToCancel(APIVersion={APIVersion}{logInfoForCrownCount})", "FindExistingJobResultsAndDownloadThem", CurrentUseCaseId, requestReason?.ToSessionEventString());
                }
                else
                {
                    DentalConfig.ErrorReporting.AddSessionEventForDentalCADRPCMissingResultError($"FindExistingJobResultsAndDownloadThemFailedWithException(APIVersion={APIVersion}{logInfoForCrownCount}, Exception={DentalConfig.Utils.ExceptionHelper.GetExceptionMessageIncludingInnerExceptions(ex)})", "FindExistingJobResultsAndDownloadThem", CurrentUseCaseId, requestReason?.ToSessionEventString());
                }
                if (endedWithErrorOrCancelCallback != null)
                {
                    try
                    {
                        await endedWithErrorOrCancelCallback(ex).ConfigureAwait(false);
                    }
                    catch (Exception ex2)
                    {
                        if (!ConfigBase.HasHardShutdownStarted && !DentalService.IsOperationCancelledExceptionOrSimilarCause(ex2))
                        {
                            ErrorReporting.HandleException(new Exception("FindExistingJobResultsAndDownloadThemFailedErrorHandlingAlsoFailedWithException", new AggregateException(ex, ex2)), true, $"CrownGenAPIVersion={APIVersion}{logInfoForCrownCount}");
                        }
                    }
                    if (DentalService.IsOperationCancelledExceptionOrSimilarCause(ex))
                    {
                        throw;
                    }
                    else
                    {
                        if (callerCanStillReceiveResult)
                            throw new DentalServiceExceptionThatWasAlreadyHandledByCustomHandler(ex);
                        else
                            throw;
                    }
                }
                throw;
            }
        }

    public async Task GenerateCrown(ToothPartMesh lowerJawMesh, ToothPartMesh upperJawMesh,
			int missingToothId,  // FDI
            IScanMetadata scanMetadata,
            object[] configSets,
			ToothPartMesh preparationMesh, ToothPartMesh crownBottomMesh, ToothPartMesh minimumThicknessMesh, // optional parts, can be null to be not used
            IEnumerable<DentalBaseDotNet.Vec3> marginLine, string recoTypeString, string implantTypeString, // for the missing tooth to be processed
            CacheControl cacheControl,
            bool mockMode,
			AsyncOperationWatchDog watchDog, Action<string> callerGetYourUseCaseId, Func<CrownGenerationResult, Task> resultCallback, Action<Tuple<int,CrownGenerationProgress,TimeSpan>> progressCallback, Func<Exception,Task> endedWithErrorOrCancelCallback
			)
		{
            await Task.FromException(new NotImplementedException("Remove this function or implement call to GenerateMultiCrown with the given parameters instead of reimplementing a second code")).ConfigureAwait(false);
        }

        public async Task ReportCrownGenerationFeedback(string crownGenerationRequestId, ToothPartMesh lowerJawMesh, ToothPartMesh upperJawMesh, int missingToothFdiNo, object appliedConfigSet, ToothPartMesh handFinishedCrownMesh, ToothPartMesh preparationMesh, ToothPartMesh crownBottomMesh, ToothPartMesh minimumThicknessMesh, DentalBaseDotNet.Vec3? occlusalAxis, DentalBaseDotNet.Vec3? mesialAxis, DentalBaseDotNet.Vec3? buccalAxis, string originalUseCaseId, string originalRequestReason, string additionalFeedback, int configId, DentalBaseDotNet.Matrix4? antagonistMatrix)
		{
            var cancelToken = CurrentCancellationToken;
            var requestReason = CurrentRequestReason;
            await AuthenticationUtils.AuthenticateOperation(OperationIds.CrownGenerationReportAcceptedCrown,
                Owner.RemoteAddress, requestReason, CurrentUseCaseId, cancelToken).ConfigureAwait(false);
        
            await Task.FromException(new NotImplementedException("Remove this function or implement call to ReportMultiCrownGenerationFeedback with the given parameters instead of reimplementing a second code")).ConfigureAwait(false);
        }

        /// <summary>
        /// Accepts a JSON string or a CrownConfigSet and copies fifteen properties into the wire
        /// config. A string that deserializes to null throws ArgumentException, and invalid JSON
        /// throws from the deserializer. A null argument falls through the string test and fails
        /// the type check, throwing the "must be either" ArgumentException.
        /// </summary>
        public static MultiCrownGenerationConfig ParseConfigSet(object configSet)
        {
            var cfgSet = (configSet as string) != null ?
                JsonSerializer.Deserialize<CrownGeneration.CrownConfigSet>((string)configSet) ?? throw new ArgumentException("error deserializing JSON into a CrownConfigSet")
                : (configSet as CrownGeneration.CrownConfigSet) ?? throw new ArgumentException("must be either of type string or CrownConfigSet", nameof(configSet));

            return new MultiCrownGenerationConfig()
            {
                DistanceToAntagonist = cfgSet.DistanceToAntagonist,
                DistanceToNeighbor = cfgSet.DistanceToNeighbor,
                DoAdaptMaxDepth = cfgSet.DoAdaptMaxDepth,
                DoArealInterproximalContacts = cfgSet.DoArealInterproximalContacts,
                LeftDepth = cfgSet.LeftDepth,
                MaxDepth = cfgSet.MaxDepth,
                OffsetAmount = cfgSet.OffsetAmount,
                PrepMatStrengthChew = cfgSet.PrepMatStrengthChew,
                PrepMatStrengthSides = cfgSet.PrepMatStrengthSides,
                RequestedSurfaceDetails = cfgSet.RequestedSurfaceDetails,
                RightDepth = cfgSet.RightDepth,
                Style = cfgSet.Style,
                Version = cfgSet.Version,
                DoHighResStyle = cfgSet.DoHighResStyle,
                EnforceInterproximalContacts = cfgSet.EnforceInterproximalContacts,
            };
        }

        /// <summary>
        /// Same as ParseConfigSet, but when throwOnError is false any exception becomes a null
        /// result.
        /// </summary>
        public static MultiCrownGenerationConfig ParseConfigSet(object configSet, bool throwOnError)
        {
            try
            {
                return ParseConfigSet(configSet);
            }
            catch
            {
                if (throwOnError)
                    throw;
                return null;
            }
        }

        /// <summary>
        /// Reverse of ParseConfigSet: copies the same fifteen properties from the wire config into
        /// a new CrownConfigSet; null input throws ArgumentNullException.
        /// </summary>
        public static CrownGeneration.CrownConfigSet ToCrownConfigSet(MultiCrownGenerationConfig source)
        {
            if (source == null)
                throw new ArgumentNullException(nameof(source));
            var target = new CrownGeneration.CrownConfigSet
            {
                DistanceToAntagonist = source.DistanceToAntagonist,
                DistanceToNeighbor = source.DistanceToNeighbor,
                DoAdaptMaxDepth = source.DoAdaptMaxDepth,
                DoArealInterproximalContacts = source.DoArealInterproximalContacts,
                LeftDepth = source.LeftDepth,
                MaxDepth = source.MaxDepth,
                OffsetAmount = source.OffsetAmount,
                PrepMatStrengthChew = source.PrepMatStrengthChew,
                PrepMatStrengthSides = source.PrepMatStrengthSides,
                RequestedSurfaceDetails = source.RequestedSurfaceDetails,
                RightDepth = source.RightDepth,
                Style = source.Style,
                Version = source.Version,
                DoHighResStyle = source.DoHighResStyle,
                EnforceInterproximalContacts = source.EnforceInterproximalContacts,
            };
            return target;
        }
    }
}
