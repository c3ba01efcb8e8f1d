// Part of the cloud-backend stand-in: crown generation v2, crowns cut from the pushed scan (no learned model).
using System.Collections.Concurrent;
using Google.Protobuf;
using Google.Protobuf.WellKnownTypes;
using Grpc.Core;
using Solveren.Rpc;
using Solveren.Rpc.Ai.Crowngeneration.V2;

namespace Backend;

/// <summary>
/// Crown generation, version 2, as a plain computation on the pushed scans (no learned model): a requested tooth's crown
/// is the part of its jaw's scan (quadrants 1, 2: upper jaw; 3, 4: lower jaw) that lies in the tooth's slot, where the
/// jaw's extent along x is cut into 16 equal slots holding the teeth from 18 (48) at the smallest x to 28 (38) at the
/// largest. Its margin line is the border of that part, ordered around its centre (empty for closed parts). A tooth
/// whose slot holds no triangle gets an error result. Jobs are computed when they are created and kept in memory with
/// their case labels; feedback is kept as sent.
/// </summary>
public class CrownGenerationBackend : CrownGenerationService.CrownGenerationServiceBase
{
    /// <summary> Lock the list to use it. </summary>
    static readonly List<CrownGenerationJob> Jobs = [];

    /// <summary> The feedback requests received, in order. </summary>
    public static readonly ConcurrentQueue<ReportCrownGenerationFeedbackRequestV2> Feedback = new();

    public override async Task GenerateMultiCrown(MultiCrownGenerationRequest request, IServerStreamWriter<MultiCrownGenerationResponse> responseStream, ServerCallContext context)
    {
        async Task Progress(int step, string info)
            => await responseStream.WriteAsync(new MultiCrownGenerationResponse { OperationProgress = new OperationProgress { Step = step, StepInfo = info } });

        await Progress(1, "ReadingScans");
        var jaws = ReadJaws(request);
        await Progress(2, "Segmented");
        var results = Generate(request, jaws);
        await Progress(4, "GeneratingCrowns");
        foreach (var result in results)
            await responseStream.WriteAsync(new MultiCrownGenerationResponse { Result = result });
        await Progress(5, "Finished");
    }

    public override Task<CreateJobResponse> CreateJob(CreateJobRequest request, ServerCallContext context)
    {
        var results = Generate(request.Request, ReadJaws(request.Request));
        var job = new CrownGenerationJob
        {
            Id = Guid.NewGuid().ToString(),
            Status = CrownGenerationJobStatus.Completed,
            Request = request.Request,
            Info = $"{results.Count(r => r.GenerationStep == CrownGenerationStep.Crown)} crowns",
        };
        job.Results.AddRange(results);
        lock (Jobs)
            Jobs.Add(job);
        return Task.FromResult(new CreateJobResponse { Job = job });
    }

    public override Task<JobResponse> GetJob(GetJobRequest request, ServerCallContext context)
    {
        lock (Jobs)
            return Task.FromResult(new JobResponse
            {
                Job = Jobs.Find(job => job.Id == request.JobId) ?? throw new RpcException(new Status(StatusCode.NotFound, $"no job \"{request.JobId}\""))
            });
    }

    /// <summary> The jobs whose case labels are the request's, oldest first, with their results gathered per case id. </summary>
    public override Task<FindCrownsResponse> FindCrowns(FindCrownsRequest request, ServerCallContext context)
    {
        var labels = request.CaseLabels ?? new CaseLabels();
        List<CrownGenerationJob> jobs;
        lock (Jobs)
            jobs = Jobs.FindAll(job => labels.Equals(job.Request.CaseLabels ?? new CaseLabels()));
        var response = new FindCrownsResponse();
        response.Jobs.AddRange(jobs);
        foreach (var sameCase in jobs.GroupBy(job => job.Request.Iid?.Id ?? ""))
        {
            var info = new FindCrownsResponse.Types.CaseInfo { CaseId = sameCase.Key };
            info.Results.AddRange(sameCase.SelectMany(job => job.Results));
            response.Cases.Add(info);
        }
        return Task.FromResult(response);
    }

    public override Task<Empty> ReportCrownGenerationFeedback(ReportCrownGenerationFeedbackRequestV2 request, ServerCallContext context)
    {
        Feedback.Enqueue(request);
        return Task.FromResult(new Empty());
    }

    /// <summary> The pushed jaws (null where the request has none): [0] upper, [1] lower. </summary>
    static MeshData[] ReadJaws(MultiCrownGenerationRequest request)
        => [request.UpperJawMeshKey == null ? null : MeshStore.ReadMesh(request.UpperJawMeshKey),
            request.LowerJawMeshKey == null ? null : MeshStore.ReadMesh(request.LowerJawMeshKey)];

