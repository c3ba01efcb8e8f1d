/*
 * Client of the SmileVid backend. Each public method first calls Authenticate, which takes the
 * running call's token and request reason from the Current... values and authorises the method's
 * own operation; the method then sends its request with those headers and logs the result. Meshes
 * are uploaded to the mesh cache first and are referenced by key. Large blobs go up in chunked
 * client streams, and bites come back in server streams that mix progress messages with results.
 * Unlike RemoteMultiToothSegmentationService, no method here uses CurrentAuthHeaders.
 */
using DentalConfig;
using Solveren.Rpc;
using Solveren.Rpc.Restoplan;
using Solveren.Rpc.Smilevid.V1;
using welnodor.Maintenance;
using Google.Protobuf;
using Grpc.Core;
using Grpc.Core.Utils;

namespace DentalServices.Remote;

/// <summary>
/// A client of the SmileVid service: the bite operations it shares with the ortho service (as
/// <see cref="RemoteSolverenOrthoService"/> does them), the restorative push with the gingivae, and the video calls.
/// Meshes go through the mesh cache and are sent by key.
/// </summary>
internal class RemoteSmileVidService : RemoteDentalService, ISmileVidService
{
    /// <summary>
    /// Both clients are made once, in the constructor, each from its own call of the invoker
    /// provider.
    /// </summary>
    private readonly SmileVidService.SmileVidServiceClient _client;
    private readonly RemoteMeshService _meshCache;

    private RemoteSmileVidService(Func<CallInvoker> invokerProvider, IDentalServiceOwner owner)
        : base(invokerProvider, owner)
    {
        _client = CreateRpcClient(invoker => new SmileVidService.SmileVidServiceClient(invoker));
        // Passing a lambda lets the mesh cache read the use case id set before each call, instead
        // of the null the property holds at construction.
        _meshCache = new RemoteMeshService(CreateRpcClient(invoker => new Solveren.Rpc.Mesh.V1.MeshService.MeshServiceClient(invoker)), () => CurrentUseCaseId);
    }

    public static RemoteSmileVidService ForInvoker(Func<CallInvoker> invokerProvider, IDentalServiceOwner owner)
    {
        // Checked here so the caller gets ArgumentNullException before any client is built.
        if (invokerProvider is null)
        {
            throw new ArgumentNullException(nameof(invokerProvider));
        }

        return new RemoteSmileVidService(invokerProvider, owner);
    }

    /// <summary> The cancellation token, request reason and authentication headers of the running call. </summary>
    private async Task<(CancellationToken Token, ServiceRequestReason Reason, KeyValuePair<string, string>[] Headers)> Authenticate(OperationId operation, string method)
    {
        // Both values are read before the first await, as the base class expects, and are kept for
        // the whole method.
        var cancellationToken = CurrentCancellationToken;
        var requestReason = CurrentRequestReason;
        // Authorises every call anew under the method's own operation, whatever CurrentAuthHeaders
        // holds.
        var authHeaders = await AuthenticationUtils.AuthenticateOperation(operation, Owner.RemoteAddress, requestReason, CurrentUseCaseId, cancellationToken);
        SolverenAppInfo.StatisticsLogUsage($"DentalCADRPC_{GetType().Name}_{method}");
        ErrorReporting.AddSessionEventForDentalCADRPC($"{method}Executing", false, iid: CurrentUseCaseId, additional: requestReason?.ToSessionEventString());
        return (cancellationToken, requestReason, authHeaders);
    }

    private void LogResult(ServiceRequestReason requestReason)
        => ErrorReporting.AddSessionEventForDentalCADRPCResult(iid: CurrentUseCaseId, additional: requestReason?.ToSessionEventString());

    /// <summary>
    /// Logs the step number and text of each progress message under the use case id.
    /// </summary>
    private void LogProgress(OperationProgress progress, ServiceRequestReason requestReason)
        => ErrorReporting.AddSessionEventForDentalCADRPC($"step {progress.Step}: {progress.StepInfo}", false, iid: CurrentUseCaseId, additional: requestReason?.ToSessionEventString());

