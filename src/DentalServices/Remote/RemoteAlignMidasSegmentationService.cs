/*
 * Runs jaw segmentation on a remote gRPC service by uploading both jaw meshes through a mesh
 * cache, sending a request with the returned keys and collecting the streamed replies. SegmentJaws
 * authenticates once and reuses the headers for the uploads, the call and the later download of
 * output meshes. ReadBlobResponse drives the watchdog from progress messages and joins file parts
 * into a memory stream. It takes JSON and mesh references from the first result message only. One
 * linked cancellation source is shared throughout, so a watchdog cancel stops the stream without
 * cancelling the caller's token.
 */
using System.IO;
using Solveren.Rpc.Ai.Alignmidassegmentation.V1;
using Solveren.Rpc.Mesh.V1;
using AlignMidasSegmentationService = Solveren.Rpc.Ai.Alignmidassegmentation.V1.AlignMidasSegmentationService;
using DentalBaseDotNet;
using DentalConfig;
using welnodor.Maintenance;
using Grpc.Core;
namespace DentalServices.Remote;

internal class RemoteAlignMidasSegmentationService : RemoteDentalService, IAlignMidasSegmentationService
{
    private readonly AlignMidasSegmentationService.AlignMidasSegmentationServiceClient _client;
    private readonly RemoteMeshService _meshCache;

    private RemoteAlignMidasSegmentationService(Func<CallInvoker> invokerProvider, IDentalServiceOwner owner) : base(invokerProvider, owner)
    {
        _client = CreateRpcClient(invokerParam => new AlignMidasSegmentationService.AlignMidasSegmentationServiceClient(invokerParam));
        // The use-case id is passed as a delegate, so the mesh service reads CurrentUseCaseId at
        // each call instead of keeping its value from construction.
        _meshCache = new RemoteMeshService(CreateRpcClient(invokerParam => new Solveren.Rpc.Mesh.V1.MeshService.MeshServiceClient(invokerParam)), () => CurrentUseCaseId);
    }

    public static RemoteAlignMidasSegmentationService ForInvoker(Func<CallInvoker> invokerProvider, IDentalServiceOwner owner)
    {
        ArgumentNullException.ThrowIfNull(invokerProvider);
        return new RemoteAlignMidasSegmentationService(invokerProvider, owner);
    }

