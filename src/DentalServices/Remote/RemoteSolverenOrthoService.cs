/*
 * Client side of a remote orthodontic planning service: each operation method authenticates its
 * operation, makes one gRPC call on the generated client and converts between the domain types and
 * protobuf messages. Jaw and restorative meshes are not placed in requests directly. They are
 * uploaded through the RemoteMeshService in _meshCache, or fetched back from it, so that requests
 * and results carry only mesh keys. The auth headers, cancellation token and request reason that a
 * method captures at its start are passed to every mesh-cache and RPC call that method makes. The
 * streaming pulls log progress messages until a Result message arrives, and a stream that ends
 * without a usable result raises DentalServiceException. Instances are created only through
 * ForInvoker.
 */
using DentalBaseDotNet;
using DentalConfig;
using Solveren.Rpc;
using Solveren.Rpc.Exoortho.V1;
using Solveren.Rpc.Restoplan;
using welnodor.Maintenance;
using Google.Protobuf;
using Grpc.Core;
using Grpc.Core.Utils;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace DentalServices.Remote;

/// <summary>
/// A client to perform the exocad::SolverenOrtho.SolverenOrthoService operations remotely, authenticating on the remote
/// side before access and caching any mesh retrieved to avoid more pull requests
/// </summary>
///
internal class RemoteSolverenOrthoService : RemoteDentalService, ISolverenOrthoService
{
    /// <summary>
    /// Generated gRPC stub built over the base class's invoker through CreateRpcClient. Every
    /// operation in this class sends its RPC through it.
    /// </summary>
    private readonly SolverenOrthoService.SolverenOrthoServiceClient _client;
    /// <summary>
    /// Mesh store shared by all operations. Put uploads a mesh and returns a key that requests can
    /// reference, and PullMesh downloads a mesh by hash; the callers pass their own auth headers
    /// into both.
    /// </summary>
    private readonly RemoteMeshService _meshCache;

    /// <summary>
    /// Private, so the only way to build an instance is ForInvoker, which checks the invoker
    /// provider before this constructor runs.
    /// </summary>
    private RemoteSolverenOrthoService(Func<CallInvoker> invokerProvider, IDentalServiceOwner owner)
        : base(invokerProvider, owner)
    {
        _client = CreateRpcClient(invoker => new SolverenOrthoService.SolverenOrthoServiceClient(invoker));
        // The mesh service gets a lambda instead of the current value, so it reads
        // CurrentUseCaseId afresh on each call rather than keeping the id that was current at
        // construction.
        _meshCache = new RemoteMeshService(CreateRpcClient(invoker => new Solveren.Rpc.Mesh.V1.MeshService.MeshServiceClient(invoker)), () => CurrentUseCaseId);
    }

    /// <summary>
    /// Factory that rejects a null invoker provider with ArgumentNullException before any client is
    /// created. owner is not checked here and is passed unchanged to the base constructor.
    /// </summary>
    public static RemoteSolverenOrthoService ForInvoker(Func<CallInvoker> invokerProvider, IDentalServiceOwner owner)
    {
        if (invokerProvider is null)
        {
            throw new ArgumentNullException(nameof(invokerProvider));
        }

        return new RemoteSolverenOrthoService(invokerProvider, owner);
    }

    // 2. Pushing the Physik-processed lower and upper jaw meshes to the server
    public async Task<PatientId> PushInitialBite(string initialId, ToothPartMesh lowerJaw, ToothPartMesh upperJaw, IScanMetadata metadata)
    {
        // Token and reason are read once, so every await in this operation uses the same
        // cancellation token and the same reason tag in its session events.
        var cancellationToken = CurrentCancellationToken;
        var requestReason = CurrentRequestReason;
        // Authentication runs before any data leaves the client. The returned headers go on the
        // mesh uploads and on the RPC below, so if it fails, nothing is uploaded.
        var authHeaders = await AuthenticationUtils.AuthenticateOperation(OperationIds.SolverenOrthoPushInitialBite, Owner.RemoteAddress, requestReason, CurrentUseCaseId, cancellationToken);

        // The lower jaw is uploaded before the upper, one after the other, and both keys must
        // exist before the request can be built, because the request references the meshes only by
        // key.
        ErrorReporting.AddSessionEventForDentalCADRPC("QueryMeshCacheForJawScan-Lower", false, iid:CurrentUseCaseId, additional: requestReason?.ToSessionEventString());

        // it's most efficient if Physik already uploaded the processed meshes
        var lowerJawKey = await _meshCache.Put(lowerJaw, cancellationToken, requestReason, authHeaders);
        ErrorReporting.AddSessionEventForDentalCADRPC("QueryMeshCacheForJawScan-Upper", false, iid: CurrentUseCaseId, additional: requestReason?.ToSessionEventString());
        var upperJawKey = await _meshCache.Put(upperJaw, cancellationToken, requestReason, authHeaders);
        SolverenAppInfo.StatisticsLogUsage($"DentalCADRPC_{GetType().Name}_PushInitialBiteStart");

        ErrorReporting.AddSessionEventForDentalCADRPC("PushInitialBiteExecuting", false, iid: CurrentUseCaseId, additional: requestReason?.ToSessionEventString());
        // Builds the request from the two keys Put returned, the caller's initialId wrapped as a
        // patient id, and the scan metadata converted by Messages.ToMessage.
        var request = new PushInitialBiteRequest
        {
            PatientId = new Solveren.Rpc.Restoplan.PatientId { Id = initialId },
            LowerJawMeshKey = lowerJawKey.ToMeshKey(),
            UpperJawMeshKey = upperJawKey.ToMeshKey(),
            Metadata = Messages.ToMessage(metadata)
        };
        // Unary call with the deadline from Util.RpcDeadline. A failure, cancellation or expired
        // deadline propagates as an exception, so the end statistic and the done event below are
        // recorded only on success.
        var response = await _client.PushInitialBiteAsync(request, Util.GenerateMetadata(authHeaders), Util.RpcDeadline(), cancellationToken);
        SolverenAppInfo.StatisticsLogUsage($"DentalCADRPC_{GetType().Name}_PushInitialBiteEnd");
        ErrorReporting.AddSessionEventForDentalCADRPC("PushInitialBiteDone", false, iid: CurrentUseCaseId, additional: requestReason?.ToSessionEventString());

        // The patient id handed back is built from the response's Iid, not from initialId.
        return PatientId.Create(response.Iid.Id);
    }