    /// <summary>
    /// Returns the exception instead of throwing it, so callers can write throw EmptyResult(...) at
    /// the end of a method that must return a value. It also logs the missing result.
    /// </summary>
    private DentalServiceException EmptyResult(string method, ServiceRequestReason requestReason)
    {
        ErrorReporting.AddSessionEventForDentalCADRPCMissingResultError(iid: CurrentUseCaseId, additional: requestReason?.ToSessionEventString());
        return new DentalServiceException($"{nameof(RemoteSmileVidService)}: empty result received for {nameof(SmileVidService)}.{method}");
    }

    public async Task<PatientId> PushInitialBite(string initialId, ToothPartMesh lowerJaw, ToothPartMesh upperJaw, IScanMetadata metadata)
    {
        var (cancellationToken, requestReason, authHeaders) = await Authenticate(OperationIds.SmileVidPushInitialBite, nameof(PushInitialBite));
        // The jaws are uploaded one after the other, lower first, with the same headers and token.
        var lowerJawKey = await _meshCache.Put(lowerJaw, cancellationToken, requestReason, authHeaders);
        var upperJawKey = await _meshCache.Put(upperJaw, cancellationToken, requestReason, authHeaders);
        // Messages.ToMessage gives null for null metadata, and a null message field is left unset
        // in the request.
        var request = new PushInitialBiteRequest
        {
            PatientId = new Solveren.Rpc.Restoplan.PatientId { Id = initialId },
            LowerJawMeshKey = lowerJawKey.ToMeshKey(),
            UpperJawMeshKey = upperJawKey.ToMeshKey(),
            Metadata = Messages.ToMessage(metadata)
        };
        // Sent with the token read in Authenticate, so cancelling that token also cancels the
        // pending call.
        var response = await _client.PushInitialBiteAsync(request, Util.GenerateMetadata(authHeaders), Util.RpcDeadline(), cancellationToken);
        LogResult(requestReason);
        // The backend's id for the patient is returned for use in later calls, which pass it as
        // iid.
        return PatientId.Create(response.Iid.Id);
    }

    public async Task PushBite(PatientId iid, OperationStep step, Stream alfStream)
    {
        var (cancellationToken, requestReason, authHeaders) = await Authenticate(OperationIds.SmileVidPushBite, nameof(PushBite));
        using var rpc = _client.PushBite(Util.GenerateMetadata(authHeaders), Util.RpcDeadline(), cancellationToken);
        // Of the two factories, the first puts the patient and step with its chunk and the second
        // sends the chunk alone. UnsafeWrap uses the chunk's array without copying it, so the
        // array must not change until the message is written.
        var requests = Util.ProduceMessageStream(alfStream, Util.BlobChunkSize,
            chunk => new PushBiteRequest { Iid = iid.ToIid(), Step = step, AlfPart = UnsafeByteOperations.UnsafeWrap(chunk) },
            chunk => new PushBiteRequest { AlfPart = UnsafeByteOperations.UnsafeWrap(chunk) });
        // The order matters. All chunks are written, then the request stream is completed so the
        // backend knows the upload has ended, and only then is the response awaited. Awaiting the
        // response is where a server error surfaces.
        await rpc.RequestStream.WriteAllAsync(requests, cancellationToken);
        await rpc.RequestStream.CompleteAsync();
        await rpc.ResponseAsync;
        // Reads alfStream.Length, so the stream must support Length. For example, 3,000,000 bytes
        // count as 2,929 KB by integer division.
        StatisticsAddUploadedDataKBytes((uint)alfStream.Length / 1024);
        LogResult(requestReason);
    }

    public async Task<FindPatientResult> FindPatient(string initialId)
    {
        // Authorised as the get-patient-id operation, since that is the id this lookup has.
        var (cancellationToken, requestReason, authHeaders) = await Authenticate(OperationIds.SmileVidGetPatientId, nameof(FindPatient));
        var request = new FindPatientRequest { PatientId = new Solveren.Rpc.Restoplan.PatientId { Id = initialId } };
        var response = await _client.FindPatientAsync(request, Util.GenerateMetadata(authHeaders), Util.RpcDeadline(), cancellationToken);
        LogResult(requestReason);
        return new FindPatientResult(response.Found, PatientId.Create(response.Iid.Id));
    }

