/*
 * Finds where given teeth lie in one jaw scan. PerformAutoDetection uploads the scan to the mesh
 * cache, then sends the resulting key, the jaw and the FDI numbers to the multi-tooth segmentation
 * backend. Each returned location becomes a Vec3 keyed by its FDI number. Both gRPC clients are
 * made once, in the constructor, and the mesh cache reads the use case id only at the moment it
 * uses it.
 */
using DentalBaseDotNet;
using DentalConfig;
using DentalData.Midas;
using Grpc.Core;
using Solveren.Rpc;
using Solveren.Rpc.Dentalbase.Multitoothsegmentation.V1;
using Solveren.Rpc.Mesh.V1;
using welnodor.Maintenance;
using Vec3 = DentalBaseDotNet.Vec3;

namespace DentalServices.Remote;

/// <summary>
/// Finds teeth in a jaw scan: uploads the scan to the mesh cache and asks the backend where the requested teeth are.
/// </summary>
internal class RemoteMultiToothSegmentationService : RemoteDentalService, IMultiToothSegmentationService
{
    private readonly MultiToothSegmentationService.MultiToothSegmentationServiceClient _client;
    private readonly RemoteMeshService _meshCache;

    private RemoteMultiToothSegmentationService(Func<CallInvoker> invokerProvider, IDentalServiceOwner owner) : base(invokerProvider, owner)
    {
        _client = CreateRpcClient(invoker => new MultiToothSegmentationService.MultiToothSegmentationServiceClient(invoker));
        // The lambda is passed instead of the value because CurrentUseCaseId is set before each
        // call, after this service was built.
        _meshCache = new RemoteMeshService(CreateRpcClient(invoker => new MeshService.MeshServiceClient(invoker)), () => CurrentUseCaseId);
    }

    public static RemoteMultiToothSegmentationService ForInvoker(Func<CallInvoker> invokerProvider, IDentalServiceOwner owner)
    {
        // Fails with ArgumentNullException before any client is built.
        ArgumentNullException.ThrowIfNull(invokerProvider);
        return new RemoteMultiToothSegmentationService(invokerProvider, owner);
    }

    /// <summary>
    /// Runs under the caller's token and request reason; headers set by <see cref="DentalService.Invoke{TService, TResult}(Func{DentalServiceFactory, TService}, Func{TService, Task{TResult}}, string, ServiceRequestReason, CancellationToken)"/>
    /// are used, else the operation is authorised here. A null skip penalty is not sent.
    /// </summary>
    public async Task<Dictionary<int, Vec3>> PerformAutoDetection(ToothPartMesh jawScan, JawType jawType, HashSet<int> fdiToothNumbers, float? skipPenalty, SegmentationContext segmentationContext, IProgress<string> progress, CancellationToken cancellationToken, ServiceRequestReason requestReason)
    {
        // Uses the cancellation token and request reason passed in, not the Current... values.
        // Headers from an earlier authorisation, if set, are reused for both the upload and the
        // detection request.
        var authHeaders = CurrentAuthHeaders ?? await AuthenticationUtils.AuthenticateOperation(OperationIds.MultiToothSegmentationPerformAutoDetection, Owner.RemoteAddress, requestReason, CurrentUseCaseId, cancellationToken);

        progress?.Report("QueryMeshCache(JawScan)");
        ErrorReporting.AddSessionEventForDentalCADRPC("QueryMeshCache(JawScan)", useCaseId: CurrentUseCaseId, requestReason: requestReason?.ToSessionEventString());
        var jawScanKey = await _meshCache.Put(jawScan, cancellationToken, requestReason, authHeaders);
        SolverenAppInfo.StatisticsLogUsage($"DentalCADRPC_{GetType().Name}_PerformAutoDetectionStart");

        progress?.Report("PerformAutoDetection");
        // The teeth are sorted only for the log text, e.g. {21, 11} shows as "11,21". The request
        // keeps the set's own order.
        ErrorReporting.AddSessionEventForDentalCADRPC($"PerformAutoDetection(JawType={jawType}, Teeth={string.Join(",", fdiToothNumbers.Order())})", useCaseId: CurrentUseCaseId, requestReason: requestReason?.ToSessionEventString());
        // Every jaw type other than Upper is sent as the mandible.
        var request = new PerformAutoDetectionRequest
        {
            InputMeshKey = jawScanKey.ToMeshKey(),
            JawType = jawType == JawType.Upper ? Solveren.Rpc.Ai.Segmentation.Common.JawType.Maxilla : Solveren.Rpc.Ai.Segmentation.Common.JawType.Mandible,
            SegmentationContext = segmentationContext,
        };
        request.ToothIds.AddRange(fdiToothNumbers.Select(fdi => new ToothNumber { Fdi = fdi }));
        // Left unset when null, so no value is sent for it.
        if (skipPenalty is { } penalty)
            request.SkipPenalty = penalty;

        var response = await _client.PerformAutoDetectionAsync(request, authHeaders.GenerateMetadata(), Util.RpcDeadline(), cancellationToken);
        ErrorReporting.AddSessionEventForDentalCADRPC($"Finished(Found={response.ToothLocations.Count})", useCaseId: CurrentUseCaseId, requestReason: requestReason?.ToSessionEventString());
        // The keys are only the teeth the backend returned a location for, which may be fewer than
        // were requested. Two locations for one FDI number would make ToDictionary throw.
        return response.ToothLocations.ToDictionary(location => location.ToothId.Fdi, location => Util.ToVec3(location.Location));
    }
}