    /// <summary>
    /// Client-streaming upload of an ALF blob for one patient and step. alfStream must support
    /// Length, because the size is read for logging both before and after the upload.
    /// </summary>
    public async Task PushBite(PatientId iid, OperationStep step, Stream alfStream)
    {
        var cancellationToken = CurrentCancellationToken;
        var requestReason = CurrentRequestReason;
        var authHeaders = await AuthenticationUtils.AuthenticateOperation(OperationIds.SolverenOrthoPushBite, Owner.RemoteAddress, requestReason, CurrentUseCaseId, cancellationToken);

        SolverenAppInfo.StatisticsLogUsage($"DentalCADRPC_{GetType().Name}_PushBiteStart");
        // KBytes uses integer division, so 1,536,000 bytes log as 1500 and any stream shorter than
        // 1024 bytes logs as 0.
        ErrorReporting.AddSessionEventForDentalCADRPC($"PushBiteExecuting(KBytes={alfStream.Length / 1024})", false, iid: CurrentUseCaseId, additional: requestReason?.ToSessionEventString());
        // The using declaration disposes the streaming call when the method exits, whether it
        // returns normally or throws.
        using var rpc = _client.PushBite(Util.GenerateMetadata(authHeaders), Util.RpcDeadline(), cancellationToken);

        // a descriptive header and the ALF, chunked
        var requests = Util.ProduceMessageStream(alfStream,
            Util.BlobChunkSize,
            chunk => new PushBiteRequest
            {
                Iid = iid.ToIid(),
                Step = step,
                AlfPart = UnsafeByteOperations.UnsafeWrap(chunk)
            },
            chunk => new PushBiteRequest
            {
                AlfPart = UnsafeByteOperations.UnsafeWrap(chunk)
            });
        // WriteAllAsync sends the produced messages in order. The first factory fills Iid, Step
        // and AlfPart, and the second fills only AlfPart. UnsafeWrap shares each chunk array with
        // the message without copying it, so a chunk must stay unchanged until its message has
        // been written.
        await rpc.RequestStream.WriteAllAsync(requests, cancellationToken);
        // Completing the request stream tells the server that no more chunks follow. Without this
        // the server would keep waiting and ResponseAsync would not finish.
        await rpc.RequestStream.CompleteAsync();

        // Awaiting the response surfaces a server-side error as an exception, so the statistics
        // and the done event that follow are recorded only after the server has accepted the whole
        // blob.
        await rpc.ResponseAsync;
        // The cast to uint is applied before the division, giving the same whole-KB figure as the
        // events. For example, 2,097,152 bytes count as 2048.
        SolverenAppInfo.StatisticsLogUsageWithCount($"DentalCADRPC_SolverenOrthoPushBiteKBytes", (uint)alfStream.Length / 1024);
        StatisticsAddDownloadedDataKBytes((uint)alfStream.Length / 1024);
        SolverenAppInfo.StatisticsLogUsage($"DentalCADRPC_{GetType().Name}_PushBiteEnd");
        ErrorReporting.AddSessionEventForDentalCADRPC($"PushBiteExecutingDone(KBytes={alfStream.Length / 1024})", false, iid: CurrentUseCaseId, additional: requestReason?.ToSessionEventString());
    }

    /// <summary>
    /// Asks the server which processing steps already exist for the patient and returns only the
    /// step values.
    /// </summary>
    public async Task<IReadOnlyList<OperationStep>> GetCompletedOperationSteps(PatientId iid)
    {
        var cancellationToken = CurrentCancellationToken;
        var requestReason = CurrentRequestReason;
        var authHeaders = await AuthenticationUtils.AuthenticateOperation(OperationIds.SolverenOrthoGetCompletedOperationSteps, Owner.RemoteAddress, requestReason, CurrentUseCaseId, cancellationToken);

        SolverenAppInfo.StatisticsLogUsage($"DentalCADRPC_{GetType().Name}GetCompletedOperationSteps");
        var request = new IidMessage { Iid = iid.ToIid() };
        var response =
            await _client.GetCompletedOperationStepsAsync(request, Util.GenerateMetadata(authHeaders), Util.RpcDeadline(), cancellationToken);
        ErrorReporting.AddSessionEventForDentalCADRPCResult(iid: CurrentUseCaseId, additional: requestReason?.ToSessionEventString());
        // The projection keeps the server's order, and an empty Steps list gives an empty array.
        // ToArray makes a snapshot that does not depend on the response message.
        return response.Steps.Select(stepInfo => stepInfo.Step).ToArray();
    }

