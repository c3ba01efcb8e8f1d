// Part of the cloud-backend stand-in: image feature detection by the detector stand-in's pixel rule.
using System.Collections.Concurrent;
using System.Drawing;
using System.Security.Cryptography;
using Grpc.Core;
using ImageFeatureDetectionDotNet.SmileDesign;
using Solveren.Rpc.Ai.Imagefeaturedetection.V1;
using RpcPoint = Solveren.Rpc.Ai.Imagefeaturedetection.V1.Point;

namespace Backend;

/// <summary>
/// Keeps pushed images in memory under their key (the hex SHA-256 of their bytes) and answers their face features,
/// found by the detector stand-in's plain rule (<see cref="FeatureDetector.FindMarks"/>). An image that cannot be
/// decoded, or in which no face is found, is InvalidArgument and is not kept.
/// </summary>
public class ImageFeatureDetectionBackend : ImageFeatureDetectionService.ImageFeatureDetectionServiceBase
{
    static readonly ConcurrentDictionary<string, byte[]> Images = new();

    public override async Task<PushImageResponse> PushImage(IAsyncStreamReader<PushImageRequest> requestStream, ServerCallContext context)
    {
        using var data = new MemoryStream();
        await foreach (var part in requestStream.ReadAllAsync(context.CancellationToken))
            part.ImagePart.WriteTo(data);

        FeatureDetector.Marks marks;
        try
        {
            using var bitmap = new Bitmap(data);
            marks = FeatureDetector.FindMarks(bitmap);
        }
        catch (Exception e) when (e is ArgumentException or ImageFeatureException)
        {
            throw new RpcException(new Status(StatusCode.InvalidArgument, $"image not usable: {e.Message}"));
        }

        var bytes = data.ToArray();
        var key = Convert.ToHexStringLower(SHA256.HashData(bytes));
        Images[key] = bytes;
        var features = new ImageFeatures
        {
            LeftEyePosition = Rpc(FeatureDetector.Centre(marks.LeftEye)),
            RightEyePosition = Rpc(FeatureDetector.Centre(marks.RightEye))
        };
        features.MouthRegion.AddRange(FeatureDetector.Corners(marks.Mouth).Select(Rpc));
        return new PushImageResponse { ImageKey = key, Features = features };
    }

    public override Task<FindImageResponse> FindImage(FindImageRequest request, ServerCallContext context)
        => Task.FromResult(new FindImageResponse { ImageFound = Images.ContainsKey(request.ImageKey) });

    static RpcPoint Rpc(FeatureDetector.Point point) => new() { X = point.X, Y = point.Y };
}
