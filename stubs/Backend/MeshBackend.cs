// Part of the cloud-backend stand-in: the mesh cache service.
using Google.Protobuf;
using Grpc.Core;
using Solveren.Rpc;
using Solveren.Rpc.Mesh.V1;

namespace Backend;

/// <summary>
/// The mesh cache service over <see cref="MeshStore"/>: pushed meshes and textures are stored under the key the client
/// sends, found, and the meshes streamed back in chunks (with their texture count). An unknown key is NotFound on pull.
/// </summary>
public class MeshBackend : MeshService.MeshServiceBase
{
    const int ChunkSize = 64 * 1024;

    public override Task<FindMeshResponse> FindMesh(FindMeshRequest request, ServerCallContext context)
        => Task.FromResult(new FindMeshResponse { MeshFound = MeshStore.Find(request.Key?.Hash) != null });

    public override async Task<PushMeshResponse> PushMesh(IAsyncStreamReader<PushMeshRequest> requestStream, ServerCallContext context)
    {
        PushMeshRequest first = null;
        using var blob = new MemoryStream();
        using var metadata = new MemoryStream();
        await foreach (var request in requestStream.ReadAllAsync(context.CancellationToken))
        {
            first ??= request;
            request.BlobPart.WriteTo(blob);
            request.MetadataPart.WriteTo(metadata);
        }
        if (string.IsNullOrEmpty(first?.Key?.Hash))
            throw new RpcException(new Status(StatusCode.InvalidArgument, "the first message carries no key"));
        MeshStore.Put(first.Key.Hash, new MeshStore.Entry
        {
            Blob = blob.ToArray(),
            Metadata = metadata.ToArray(),
            MeshKind = first.MeshKind,
            FileName = first.FileName,
            Ttl = first.Ttl
        });
        return new PushMeshResponse { Key = first.Key };
    }

    public override async Task PullMesh(PullMeshRequest request, IServerStreamWriter<PullMeshResponse> responseStream, ServerCallContext context)
    {
        var entry = MeshStore.Get(request.Key);
        int textureCount;
        lock (entry.Textures)
            textureCount = entry.Textures.Count;
        for (int offset = 0; offset == 0 || offset < entry.Blob.Length; offset += ChunkSize)
        {
            var response = new PullMeshResponse { BlobPart = Chunk(entry.Blob, offset) };
            if (offset == 0)
            {
                response.MeshKind = entry.MeshKind;
                response.FileName = entry.FileName;
                response.TextureCount = textureCount;
            }
            await responseStream.WriteAsync(response, context.CancellationToken);
        }
        for (int offset = 0; offset < entry.Metadata.Length; offset += ChunkSize)
            await responseStream.WriteAsync(new PullMeshResponse { MetadataPart = Chunk(entry.Metadata, offset) }, context.CancellationToken);
    }

    public override async Task<PushTextureResponse> PushTexture(IAsyncStreamReader<PushTextureRequest> requestStream, ServerCallContext context)
    {
        PushTextureRequest first = null;
        using var image = new MemoryStream();
        await foreach (var request in requestStream.ReadAllAsync(context.CancellationToken))
        {
            first ??= request;
            request.ImageDataPart.WriteTo(image);
        }
        return new PushTextureResponse { TextureCount = MeshStore.AddTexture(first?.MeshKey?.Hash, image.ToArray(), first?.ImageFormat ?? default) };
    }

    static ByteString Chunk(byte[] data, int offset) => ByteString.CopyFrom(data, offset, Math.Min(ChunkSize, data.Length - offset));
}