    /// <summary>
    /// Looks a patient up by the caller's initial id. The server's reply is returned as is, whether
    /// or not the patient was found.
    /// </summary>
    public async Task<FindPatientResult> FindPatient(string initialId)
    {
        var cancellationToken = CurrentCancellationToken;
        var requestReason = CurrentRequestReason;
        var authHeaders = await AuthenticationUtils.AuthenticateOperation(OperationIds.SolverenOrthoFindPatient, Owner.RemoteAddress, requestReason, CurrentUseCaseId, cancellationToken);

        SolverenAppInfo.StatisticsLogUsage($"DentalCADRPC_{GetType().Name}FindPatient");
        var request = new FindPatientRequest { PatientId = new Solveren.Rpc.Restoplan.PatientId { Id = initialId } };
        var response = await _client.FindPatientAsync(request, Util.GenerateMetadata(authHeaders), Util.RpcDeadline(), cancellationToken);
        ErrorReporting.AddSessionEventForDentalCADRPCResult(iid: CurrentUseCaseId, additional: requestReason?.ToSessionEventString());
        // Found and the id from the response's Iid are returned together, and the caller is left
        // to check Found.
        return new FindPatientResult(response.Found, PatientId.Create(response.Iid.Id));
    }


    // 3.2.2.1.1.2 - Pulling the Physik-processed lower and upper jaw meshes from the server
    public async Task<PullBiteResult> PullBite(PatientId iid, OperationStep step, bool forceRecreate)
    {
        // Token, reason and headers are captured once and reused for the RPC and for both mesh
        // downloads further down.
        var cancellationToken = CurrentCancellationToken;
        var requestReason = CurrentRequestReason;
        var authHeaders = await AuthenticationUtils.AuthenticateOperation(OperationIds.SolverenOrthoPullBite, Owner.RemoteAddress, requestReason, CurrentUseCaseId, cancellationToken);

        SolverenAppInfo.StatisticsLogUsage($"DentalCADRPC_{GetType().Name}_PullBiteStart");
        ErrorReporting.AddSessionEventForDentalCADRPC("Executing", false, iid: CurrentUseCaseId, additional: requestReason?.ToSessionEventString());
        // forceRecreate true asks the server to build the bite anew (Force), and false waits for
        // an existing or running creation (WaitForExistingCreation).
        var request = new PullBiteRequest { Iid = iid.ToIid(), Step = step, CreationControl = forceRecreate ? CreationControl.Force : CreationControl.WaitForExistingCreation };
        using var rpc = _client.PullBite(request, Util.GenerateMetadata(authHeaders), Util.RpcDeadline(), cancellationToken);
        // The enumerator is driven by hand rather than with await foreach, so that it can be
        // disposed explicitly in the finally block.
        var responseEnum = rpc.ResponseStream.ReadAllAsync(cancellationToken).GetAsyncEnumerator();
        // Collects ALF parts across several Result messages. It stays null until the first part
        // arrives, which is how the check after the loop tells whether any ALF data came.
        MemoryStream? alfBlobbMemoryStream = null;
        // Holds only the Result message being handled. It is cleared again before the next message
        // is read.
        Solveren.Rpc.Restoplan.PullBiteResult? result = null;

        try
        {
            // Reads until the server closes the stream. The token also cancels a read that is
            // waiting.
            while (await responseEnum.MoveNextAsync())
            {
                var response = responseEnum.Current;
                // Only progress and result messages are handled, and any other content case is
                // skipped without action.
                switch (response.ContentCase)
                {
                    // Progress messages are not returned to the caller; they are only written to
                    // the session log with their step and step info.
                    case PullBiteResponse.ContentOneofCase.OperationProgress:
                        ErrorReporting.AddSessionEventForDentalCADRPC($"step {response.OperationProgress.Step}: {response.OperationProgress.StepInfo}", false, iid: CurrentUseCaseId, additional: requestReason?.ToSessionEventString());
                        break;
                    case PullBiteResponse.ContentOneofCase.Result:
                        result = response.Result;
                        // A result carrying both mesh keys takes the mesh path. If either key is
                        // missing, the code falls through to the ALF check instead.
                        if (result.LowerJawMeshKey != null && result.UpperJawMeshKey != null)
                        {
                            ErrorReporting.AddSessionEventForDentalCADRPC($"DownloadLowerJawMesh {result.LowerJawMeshKey}", false, iid: CurrentUseCaseId, additional: requestReason?.ToSessionEventString());
                            // The lower jaw is downloaded first and the upper jaw second, one
                            // after the other. Each key's hash is cast to Hash for the cache
                            // lookup.
                            var lowerJaw = await _meshCache.PullMesh((Hash)result.LowerJawMeshKey.Hash, cancellationToken, requestReason, authHeaders);
                            ErrorReporting.AddSessionEventForDentalCADRPC($"DownloadUpperJawMesh {result.UpperJawMeshKey}", false, iid: CurrentUseCaseId, additional: requestReason?.ToSessionEventString());
                            var upperJaw = await _meshCache.PullMesh((Hash)result.UpperJawMeshKey.Hash, cancellationToken, requestReason, authHeaders);
                            ErrorReporting.AddSessionEventForDentalCADRPCResult(iid: CurrentUseCaseId, additional: requestReason?.ToSessionEventString());
                            SolverenAppInfo.StatisticsLogUsage($"DentalCADRPC_{GetType().Name}_JawsResult");
                            // PullBiteResult.Create takes the upper jaw first and the lower jaw
                            // second. The method returns at once, so any ALF parts buffered
                            // earlier are discarded, and the finally block still disposes the
                            // enumerator.
                            return PullBiteResult.Create(new ToothPartMesh(upperJaw), new ToothPartMesh(lowerJaw));
                        }

                        if (result.HasAlfPart)
                        {
                            ErrorReporting.AddSessionEventForDentalCADRPC("download alf blob part", false, iid: CurrentUseCaseId, additional: requestReason?.ToSessionEventString());
                            // The buffer is created lazily, on the first part only, so a null
                            // buffer after the loop means that no ALF data arrived.
                            alfBlobbMemoryStream ??= new MemoryStream();
                            // WriteTo appends at the stream's current position, which is its end,
                            // so parts are joined in the order they arrive. For example, three 64
                            // KB parts give a 192 KB blob.
                            result.AlfPart.WriteTo(alfBlobbMemoryStream);
                            ErrorReporting.AddSessionEventForDentalCADRPC($"PullBiteAlfBlob(KBytes={alfBlobbMemoryStream.Length / 1024})", false, iid: CurrentUseCaseId, additional: requestReason?.ToSessionEventString());
                            StatisticsAddDownloadedDataKBytes((uint)alfBlobbMemoryStream.Length / 1024);
                        }
                        // Clears result so that no Result message lingers into the next iteration.
                        result = null;
                        break;
                }
            }
        }
        finally
        {
            // Runs on normal end of the stream, on an early return and on exceptions. The
            // enumerator is disposed before the using declaration disposes the call itself.
            if (responseEnum is not null)
            {
                await responseEnum.DisposeAsync();
            }
        }

        // Reached only when the stream ended with neither a complete mesh pair nor any ALF part,
        // for example when it carried only progress messages.
        if (alfBlobbMemoryStream is null)
        {
            ErrorReporting.AddSessionEventForDentalCADRPCMissingResultError(iid: CurrentUseCaseId, additional: requestReason?.ToSessionEventString());
            throw new DentalServiceException($"{nameof(RemoteSolverenOrthoService)}: Empty result received for {nameof(SolverenOrthoService)}.{nameof(PullBite)}");
        }

        ErrorReporting.AddSessionEventForDentalCADRPCResult(iid: CurrentUseCaseId, additional: requestReason?.ToSessionEventString());
        // After the writes, the position sits at the end of the buffer. Rewinding lets the caller
        // read the blob from its first byte instead of getting nothing.
        alfBlobbMemoryStream.Position = 0;
        SolverenAppInfo.StatisticsLogUsage($"DentalCADRPC_{GetType().Name}_AlfResult");
        return PullBiteResult.Create(alfBlobbMemoryStream);
    }

