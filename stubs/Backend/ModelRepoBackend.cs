// Part of the cloud-backend stand-in: the model repository, zip blobs from a folder.
using Grpc.Core;
using Google.Protobuf;
using Solveren.Rpc.Modelrepo.V1;

namespace Backend;

/// <summary>
/// Serves model parameter blobs from a folder: <c>&lt;Folder&gt;/&lt;model&gt;/&lt;version&gt;.zip</c>. No version or "latest"
/// gives the highest numeric version; an unknown model or version is NotFound.
/// </summary>
public class ModelRepoBackend : ModelRepoService.ModelRepoServiceBase
{
    public const string CtToMeshAlignmentModel = "ct-to-mesh-alignment";
    public const string CtJawboneSegmentationModel = "ct-jawbone-segmentation";
    const int ChunkSize = 64 * 1024;

    /// <summary> The folder of the models; the third argument of the backend program, else "models" beside it. </summary>
    public static string Folder { get; set; } = Path.Combine(AppContext.BaseDirectory, "models");

    public override Task PullParameters(PullParametersRequest request, IServerStreamWriter<PullParametersResponse> responseStream, ServerCallContext context)
        => Send(request.ModelKey.Name, request.ModelKey.Version, responseStream, context);

    public override Task PullParametersForCtToMeshAlignment(PullSpecificParametersRequest request, IServerStreamWriter<PullParametersResponse> responseStream, ServerCallContext context)
        => Send(CtToMeshAlignmentModel, request.Version, responseStream, context);

    public override Task PullParametersForCtJawboneSegmentation(PullSpecificParametersRequest request, IServerStreamWriter<PullParametersResponse> responseStream, ServerCallContext context)
        => Send(CtJawboneSegmentationModel, request.Version, responseStream, context);

    static async Task Send(string model, string version, IServerStreamWriter<PullParametersResponse> responseStream, ServerCallContext context)
    {
        var file = Find(model, version) ?? throw new RpcException(new Status(StatusCode.NotFound, $"no model \"{model}\" in version \"{version}\""));
        var bytes = await File.ReadAllBytesAsync(file, context.CancellationToken);
        for (int offset = 0; offset == 0 || offset < bytes.Length; offset += ChunkSize)
            await responseStream.WriteAsync(new PullParametersResponse
            {
                ContentType = "application/zip",
                BlobPart = ByteString.CopyFrom(bytes, offset, Math.Min(ChunkSize, bytes.Length - offset))
            });
    }

    static string Find(string model, string version)
    {
        var folder = Path.Combine(Folder, model);
        if (string.IsNullOrEmpty(model) || !Directory.Exists(folder))
            return null;
        if (!string.IsNullOrEmpty(version) && version != "latest")
        {
            var file = Path.Combine(folder, version + ".zip");
            return File.Exists(file) ? file : null;
        }
        return Directory.GetFiles(folder, "*.zip")
            .Select(file => (file, name: Path.GetFileNameWithoutExtension(file)))
            .Where(f => f.name.All(char.IsAsciiDigit) && f.name.Length > 0)
            .OrderByDescending(f => System.Numerics.BigInteger.Parse(f.name))
            .Select(f => f.file)
            .FirstOrDefault();
    }
}
