/*
 * Sends jaw segmentation work to a remote gRPC service and turns its streamed replies into local
 * result objects. Each public operation runs the same sequence. It authenticates to get call
 * metadata, uploads the input mesh through a dedicated mesh cache to get a hash key, and sends a
 * request built around that key. It then reads a server stream, logging progress messages and
 * acting on result messages. Output meshes come back as hash keys and are pulled through the same
 * cache, except in the intact variant, which gathers raw byte chunks into a memory stream. The
 * segmentation client and the mesh cache are created once per instance and shared by all calls.
 */
namespace DentalServices.Remote
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Threading.Tasks;
    using DentalBaseDotNet;
    using DentalData;
    using DentalConfig;
    using welnodor.Maintenance;
    using Solveren.Rpc;
    using Solveren.Rpc.Ai.Midassegmentation.V1;
    using Solveren.Rpc.Ai.Segmentation.Common;
    using Solveren.Rpc.Mesh.V1;
    using Grpc.Core;

    /// <summary>
    /// Remote service proxy for jaw segmentation inference via Midas models.
    /// </summary>
    class RemoteMidasSegmentationService : RemoteDentalService, IMidasSegmentationService
    {
        /// <summary>
        /// Segmentation stub built through the base class's CreateRpcClient. The three public
        /// operations share it.
        /// </summary>
        private readonly MidasSegmentationService.MidasSegmentationServiceClient _client;
        // Dedicated mesh cache client for direct single-threaded access (independent of RPC pool)
        private readonly RemoteMeshService _meshCache;

        /// <summary>
        /// Private, so instances come only through ForInvoker, which rejects a null invoker
        /// provider before the base constructor sees it.
        /// </summary>
        private RemoteMidasSegmentationService(Func<CallInvoker> invokerProvider, IDentalServiceOwner owner) : base(invokerProvider, owner)
        {
            _client = CreateRpcClient(invoker => new MidasSegmentationService.MidasSegmentationServiceClient(invoker));

            // Create dedicated mesh cache for direct single-threaded access
            var meshServiceClient = CreateRpcClient(invoker => new MeshService.MeshServiceClient(invoker));
            // The lambda reads CurrentUseCaseId each time the cache invokes it, not once here, so
            // the cache always sees the use case that is current at that moment.
            _meshCache = new RemoteMeshService(meshServiceClient, () => CurrentUseCaseId);
        }

        /// <summary>
        /// Only invokerProvider is checked for null; owner is passed through unchecked.
        /// </summary>
        public static RemoteMidasSegmentationService ForInvoker(Func<CallInvoker> invokerProvider, IDentalServiceOwner owner)
        {
            if (invokerProvider is null)
                throw new ArgumentNullException(nameof(invokerProvider));
            return new RemoteMidasSegmentationService(invokerProvider, owner);
        }

        /// <summary>
        /// Returns on the first Result message and logs progress messages along the way. If the
        /// stream ends without a Result, it logs a missing-result event and throws an Internal
        /// RpcException. ignoreCachedResults becomes CacheControl.Bypass in the request.
        /// </summary>
        public async Task<MidasSegmentationResult> ExecuteSegmentationAsync(ToothPartMesh inputMesh, bool isUpperJaw, string inputFilename, MidasQuality outputQuality, bool ignoreCachedResults)
        {
            // Token and reason are read once, and every step of this call reuses the same values.
            var cancellation = CurrentCancellationToken;
            var requestReason = CurrentRequestReason;

            // 1) Authenticate
            var metaCall = await AuthenticationUtils.AuthenticateOperation(OperationIds.SolverenMidasExecuteSegmentation, Owner.RemoteAddress, CurrentRequestReason, CurrentUseCaseId, cancellation);

            // Lists the affected teeth for the session log, or "NA" when the mesh has no tooth
            // part.
            ErrorReporting.AddSessionEventForDentalCADRPC($"Starting. Affected teeth: {(inputMesh.ToothPart is not null ? ToothList.ToothNumbersForFileNames(inputMesh.ToothPart.Teeth, false) : "NA")} ", reason: requestReason);

            // Pre-transfer of the input mesh
            ErrorReporting.AddSessionEventForDentalCADRPC("QueryMeshCache(InputMesh)", reason: requestReason);

            // Use dedicated mesh cache for direct single-threaded access
            var inputMeshKey = await _meshCache.Put(inputMesh, cancellation, requestReason, metaCall);
            SolverenAppInfo.StatisticsLogUsage($"DentalCADRPC_{GetType().Name}_ExecuteSegmentationStart");

            ErrorReporting.AddSessionEventForDentalCADRPC("Execute", reason: requestReason);

            // Only the cache hash of the uploaded mesh goes into the request; the server reads the
            // mesh from the cache instead of receiving it inline.
            var request = CreateRequest(inputMeshKey.Value, isUpperJaw, inputFilename, outputQuality, ignoreCachedResults);

            // The using declaration disposes the call when the method leaves, including the early
            // return inside the loop, so the call ends after the first result.
            using var stream = _client.ExecuteSegmentation(request, Util.GenerateMetadata(metaCall), cancellationToken: cancellation);
                await foreach (var response in stream.ResponseStream.ReadAllAsync(cancellation))
                {
                    // Progress messages are only logged; they never end the loop.
                    if (response.ContentCase == MidasSegmentationResponse.ContentOneofCase.OperationProgress)
                    {
                        ErrorReporting.AddSessionEventForDentalCADRPC($"MidasSegmentation step {response.OperationProgress.Step}: {response.OperationProgress.StepInfo}", reason: requestReason);
                        continue;
                    }
                    else if (response.ContentCase != MidasSegmentationResponse.ContentOneofCase.Result)
                    {
                        // Content cases other than progress and result are skipped silently.
                        continue;
                    }
                // Use dedicated mesh cache for direct single-threaded access
                var pulledMesh = await _meshCache.PullMesh(response.Result.OutputMeshKey.Hash, cancellation, requestReason, metaCall);
                // The pulled mesh is wrapped as a tooth part mesh before it goes into the result.
                var outputMesh = new ToothPartMesh(pulledMesh);
                    ErrorReporting.AddSessionEventForDentalCADRPC("Finished", reason: requestReason);

                return new MidasSegmentationResult(outputMesh, response.Result.SegmentationInfo);
            }

            // Reached only when the stream completes with no Result message.
            ErrorReporting.AddSessionEventForDentalCADRPCMissingResultError(reason: requestReason);
            throw new RpcException(new Status(StatusCode.Internal, "rpc completed without returning a result"));
        }
        /// <summary>
        /// Unlike the other operations, this reads the whole stream and appends every Result
        /// chunk's output data, in arrival order, to one memory stream. It has no cache flag, so
        /// the request always uses CacheControl.Default. It does not throw when no Result arrives;
        /// it returns an empty stream and null info instead.
        /// </summary>
        public async Task<MidasSegmentationStreamResult> ExecuteSegmentationIntactAsync(ToothPartMesh inputMesh, bool isUpperJaw, string inputFilename, MidasQuality outputQuality)
        {
            var cancellation = CurrentCancellationToken;
            var requestReason = CurrentRequestReason;

            // 1) Authenticate
            var metaCall = await AuthenticationUtils.AuthenticateOperation(OperationIds.SolverenMidasExecuteSegmentation, Owner.RemoteAddress, requestReason, CurrentUseCaseId, cancellation);

            // 2) Upload the input mesh once and use the resulting key for the request
            ErrorReporting.AddSessionEventForDentalCADRPC($"Starting. Affected teeth: {(inputMesh.ToothPart?.ToothNumberString ?? "NA")} ", reason: requestReason);

            ErrorReporting.AddSessionEventForDentalCADRPC("QueryMeshCache(InputMesh)", reason: requestReason);

            // Use dedicated mesh cache for direct single-threaded access
            var inputMeshKey = await _meshCache.Put(inputMesh, cancellation, requestReason, metaCall);

            SolverenAppInfo.StatisticsLogUsage($"DentalCADRPC_{GetType().Name}_ExecuteSegmentationIntactStart");

            ErrorReporting.AddSessionEventForDentalCADRPC("Execute", reason: requestReason);

            var request = CreateRequest(inputMeshKey.Value, isUpperJaw, inputFilename, outputQuality);

            using var stream = _client.ExecuteSegmentationIntact(request, Util.GenerateMetadata(metaCall), cancellationToken: cancellation);
            // The stream is handed to the result without being disposed, so the caller holds it.
            var memory = new MemoryStream();
            IMidasSegmentationInfo segmentationInfo = null;
            await foreach (var response in stream.ResponseStream.ReadAllAsync(cancellation))
            {
                if (response.ContentCase == MidasSegmentationIntactResponse.ContentOneofCase.OperationProgress)
                {
                    // Log the segmentation step information for debugging
                    ErrorReporting.AddSessionEventForDentalCADRPC($"MidasSegmentation step {response.OperationProgress.Step}: {response.OperationProgress.StepInfo}", reason: requestReason);
                    continue;
                }

                if (response.ContentCase == MidasSegmentationIntactResponse.ContentOneofCase.Result)
                {
                    response.Result.OutputData.WriteTo(memory);
                    // ??= keeps the first non-null info. For example, chunks A with info X and B
                    // with info Y give the bytes of A followed by B, with info X.
                    segmentationInfo ??= response.Result.SegmentationInfo;
                }
            }
            // Rewinds to byte 0. Without this, a reader would start at the end of the written data
            // and find nothing.
            memory.Seek(0, SeekOrigin.Begin);
            ErrorReporting.AddSessionEventForDentalCADRPC("Finished", reason: requestReason);

            return new MidasSegmentationStreamResult(memory, segmentationInfo);
        }
        /// <summary>
        /// Wraps a normal segmentation request, always with the cache honoured, together with
        /// converted extraction parameters. The first Result maps each tooth's FDI number to its
        /// mesh. Meshes are pulled one at a time in the order the server lists them. As in the
        /// first operation, a stream with no Result ends in a logged event and an Internal
        /// RpcException.
        /// </summary>
        public async Task<MidasSegmentationWithToothExtractionResult> ExecuteSegmentationExtractingTeethAsync(ToothPartMesh inputMesh, bool isUpperJaw, MidasToothExtractionParameters extractionParameters, string inputFilename, MidasQuality outputQuality)
        {
            var cancellation = CurrentCancellationToken;
            var requestReason = CurrentRequestReason;

            // 1) Authenticate
            var metaCall = await AuthenticationUtils.AuthenticateOperation(OperationIds.SolverenMidasExecuteSegmentation, Owner.RemoteAddress, requestReason, CurrentUseCaseId, cancellation);

            // 2) Upload the input mesh once and use the resulting key for the request
            ErrorReporting.AddSessionEventForDentalCADRPC($"Starting. Affected teeth: {(inputMesh.ToothPart is not null ? ToothList.ToothNumbersForFileNames(inputMesh.ToothPart.Teeth, false) : "NA")} ", reason: requestReason);

            ErrorReporting.AddSessionEventForDentalCADRPC("QueryMeshCache(InputMesh)", reason: requestReason);

            // Use dedicated mesh cache for direct single-threaded access
            var inputMeshKey = await _meshCache.Put(inputMesh, cancellation, requestReason, metaCall);

            SolverenAppInfo.StatisticsLogUsage($"DentalCADRPC_{GetType().Name}_ExecuteSegmentationStart");

            ErrorReporting.AddSessionEventForDentalCADRPC("Execute", reason: requestReason);

            var request = new SegmentationWithToothExtractionRequest()
            {
                Segmentation = CreateRequest(inputMeshKey.Value, isUpperJaw, inputFilename, outputQuality, ignoreCachedResults: false),
                ToothExtraction = ConvertExtractionParameters(extractionParameters)
            };

            using var stream = _client.ExecuteSegmentationExtractingTeeth(request, Util.GenerateMetadata(metaCall), cancellationToken: cancellation);
                await foreach (var response in stream.ResponseStream.ReadAllAsync(cancellation))
                {
                    if (response.ContentCase == SegmentationWithToothExtractionResponse.ContentOneofCase.OperationProgress)
                    {
                        ErrorReporting.AddSessionEventForDentalCADRPC($"MidasSegmentation step {response.OperationProgress.Step}: {response.OperationProgress.StepInfo}", reason: requestReason);
                        continue;
                    }
                    else if (response.ContentCase != SegmentationWithToothExtractionResponse.ContentOneofCase.Result)
                    {
                        continue;
                    }
                    // Capacity is preset to the number of tooth meshes in the result.
                    var outputMeshes = new Dictionary<int /*fdi*/, ToothPartMesh>(response.Result.ToothMeshes.Count);
                foreach (var mesh in response.Result.ToothMeshes)
                    {
                    // Use dedicated mesh cache for direct single-threaded access
                    var pulledMesh = await _meshCache.PullMesh(mesh.MeshKey.Hash, cancellation, requestReason, metaCall);
                            // Dictionary.Add throws ArgumentException if the result names the same
                            // FDI number twice.
                            outputMeshes.Add(mesh.ToothId.Fdi, new ToothPartMesh(pulledMesh));
                }

                    ErrorReporting.AddSessionEventForDentalCADRPC("Finished", reason: requestReason);

                // Returns after the first Result, so the using declaration disposes the stream and
                // the call ends there.
                return new MidasSegmentationWithToothExtractionResult(outputMeshes, response.Result.SegmentationInfo);
            }

            ErrorReporting.AddSessionEventForDentalCADRPCMissingResultError(reason: requestReason);
            throw new RpcException(new Status(StatusCode.Internal, "rpc completed without returning a result"));
        }

        /// <summary>
        /// Upper jaw maps to Maxilla and anything else to Mandible. A null filename is replaced by
        /// a random name from Path.GetRandomFileName. Vis and SkipBackmapping are always true.
        /// </summary>
        private static MidasSegmentationRequest CreateRequest(string inputMeshKey, bool isUpperJaw, string inputFilename, MidasQuality outputQuality, bool ignoreCachedResults = false)
        {
            return new MidasSegmentationRequest
            {
                InputMeshKey = new MeshKey
                {
                    // Provide only hash-based mesh key for this request
                    Hash = inputMeshKey,
                },
                InputJawType = isUpperJaw ? JawType.Maxilla : JawType.Mandible,
                InputFileName = inputFilename ?? Path.GetRandomFileName(),
                OutputQuality = outputQuality,
                Vis = true,
                SkipBackmapping = true,
                CacheControl = ignoreCachedResults ? CacheControl.Bypass : CacheControl.Default,
            };
        }

        /// <summary>
        /// Null parameters yield a zero principal axis and zero root factors rather than an
        /// exception. Axis components are narrowed to float for the wire type.
        /// </summary>
        private static ToothExtractionParameters ConvertExtractionParameters(MidasToothExtractionParameters parameters)
        {
            // Fully qualified because DentalBaseDotNet and Solveren.Rpc each have a Vec3 in scope;
            // the other Vec3 is the wire type below.
            var axis = parameters?.PrincipalAxis ?? DentalBaseDotNet.Vec3.Zero;
            return new ToothExtractionParameters()
            {
                PrincipalAxis = new Solveren.Rpc.Vec3
                {
                    X = (float)axis.x,
                    Y = (float)axis.y,
                    Z = (float)axis.z
                },
                RootScaleFactor = parameters?.RootScaleFactor ?? 0f,
                RootFlatteningFactor = parameters?.RootFlatteningFactor ?? 0f,
                RootFlatteningOffset = parameters?.RootFlatteningOffset ?? 0f
            };
        }
    }
}