    // 3.2.2.1.2. Segment Case / Restoratives
    #region Segment case

    public async Task<SegmentedJawPair> PullSegmentedBite(PatientId iid, bool forceRecreate, SegmentedBiteToothShape toothShape)
    {
        // Follows the same capture-and-authenticate pattern as the other pulls, under its own
        // operation id.
        var cancellationToken = CurrentCancellationToken;
        var requestReason = CurrentRequestReason;
        var authHeaders = await AuthenticationUtils.AuthenticateOperation(OperationIds.SolverenOrthoPullSegmentedBite, Owner.RemoteAddress, requestReason, CurrentUseCaseId, cancellationToken);

        SolverenAppInfo.StatisticsLogUsage($"DentalCADRPC_{GetType().Name}_PullBiteStart");
        ErrorReporting.AddSessionEventForDentalCADRPC("Executing", false, iid: CurrentUseCaseId, additional: requestReason?.ToSessionEventString());
        // Uses the same CreationControl mapping as PullBite. The requested tooth shape is passed
        // through unchanged.
        var request = new PullSegmentedBiteRequest { Iid = iid.ToIid(), CreationControl = forceRecreate ? CreationControl.Force : CreationControl.WaitForExistingCreation, ToothShape = toothShape };
        using var rpc = _client.PullSegmentedBite(request, Util.GenerateMetadata(authHeaders), Util.RpcDeadline(), cancellationToken);
        var responseEnum = rpc.ResponseStream.ReadAllAsync(cancellationToken).GetAsyncEnumerator();
        SegmentedJawPair? result = null;
        try
        {
            while (await responseEnum.MoveNextAsync())
            {
                var response = responseEnum.Current;
                switch (response.ContentCase)
                {
                    case PullSegmentedBiteResponse.ContentOneofCase.OperationProgress:
                        ErrorReporting.AddSessionEventForDentalCADRPC($"step {response.OperationProgress.Step}: {response.OperationProgress.StepInfo}", false, iid: CurrentUseCaseId, additional: requestReason?.ToSessionEventString());
                        break;
                    // The first Result ends the pull. Its segmentation meshes are resolved into a
                    // jaw pair by Util.ConvertJawPair, which receives the mesh cache and the same
                    // auth headers.
                    case PullSegmentedBiteResponse.ContentOneofCase.Result:
                        var responseResult = response.Result;
                        ErrorReporting.AddSessionEventForDentalCADRPCResult(iid: CurrentUseCaseId, additional: requestReason?.ToSessionEventString());
                        SolverenAppInfo.StatisticsLogUsage($"DentalCADRPC_{GetType().Name}_JawsResult");
                        result = await Util.ConvertJawPair(responseResult.SegmentationOutputMeshes, CurrentUseCaseId, _meshCache, cancellationToken, requestReason, authHeaders);
                        // Returning inside try still runs the finally block, so the enumerator is
                        // disposed before the call is.
                        return result;
                }
            }
        }
        finally
        {
            if (responseEnum is not null)
            {
                await responseEnum.DisposeAsync();
            }
        }

        // Reachable only when the server closes the stream without sending any Result message.
        if (result is null)
        {
            ErrorReporting.AddSessionEventForDentalCADRPCMissingResultError(iid: CurrentUseCaseId, additional: requestReason?.ToSessionEventString());
            throw new DentalServiceException($"{nameof(RemoteSolverenOrthoService)}: empty result received for {nameof(SolverenOrthoService)}.{nameof(PullSegmentedBite)}");
        }

        return result;
    }

    #endregion Segment case


