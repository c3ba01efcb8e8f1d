// Part of the cloud-backend stand-in: builds the program, its two listeners and its services.
using Microsoft.AspNetCore.Server.Kestrel.Core;

namespace Backend;

public static class BackendHost
{
    /// <summary>
    /// Builds the backend: gRPC and /available-operations on <paramref name="grpcUrl"/> (cleartext HTTP/2 only),
    /// the legal documents on <paramref name="httpUrl"/> (HTTP/1.1).
    /// </summary>
    public static WebApplication Build(string grpcUrl, string httpUrl)
    {
        var builder = WebApplication.CreateBuilder();
        builder.Logging.SetMinimumLevel(LogLevel.Warning);
        builder.WebHost.ConfigureKestrel(kestrel =>
        {
            var grpc = new Uri(grpcUrl);
            kestrel.ListenLocalhost(grpc.Port, o => o.Protocols = HttpProtocols.Http2);
            var http = new Uri(httpUrl);
            kestrel.ListenLocalhost(http.Port, o => o.Protocols = HttpProtocols.Http1);
        });
        builder.Services.AddGrpc(o => o.MaxReceiveMessageSize = null);

        var app = builder.Build();
        LegalDocuments.Map(app);
        app.MapGrpcService<ImageFeatureDetectionBackend>();
        AvailableOperations.Map(app);
        app.MapGrpcService<ModelRepoBackend>();
        app.MapGrpcService<MeshBackend>();
        app.MapGrpcService<MidasSegmentationBackend>();
        app.MapGrpcService<AlignMidasSegmentationBackend>();
        app.MapGrpcService<MultiToothSegmentationBackend>();
        app.MapGrpcService<CrownGenerationBackend>();
        app.MapGrpcService<OrthoBackend>();
        app.MapGrpcService<SmileVidBackend>();
        SmileVidBackend.Map(app);
        return app;
    }
}
