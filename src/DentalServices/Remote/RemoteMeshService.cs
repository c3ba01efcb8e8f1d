/*
 * Uploads and downloads triangle meshes through a gRPC mesh-cache service, keyed by a hash of the
 * mesh's losslessly compressed bytes. Put compresses and hashes a mesh, then asks the server
 * whether that key exists. Only when it does not, or a setting forces it, Put streams the
 * compressed bytes and then the metadata through PushMesh, followed by an optional texture.
 * PullMesh streams blob and metadata parts into size-limited buffers, decompresses them into a
 * native mesh and restores the metadata; ReplaceMesh copies such a pulled mesh into an existing
 * one. Both directions add to per-instance kilobyte counters that are also forwarded to global
 * statistics, and each step is logged as a session event.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DentalBaseDotNet;
using DentalConfig;
using DentalConfig.Utils;
using DentalData;
using DentalData.Config;
using welnodor.Maintenance;
using Solveren.Rpc;
using Solveren.Rpc.Mesh.V1;
using Google.Protobuf;
using Grpc.Core;
using AsyncStreamWriterExtensions = Grpc.Core.Utils.AsyncStreamWriterExtensions;



namespace DentalServices.Remote;




/// <summary>
/// Wraps one MeshService client; the download and upload counters below accumulate over every call
/// made through the same instance, including calls from parallel PutAll workers.
/// </summary>
internal class RemoteMeshService {
    /// <summary>
    /// Usage-statistics key that StatisticsAddUploadedDataKBytes reports to; the download key below
    /// is used the same way by StatisticsAddDownloadedDataKBytes.
    /// </summary>
    public static readonly string StatisticsKey_UploadedDataKBytes = "DentalCADRPC_MeshServiceUploadedDataKBytes";
    
    public static readonly string StatisticsKey_DownloadedDataKBytes = "DentalCADRPC_MeshServiceDownloadedDataKBytes";

    
    

    /// <summary>
    /// Owns one temporary file path: GetTempFileName creates a zero-byte file at once, so the path
    /// exists from construction until Dispose deletes it.
    /// </summary>
    private sealed class LocalTempFile : IDisposable {
        public LocalTempFile() {
            Path = System.IO.Path.GetTempFileName();
        }

        public string Path { get; }

        public void Dispose() {
            try {
                File.Delete(Path);
            } catch {
                // ignore issues, e.g. if file is still opened at welnodor side (writes in a custom process the Mesh)
            }
        }
    }
    /// <summary>
    /// The accessor is invoked again for every logged event, so the use-case id is the one current
    /// at logging time; with no accessor the events carry a null id.
    /// </summary>
    internal RemoteMeshService(MeshService.MeshServiceClient client, Func<string?>? useCaseIdAccessor = null) {
        _client = client;
        _useCaseIdAccessor = useCaseIdAccessor;
    }
    private readonly MeshService.MeshServiceClient _client;
    private readonly Func<string?>? _useCaseIdAccessor;

    private string? CurrentUseCaseId => _useCaseIdAccessor?.Invoke();
    
    
    /// <summary>
    /// Writes a native mesh to an OBJ file for inspection. It returns RET_INVALID_PARAM for a null
    /// pointer and RET_NOTHING_DONE unless both debug settings are on and CustomerID is 0;
    /// otherwise it returns the native save result.
    /// </summary>
    public static RetVal CloudBackendMeshSaveToDebugFile(IntPtr meshPtr, string meshKey, string operationDescription, ServiceRequestReason? requestReason) {
        if (meshPtr == IntPtr.Zero) {
            return RetVal.RET_INVALID_PARAM;
        }
        if (!(ApplicationSettings.CloudBackendMeshSaveToDebugFile && ApplicationSettings.MeshSaveToDebugFile && Viewer.CustomerID == 0)) {
            return RetVal.RET_NOTHING_DONE; 
        }

        string debugDirectory = ApplicationSettings.TEMP + "\\welnodor\\debug\\dentalservicemeshes";
        Directory.CreateDirectory(debugDirectory);
        
        // A null requestReason leaves the name ending in "-", because the null-conditional call
        // adds nothing after the last dash.
        var debugFileName = meshKey + "-" + operationDescription + "-" + requestReason?.ToSessionEventString();
        // Keeps the name within path limits. For example, a 250-character name becomes its first
        // 240 characters plus "--", giving 242 characters before the ".obj" extension.
        if (debugFileName.Length > 240) {
            debugFileName = debugFileName.Substring(0, 240) + "--";
        }
        
        string filePath = debugDirectory + "\\" + FileUtil.MakeValidFileName(debugFileName) + ".obj";
        ErrorReporting.AddSessionEventForDentalCADRPC($"CloudBackendMeshSaveToDebugFile(meshKey={meshKey}, FileName={filePath})", false, null, operationDescription, null, requestReason?.ToSessionEventString());
        return DentalBaseNative.MeshFileIO_save_mesh_to_file(meshPtr, MeshFileFormat.MeshFileFormat_OBJ, filePath, 0);
    }
    
    /// <summary>
    /// Builds a service without a use-case accessor, so events logged through it carry a null
    /// use-case id.
    /// </summary>
    public static RemoteMeshService ForInvoker(CallInvoker invoker)
    {
        if (invoker == null)
            throw new ArgumentNullException(nameof(invoker));
        return new RemoteMeshService(new MeshService.MeshServiceClient(invoker));
    }
    
    /// <summary>
    /// Returns the hash of the compressed mesh bytes, the key that PullMesh and ReplaceMesh later
    /// take. A null mesh returns Hash.Empty without contacting the server. A mesh with no vertices
    /// or a failed compression throws ArgumentException before any RPC is made.
    /// </summary>
    public async Task<Hash> Put(ToothPartMesh mesh, CancellationToken cancellationToken, ServiceRequestReason? requestReason, KeyValuePair<string,string>[]? authHeaders) {
        if (mesh == null) {
            return Hash.Empty;
        }
        cancellationToken.ThrowIfCancellationRequested();

        // Holds the compressed mesh until Put returns; PushMesh reads it later, so it must outlive
        // the await on PushMesh.
        using var memory = new UnmanagedMemory();
        int nVerts = mesh.VertexCount ?? 0;
        int nTris = mesh.TriangleCount ?? 0;
        ErrorReporting.AddSessionEventForDentalCADRPC($"QueryMeshCachePreparePut(PartType={mesh.ToothPart?.PartType}, Vertices={nVerts}, Triangles={nTris},  Filename=\"{mesh.ToothPart?.FileName}\")", useCaseId: CurrentUseCaseId, requestReason: requestReason?.ToSessionEventString());
        cancellationToken.ThrowIfCancellationRequested();
        if (nVerts == 0) {
            // cloud bacend vertx count is zero  without need to think about compression, chzeck for this before
            ErrorReporting.AddSessionEventForDentalCADRPC($"QueryMeshCachePreparePutErrorEmptyMesh(PartType={mesh.ToothPart?.PartType}, Vertices={nVerts}, Triangles={nTris},  Filename=\"{mesh.ToothPart?.FileName}\")", useCaseId: CurrentUseCaseId, requestReason: requestReason?.ToSessionEventString());
            throw new ArgumentException("Empty Mesh");
        }
        
        var compressResult = DentalBaseNative.MeshCompression_compress_mesh_lossless(mesh.MeshPtr, memory);
        cancellationToken.ThrowIfCancellationRequested();
        // An empty result is treated as a failure too, which also keeps the per-kilobyte ratios
        // below from dividing by zero.
        if (compressResult != RetVal.RET_SUCCESS || memory.Size == 0) {
            ErrorReporting.AddSessionEventForDentalCADRPC($"QueryMeshCachePreparePutErrorCompressionFailed(PartType={mesh.ToothPart?.PartType}, Vertices={nVerts}, Triangles={nTris},  Filename=\"{mesh.ToothPart?.FileName}\", Error={compressResult})", useCaseId: CurrentUseCaseId, requestReason: requestReason?.ToSessionEventString());
            throw new ArgumentException("Mesh Compression Failed");
        }

        // Vertices and triangles per KB of compressed data, used only for logging. For example,
        // 10000 vertices compressed to 51200 bytes give 10000*1024/51200 = 200.
        int verticesPerKByte = nVerts * 1024 / memory.Size;
        int trianglesPerKByte = nTris * 1024 / memory.Size;
        
        // The key is derived from the compressed bytes, so a mesh that compresses to identical
        // bytes gets the same key and the FindMesh check below can skip the upload.
        var key = Hash.Compute(memory);
        ErrorReporting.AddSessionEventForDentalCADRPC(
            $"QueryMeshCachePreparePut(Key={key}, PartType={mesh.ToothPart?.PartType}, Vertices={nVerts}, Triangles={nTris}, VerticesPerKByte={verticesPerKByte}, TrianglesPerKBytes={trianglesPerKByte}, Filename=\"{mesh.ToothPart?.FileName}\")", useCaseId: CurrentUseCaseId, requestReason: requestReason?.ToSessionEventString());
        SolverenAppInfo.StatisticsLogUsage(@"DentalCADRPC_MeshCachePut");

        // Only the two settings are checked here; CloudBackendMeshSaveToDebugFile itself also
        // requires CustomerID 0.
        if (ApplicationSettings.CloudBackendMeshSaveToDebugFile && ApplicationSettings.MeshSaveToDebugFile) {
            CloudBackendMeshSaveToDebugFile(mesh.MeshPtr, (string)key, "RemoteMeshService.Put", requestReason);
        }

        // Ping cache
        var findReq = new FindMeshRequest {
            Key = key.ToMeshKey()
        };

        // RPC failures surface as exceptions from this await and end Put before anything is
        // pushed.
        var findResp = await _client.FindMeshAsync(findReq, Util.GenerateMetadata(authHeaders), Util.RpcDeadline(), cancellationToken);
        cancellationToken.ThrowIfCancellationRequested();
        if (findResp.MeshFound) {
            // The returned key is the same one the upload path returns, so callers cannot tell a
            // cache hit from a fresh push by the result.
            if (!ApplicationSettings.CloudBackendMeshIgnoreCacheForUpload) {
                // We can stop here
                ErrorReporting.AddSessionEventForDentalCADRPC($"FoundMeshCache(Key={key}, PartType={mesh.ToothPart?.PartType}, Filename=\"{mesh.ToothPart?.FileName}\")", useCaseId: CurrentUseCaseId, requestReason: requestReason?.ToSessionEventString());
                SolverenAppInfo.StatisticsLogUsage(@"DentalCADRPC_MeshCachePut_AlreadyExists");
                return key;
            } else {
                // debug: upload it anyway and log accordingly
                ErrorReporting.AddSessionEventForDentalCADRPC($"FoundMeshCacheButCloudBackendMeshIgnoreCacheForUpload(Key={key}, PartType={mesh.ToothPart?.PartType}, Filename=\"{mesh.ToothPart?.FileName}\")", useCaseId: CurrentUseCaseId, requestReason: requestReason?.ToSessionEventString());
                SolverenAppInfo.StatisticsLogUsage(@"DentalCADRPC_MeshCachePut_AlreadyExists");
            }
        }

        // Nope, we need to push it
        cancellationToken.ThrowIfCancellationRequested();
        
        // Prepare Texture
        Stream? textureStream = null;
        ImageFormat textureFormat = ImageFormat.Jpeg;
        int texturePreparationTimeMS = 0;
        // Texture trouble never stops the mesh push: on an empty buffer textureStream stays null,
        // and on a non-cancellation exception the error is reported and the mesh is pushed without
        // a texture.
        if (ApplicationSettings.CloudBackendMeshWithTextures) {
            try {
                cancellationToken.ThrowIfCancellationRequested();

                Stopwatch swTextureGen = new Stopwatch();
                swTextureGen.Start();
                var texImg = mesh.GetTexture2DJpegImage();
                if ((texImg.buffer != null) && (texImg.buffer.Length > 0)) {
                    textureStream = new MemoryStream(texImg.buffer);
                }
                textureFormat = texImg.format;
                cancellationToken.ThrowIfCancellationRequested();
                swTextureGen.Stop();
                texturePreparationTimeMS = (int)swTextureGen.ElapsedMilliseconds;
            }
            catch (Exception e) {
                // Cancellation and similar exceptions are rethrown so that Put still aborts
                // instead of reporting them as texture errors.
                if (ExceptionHelper.IsOperationCancelledExceptionOrSimilarCause(e, false)) {
                    throw;
                }
                ErrorReporting.HandleException(new Exception("CloudBackendMeshWithTextures", e), true);
            }
        }

        try {
            // Push Mesh
            int? lastMeasuredUploadBytesPerSecond = DentalServiceFactory.MonitoringServiceInstance?.LastThroughputMeasurement?.UploadBytesPerSecond;
            var  estimatedDurationBasedOnMesh = (lastMeasuredUploadBytesPerSecond ?? 0) != 0 
                ? StatisticsEstimateSecondsToUploadOrDownloadVertexAndTriangleCountAndTextureSize(nVerts, nTris, textureStream?.Length ?? 0, lastMeasuredUploadBytesPerSecond) 
                : TimeSpan.Zero;

            var addInfoForTexture = "";
            // The texture details appear in the log only when a non-empty texture stream was
            // produced.
            if ((textureStream != null && textureStream.Length > 0)) {
                addInfoForTexture = $", TextureSizeKB={textureStream.Length/1024}, TextureGenMS={texturePreparationTimeMS}ms";
            }
            ErrorReporting.AddSessionEventForDentalCADRPC($"PushToMeshCache(Key={key}, PartType={mesh.ToothPart?.PartType}, Vertices={nVerts}, Triangles={nTris}, VerticesPerKByte={verticesPerKByte}, TrianglesPerKBytes={trianglesPerKByte}{addInfoForTexture}, EstimatedUploadSeconds={estimatedDurationBasedOnMesh.TotalSeconds:F0}s, Filename=\"{mesh.ToothPart?.FileName}\")", useCaseId: CurrentUseCaseId, requestReason: requestReason?.ToSessionEventString());
            SolverenAppInfo.StatisticsLogUsage(@"DentalCADRPC_MeshCachePut_PushMesh");

            
            cancellationToken.ThrowIfCancellationRequested();
            // On failure the buffer is an empty array and the push continues with mesh bytes only;
            // such a mesh later pulls back with no metadata part, so PullMesh skips the restore.
            var (metadataBytes, metadataResult) = GetMeshMetadata(mesh);
            if (metadataResult != RetVal.RET_SUCCESS) {
                ErrorReporting.AddSessionEventForDentalCADRPC($"GetMeshMetadataFailed(Key={key}, PartType={mesh.ToothPart?.PartType}, Filename=\"{mesh.ToothPart?.FileName}\"), RetVal={metadataResult})", useCaseId: CurrentUseCaseId, requestReason: requestReason?.ToSessionEventString());
                // proceed
            }
            
            cancellationToken.ThrowIfCancellationRequested();
            
            // The measured duration covers all of PushMesh, including its artificial delay and the
            // texture upload.
            DateTimeOffset dtNow = DateTimeOffset.UtcNow;
            await PushMesh(key, memory, metadataBytes, mesh.ToothPart, cancellationToken, requestReason, authHeaders, textureStream, textureFormat);
            var duration = DateTimeOffset.UtcNow - dtNow;
            

            ErrorReporting.AddSessionEventForDentalCADRPC($"PushToMeshCacheDone(Key={key}, PartType={mesh.ToothPart?.PartType}, Vertices={nVerts}, Triangles={nTris}, VerticesPerKByte={verticesPerKByte}, TrianglesPerKBytes={trianglesPerKByte}{addInfoForTexture}, EstimatedUploadSeconds={estimatedDurationBasedOnMesh.TotalSeconds:F0}s, MeasuredUploadSeconds={duration.TotalSeconds:F0}s, Filename=\"{mesh.ToothPart?.FileName}\")", useCaseId: CurrentUseCaseId, requestReason: requestReason?.ToSessionEventString());
            SolverenAppInfo.StatisticsLogUsage(@"DentalCADRPC_MeshCachePut_PushMeshDone");
            return key;
        }
        finally {
            // prevent left-over streams 
            if (textureStream != null) {
                // Runs whether the push succeeded or threw; the texture stream was needed only by
                // UploadTexture inside PushMesh.
                await textureStream.DisposeAsync();
            }
            
        }
    }



    /// <summary>
    /// Puts all meshes concurrently and maps each mesh to its key. A null or empty list returns
    /// null, not an empty dictionary. An exception from any Put ends the loop and propagates, so no
    /// partial map is returned. The same mesh object listed twice is uploaded twice and its single
    /// entry is overwritten.
    /// </summary>
    public async Task<IDictionary<ToothPartMesh, Hash>?> PutAll(IReadOnlyList<ToothPartMesh> meshes, CancellationToken cancellationToken, ServiceRequestReason? requestReason, KeyValuePair<string,string>[]? authHeaders) {
        if (meshes == null) {
            return null;
        }
        Dictionary<ToothPartMesh, Hash> dict = new Dictionary<ToothPartMesh, Hash>();
        if (meshes.Count == 0) {
            return null;
        }
        
        await Parallel.ForEachAsync(meshes, cancellationToken, async (m, c) => {
            var hash = await Put(m, c, requestReason, authHeaders);
            // Workers finish concurrently and Dictionary is not thread-safe, so every write is
            // serialized on the dictionary itself.
            lock (dict) {
                dict[m] = hash;
            }
            await ValueTask.CompletedTask;
        });

        return dict;
    }
    
    /// <summary>
    /// Pulls the mesh for sourceMeshKey and copies its data into the caller's existing native mesh.
    /// Exceptions from PullMesh propagate before the copy, leaving the target untouched.
    /// </summary>
    public async Task ReplaceMesh(IntPtr targetMeshPtr, Hash sourceMeshKey, CancellationToken cancellationToken, ServiceRequestReason? requestReason, KeyValuePair<string,string>[]? authHeaders) {
        ErrorReporting.AddSessionEventForDentalCADRPC($"QueryMeshCache(Key={sourceMeshKey})", useCaseId: CurrentUseCaseId, requestReason: requestReason?.ToSessionEventString());
        SolverenAppInfo.StatisticsLogUsage(@"DentalCADRPC_MeshCacheReplaceMesh");

        var sourceMeshPtr = await PullMesh(sourceMeshKey, cancellationToken, requestReason, authHeaders);

        DentalBaseNative.Mesh_copy_data(targetMeshPtr, sourceMeshPtr);
        
        // Source mesh is no longer needed, free it
        DentalBaseNative.free_mesh(sourceMeshPtr);
    }

    
    /// <summary>
    /// Downloads and decompresses the mesh stored under meshKey and returns a native mesh pointer
    /// that the caller then owns; ReplaceMesh frees it with free_mesh. An empty key throws before
    /// any RPC.
    /// </summary>
    public async Task<IntPtr> PullMesh(Hash meshKey, CancellationToken cancellationToken, ServiceRequestReason? requestReason, KeyValuePair<string,string>[]? authHeaders) {
        if (meshKey == Hash.Empty) {
            throw new ArgumentException("key must not be empty", nameof(meshKey));
        }

        var req = new PullMeshRequest() {
            Key = meshKey.ToMeshKey()
        };

        ErrorReporting.AddSessionEventForDentalCADRPC($"PullMesh(Key={meshKey})", useCaseId: CurrentUseCaseId, requestReason: requestReason?.ToSessionEventString());
        SolverenAppInfo.StatisticsLogUsage(@"DentalCADRPC_MeshCachePullMesh");
        
        // Mesh and metadata buffers are each capped by this setting separately.
        int maxMemorySericeStreamSize = ApplicationSettings.CloudBackendMeshServiceMaxBlobSizeBytes;
        await using SizeLimitedMemoryStream memMesh = new SizeLimitedMemoryStream(maxMemorySericeStreamSize);
        await using var memMetaData = new SizeLimitedMemoryStream(maxMemorySericeStreamSize);
        // Called with the default deadline, unlike FindMesh, PushMesh and PushTexture, which pass
        // RpcDeadline.
        using (var stream = _client.PullMesh(req, Util.GenerateMetadata(authHeaders), default, cancellationToken)) {
            while (await stream.ResponseStream.MoveNext()) {
                var resp = stream.ResponseStream.Current;
                // A response may carry a blob part, a metadata part or both; each part is appended
                // to its own buffer in arrival order.
                if (!resp.BlobPart.IsEmpty) {                
                    resp.BlobPart.WriteTo(memMesh);
                }
                if (!resp.MetadataPart.IsEmpty) {
                    resp.MetadataPart.WriteTo(memMetaData);
                }
            }
        }
        cancellationToken.ThrowIfCancellationRequested();
        
        // For example, a 5-byte stream throws here and a 6-byte stream goes on to decompression.
        if (memMesh.Length <= 5) {
            // at least 5 byte for gzip header
            ErrorReporting.AddSessionEventForDentalCADRPC($"PullMeshReceivedTooSmallDataStream(Key={meshKey}, Size={memMesh.Length}Bytes)", useCaseId: CurrentUseCaseId, requestReason: requestReason?.ToSessionEventString());
            throw new Exception($"PullMeshReceivedTooSmallDataStream(Size={memMesh.Length}Bytes)");
        }

        cancellationToken.ThrowIfCancellationRequested();
#pragma warning disable CA1416
        // GetBuffer exposes the whole backing array, which can be longer than the data, so it is
        // sliced to Length.
        var retPtr = Util.DecompressMesh(memMesh.GetBuffer().AsMemory(0, (int) memMesh.Length));
#pragma warning restore CA1416
        cancellationToken.ThrowIfCancellationRequested();
        
        if (retPtr == IntPtr.Zero && memMesh.Length > 0) {
            throw new Exception("DecompressMeshErrorWithNonEmptyDataSet");
        }
        if (retPtr == IntPtr.Zero) {
            // Null mesh? Why? Mesh size was zero? (The server can send this)
            ErrorReporting.AddSessionEventForDentalCADRPC($"PullMeshCreatedNullptrMeshDueToEmptyMeshBytes(Key={meshKey})", useCaseId: CurrentUseCaseId, requestReason: requestReason?.ToSessionEventString());
            return retPtr;
        }

        // A metadata restore failure is logged and reported, but the decompressed mesh is still
        // returned.
        if (memMetaData.Length > 0) {
            var retVal = PutMeshMetadataIntoMesh(retPtr, memMetaData.GetBuffer().AsMemory(0, (int) memMetaData.Length));
            if (retVal != RetVal.RET_SUCCESS) {
                ErrorReporting.AddSessionEventForDentalCADRPC($"PutMeshMetadataFailed(Key={meshKey}, RetVal={retVal})", useCaseId: CurrentUseCaseId, requestReason: requestReason?.ToSessionEventString());
                ErrorReporting.HandleExceptionHiddenButReportAsOnlineServiceError(new DentalServiceException("PutMeshMetadataFailed"), $"\"PutMeshMetadataFailed(Key={meshKey}, RetVal={retVal}, UseCaseId={CurrentUseCaseId}, RequestReason={requestReason?.ToSessionEventString()})\"");
                // backward compatibility
                // if this call fails, it is usually due to cloud backend offering a new binary metadatablob format -> older client cannot read it because we do not know format
                
            }
            SolverenAppInfo.StatisticsLogUsage(@"DentalCADRPC_MeshCachePullMesh_RestoredMetadata");
        }
        // Each buffer is rounded down to whole kilobytes separately. For example, a 1500-byte mesh
        // and 900 bytes of metadata add 1 + 0 = 1 KB.
        StatisticsAddDownloadedDataKBytes((uint) (memMesh?.Length / 1024) + (uint) (memMetaData?.Length / 1024));
        ErrorReporting.AddSessionEventForDentalCADRPC($"PullMesh_Success(Key={meshKey}, MeshKBytes={memMesh?.Length/1024}, MetaDataKBytes={memMetaData?.Length/1024})", useCaseId: CurrentUseCaseId, requestReason: requestReason?.ToSessionEventString());

        if (ApplicationSettings.CloudBackendMeshSaveToDebugFile && ApplicationSettings.MeshSaveToDebugFile) {
            CloudBackendMeshSaveToDebugFile(retPtr, (string)meshKey, "RemoteMeshService.PullMesh", requestReason);
        }
        return retPtr;
    }

    /// <summary>
    /// Total kilobytes that this instance has added through StatisticsAddUploadedDataKBytes;
    /// DownloadedDataKBytes below mirrors it for downloads.
    /// </summary>
    public ulong UploadedDataKBytes {
        get {
            return _UploadedDataKBytes;
        }
    }
    private ulong _UploadedDataKBytes = 0;
    public ulong DownloadedDataKBytes {
        get {
            return _DownloadedDataKBytes;
        }
    }
    private ulong _DownloadedDataKBytes = 0;



    /// <summary>
    /// Each call updates three sinks: the instance counter, added atomically because pulls and
    /// pushes may run in parallel, the usage statistic, and the global counter shared across
    /// instances.
    /// </summary>
    public void StatisticsAddDownloadedDataKBytes(uint kbytes) {
        Interlocked.Add(ref _DownloadedDataKBytes, kbytes);
        SolverenAppInfo.StatisticsLogUsageWithCount(StatisticsKey_DownloadedDataKBytes, kbytes);
        RemoteDentalService.StatisticsAddDownloadedDataKBytesGlobalWithoutInstance(kbytes);
    }

    public void StatisticsAddUploadedDataKBytes(uint kbytes) {
        Interlocked.Add(ref _UploadedDataKBytes, kbytes);
        SolverenAppInfo.StatisticsLogUsageWithCount(StatisticsKey_UploadedDataKBytes, kbytes);
        RemoteDentalService.StatisticsAddUploadedDataKBytesGlobalWithoutInstance(kbytes);
    }

    /// <summary>
    /// Returns zero for a null mesh or one without vertices; otherwise it estimates from its counts
    /// with no texture size.
    /// </summary>
    public static TimeSpan StatisticsEstimateSecondsToUploadOrDownloadThisMesh(ToothPartMesh? tp, int? lastMeasuredUploadBytePerSecond = null) {
        if (tp == null) {
            return TimeSpan.Zero;
        }
        int vertexCount = tp.VertexCount ?? 0;
        if (vertexCount <= 0) {
            return TimeSpan.Zero;
        }
        int triangleCount = tp.TriangleCount ?? 0;
        return StatisticsEstimateSecondsToUploadOrDownloadVertexAndTriangleCount(vertexCount, triangleCount, lastMeasuredUploadBytePerSecond);
    }

    public static TimeSpan StatisticsEstimateSecondsToUploadOrDownloadVertexAndTriangleCount(int vertexCount, int triangleCount, int? lastMeasuredUploadBytePerSecond = null) {
        return StatisticsEstimateSecondsToUploadOrDownloadVertexAndTriangleCountAndTextureSize(vertexCount, triangleCount, 0, lastMeasuredUploadBytePerSecond);
    }
    /// <summary>
    /// Estimates transfer time as the configured artificial delay plus an estimated byte size
    /// divided by throughput. For example, a 0 ms delay, 10000 vertices at 200 vertices per KB
    /// setting and no texture give 10000*1000/200 = 50000 bytes; at 100000 bytes per second that is
    /// 0.5 s.
    /// </summary>
    public static TimeSpan StatisticsEstimateSecondsToUploadOrDownloadVertexAndTriangleCountAndTextureSize(int vertexCount, int triangleCount, long textureBufferSize, int? lastMeasuredUploadBytePerSecond = null) {
        // When no rate is passed, the last measured upload rate is used, or the configured
        // fallback when nothing has been measured.
        lastMeasuredUploadBytePerSecond ??= (DentalServiceFactory.MonitoringServiceInstance?.LastThroughputMeasurement?.UploadBytesPerSecond) ?? ApplicationSettings.CloudBackendThroughputFallbackUploadBytesPerSecond;
        // A zero or negative rate yields TimeSpan.Zero instead of dividing by it.
        if (lastMeasuredUploadBytePerSecond <= 0) {
            // no sensible values measured yet, wait for it
            return TimeSpan.Zero;
        }
        
        double secondsToTransmit = (ApplicationSettings.CloudBackendMeshDelayUploadArtificiallyMS / 1000.0) +  // no transmission should be faster then this
            ((double)(vertexCount * 1000.0) / (double)(ApplicationSettings.CloudBackendMeshVerticesPerKByte) + /*estimate uncompressed size of buffer data*/ ((double)textureBufferSize)) / (double) (lastMeasuredUploadBytePerSecond!); /* compressed size measured */
        return TimeSpan.FromSeconds(secondsToTransmit);
    }


    /// <summary>
    /// Streams the texture in chunks of Util.BlobChunkSize; only the first chunk carries the mesh
    /// key and image format, and later chunks carry image data alone.
    /// </summary>
    private async Task UploadTexture(Hash meshKey, Stream stream, ImageFormat format, KeyValuePair<string,string>[]? authHeaders, ServiceRequestReason? requestReason, CancellationToken cancellationToken) {
        using var rpc = _client.PushTexture(Util.GenerateMetadata(authHeaders), Util.RpcDeadline(),  cancellationToken);
        var dataSource = Util.ProduceMessageStream(stream, Util.BlobChunkSize, chunk => new PushTextureRequest() {
            ImageDataPart = UnsafeByteOperations.UnsafeWrap(chunk),
            ImageFormat = format,
            MeshKey = new MeshKey() {
                Hash = (string)meshKey
            }
        }, chunk => new PushTextureRequest() {                        
            ImageDataPart = UnsafeByteOperations.UnsafeWrap(chunk)
        });
        await AsyncStreamWriterExtensions.WriteAllAsync(rpc.RequestStream, dataSource, cancellationToken);
        await rpc.RequestStream.CompleteAsync();
        
        // Counted once the request stream is complete, before the server's answer is known, so
        // even a rejected texture adds to the upload total.
        StatisticsAddUploadedDataKBytes((uint) (stream.Length/1024));
        
        var responseTexture = await rpc.ResponseAsync;
        // A count of zero is logged and counted as an error but does not throw, so Put still
        // reports the mesh push as successful.
        if (responseTexture.TextureCount == 0) {
            // mesh not found, e.g. because it was deleted in between
            SolverenAppInfo.StatisticsLogUsage(@"DentalCADRPC_MeshCachePushMeshUploadTexture_Error_MeshNotFound");
            ErrorReporting.AddSessionEventForDentalCADRPC($"PushMeshUploadTextureFailed(Key={meshKey}, Format={format}, TextureKBytes={stream.Length/1024}))", useCaseId: CurrentUseCaseId, requestReason: requestReason?.ToSessionEventString());
            return;
        }
        SolverenAppInfo.StatisticsLogUsage(@"DentalCADRPC_MeshCachePushMesh_UploadedTexture");
        ErrorReporting.AddSessionEventForDentalCADRPC($"PushMeshUploadedTexture(Key={meshKey}, NewTextureCount={responseTexture.TextureCount}, Format={format}, TextureKBytes={stream.Length/1024}))", useCaseId: CurrentUseCaseId, requestReason: requestReason?.ToSessionEventString());
    }

    /// <summary>
    /// Pins the managed buffer so its address stays fixed for the native call; the pin is released
    /// when the handle is disposed after the call returns.
    /// </summary>
    private RetVal PutMeshMetadataIntoMesh(IntPtr meshPtr, ReadOnlyMemory<byte> metadata) {
        unsafe {
            using var metadataPin = metadata.Pin();
            return DentalBaseNative.Mesh_restore_metadata_from_buffer(meshPtr, (IntPtr)metadataPin.Pointer, metadata.Length,  true /* use deprecated metadata restore so older client files can still be read back*/);
        }
    }

    /// <summary>
    /// Copies the native metadata into a managed array so it remains valid after tempMem is
    /// disposed at the end of this method.
    /// </summary>
    private (byte[] Buffer, RetVal Result) GetMeshMetadata(ToothPartMesh mesh) {
        using var tempMem = new UnmanagedMemory();
        var res = DentalBaseNative.Mesh_store_metadata_to_buffer(mesh.MeshPtr, tempMem);
        if (res != RetVal.RET_SUCCESS) {
            return (Array.Empty<byte>(), res);
        }
        return (tempMem.Copy(span => span.ToArray()), res);
    }

    /// <summary>
    /// Sends one client stream: every compressed mesh chunk first, the first of them carrying the
    /// key, file name and mesh kind, then every metadata chunk. The texture follows only after the
    /// server has answered.
    /// </summary>
    private async Task PushMesh(Hash key, UnmanagedMemory meshBytes, byte[] metadataBytes, ToothPart? toothPart, CancellationToken cancellationToken, ServiceRequestReason? requestReason, KeyValuePair<string,string>[]? authHeaders, Stream? textureStream, ImageFormat textureFormat) {
        ErrorReporting.AddSessionEventForDentalCADRPC($"PushMesh(Key={key}, MeshKBytes={meshBytes?.Size/1024}, MetaDataKBytes={metadataBytes?.Length/1024}))", useCaseId: CurrentUseCaseId, requestReason: requestReason?.ToSessionEventString());
        SolverenAppInfo.StatisticsLogUsage(@"DentalCADRPC_MeshCachePushMesh");
        
        cancellationToken.ThrowIfCancellationRequested();
        using var rpc = _client.PushMesh(Util.GenerateMetadata(authHeaders), Util.RpcDeadline(), cancellationToken);
        // UnsafeWrap wraps each chunk without copying, so these managed copies must stay unchanged
        // while the stream is being written.
        var dataSource = Util.ProduceMessageStream(meshBytes.Copy(span => span.ToArray()), Util.BlobChunkSize, chunk => FillFirstPushMeshRequest(new PushMeshRequest() {
            Key = key.ToMeshKey(),
            BlobPart = UnsafeByteOperations.UnsafeWrap(chunk)
        }, toothPart), chunk => new PushMeshRequest() {                        
            BlobPart = UnsafeByteOperations.UnsafeWrap(chunk)            
        }).Concat(Util.ProduceMessageStream(metadataBytes, Util.BlobChunkSize, chunk => new PushMeshRequest() {                        
            MetadataPart = UnsafeByteOperations.UnsafeWrap(chunk)
        }, chunk => new PushMeshRequest() {                        
            MetadataPart = UnsafeByteOperations.UnsafeWrap(chunk)            
        }));
        
        await AsyncStreamWriterExtensions.WriteAllAsync(rpc.RequestStream, dataSource, cancellationToken);
        await rpc.RequestStream.CompleteAsync();
        
        // Awaited before the texture upload, because the texture is attached to this mesh key and
        // the server reports a zero count when it cannot find the mesh.
        var response = await rpc.ResponseAsync;
        StatisticsAddUploadedDataKBytes((uint) (meshBytes?.Size/1024) + (uint)(metadataBytes?.Length/1024));
        
        // The configured delay is applied after the mesh push and before the texture upload; the
        // estimator adds the same delay to its figure.
        int waitBeforePushingMeshData = ApplicationSettings.CloudBackendMeshDelayUploadArtificiallyMS;
        if (waitBeforePushingMeshData > 0) {
            ErrorReporting.AddSessionEventForDentalCADRPC($"PushMeshWaitCloudBackendMeshDelayUploadArtificiallyMS(Key={key}, MeshKBytes={meshBytes?.Size/1024}, MetaDataKBytes={metadataBytes?.Length/1024}), WaitTime={waitBeforePushingMeshData}ms)", useCaseId: CurrentUseCaseId, requestReason: requestReason?.ToSessionEventString());        
            await Task.Delay(waitBeforePushingMeshData);
        }
        
        // If we did receive a response, we can assume that the upload succeeded.
        if (textureStream != null && textureStream.Length > 0) {
            await UploadTexture(key, textureStream, textureFormat, authHeaders, requestReason, cancellationToken);
        }
        
        SolverenAppInfo.StatisticsLogUsage(@"DentalCADRPC_MeshCachePushMesh_Success");
        ErrorReporting.AddSessionEventForDentalCADRPC($"PushMeshSuccess(Key={key}, MeshKBytes={meshBytes?.Size/1024}, MetaDataKBytes={metadataBytes?.Length/1024}))", useCaseId: CurrentUseCaseId, requestReason: requestReason?.ToSessionEventString());
    }

        
    /// <summary>
    /// Mutates and returns the same request. A null toothPart gives an empty FileName, and MeshKind
    /// becomes "" because a null Nullable formats as an empty string. Only InternalGlassMask meshes
    /// request the extended TTL; every other kind keeps the request's default.
    /// </summary>
    private static PushMeshRequest FillFirstPushMeshRequest(PushMeshRequest mutableRequest, ToothPart? toothPart) {
        var meshKind = toothPart?.PartType;

        mutableRequest.FileName = toothPart?.FileName ?? "";
        mutableRequest.MeshKind =  meshKind.ToString();
        if (meshKind == ToothPartType.enumToothPart_InternalGlassMask) {
            mutableRequest.Ttl = TTL.Extended;
        }
        return mutableRequest;
    }
}