    /// <summary>
    /// Pulls restorative meshes for the patient, returned as the dictionary built by
    /// Util.ExtractRestoratives.
    /// </summary>
    public async Task<IReadOnlyDictionary<int, ToothPartMesh>> PullRestoratives(PatientId iid)
    {
        var cancellationToken = CurrentCancellationToken;
        var requestReason = CurrentRequestReason;
        var authHeaders = await AuthenticationUtils.AuthenticateOperation(OperationIds.SolverenOrthoPullRestorativeObjects, Owner.RemoteAddress, requestReason, CurrentUseCaseId, cancellationToken);

        SolverenAppInfo.StatisticsLogUsage($"DentalCADRPC_{GetType().Name}_PullBiteStart");
        ErrorReporting.AddSessionEventForDentalCADRPC("Executing", false, iid: CurrentUseCaseId, additional: requestReason?.ToSessionEventString());
        // Uses the same PullSegmentedBite RPC as PullSegmentedBite, marked with Step =
        // Restoratives. CreationControl and ToothShape are not set, so they keep their protobuf
        // defaults.
        var request = new PullSegmentedBiteRequest { Iid = iid.ToIid(), Step = OperationStep.Restoratives };
        using var rpc = _client.PullSegmentedBite(request, Util.GenerateMetadata(authHeaders), Util.RpcDeadline(), cancellationToken);
        var responseEnum = rpc.ResponseStream.ReadAllAsync(cancellationToken).GetAsyncEnumerator();

        IReadOnlyDictionary<int, ToothPartMesh>? result = null;
        try
        {
            while (await responseEnum.MoveNextAsync())
            {
                var response = responseEnum.Current;
                switch (response.ContentCase)
                {
                    case PullSegmentedBiteResponse.ContentOneofCase.OperationProgress:
                        ErrorReporting.AddSessionEventForDentalCADRPC($"step {response.OperationProgress.Step}: {response.OperationProgress.StepInfo}", false, iid: CurrentUseCaseId, additional: requestReason?.ToSessionEventString());
                        break;
                    case PullSegmentedBiteResponse.ContentOneofCase.Result:
                        var responseResult = response.Result;
                        ErrorReporting.AddSessionEventForDentalCADRPCResult(iid: CurrentUseCaseId, additional: requestReason?.ToSessionEventString());
                        SolverenAppInfo.StatisticsLogUsage($"DentalCADRPC_{GetType().Name}_JawsResult");
                        // The first Result is converted through the mesh cache with the same
                        // token, reason and headers, and returned at once.
                        result = await Util.ExtractRestoratives(responseResult.SegmentationOutputMeshes, CurrentUseCaseId, _meshCache, cancellationToken, requestReason, authHeaders);
                        return result;
                }
            }
        }
        finally
        {
            if (responseEnum is not null)
            {
                await responseEnum.DisposeAsync();
            }
        }

        // The only route here is a stream that ends without a Result, which is turned into a
        // DentalServiceException.
        if (result is null)
        {
            ErrorReporting.AddSessionEventForDentalCADRPCMissingResultError(iid: CurrentUseCaseId, additional: requestReason?.ToSessionEventString());
            throw new DentalServiceException($"{nameof(RemoteSolverenOrthoService)}: empty result received for {nameof(SolverenOrthoService)}.{nameof(PullRestoratives)}");
        }

        return result;
    }



    /// <summary>
    /// Asks the server to reset the patient's data for the given step. Nothing is returned, and a
    /// server error propagates from the awaited call.
    /// </summary>
    public async Task ResetPatientData(PatientId iid, OperationStep step)
    {
        var cancellationToken = CurrentCancellationToken;
        var requestReason = CurrentRequestReason;
        var authHeaders = await AuthenticationUtils.AuthenticateOperation(OperationIds.SolverenOrthoResetPatientData, Owner.RemoteAddress, requestReason, CurrentUseCaseId, cancellationToken);
        SolverenAppInfo.StatisticsLogUsage($"DentalCADRPC_{GetType().Name}_ResetPatientData");

        ErrorReporting.AddSessionEventForDentalCADRPC("Executing", false, iid: CurrentUseCaseId, additional: requestReason?.ToSessionEventString());
        var request = new ResetPatientDataRequest { Iid = iid.ToIid(), Step = step };
        await _client.ResetPatientDataAsync(request, Util.GenerateMetadata(authHeaders), Util.RpcDeadline(), cancellationToken);
    }