    /// <summary> For each tooth that asks for a crown: its margin line, then its crown (stored in the mesh store); or an error. </summary>
    static List<MultiCrownGenerationResult> Generate(MultiCrownGenerationRequest request, MeshData[] jaws)
    {
        var requestId = Guid.NewGuid().ToString();
        var timestamp = Timestamp.FromDateTime(DateTime.UtcNow);
        var results = new List<MultiCrownGenerationResult>();
        foreach (var tooth in request.ToothConfigs.Where(t => t.MissingType == MissingToothType.GenerateCrown))
        {
            int fdi = tooth.MissingToothNo?.Fdi ?? 0;
            var result = new MultiCrownGenerationResult
            {
                MissingToothNo = new ToothNumber { Fdi = fdi },
                RequestId = requestId,
                Config = tooth.Config,
                Timestamp = timestamp,
            };
            var crown = CutSlot(fdi / 10 is 1 or 2 ? jaws[0] : jaws[1], fdi);
            if (crown == null)
            {
                result.GenerationStep = CrownGenerationStep.Error;
                result.ErrorInformation = new CrownProposalErrorInformation { ErrorType = CrownErrorType.Crown, ErrorMessage = $"the scan has no triangles at tooth {fdi}" };
                results.Add(result);
                continue;
            }
            var featureLine = result.Clone();
            featureLine.GenerationStep = CrownGenerationStep.FeatureLine;
            featureLine.MarginLineSpline = new LineString();
            featureLine.MarginLineSpline.Coordinates.AddRange(Border(crown));
            results.Add(featureLine);

            result.GenerationStep = CrownGenerationStep.Crown;
            result.OutputMeshKey = MeshStore.StoreMesh(crown, "crown", $"crown-{fdi}.dbnm");
            result.OutputInfoJson = $"{{\"config\": {JsonFormatter.Default.Format(tooth.Config ?? new MultiCrownGenerationConfig())}, \"triangleCount\": {crown.Triangles.Length / 3}}}";
            results.Add(result);
        }
        return results;
    }

    /// <summary> The jaw's triangles whose centre lies in the tooth's slot, as a mesh of their own; null when there are none. </summary>
    static MeshData CutSlot(MeshData jaw, int fdi)
    {
        int quadrant = fdi / 10, position = fdi % 10;
        if (jaw == null || jaw.Vertices.Length == 0 || quadrant is < 1 or > 4 || position is < 1 or > 8)
            return null;
        int slot = quadrant is 1 or 4 ? 8 - position : 7 + position;
        float minX = float.MaxValue, maxX = float.MinValue;
        for (int i = 0; i < jaw.Vertices.Length; i += 3)
            (minX, maxX) = (Math.Min(minX, jaw.Vertices[i]), Math.Max(maxX, jaw.Vertices[i]));
        float width = (maxX - minX) / 16, from = minX + slot * width, to = slot == 15 ? float.MaxValue : from + width;

        var index = new Dictionary<int, int>();
        var vertices = new List<float>();
        var triangles = new List<int>();
        for (int t = 0; t < jaw.Triangles.Length; t += 3)
        {
            float centreX = (jaw.Vertices[3 * jaw.Triangles[t]] + jaw.Vertices[3 * jaw.Triangles[t + 1]] + jaw.Vertices[3 * jaw.Triangles[t + 2]]) / 3;
            if (centreX < from || centreX >= to)
                continue;
            for (int k = 0; k < 3; k++)
            {
                int v = jaw.Triangles[t + k];
                if (!index.TryGetValue(v, out int newIndex))
                {
                    index[v] = newIndex = vertices.Count / 3;
                    vertices.AddRange(jaw.Vertices.AsSpan(3 * v, 3));
                }
                triangles.Add(newIndex);
            }
        }
        return triangles.Count == 0 ? null : new MeshData([.. vertices], [.. triangles], []);
    }

    /// <summary> The vertices on the mesh's border (on an edge of one triangle only), ordered by angle around their centre. </summary>
    static IEnumerable<Vec3> Border(MeshData mesh)
    {
        var edges = new Dictionary<(int, int), int>();
        for (int t = 0; t < mesh.Triangles.Length; t += 3)
            for (int k = 0; k < 3; k++)
            {
                int a = mesh.Triangles[t + k], b = mesh.Triangles[t + (k + 1) % 3];
                var edge = (Math.Min(a, b), Math.Max(a, b));
                edges[edge] = edges.GetValueOrDefault(edge) + 1;
            }
        var border = edges.Where(e => e.Value == 1).SelectMany(e => new[] { e.Key.Item1, e.Key.Item2 }).Distinct()
            .Select(v => new Vec3 { X = mesh.Vertices[3 * v], Y = mesh.Vertices[3 * v + 1], Z = mesh.Vertices[3 * v + 2] }).ToList();
        if (border.Count == 0)
            return border;
        float cx = border.Average(p => p.X), cy = border.Average(p => p.Y);
        return border.OrderBy(p => Math.Atan2(p.Y - cy, p.X - cx));
    }
}
