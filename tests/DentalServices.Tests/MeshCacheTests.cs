/*
 * Sends generated jaw meshes through the remote mesh cache on the backend fixture. Repeated puts
 * of one mesh must give the same key, pulls and in-place replacement must carry the full geometry,
 * and an unknown key must fail. The meshes hold native memory, which is freed by hand at the end.
 */
using DentalData.Config;
using DentalServices.Remote;
using Grpc.Core;
using Grpc.Net.Client;
using Solveren.Rpc.Mesh.V1;

namespace DentalServices.Tests;

[Collection(BackendCollection.Name)]
public class MeshCacheTests
{
    public MeshCacheTests(BackendFixture backend)
    {
        ApplicationSettings.CloudBackendAddress = backend.GrpcAddress;
        WebPortalService.Current.SignIn("tester");
    }

    /// <summary> An OBJ file of a bumpy n x n grid of quads: (n+1)^2 vertices, 2n^2 triangles. </summary>
    static string WriteObj(int n)
    {
        var file = Path.Combine(Directory.CreateTempSubdirectory().FullName, "jaw.obj");
        using var writer = new StreamWriter(file);
        for (int y = 0; y <= n; y++)
            for (int x = 0; x <= n; x++)
                writer.WriteLine(FormattableString.Invariant($"v {x} {y} {Math.Sin(x + y):F4}"));
        for (int y = 0; y < n; y++)
            for (int x = 0; x < n; x++)
                writer.WriteLine($"f {y * (n + 1) + x + 1} {y * (n + 1) + x + 2} {(y + 1) * (n + 1) + x + 2} {(y + 1) * (n + 1) + x + 1}");
        return file;
    }

    [Fact]
    public async Task JawMeshGoesThroughTheCache()
    {
        var cache = new RemoteMeshService(new MeshService.MeshServiceClient(GrpcChannel.ForAddress(ApplicationSettings.CloudBackendAddress)));
        var reason = new ServiceRequestReason("test");
        var jaw = new ToothPartMesh(WriteObj(20), null);
        var other = new ToothPartMesh(WriteObj(3), null);
        Assert.Equal((441, 800, 16, 18), (jaw.VertexCount, jaw.TriangleCount, other.VertexCount, other.TriangleCount));

        var key = await cache.Put(jaw, CancellationToken.None, reason, null);
        // The second put of the same mesh finds it in the cache, returns the earlier key and logs
        // a FoundMeshCache session event.
        Assert.Equal(key, await cache.Put(jaw, CancellationToken.None, reason, null));
        Assert.Contains(DentalConfig.ErrorReporting.SessionEvents, e => e.Contains($"FoundMeshCache(Key={key}"));
        var keys = await cache.PutAll([jaw, other], CancellationToken.None, reason, null);
        Assert.Equal(key, keys[jaw]);
        Assert.NotEqual(key, keys[other]);
        // An already cancelled token ends PutAll with an OperationCanceledException or a subclass
        // of it.
        await Assert.ThrowsAnyAsync<OperationCanceledException>(() => cache.PutAll([jaw], new CancellationToken(true), reason, null));

        var pulled = new ToothPartMesh(await cache.PullMesh(key, CancellationToken.None, reason, null));
        Assert.Equal((441, 800), (pulled.VertexCount, pulled.TriangleCount));
        pulled.DeleteAndFreeMeshPtr();

        // ReplaceMesh overwrites the native mesh of other with the cached jaw, so its counts
        // become the jaw's.
        await cache.ReplaceMesh(other.MeshPtr, key, CancellationToken.None, reason, null);
        Assert.Equal((441, 800), (other.VertexCount, other.TriangleCount));

        // A key that no put returned is answered with gRPC NotFound.
        var unknown = await Assert.ThrowsAsync<RpcException>(() => cache.PullMesh(new string('0', 64), CancellationToken.None, reason, null));
        Assert.Equal(StatusCode.NotFound, unknown.StatusCode);
        jaw.DeleteAndFreeMeshPtr();
        other.DeleteAndFreeMeshPtr();
    }
}