    /// <summary>
    /// Uploads restorative meshes and sends them to the server together with the treatment
    /// constraints. rxFormParameters may be null.
    /// </summary>
    public async Task PushRestoratives(PatientId iid,
        IReadOnlyCollection<RestorativeToothPartMesh> restoratives,
        IReadOnlyCollection<int> nonMovableTeethFdi,
        FiposEngineProductType fiposEngineType,
        RxFormParameters? rxFormParameters)
    {
        var cancellationToken = CurrentCancellationToken;
        var requestReason = CurrentRequestReason;
        var authHeaders = await AuthenticationUtils.AuthenticateOperation(OperationIds.SolverenOrthoPushRestorativeObjects, Owner.RemoteAddress, requestReason, CurrentUseCaseId, cancellationToken);

        SolverenAppInfo.StatisticsLogUsage($"DentalCADRPC_{GetType().Name}_PushRestoratives");
        var restorativeObjects = new List<RestorativeObject>();
        // Restoratives are uploaded one at a time, in the collection's order, so
        // restorativeObjects lists them in that same order.
        foreach (var restorative in restoratives)
        {
            ErrorReporting.AddSessionEventForDentalCADRPC($"QueryMeshCacheForJawScan-RestorativeTooth-{restorative.ToothNumber}-PartType={restorative.ToothPart?.PartType}", false, iid: CurrentUseCaseId, additional: requestReason?.ToSessionEventString());
            // The mesh itself goes to the mesh cache, and only the returned key is placed in the
            // RestorativeObject.
            var meshKey = await _meshCache.Put(restorative, cancellationToken, requestReason, authHeaders);
            // Copies the recalculation flags, scale, FDI number, line around the tooth and type
            // id. The centre and the three axes are converted to RPC vectors.
            var restorativeObject = new RestorativeObject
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
                    Center = ConvertToRpcVec3(restorative.Center),
                    Mesial = ConvertToRpcVec3(restorative.AxisMesial),
                    Occlusal = ConvertToRpcVec3(restorative.AxisOcclusal),
                    Labial = ConvertToRpcVec3(restorative.AxisLabial)
                }
            };
            restorativeObjects.Add(restorativeObject);
        }

        ErrorReporting.AddSessionEventForDentalCADRPC("Executing", false, iid: CurrentUseCaseId, additional: requestReason?.ToSessionEventString());
        // The collection initializers on repeated fields add every element. Each FDI number in
        // nonMovableTeethFdi becomes a ToothNumber message.
        var request = new PushRestorativeObjectsRequest
        {
            Iid = iid.ToIid(),
            RestorativeObjects = { restorativeObjects },
            NonMovableTeeth = { nonMovableTeethFdi.Select(fdi => new ToothNumber { Fdi = fdi }) },
            EngineType = fiposEngineType
        };
        // With null parameters, only the id, restoratives, non-movable teeth and engine type are
        // sent, and the other fields keep their defaults.
        if (rxFormParameters is not null)
        {
            // IPR settings are sent only when present. Each jaw maps its anterior, posterior-left
            // and posterior-right regions through ConvertIprType.
            if (rxFormParameters.Ipr is {} iprSettings)
            {
                request.Ipr = new Solveren.Rpc.Exoortho.V1.IprSettings
                {
                    Lower = new Solveren.Rpc.Exoortho.V1.IprJawSettings
                    {
                        Anterior = ConvertIprType(iprSettings.Lower.Anterior),
                        PosteriorLeft = ConvertIprType(iprSettings.Lower.PosteriorLeft),
                        PosteriorRight = ConvertIprType(iprSettings.Lower.PosteriorRight)
                    },
                    Upper = new Solveren.Rpc.Exoortho.V1.IprJawSettings
                    {
                        Anterior = ConvertIprType(iprSettings.Upper.Anterior),
                        PosteriorLeft = ConvertIprType(iprSettings.Upper.PosteriorLeft),
                        PosteriorRight = ConvertIprType(iprSettings.Upper.PosteriorRight),
                    },
                };
            }

            request.ArchTreatmentType = rxFormParameters.ArchTreatmentType;
            request.FiposFlow = rxFormParameters.FiposFlow;
            // IntervalRestrictions is added without a null check, and RepeatedField.AddRange
            // throws ArgumentNullException on null, so it must be non-null whenever
            // rxFormParameters is given.
            request.IntervalRestrictions.AddRange(rxFormParameters.IntervalRestrictions);
            // A null list of restricted teeth or teeth to restore leaves that repeated field
            // empty.
            if (rxFormParameters.AttachmentPlacementRestrictedTeethFdi is {} attachments)
            {
                request.AttachmentPlacementRestrictedTeeth.AddRange(attachments.Select(fdi => new ToothNumber { Fdi = fdi }));
            }
            if (rxFormParameters.TeethToRestoreFdi is {} teethToRestore)
            {
                request.TeethToRestore.AddRange(teethToRestore.Select(fdi => new ToothNumber { Fdi = fdi }));
            }
        }

        // The request is sent only after every restorative upload has finished.
        await _client.PushRestorativeObjectsAsync(request, Util.GenerateMetadata(authHeaders), Util.RpcDeadline(), cancellationToken);
        ErrorReporting.AddSessionEventForDentalCADRPCResult(iid: CurrentUseCaseId, additional: requestReason?.ToSessionEventString());
    }

    /// <summary>
    /// Each component is narrowed to float by the casts, which is the type the RPC vector fields
    /// take.
    /// </summary>
    private static Solveren.Rpc.Vec3 ConvertToRpcVec3(DentalBaseDotNet.Vec3 vec) => new Solveren.Rpc.Vec3() { X = (float)vec.x, Y = (float)vec.y, Z = (float)vec.z };

    /// <summary>
    /// Maps the domain IPR choice onto the RPC enum. For example, AsNeeded maps to AsNeeded, while
    /// null or any value not listed maps to Unspecified.
    /// </summary>
    private static Solveren.Rpc.Exoortho.V1.IprType ConvertIprType(IprType? iprType) => iprType switch
    {
        IprType.None => Solveren.Rpc.Exoortho.V1.IprType.None,
        IprType.AsNeeded => Solveren.Rpc.Exoortho.V1.IprType.AsNeeded,
        IprType.Primarily => Solveren.Rpc.Exoortho.V1.IprType.Primarily,
        _ => Solveren.Rpc.Exoortho.V1.IprType.Unspecified,
    };

    /// <summary>
    /// Sends a tooth renumbering for one step, under the same operation id that RemoveTeeth uses.
    /// </summary>
    public async Task ChangeToothNumbers(PatientId iid, IReadOnlyDictionary<int, int> toothNumberRemapping, OperationStep step)
    {
        var cancellationToken = CurrentCancellationToken;
        var requestReason = CurrentRequestReason;
        var authHeaders = await AuthenticationUtils.AuthenticateOperation(OperationIds.SolverenOrthoPushBiteChanges, Owner.RemoteAddress, requestReason, CurrentUseCaseId, cancellationToken);

        SolverenAppInfo.StatisticsLogUsage($"DentalCADRPC_{GetType().Name}_ChangeToothNumbers");
        // Each dictionary entry becomes one old-to-new tuple, and dictionary keys are unique, so
        // no old number appears twice. For example, {11:21, 21:11} sends two tuples that swap the
        // two numbers.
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
        ErrorReporting.AddSessionEventForDentalCADRPC("Executing", false, iid: CurrentUseCaseId, additional: requestReason?.ToSessionEventString());
        await _client.PushBiteChangesAsync(request, Util.GenerateMetadata(authHeaders), Util.RpcDeadline(), cancellationToken);
        ErrorReporting.AddSessionEventForDentalCADRPCResult(iid: CurrentUseCaseId, additional: requestReason?.ToSessionEventString());
    }

    /// <summary>
    /// Deletes the given teeth for a step, which defaults to Segmented. The set type means no tooth
    /// number is sent twice.
    /// </summary>
    public async Task RemoveTeeth(PatientId iid, IReadOnlySet<int> toothNumbers, OperationStep step = OperationStep.Segmented)
    {
        var cancellationToken = CurrentCancellationToken;
        var requestReason = CurrentRequestReason;
        var authHeaders = await AuthenticationUtils.AuthenticateOperation(OperationIds.SolverenOrthoPushBiteChanges, Owner.RemoteAddress, requestReason, CurrentUseCaseId, cancellationToken);

        SolverenAppInfo.StatisticsLogUsage($"DentalCADRPC_{GetType().Name}_RemoveTeeth");
        // Uses the same PushBiteChanges RPC as ChangeToothNumbers, but fills ToothNumberDeletion
        // instead of a remapping.
        var request = new PushBiteChangesRequest
        {
            Iid = iid.ToIid(),
            Step = step,
            ToothNumberDeletion = new PushBiteChangesRequest.Types.ToothNumberDeletion
            {
                ToothNumbers = { toothNumbers.Select(fdi => new ToothNumber { Fdi = fdi }) }
            }
        };
        ErrorReporting.AddSessionEventForDentalCADRPC("Executing", false, iid: CurrentUseCaseId, additional: requestReason?.ToSessionEventString());
        await _client.PushBiteChangesAsync(request, Util.GenerateMetadata(authHeaders), Util.RpcDeadline(), cancellationToken);
        ErrorReporting.AddSessionEventForDentalCADRPCResult(iid: CurrentUseCaseId, additional: requestReason?.ToSessionEventString());
    }


    #region FIPOS

    /// <summary>
    /// Streams the tooth-positioning result for the patient. forceRecreate maps onto
    /// CreationControl exactly as in PullBite.
    /// </summary>
    public async Task<FiposResult> PullFipos(PatientId iid, bool forceRecreate)
    {
        var cancellationToken = CurrentCancellationToken;
        var requestReason = CurrentRequestReason;
        var authHeaders = await AuthenticationUtils.AuthenticateOperation(OperationIds.SolverenOrthoPullFipos, Owner.RemoteAddress, requestReason, CurrentUseCaseId, cancellationToken);

        SolverenAppInfo.StatisticsLogUsage($"DentalCADRPC_{GetType().Name}_PullFiposStart");
        ErrorReporting.AddSessionEventForDentalCADRPC("Executing", false, iid: CurrentUseCaseId, additional: requestReason?.ToSessionEventString());
        var request = new PullFiposRequest { Iid = iid.ToIid(), CreationControl = forceRecreate ? CreationControl.Force : CreationControl.WaitForExistingCreation };
        using var rpc = _client.PullFipos(request, Util.GenerateMetadata(authHeaders), Util.RpcDeadline(), cancellationToken);
        var responseEnum = rpc.ResponseStream.ReadAllAsync(cancellationToken).GetAsyncEnumerator();
        FiposResult? result = null;
        try
        {
            while (await responseEnum.MoveNextAsync())
            {
                var response = responseEnum.Current;
                switch (response.ContentCase)
                {
                    case PullFiposResponse.ContentOneofCase.OperationProgress:
                        ErrorReporting.AddSessionEventForDentalCADRPC($"step {response.OperationProgress.Step}: {response.OperationProgress.StepInfo}", false, iid: CurrentUseCaseId, additional: requestReason?.ToSessionEventString());
                        break;
                    case PullFiposResponse.ContentOneofCase.Result:
                        var responseResult = response.Result;
                        ErrorReporting.AddSessionEventForDentalCADRPCResult(additional: requestReason?.ToSessionEventString());
                        SolverenAppInfo.StatisticsLogUsage($"DentalCADRPC_{GetType().Name}_FiposResult");
                        // The per-tooth transforms are keyed by FDI number and converted by
                        // Util.ConvertTransform. ToDictionary throws ArgumentException if the
                        // response lists the same tooth twice.
                        var toothTransforms = responseResult.ToothTransforms.ToDictionary(t => t.ToothId.Fdi,
                            t => Util.ConvertTransform(t.Transform));
                        var restorativeTransforms = responseResult.RestorativeTransforms.ToDictionary(t => t.ToothId.Fdi,
                            t => Util.ConvertTransform(t.Transform));
                        var minStageCount = responseResult.MinStageCount;
                        var daliVersion = responseResult.DaliVersion;
                        // The interdental distances keep the server's order and hold both tooth
                        // numbers, the distance and its type.
                        var interdentalDistances = responseResult.InterdentalDistances.Select(d =>
                            new InterdentalDistance(d.FirstToothId.Fdi, d.SecondToothId.Fdi, d.Distance,
                                d.DistanceType)).ToArray();
                        // Each boundary constraint becomes a ConstraintInfo holding its tooth
                        // numbers, name, id, min/max bounds and current value.
                        var boundaryConstraints = responseResult.BoundaryConstraints.Select(c =>
                            new ConstraintInfo(c.ToothIds.Select(tn => tn.Fdi).ToArray(), c.ConstraintName,
                                c.ConstraintId,
                                new ConstraintBounds(c.Bounds.Min, c.Bounds.Max), c.Value)).ToArray();
                        // The response's RequestId is kept in the result alongside the transforms
                        // and the stage count.
                        result = new FiposResult(toothTransforms, restorativeTransforms, minStageCount, daliVersion,
                            interdentalDistances, boundaryConstraints, responseResult.RequestId);
                        return result;
                }
            }
        }
        finally
        {
            if (responseEnum is not null)
            {
                await responseEnum.DisposeAsync();
            }
        }

        // Reached only when the stream closes without a Result message.
        if (result is null)
        {
            ErrorReporting.AddSessionEventForDentalCADRPCMissingResultError(iid: CurrentUseCaseId, additional: requestReason?.ToSessionEventString());
            throw new DentalServiceException($"{nameof(RemoteSolverenOrthoService)}: empty result received for {nameof(SolverenOrthoService)}.{nameof(PullFipos)}");
        }

        return result;
    }

    /// <summary>
    /// Uploads the restoratives again and sends planning feedback that references an earlier pull
    /// by request id. It returns the planning id, if the server sends one.
    /// </summary>
    public async Task<PushFeedbackResponse> PushFeedback(PatientId iid,
        string? pullFiposRequestId,
        IReadOnlyCollection<RestorativeToothPartMesh> restoratives,
        RxFormData rxFormData,
        bool planningFinished)
    {
        var cancellationToken = CurrentCancellationToken;
        var requestReason = CurrentRequestReason;
        var authHeaders = await AuthenticationUtils.AuthenticateOperation(OperationIds.SolverenOrthoPushFeedback, Owner.RemoteAddress, requestReason, CurrentUseCaseId, cancellationToken);
        SolverenAppInfo.StatisticsLogUsage($"DentalCADRPC_{GetType().Name}_PushFeedback");

        var restorativeObjects = new List<RestorativeObject>();
        // The restoratives are converted exactly as in PushRestoratives: each mesh is uploaded in
        // order first, and only its key goes into the request.
        foreach (var restorative in restoratives)
        {
            ErrorReporting.AddSessionEventForDentalCADRPC($"QueryMeshCacheForJawScan-RestorativeTooth-{restorative.ToothNumber}-PartType={restorative.ToothPart?.PartType}", false, iid: CurrentUseCaseId, additional: requestReason?.ToSessionEventString());
            var meshKey = await _meshCache.Put(restorative, cancellationToken, requestReason, authHeaders);
            var restorativeObject = new RestorativeObject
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
                    Center = ConvertToRpcVec3(restorative.Center),
                    Mesial = ConvertToRpcVec3(restorative.AxisMesial),
                    Occlusal = ConvertToRpcVec3(restorative.AxisOcclusal),
                    Labial = ConvertToRpcVec3(restorative.AxisLabial)
                }
            };
            restorativeObjects.Add(restorativeObject);
        }

        ErrorReporting.AddSessionEventForDentalCADRPC("Executing", false, iid: CurrentUseCaseId, additional: requestReason?.ToSessionEventString());
        // planningFinished true marks the plan Complete, and false keeps it at Default.
        var request = new PushFeedbackRequest
        {
            Iid = iid.ToIid(),
            RestorativeObjects = { restorativeObjects },
            PullFiposRequestId = pullFiposRequestId,
            PlanningStatus = planningFinished
                                 ? Solveren.Rpc.Exoortho.V1.PlanningStatus.Complete
                                 : Solveren.Rpc.Exoortho.V1.PlanningStatus.Default,
            RxForm = rxFormData
        };

        // Unary call. A server error propagates, so the result event below is logged only on
        // success.
        var response = await _client.PushFeedbackAsync(request, Util.GenerateMetadata(authHeaders), Util.RpcDeadline(), cancellationToken);
        ErrorReporting.AddSessionEventForDentalCADRPCResult(iid: CurrentUseCaseId, additional: requestReason?.ToSessionEventString());

        // PlanningId?.Id yields null when the response has no planning id, and that null is what
        // the caller receives.
        return new PushFeedbackResponse(response.PlanningId?.Id);
    }

    /// <summary>
    /// Releases the patient on the server through the UnlockPatient RPC. Nothing is returned, and
    /// an error propagates from the awaited call.
    /// </summary>
    public async Task UnlockPatient(PatientId iid)
    {
        var cancellationToken = CurrentCancellationToken;
        var requestReason = CurrentRequestReason;
        var authHeaders = await AuthenticationUtils.AuthenticateOperation(OperationIds.SolverenOrthoUnlockPatient, Owner.RemoteAddress, requestReason, CurrentUseCaseId, cancellationToken);
        SolverenAppInfo.StatisticsLogUsage($"DentalCADRPC_{GetType().Name}_UnlockPatient");

        ErrorReporting.AddSessionEventForDentalCADRPC("Executing", false, iid: CurrentUseCaseId, additional: requestReason?.ToSessionEventString());
        var request = new IidMessage { Iid = iid.ToIid() };
        await _client.UnlockPatientAsync(request, Util.GenerateMetadata(authHeaders), Util.RpcDeadline(), cancellationToken);
        ErrorReporting.AddSessionEventForDentalCADRPCResult(iid: CurrentUseCaseId, additional: requestReason?.ToSessionEventString());
    }

    #endregion FIPOS
}
