// Part of the cloud-backend stand-in: MIDAS, align-MIDAS and multi-tooth segmentation by the segmentation rule.
using System.Numerics;
using System.Text.Json;
using Google.Protobuf;
using Grpc.Core;
using Solveren.Rpc;
using Solveren.Rpc.Ai.Alignmidassegmentation.V1;
using Solveren.Rpc.Ai.Midassegmentation.V1;
using Solveren.Rpc.Ai.Segmentation.Common;
using Solveren.Rpc.Dentalbase.Multitoothsegmentation.V1;

namespace Backend;

/// <summary>
/// MIDAS segmentation of one jaw by the stand-in rule of <see cref="Segmentation"/>: a progress message, then the
/// result. The segmented mesh is the teeth joined in FDI order; the raw output is JSON with one FDI number per input
/// vertex (0: no tooth); extracted teeth go to the mesh store one by one (the extraction parameters are not used: the
/// stand-in builds no roots).
/// </summary>
public class MidasSegmentationBackend : MidasSegmentationService.MidasSegmentationServiceBase
{
    const int ChunkSize = 64 * 1024;

    public override async Task ExecuteSegmentation(MidasSegmentationRequest request, IServerStreamWriter<MidasSegmentationResponse> responseStream, ServerCallContext context)
    {
        await responseStream.WriteAsync(new MidasSegmentationResponse { OperationProgress = SegmentationBackend.Progress(1, request.InputFileName) });
        var teeth = Segmentation.SplitJaw(MeshStore.ReadMesh(request.InputMeshKey), SegmentationBackend.IsUpper(request.InputJawType));
        var key = MeshStore.StoreMesh(Segmentation.Join(teeth.Select(t => t.Mesh)), "SegmentedJaw", request.InputFileName);
        await responseStream.WriteAsync(new MidasSegmentationResponse { Result = new MidasSegmentationMeshResult { OutputMeshKey = key, SegmentationInfo = new() } });
    }

    public override async Task ExecuteSegmentationIntact(MidasSegmentationRequest request, IServerStreamWriter<MidasSegmentationIntactResponse> responseStream, ServerCallContext context)
    {
        await responseStream.WriteAsync(new MidasSegmentationIntactResponse { OperationProgress = SegmentationBackend.Progress(1, request.InputFileName) });
        var jaw = MeshStore.ReadMesh(request.InputMeshKey);
        var labels = new int[jaw.Vertices.Length / 3];
        foreach (var tooth in Segmentation.SplitJaw(jaw, SegmentationBackend.IsUpper(request.InputJawType)))
            foreach (var vertex in tooth.JawVertices)
                labels[vertex] = tooth.Fdi;
        var data = JsonSerializer.SerializeToUtf8Bytes(new { labels });
        for (int offset = 0; offset < data.Length; offset += ChunkSize)
            await responseStream.WriteAsync(new MidasSegmentationIntactResponse
            {
                Result = new MidasSegmentationIntactResult
                {
                    OutputData = ByteString.CopyFrom(data, offset, Math.Min(ChunkSize, data.Length - offset)),
                    SegmentationInfo = offset == 0 ? new() : null
                }
            });
    }

    public override async Task ExecuteSegmentationExtractingTeeth(SegmentationWithToothExtractionRequest request, IServerStreamWriter<SegmentationWithToothExtractionResponse> responseStream, ServerCallContext context)
    {
        var segmentation = request.Segmentation;
        await responseStream.WriteAsync(new SegmentationWithToothExtractionResponse { OperationProgress = SegmentationBackend.Progress(1, segmentation.InputFileName) });
        var result = new SegmentationWithToothExtractionResult { SegmentationInfo = new() };
        result.ToothMeshes.AddRange(Segmentation.SplitJaw(MeshStore.ReadMesh(segmentation.InputMeshKey), SegmentationBackend.IsUpper(segmentation.InputJawType))
            .Select(SegmentationBackend.ToothMesh));
        await responseStream.WriteAsync(new SegmentationWithToothExtractionResponse { Result = result });
    }
}

