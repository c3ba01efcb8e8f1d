/*
 * Fetches model parameter blobs from a remote model repository over gRPC server streaming and
 * returns them as in-memory bytes. Each public pull method captures the ambient cancellation
 * token, request reason and auth headers before its first await, and authenticates only when no
 * headers were supplied. It then logs usage and session events and copies every streamed chunk
 * into a memory stream built with the configured maximum blob size. For two of the methods, the
 * first chunk's content type decides whether a zip payload is unpacked by ExtractBlob into entries
 * sorted by ordinal name.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading.Tasks;
using DentalBaseDotNet;
using DentalConfig;
using DentalData;
using DentalData.Config;
using Solveren.Rpc.Modelrepo.V1;
using Google.Protobuf;
using Grpc.Core;

namespace DentalServices.Remote
{

    /// <summary>
    /// Remote implementation of IModelRepoService whose generated gRPC client is bound once in the
    /// private constructor, so instances come only from ForInvoker.
    /// </summary>
    internal class RemoteModelRepoService :
        RemoteDentalService,
        IModelRepoService
    {

        // --- RPC active transport bind ---

        private readonly ModelRepoService.ModelRepoServiceClient _client;

        /// <summary>
        /// Passes the invoker provider to the base class and asks it, through CreateRpcClient, to
        /// build the generated client from a CallInvoker; the stored client is shared by every pull
        /// method.
        /// </summary>
        private RemoteModelRepoService(
            Func<CallInvoker> invokerProvider,
            IDentalServiceOwner owner) : base(invokerProvider, owner)
        {
            // Bind to active transport from the providing closure.
            _client = CreateRpcClient(invoker => new ModelRepoService.ModelRepoServiceClient(invoker));
        }

        // Factory that uses a provider returning the current CallInvoker.
        public static RemoteModelRepoService ForInvoker(
            Func<CallInvoker> invokerProvider,
            IDentalServiceOwner owner)
        {
            // Only the provider is checked here; owner is passed through unchecked.
            if (invokerProvider == null)
            {
                throw new ArgumentNullException(nameof(invokerProvider));
            }

            return new RemoteModelRepoService(invokerProvider, owner);
        }

        // --- Public service APIs ---

        public async Task<IReadOnlyList<BlobPart>> PullParametersBlob(string modelName, string modelVersion, bool extract)
        {
            // Only the name is required; a null version is allowed and is sent as an empty string
            // below.
            if (string.IsNullOrEmpty(modelName))
                throw new ArgumentException("must not be blank", nameof(modelName));

            // access the cancellation token right at the start of the method and cache it
            // because when awaiting the task the field could be scrambled downstream
            var cancellationToken = CurrentCancellationToken;
            // Captured together with the token so that the authentication call and both session
            // events use the same reason; a null reason gives a null session-event string through
            // the ?. operator.
            ServiceRequestReason? requestReason = CurrentRequestReason;

            var providedAuthHeaders = CurrentAuthHeaders;
            // Headers supplied by the caller are used as-is; only when there are none is the
            // ModelRepoPullParameters operation authenticated against the owner's remote address,
            // using the cached token.
            var authHeaders = providedAuthHeaders ?? await AuthenticationUtils.AuthenticateOperation(
                OperationIds.ModelRepoPullParameters,
                Owner.RemoteAddress,
                requestReason,
                CurrentUseCaseId,
                cancellationToken);

            // The statistic key is built from the runtime type name, e.g.
            // DentalCADRPC_RemoteModelRepoService_PullParametersBlob.
            welnodor.Maintenance.SolverenAppInfo.StatisticsLogUsage($"DentalCADRPC_{this.GetType().Name}_PullParametersBlob");

            DentalConfig.ErrorReporting.AddSessionEventForDentalCADRPC(
                $"pull model parameter blob for model with name {modelName}, version {modelVersion}",
                useCaseId: CurrentUseCaseId,
                requestReason: requestReason?.ToSessionEventString());

            // Protobuf string setters reject null, which is why a missing version is replaced with
            // an empty string.
            var req = new PullParametersRequest
            {
                ModelKey = new ModelKey
                {
                    Name = modelName,
                    Version = modelVersion ?? ""
                }
            };

            // The streaming call is disposed when the method returns, including when reading or
            // extraction throws.
            using var streamingCall = _client.PullParameters(
                req,
                Util.GenerateMetadata(authHeaders),
                Util.RpcDeadline(),
                cancellationToken);

            // Every chunk lands in this one buffer, created with the configured maximum blob size
            // for model repo downloads.
            await using var data = new SizeLimitedMemoryStream(ApplicationSettings.CloudBackendModelRepoMaxBlobSizeBytes);
            PullParametersResponse metaFromFirstChunk = null;   // see comment below

            // The loop ends when the server completes the stream; the cached token can cancel the
            // read part-way.
            await foreach (var streamItem in streamingCall.ResponseStream.ReadAllAsync(cancellationToken))
            {
                // keep the meta from the first chunk for the content type...
                if (metaFromFirstChunk == null)
                    metaFromFirstChunk = streamItem;

                // ...but write only the content
                streamItem.BlobPart.WriteTo(data);
            }

            // Logged only after the whole stream is read, so the length is the total of all
            // chunks.
            DentalConfig.ErrorReporting.AddSessionEventForDentalCADRPC(
                    $"pulled model parameter blob for model with name {modelName}, version {modelVersion}, length {data.Length} bytes",
                    useCaseId: CurrentUseCaseId,
                    requestReason: requestReason?.ToSessionEventString());

            var dataArray = data.ToArray();

            // Unpacking needs both the flag and a zip content type on the first chunk; an empty
            // stream leaves the meta null, so the else branch returns a single empty part.
            if (extract &&
                (metaFromFirstChunk?.ContentType == "application/x-zip-compressed" ||
                 metaFromFirstChunk?.ContentType == "application/zip"))
            {
                return await ExtractBlob(dataArray);
            }
            else
            {
                // Returns the raw bytes as a single part named after the requested model.
                return new BlobPart[] { new(modelName, dataArray.AsMemory()) };
            }
        }

        /// <summary>
        /// Unlike the other pulls, this one takes no model name, skips the content-type check and
        /// always returns the concatenated bytes unextracted.
        /// </summary>
        public async Task<ReadOnlyMemory<byte>> PullParametersBlobForCtToMeshAlignment(string modelVersion)
        {

            // access the cancellation token right at the start of the method and cache it
            // because when awaiting the task the field could be scrambled downstream
            var cancellationToken = CurrentCancellationToken;
            ServiceRequestReason? requestReason = CurrentRequestReason;

            var providedAuthHeaders = CurrentAuthHeaders;
            var authHeaders = providedAuthHeaders ?? await AuthenticationUtils.AuthenticateOperation(
                OperationIds.ModelRepoPullParametersCtToMeshAlignment,
                Owner.RemoteAddress,
                requestReason,
                CurrentUseCaseId,
                cancellationToken);

            welnodor.Maintenance.SolverenAppInfo.StatisticsLogUsage($"DentalCADRPC_{this.GetType().Name}_PullParametersBlobCtToMeshAlignment");

            DentalConfig.ErrorReporting.AddSessionEventForDentalCADRPC(
                $"pull model parameter blob for ct-to-mesh alignment, version {modelVersion}",
                useCaseId: CurrentUseCaseId,
                requestReason: requestReason?.ToSessionEventString());

            // The request carries only the version; the server endpoint chosen below determines
            // which model is sent.
            var req = new PullSpecificParametersRequest
            {
                Version = modelVersion ?? ""
            };

            using var streamingCall = _client.PullParametersForCtToMeshAlignment(
                req,
                Util.GenerateMetadata(authHeaders),
                Util.RpcDeadline(),
                cancellationToken);

            // Same size-bounded buffer as in PullParametersBlob; no chunk metadata is kept here.
            await using var data = new SizeLimitedMemoryStream(ApplicationSettings.CloudBackendModelRepoMaxBlobSizeBytes);

            await foreach (var streamItem in streamingCall.ResponseStream.ReadAllAsync(cancellationToken))
            {
                streamItem.BlobPart.WriteTo(data);
            }

            DentalConfig.ErrorReporting.AddSessionEventForDentalCADRPC(
                    $"pulled model parameter blob for ct-to-mesh alignment, version {modelVersion}, length {data.Length} bytes",
                    useCaseId: CurrentUseCaseId,
                    requestReason: requestReason?.ToSessionEventString());

            var dataArray = data.ToArray();

            // The memory wraps the array copied from the buffer, so it stays valid after the
            // stream is disposed.
            return dataArray.AsMemory();
        }

        /// <summary>
        /// Mirrors PullParametersBlob, but without an extract flag: zip payloads are always
        /// unpacked and other payloads get a fixed part name.
        /// </summary>
        public async Task<IReadOnlyList<BlobPart>> PullParametersBlobForCtJawboneSegmentation(string modelVersion)
        {
            // access the cancellation token right at the start of the method and cache it
            // because when awaiting the task the field could be scrambled downstream
            var cancellationToken = CurrentCancellationToken;
            ServiceRequestReason? requestReason = CurrentRequestReason;

            var providedAuthHeaders = CurrentAuthHeaders;
            // Uses its own operation id, so authentication is requested for jawbone segmentation
            // rather than for a generic parameter pull.
            var authHeaders = providedAuthHeaders ?? await AuthenticationUtils.AuthenticateOperation(
                OperationIds.ModelRepoPullParametersCtJawboneSegmentation,
                Owner.RemoteAddress,
                requestReason,
                CurrentUseCaseId,
                cancellationToken);

            welnodor.Maintenance.SolverenAppInfo.StatisticsLogUsage($"DentalCADRPC_{this.GetType().Name}_PullParametersBlobCtJawboneSegmentation");

            DentalConfig.ErrorReporting.AddSessionEventForDentalCADRPC(
                $"pull model parameter blob for jawbone segmentation, version {modelVersion}",
                useCaseId: CurrentUseCaseId,
                requestReason: requestReason?.ToSessionEventString());

            var req = new PullSpecificParametersRequest
            {
                Version = modelVersion ?? ""
            };

            using var streamingCall = _client.PullParametersForCtJawboneSegmentation(
                req,
                Util.GenerateMetadata(authHeaders),
                Util.RpcDeadline(),
                cancellationToken);

            await using var data = new SizeLimitedMemoryStream(ApplicationSettings.CloudBackendModelRepoMaxBlobSizeBytes);
            PullParametersResponse metaFromFirstChunk = null;   // see comment below

            await foreach (var streamItem in streamingCall.ResponseStream.ReadAllAsync(cancellationToken))
            {
                // keep the meta from the first chunk for the content type...
                if (metaFromFirstChunk == null)
                    metaFromFirstChunk = streamItem;

                // ...but write only the content
                streamItem.BlobPart.WriteTo(data);
            }

            DentalConfig.ErrorReporting.AddSessionEventForDentalCADRPC(
                    $"pulled model parameter blob for jawbone segmentation, version {modelVersion}, length {data.Length} bytes",
                    useCaseId: CurrentUseCaseId,
                    requestReason: requestReason?.ToSessionEventString());

            var dataArray = data.ToArray();

            // The zip check alone decides extraction here, with the same null-safe handling of an
            // empty stream.
            if (metaFromFirstChunk?.ContentType == "application/x-zip-compressed" ||
                metaFromFirstChunk?.ContentType == "application/zip")
            {
                return await ExtractBlob(dataArray);
            }
            else
            {
                // The fixed name stands in for the model name that this request does not carry.
                return new BlobPart[] { new("jawbone-segmentation", dataArray.AsMemory()) };
            }
        }

        /// <summary>
        /// Reads the byte array as a zip archive and copies each entry fully into its own array,
        /// naming the part after the entry's full path inside the archive.
        /// </summary>
        private static async Task<IReadOnlyList<BlobPart>> ExtractBlob(byte[] bytes)
        {
            // The read-only stream wraps the given array, and the archive is opened only for
            // reading.
            using var zipStream = new MemoryStream(bytes, writable: false);
            using var zip = new ZipArchive(zipStream, ZipArchiveMode.Read);

            var parts = new List<BlobPart>();

            foreach (var entry in zip.Entries)
            {
                using var source = entry.Open();
                using var target = new MemoryStream();
                // Each entry is copied completely before the next is opened; the continuation does
                // not need the caller's synchronization context.
                await source.CopyToAsync(target).ConfigureAwait(false);
                parts.Add(new BlobPart(entry.FullName, target.ToArray()));
            }

            // Ordinal comparison makes the order independent of archive order and culture, e.g.
            // "B.bin" sorts before "a.bin" because uppercase letters have lower code values.
            parts.Sort((a, b) => string.Compare(a.Name, b.Name, StringComparison.Ordinal));

            return parts;
        }
    }
}