    public async Task<IReadOnlyList<OperationStep>> GetCompletedOperationSteps(PatientId iid)
    {
        var (cancellationToken, requestReason, authHeaders) = await Authenticate(OperationIds.SmileVidGetCompletedOperationSteps, nameof(GetCompletedOperationSteps));
        var response = await _client.GetCompletedOperationStepsAsync(new IidMessage { Iid = iid.ToIid() }, Util.GenerateMetadata(authHeaders), Util.RpcDeadline(), cancellationToken);
        LogResult(requestReason);
        // The steps come back in the order of the response, without the rest of each step's info.
        return response.Steps.Select(stepInfo => stepInfo.Step).ToArray();
    }

    /// <summary> Both jaws when the backend sends their mesh keys, else the ALF file from the parts it sends. </summary>
    public async Task<PullBiteResult> PullBite(PatientId iid, OperationStep step, bool forceRecreate)
    {
        var (cancellationToken, requestReason, authHeaders) = await Authenticate(OperationIds.SmileVidPullBite, nameof(PullBite));
        var request = new PullBiteRequest { Iid = iid.ToIid(), Step = step, CreationControl = forceRecreate ? CreationControl.Force : CreationControl.WaitForExistingCreation };
        using var rpc = _client.PullBite(request, Util.GenerateMetadata(authHeaders), Util.RpcDeadline(), cancellationToken);
        MemoryStream alf = null;
        // Progress messages are only logged; every other message is taken as a result.
        await foreach (var response in rpc.ResponseStream.ReadAllAsync(cancellationToken))
        {
            if (response.ContentCase == PullBiteResponse.ContentOneofCase.OperationProgress)
            {
                LogProgress(response.OperationProgress, requestReason);
                continue;
            }
            var result = response.Result;
            // When both keys are present, the two jaws are pulled, lower then upper, and returned
            // at once, leaving any further messages unread. A result with only one key falls
            // through to the ALF check.
            if (result.LowerJawMeshKey != null && result.UpperJawMeshKey != null)
            {
                var lowerJaw = await _meshCache.PullMesh(result.LowerJawMeshKey.Hash, cancellationToken, requestReason, authHeaders);
                var upperJaw = await _meshCache.PullMesh(result.UpperJawMeshKey.Hash, cancellationToken, requestReason, authHeaders);
                LogResult(requestReason);
                // The upper jaw is passed first, the reverse of the pull order; keep this order to
                // match PullBiteResult.Create.
                return PullBiteResult.Create(new ToothPartMesh(upperJaw), new ToothPartMesh(lowerJaw));
            }
            if (result.HasAlfPart)
            {
                // Created on the first ALF part, so if it is still null after the loop, no part
                // arrived. Parts are appended in arrival order.
                alf ??= new MemoryStream();
                result.AlfPart.WriteTo(alf);
            }
        }

        if (alf is null)
        {
            throw EmptyResult(nameof(PullBite), requestReason);
        }
        // Counted only for ALF downloads; jaws pulled by mesh key are not added here.
        StatisticsAddDownloadedDataKBytes((uint)alf.Length / 1024);
        LogResult(requestReason);
        // Rewound so the reader of the result starts at the first byte and not at the end, where
        // writing stopped.
        alf.Position = 0;
        return PullBiteResult.Create(alf);
    }

    public async Task<SegmentedJawPair> PullSegmentedBite(PatientId iid, bool forceRecreate, SegmentedBiteToothShape toothShape)
    {
        var (cancellationToken, requestReason, authHeaders) = await Authenticate(OperationIds.SmileVidPullSegmentedBite, nameof(PullSegmentedBite));
        var request = new PullSegmentedBiteRequest { Iid = iid.ToIid(), CreationControl = forceRecreate ? CreationControl.Force : CreationControl.WaitForExistingCreation, ToothShape = toothShape };
        using var rpc = _client.PullSegmentedBite(request, Util.GenerateMetadata(authHeaders), Util.RpcDeadline(), cancellationToken);
        await foreach (var response in rpc.ResponseStream.ReadAllAsync(cancellationToken))
        {
            if (response.ContentCase == PullSegmentedBiteResponse.ContentOneofCase.OperationProgress)
            {
                LogProgress(response.OperationProgress, requestReason);
                continue;
            }
            // The first message that is not progress holds the whole result. It is logged before
            // the jaws are converted, so a failure in ConvertJawPair comes after a logged result.
            LogResult(requestReason);
            return await Util.ConvertJawPair(response.Result.SegmentationOutputMeshes, CurrentUseCaseId, _meshCache, cancellationToken, requestReason, authHeaders);
        }

        // Reached only when the stream ended with progress messages alone.
        throw EmptyResult(nameof(PullSegmentedBite), requestReason);
    }