/// <summary>
/// Segmentation of both jaws by the rule of <see cref="Segmentation"/>: a progress step per jaw sent (a jaw without a
/// key is left out), then one result: JSON with each jaw's teeth (FDI number, centre) and, unless the output mode is
/// ALF only, the jaws with their tooth meshes. The stand-in writes no output file.
/// </summary>
public class AlignMidasSegmentationBackend : AlignMidasSegmentationService.AlignMidasSegmentationServiceBase
{
    public override async Task SegmentJaws(SegmentJawsRequest request, IServerStreamWriter<SegmentationResponse> responseStream, ServerCallContext context)
    {
        var jaws = new SegmentedJawPair();
        var json = new Dictionary<string, object>();
        int step = 0;
        foreach (var (name, key, upper) in new[] { ("lower", request.LowerJawMeshKey, false), ("upper", request.UpperJawMeshKey, true) })
        {
            if (string.IsNullOrEmpty(key?.Hash))
                continue;
            await responseStream.WriteAsync(new SegmentationResponse { OperationProgress = SegmentationBackend.Progress(++step, name) });
            var teeth = Segmentation.SplitJaw(MeshStore.ReadMesh(key), upper);
            var jaw = new SegmentedJaw { JawScanMeshKey = key };
            jaw.Teeth.AddRange(teeth.Select(SegmentationBackend.ToothMesh));
            if (upper)
                jaws.Upper = jaw;
            else
                jaws.Lower = jaw;
            json[name] = teeth.Select(t => new { fdi = t.Fdi, center = new[] { t.Center.X, t.Center.Y, t.Center.Z } });
        }
        var result = new SegmentationResult { OutputFileFormat = SingleBiteFileFormat.Unknown, SegmentationOutputJson = JsonSerializer.Serialize(json) };
        if (request.OutputMode != SegmentationOutputMode.Alf)
            result.SegmentationOutputMeshes = jaws;
        await responseStream.WriteAsync(new SegmentationResponse { Result = result });
    }
}

/// <summary> Tooth detection by the rule of <see cref="Segmentation"/>: the centre of each requested tooth found. </summary>
public class MultiToothSegmentationBackend : MultiToothSegmentationService.MultiToothSegmentationServiceBase
{
    public override Task<PerformAutoDetectionResponse> PerformAutoDetection(PerformAutoDetectionRequest request, ServerCallContext context)
    {
        var requested = request.ToothIds.Select(t => t.Fdi).ToHashSet();
        var response = new PerformAutoDetectionResponse();
        response.ToothLocations.AddRange(Segmentation.SplitJaw(MeshStore.ReadMesh(request.InputMeshKey), SegmentationBackend.IsUpper(request.JawType))
            .Where(t => requested.Contains(t.Fdi))
            .Select(t => new ToothLocation { ToothId = new ToothNumber { Fdi = t.Fdi }, Location = SegmentationBackend.ToVec3(t.Center) }));
        return Task.FromResult(response);
    }
}

static class SegmentationBackend
{
    /// <summary> True for the upper jaw; an unspecified jaw is InvalidArgument. </summary>
    public static bool IsUpper(Solveren.Rpc.Ai.Segmentation.Common.JawType jawType) => jawType switch
    {
        Solveren.Rpc.Ai.Segmentation.Common.JawType.Maxilla => true,
        Solveren.Rpc.Ai.Segmentation.Common.JawType.Mandible => false,
        _ => throw new RpcException(new Status(StatusCode.InvalidArgument, "the jaw type is not specified"))
    };

    public static OperationProgress Progress(int step, string subject) => new() { Step = step, StepInfo = $"Segmenting {subject}" };

    /// <summary> The tooth's mesh, stored in the mesh store, with its number and axes. </summary>
    public static ToothMesh ToothMesh(SegmentedTooth tooth) => new()
    {
        ToothId = new ToothNumber { Fdi = tooth.Fdi },
        MeshKey = MeshStore.StoreMesh(tooth.Mesh, "Tooth", $"tooth{tooth.Fdi}"),
        AxisOcclusal = ToVec3(tooth.OcclusalAxis),
        AxisMesial = ToVec3(tooth.MesialAxis)
    };

    public static Vec3 ToVec3(Vector3 v) => new() { X = v.X, Y = v.Y, Z = v.Z };
}