    public async Task<SegmentJawsResult> SegmentJaws(ToothPartMesh lowerJaw, ToothPartMesh upperJaw, TeethSearchType teethSearchType, IScanMetadata metadata, SegmentationOutputMode outputMode, AsyncOperationWatchDog watchDog)
    {
        var cancellationToken = this.CurrentCancellationToken;
        var requestReason     = this.CurrentRequestReason;
        var authHeaders       = await AuthenticationUtils.AuthenticateOperation(OperationIds.AlignMidasExecuteSegmentation, Owner.RemoteAddress, requestReason, CurrentUseCaseId, cancellationToken);

        // The linked source is cancelled whenever the caller's token is, and ReadBlobResponse can
        // also cancel it locally without touching the caller's token.
        using (var cts   = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken))
        {
            var token = cts.Token;
            ErrorReporting.AddSessionEventForDentalCADRPC("QueryMeshCacheForJawScan-Lower", false, useCaseId: CurrentUseCaseId, requestReason: requestReason?.ToSessionEventString());
            // The lower jaw is uploaded before the upper jaw, each awaited in turn; the returned
            // keys become the mesh keys the request refers to.
            var lowerJawKey = await _meshCache.Put(lowerJaw, token, requestReason, authHeaders);
            ErrorReporting.AddSessionEventForDentalCADRPC("QueryMeshCacheForJawScan-Upper", false, useCaseId: CurrentUseCaseId, requestReason: requestReason?.ToSessionEventString());
            var upperJawKey = await _meshCache.Put(upperJaw, token, requestReason, authHeaders);
            SolverenAppInfo.StatisticsLogUsage($"DentalCADRPC_{this.GetType().Name}_SegmentJawsStart");
            ErrorReporting.AddSessionEventForDentalCADRPC("Executing", false, useCaseId: CurrentUseCaseId, requestReason: requestReason?.ToSessionEventString());

            var request = new SegmentJawsRequest {
                LowerJawMeshKey = lowerJawKey.ToMeshKey(),
                UpperJawMeshKey = upperJawKey.ToMeshKey(),
                TeethSearchType = teethSearchType,
                OutputMode      = outputMode,
                Metadata        = metadata.ToMessage(),
            };
            // The call is disposed when this scope ends, which happens only after ReadBlobResponse
            // has read the stream to its end or thrown.
            using var rpc    = _client.SegmentJaws(request, authHeaders.GenerateMetadata(), Util.RpcDeadline(), cts.Token);
            return await ReadBlobResponse(rpc.ResponseStream, watchDog, cts, requestReason, authHeaders);
        }
    }

    private async Task<SegmentJawsResult> ReadBlobResponse(IAsyncStreamReader<SegmentationResponse> reader, AsyncOperationWatchDog watchDog, CancellationTokenSource cts, ServiceRequestReason requestReason, KeyValuePair<string,string>[] authHeaders)
    {
        var lastProgressStep = 0;
        var stream = new MemoryStream();
        var firstResult = true;
        string json = null;
        Solveren.Rpc.Ai.Segmentation.Common.SegmentedJawPair outputMeshes = null;
        while (await reader.MoveNext(cts.Token))
        {
            var response = reader.Current;
            // Watchdog cancellation is checked once per received message; cancelling the linked
            // source makes the next MoveNext see a cancelled token, while the current message is
            // still handled.
            if (watchDog.CancellationPending)
            {
                cts.Cancel();
            }

            switch (response.ContentCase)
            {
                case SegmentationResponse.ContentOneofCase.OperationProgress:
                    // The watchdog advances only when the step number changes, and
                    // lastProgressStep starts at 0: steps 0, 0, 1, 1, 2 give two
                    // ProgressMainStepDone calls, while a session event is logged for every
                    // message.
                    if (response.OperationProgress.Step != lastProgressStep)
                    {
                        watchDog.ProgressMainStepDone();
                        lastProgressStep = response.OperationProgress.Step;
                    }
                    ErrorReporting.AddSessionEventForDentalCADRPCProgress(response.OperationProgress.Step, useCaseId: CurrentUseCaseId, requestReason: requestReason?.ToSessionEventString());

                    break;

                case SegmentationResponse.ContentOneofCase.Result:
                    // Every result message appends its file part, so the output file is rebuilt
                    // from chunks in arrival order.
                    response.Result.OutputFilePart.WriteTo(stream);

                    // Later result messages contribute only file bytes, even if they carry
                    // different JSON or meshes.
                    if (firstResult)
                    {
                        json = response.Result.SegmentationOutputJson;
                        outputMeshes = response.Result.SegmentationOutputMeshes;

                        firstResult = false;
                    }
                    break;

                default:
                    throw new ArgumentOutOfRangeException($"unsupported content in gRPC response: {response.ContentCase}");
            }
        }

        // json stays null only when no result message arrived, because protobuf string fields are
        // never null; the stream is rewound so the result reads it from the start.
        if (json != null)
        {
            stream.Position = 0;
            watchDog.ProgressSubStepDone();
            ErrorReporting.AddSessionEventForDentalCADRPCResult(useCaseId: CurrentUseCaseId, requestReason: requestReason?.ToSessionEventString());
        }
        else
        {
            ErrorReporting.AddSessionEventForDentalCADRPCMissingResultError(useCaseId: CurrentUseCaseId, requestReason: requestReason?.ToSessionEventString());
            throw new RpcException(new Status(StatusCode.Internal, "rpc completed without returning a result"));
        }

        SolverenAppInfo.StatisticsLogUsage($"DentalCADRPC_{this.GetType().Name}_SegmentJawsResult");
        // The memory stream is handed to the result and not disposed here; output meshes are
        // downloaded and converted only when the server sent any, otherwise that part is null.
        var result = new SegmentJawsResult(
            stream, 
            json, 
            outputMeshes != null ?
                (await Util.ConvertJawPair(outputMeshes, CurrentUseCaseId, _meshCache, cts.Token, requestReason, authHeaders)) : null
            );
        ErrorReporting.AddSessionEventForDentalCADRPC("Finished", false, useCaseId: CurrentUseCaseId, requestReason: requestReason?.ToSessionEventString());
        return result;
    }
}