    /// <summary> A stream of unknown length is sent with the length 0; a null e-mail, contact or content type as empty. </summary>
    public async Task<UploadVideoResult> UploadVideo(PatientId iid, Stream videoStream, int? videoStreamLength, string patientEmail, string patientContactInfo, string contentType)
    {
        var (cancellationToken, requestReason, authHeaders) = await Authenticate(OperationIds.SmileVidUploadVideo, nameof(UploadVideo));
        using var rpc = _client.UploadVideo(Util.GenerateMetadata(authHeaders), Util.RpcDeadline(), cancellationToken);
        // Counted per chunk inside the factories because the stream's length may be unknown. Both
        // lambdas share this captured variable.
        long sent = 0;
        var requests = Util.ProduceMessageStream(videoStream, Util.BlobChunkSize,
            chunk =>
            {
                sent += chunk.Length;
                // Google.Protobuf string fields reject null, hence the empty-string defaults. Only
                // the first message carries the patient, length and contact details.
                return new UploadVideoRequest
                {
                    Iid = iid.ToIid(),
                    BlobLength = videoStreamLength ?? 0,
                    PatientEmailAddress = patientEmail ?? "",
                    PatientContactInfo = patientContactInfo ?? "",
                    ContentType = contentType ?? "",
                    BlobPart = UnsafeByteOperations.UnsafeWrap(chunk)
                };
            },
            chunk =>
            {
                sent += chunk.Length;
                return new UploadVideoRequest { BlobPart = UnsafeByteOperations.UnsafeWrap(chunk) };
            });
        // Same order as in PushBite: write everything, complete the stream, then await the
        // response, whose VideoId is returned.
        await rpc.RequestStream.WriteAllAsync(requests, cancellationToken);
        await rpc.RequestStream.CompleteAsync();
        var response = await rpc.ResponseAsync;
        // Uses the bytes actually sent, e.g. 2,500,000 bytes give 2,441 KB, so a stream without
        // Length still counts.
        StatisticsAddUploadedDataKBytes((uint)(sent / 1024));
        LogResult(requestReason);
        return new UploadVideoResult(response.VideoId);
    }

    /// <summary> Without a video id the backend takes the patient's latest uploaded video. </summary>
    public async Task<GenerateVideoResult> GenerateVideo(PatientId iid, string videoId, string disclaimerLanguage,
        GenerateVideoRequest.Types.PipelineParameters parameters, float videoDurationSeconds, PlanningId planningId,
        OperationStep biteStep = OperationStep.SmilevidInput)
    {
        var (cancellationToken, requestReason, authHeaders) = await Authenticate(OperationIds.SmileVidGenerateVideo, nameof(GenerateVideo));
        var request = new GenerateVideoRequest
        {
            Iid = iid.ToIid(),
            BiteStep = biteStep,
            DisclaimerLanguage = disclaimerLanguage ?? "",
            Parameters = parameters,
            VideoDurationSeconds = videoDurationSeconds,
            PlanningId = planningId
        };
        // Set only when given, because a string field cannot take null.
        if (videoId != null)
        {
            request.VideoId = videoId;
        }
        var response = await _client.GenerateVideoAsync(request, Util.GenerateMetadata(authHeaders), Util.RpcDeadline(), cancellationToken);
        LogResult(requestReason);
        // An empty URL gives a null Uri, so callers test for null rather than for an empty string.
        return new GenerateVideoResult(response.RequestId, string.IsNullOrEmpty(response.VideoUrl) ? null : new Uri(response.VideoUrl));
    }

    public async Task<VideoValidationResult> ValidateVideo(VideoProperties properties)
    {
        var (cancellationToken, requestReason, authHeaders) = await Authenticate(OperationIds.SmileVidValidateVideo, nameof(ValidateVideo));
        var request = new ValidateVideoRequest
        {
            VideoWidth = properties.VideoWidth,
            VideoHeight = properties.VideoHeight,
            FileSize = properties.FileSize,
            VideoFileFormat = properties.VideoFileFormat ?? "",
            Fps = properties.Fps,
            VideoFileEncoding = properties.VideoFileEncoding ?? "",
            VideoDurationSeconds = properties.VideoDurationSeconds
        };
        // The exact duration is optional and is left unset when unknown; VideoDurationSeconds is
        // always sent.
        if (properties.VideoDurationSecondsExact is { } exact)
        {
            request.VideoDurationSecondsExact = exact;
        }
        var response = await _client.ValidateVideoAsync(request, Util.GenerateMetadata(authHeaders), Util.RpcDeadline(), cancellationToken);
        LogResult(requestReason);
        // Errors keep the backend's order. An error with no range gets a Generic range with empty
        // text.
        return new VideoValidationResult(response.IsValid, response.Errors.Select(error => new DentalServices.PropertyError(error.PropertyName, ConvertRange(error.AllowedRange))).ToArray());
    }

    /// <summary> A range the message does not state becomes a generic one without text. </summary>
    private static PropertyValueRange ConvertRange(Solveren.Rpc.Smilevid.V1.PropertyError.Types.ValueRange range) => range?.RangeCase switch
    {
        Solveren.Rpc.Smilevid.V1.PropertyError.Types.ValueRange.RangeOneofCase.Integer => new PropertyValueRange.Integer(range.Integer.Min, range.Integer.Max),
        Solveren.Rpc.Smilevid.V1.PropertyError.Types.ValueRange.RangeOneofCase.Float => new PropertyValueRange.Float(range.Float.Min, range.Float.Max),
        Solveren.Rpc.Smilevid.V1.PropertyError.Types.ValueRange.RangeOneofCase.Enum => new PropertyValueRange.Enum(range.Enum.Values.ToArray()),
        _ => new PropertyValueRange.Generic("")
    };

    /// <summary> Gingivae are sent by mesh key where given. </summary>
    public async Task PushRestoratives(PatientId iid, IReadOnlyCollection<RestorativeToothPartMesh> restoratives, IReadOnlyCollection<int> nonMovableTeethFdi, ToothPartMesh lowerJawGingiva, ToothPartMesh upperJawGingiva, OperationStep biteStep = OperationStep.Fipos)
    {
        var (cancellationToken, requestReason, authHeaders) = await Authenticate(OperationIds.SmileVidPushRestoratives, nameof(PushRestoratives));
        // A null nonMovableTeethFdi throws here, and a null restoratives throws at the loop, both
        // before any mesh is uploaded.
        var request = new PushRestorativeObjectsRequest
        {
            Iid = iid.ToIid(),
            NonMovableTeeth = { nonMovableTeethFdi.Select(fdi => new ToothNumber { Fdi = fdi }) },
            BiteStep = biteStep
        };
        // Restoratives are uploaded one at a time and added in the order given, each with its
        // tooth number, axes and line around the tooth.
        foreach (var restorative in restoratives)
        {
            var meshKey = await _meshCache.Put(restorative, cancellationToken, requestReason, authHeaders);
            request.RestorativeObjects.Add(new RestorativeObject
            {
                AxisRecalculation = restorative.AxisRecalculation,
                LatRecalculation = restorative.LineAroundToothRecalculation,
                Scale = restorative.Scale,
                ToothId = new ToothNumber { Fdi = restorative.ToothNumber },
                Lat = restorative.LineAroundTooth,
                MeshKey = meshKey.ToMeshKey(),
                DentalTypeId = restorative.DentalTypeId,
                Axes = new LocalToothAxes
                {
                    Center = Util.ConvertVec3(restorative.Center),
                    Mesial = Util.ConvertVec3(restorative.AxisMesial),
                    Occlusal = Util.ConvertVec3(restorative.AxisOcclusal),
                    Labial = Util.ConvertVec3(restorative.AxisLabial)
                }
            });
        }
        // The gingivae are uploaded after all restoratives, lower before upper.
        if (lowerJawGingiva != null)
        {
            request.LowerJawGingivaMeshKey = (await _meshCache.Put(lowerJawGingiva, cancellationToken, requestReason, authHeaders)).ToMeshKey();
        }
        if (upperJawGingiva != null)
        {
            request.UpperJawGingivaMeshKey = (await _meshCache.Put(upperJawGingiva, cancellationToken, requestReason, authHeaders)).ToMeshKey();
        }
        // One request carries everything, and it is sent only after all uploads have finished.
        await _client.PushRestorativeObjectsAsync(request, Util.GenerateMetadata(authHeaders), Util.RpcDeadline(), cancellationToken);
        LogResult(requestReason);
    }

    public async Task ChangeToothNumbers(PatientId iid, IReadOnlyDictionary<int, int> toothNumberRemapping, OperationStep step = OperationStep.Segmented)
    {
        var (cancellationToken, requestReason, authHeaders) = await Authenticate(OperationIds.SmileVidPushBiteChanges, nameof(ChangeToothNumbers));
        // Each pair maps an old FDI number to a new one, e.g. {11: 21} renumbers tooth 11 as 21.
        // It shares the push-bite-changes operation with RemoveTeeth, and the two are told apart
        // by which change the request carries.
        var request = new PushBiteChangesRequest
        {
            Iid = iid.ToIid(),
            Step = step,
            ToothNumberRemapping = new PushBiteChangesRequest.Types.ToothNumberRemapping
            {
                Mapping = { toothNumberRemapping.Select(tuple => new PushBiteChangesRequest.Types.ToothNumberTuple
                {
                    OldToothNumber = new ToothNumber { Fdi = tuple.Key },
                    NewToothNumber = new ToothNumber { Fdi = tuple.Value },
                }) }
            }
        };
        await _client.PushBiteChangesAsync(request, Util.GenerateMetadata(authHeaders), Util.RpcDeadline(), cancellationToken);
        LogResult(requestReason);
    }

    public async Task RemoveTeeth(PatientId iid, IReadOnlySet<int> toothNumbers, OperationStep step = OperationStep.Segmented)
    {
        var (cancellationToken, requestReason, authHeaders) = await Authenticate(OperationIds.SmileVidPushBiteChanges, nameof(RemoveTeeth));
        // Carries a deletion instead of a remapping; the numbers go in the set's own order.
        var request = new PushBiteChangesRequest
        {
            Iid = iid.ToIid(),
            Step = step,
            ToothNumberDeletion = new PushBiteChangesRequest.Types.ToothNumberDeletion
            {
                ToothNumbers = { toothNumbers.Select(fdi => new ToothNumber { Fdi = fdi }) }
            }
        };
        await _client.PushBiteChangesAsync(request, Util.GenerateMetadata(authHeaders), Util.RpcDeadline(), cancellationToken);
        LogResult(requestReason);
    }

    public async Task<CaseStatus> GetCaseStatus(PatientId iid)
    {
        var (cancellationToken, requestReason, authHeaders) = await Authenticate(OperationIds.SmileVidGetCaseStatus, nameof(GetCaseStatus));
        var response = await _client.GetCaseStatusAsync(new IidMessage { Iid = iid.ToIid() }, Util.GenerateMetadata(authHeaders), Util.RpcDeadline(), cancellationToken);
        LogResult(requestReason);
        // The completed steps become a set, so a step the backend lists twice appears once.
        return new CaseStatus(response.CompletedOperationSteps.ToHashSet(), response.LatestRawVideoId, response.HasSimulationVideo);
    }

    public async Task<JobStatusResponse.Types.JobStatus> GetJobStatus(PatientId iid, string requestId)
    {
        var (cancellationToken, requestReason, authHeaders) = await Authenticate(OperationIds.SmileVidGetJobStatus, nameof(GetJobStatus));
        // A null request id is sent as an empty string, since string fields do not take null.
        var request = new JobStatusRequest { Iid = iid.ToIid(), RequestId = requestId ?? "" };
        var response = await _client.GetJobStatusAsync(request, Util.GenerateMetadata(authHeaders), Util.RpcDeadline(), cancellationToken);
        LogResult(requestReason);
        // Returns the protocol's status value as it is, without mapping it to a type of this
        // library.
        return response.JobStatus;
    }
}
