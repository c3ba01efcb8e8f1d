/*
 * Drives the version-2 crown generation service against the in-process backend, sending each call
 * through DentalService.Invoke. It covers multi-crown generation with per-step results and
 * progress, how errors reach the caller, job creation, and finding and downloading job results. It
 * also covers feedback upload and config-set conversion. Each test instance builds two jaw strips
 * from OBJ files and points the shared client settings at the fixture's gRPC address with a
 * signed-in user. The feedback test reads the backend's recorded feedback and mesh store directly.
 */
using System.Text.Json;
using Backend;
using DentalBaseDotNet;
using DentalData;
using DentalData.Config;
using DentalServices.Remote;
using Solveren.Rpc.Ai.Crowngeneration.Common;
using Solveren.Rpc.Ai.Crowngeneration.V2;
using CrownGenerationStep = DentalServices.CrownGenerationStep;

namespace DentalServices.Tests;

[Collection(BackendCollection.Name)]
public class CrownGenerationTests
{
    /// <summary>
    /// Every field has its own value, so a conversion that drops or swaps a field fails the
    /// equality checks.
    /// </summary>
    static readonly MultiCrownGenerationConfig Config = new()
    {
        Style = "natural", OffsetAmount = 0.1f, RequestedSurfaceDetails = 0.2f, MaxDepth = 0.3f, LeftDepth = 0.4f, RightDepth = 0.5f,
        DoAdaptMaxDepth = true, DoArealInterproximalContacts = 0.6f, PrepMatStrengthChew = 0.7f, PrepMatStrengthSides = 0.8f,
        DistanceToAntagonist = 0.9f, DistanceToNeighbor = 1.1f, Version = 3, DoHighResStyle = true, EnforceInterproximalContacts = true,
    };

    /// <summary>
    /// The lower jaw is built at height 0 and the upper at 10. xUnit creates a new instance per
    /// test, so each test gets its own pair.
    /// </summary>
    readonly ToothPartMesh _lower = Jaw(0), _upper = Jaw(10);

    /// <summary>
    /// The backend address and the signed-in user are process-wide statics, set again before each
    /// test.
    /// </summary>
    public CrownGenerationTests(BackendFixture backend)
    {
        ApplicationSettings.CloudBackendAddress = backend.GrpcAddress;
        WebPortalService.Current.SignIn("tester");
    }

    /// <summary> A jaw scan: a strip of 32 x 2 unit quads along x at height z, so each of the 16 tooth slots holds 8 triangles. </summary>
    static ToothPartMesh Jaw(double z)
    {
        // Each jaw gets its own temporary folder, so files written by several jaws do not clash.
        var file = Path.Combine(Directory.CreateTempSubdirectory().FullName, "jaw.obj");
        using (var writer = new StreamWriter(file))
        {
            // Writes 3 rows of 33 vertices (x 0..32, y 0..2) at height z + sin(x). The formatting
            // is invariant, so a comma-decimal culture cannot corrupt the OBJ.
            for (int y = 0; y <= 2; y++)
                for (int x = 0; x <= 32; x++)
                    writer.WriteLine(FormattableString.Invariant($"v {x} {y} {z + Math.Sin(x):F4}"));
            // OBJ indices are 1-based: the quad at x 0, y 0 joins vertices 1, 2, 35, 34. The 64
            // quads account for the 128 triangles of 16 slots at 8 each.
            for (int y = 0; y < 2; y++)
                for (int x = 0; x < 32; x++)
                    writer.WriteLine($"f {y * 33 + x + 1} {y * 33 + x + 2} {(y + 1) * 33 + x + 2} {(y + 1) * 33 + x + 1}");
        }
        // CreateToothPartFromMeshPointer hands the loaded mesh to a new Jaw part; with a null
        // scene the part is added to no scene.
        var jaw = new ToothPartMesh(file, null);
        jaw.CreateToothPartFromMeshPointer(null, ToothPartType.Jaw);
        return jaw;
    }

    /// <summary>
    /// A tooth config that shares Config and varies only the FDI number and missing-tooth type.
    /// </summary>
    static CrownGenerationToothConfig Tooth(int fdi, MissingToothType type = MissingToothType.GenerateCrown)
        => new(fdi, Config, null, null, null, null, "crown", null, PreparationType.Crown, type, null, false, null, null, null);

    /// <summary>
    /// Creates the V2 service from the factory and runs one call through DentalService.Invoke with
    /// a test request reason and no cancellation. The operation name defaults to generating a
    /// crown.
    /// </summary>
    static Task<T> Call<T>(Func<ICrownGenerationServiceV2, Task<T>> call, string operation = "crown-generation.generate-crown")
        => DentalService.Invoke(f => (ICrownGenerationServiceV2)f.CreateCrownGenerationService(), call, operation, new ServiceRequestReason("test"), CancellationToken.None);

    /// <summary>
    /// The same wrapper for calls that return no result.
    /// </summary>
    static Task Call(Func<ICrownGenerationServiceV2, Task> call, string operation = "crown-generation.generate-crown")
        => DentalService.Invoke(f => (ICrownGenerationServiceV2)f.CreateCrownGenerationService(), call, operation, new ServiceRequestReason("test"), CancellationToken.None);

    [Fact]
    public async Task GeneratesCrownsForTwoTeethInSteps()
    {
        // Teeth 16 and 36 ask for crowns and 37 is an existing crown. The callbacks collect each
        // result, the progress reports and the use-case id.
        var results = new List<CrownGenerationResult>();
        var progress = new List<Tuple<int, CrownGenerationProgress, TimeSpan>>();
        string useCaseId = null;
        await Call(s => s.GenerateMultiCrown(_lower, _upper, CacheControl.FullCaching, false, [Tooth(16), Tooth(36), Tooth(37, MissingToothType.ExistingCrown)],
            new AsyncOperationWatchDog(), id => useCaseId = id, r => { results.Add(r); return Task.CompletedTask; }, progress.Add, null, null, [],
            new CrownGenerationCaseLabels { ProjectName = "two teeth" }));

        // Only the teeth asking for a crown get results, in tooth order, each with its feature
        // line before its preview mesh; 37 gets none.
        Assert.Equal([(16, CrownGenerationStep.FeatureLine), (16, CrownGenerationStep.PreviewMesh), (36, CrownGenerationStep.FeatureLine), (36, CrownGenerationStep.PreviewMesh)],
            results.Select(r => (r.MissingToothId.Value, r.Step)));
        Assert.All(results, r => Assert.Equal((useCaseId, Config), (r.UseCaseId, r.Config)));
        // A preview mesh covers one 2-unit slot of the strip, so it holds 8 triangles.
        Assert.All(results.Where(r => r.Step == CrownGenerationStep.PreviewMesh), r => Assert.Equal(8, r.OutputMesh.TriangleCount));
        // Tooth 16 sits in the upper jaw's third slot (x 4..6), tooth 36 in the lower jaw's 14th (x 26..28).
        Assert.NotEmpty(results[0].MarginLine);
        // Upper heights are 10 + sin x, from 9 to 11, and lower heights are sin x, at most 1. The
        // z checks therefore tell which jaw each margin line lies on.
        Assert.All(results[0].MarginLine, p => Assert.True(p.x is >= 4 and <= 6 && p.z >= 9));
        Assert.All(results[2].MarginLine, p => Assert.True(p.x is >= 26 and <= 28 && p.z <= 1));
        Assert.Contains(progress, p => p.Item2 == CrownGenerationProgress.CalculatingNow);
        // The last progress report is 100 percent with Finished.
        Assert.Equal((100, CrownGenerationProgress.Finished), (progress[^1].Item1, progress[^1].Item2));
    }

    [Fact]
    public async Task FailuresOfGenerateMultiCrownReachTheCaller()
    {
        // No tooth asks for a crown: thrown as is, after the error callback saw it, before any use case id is handed out.
        var errors = new List<Exception>();
        string useCaseId = null;
        var none = await Assert.ThrowsAsync<DentalServiceException>(() => Call(s => s.GenerateMultiCrown(_lower, _upper, CacheControl.FullCaching, false,
            [Tooth(37, MissingToothType.ExistingCrown)], new AsyncOperationWatchDog(), id => useCaseId = id, _ => Task.CompletedTask, null,
            e => { errors.Add(e); return Task.CompletedTask; }, null, [], null)));
        Assert.Equal("NoMissingToothTypeGenerateCrown", none.Message);
        // Assert.Same shows the caller gets the very exception the error callback received.
        Assert.Same(none, Assert.Single(errors));
        Assert.Null(useCaseId);

        // A failing result callback loses only its own result: the later ones still arrive.
        var received = new List<int?>();
        // The first result callback throws, yet all four results (two steps each for 16 and 36)
        // still arrive and the call completes.
        await Call(s => s.GenerateMultiCrown(_lower, _upper, CacheControl.FullCaching, true, [Tooth(16), Tooth(36)], new AsyncOperationWatchDog(), null,
            r => { received.Add(r.MissingToothId); return received.Count == 1 ? throw new InvalidOperationException("viewer busy") : Task.CompletedTask; },
            null, null, null, [], null));
        Assert.Equal([16, 16, 36, 36], received);
    }

    [Fact]
    public async Task JobsAreCreatedAndTheirResultsFoundAndDownloaded()
    {
        // A fresh project GUID keys this test's jobs, so jobs created by other tests are not
        // found.
        var labels = new CrownGenerationCaseLabels { ProjectGuid = Guid.NewGuid().ToString(), OrderId = "order-1" };
        CrownGenerationToothConfig[] teeth = [Tooth(16), Tooth(36), Tooth(37, MissingToothType.ExistingCrown)];

        var jobId = await Call(s => s.CreateJob(_lower, _upper, CacheControl.FullCaching, teeth, null, [], labels));
        // The job reports Completed as soon as it has been created.
        Assert.Equal(new CrownGenerationJobStatusResult(jobId, CrownGenerationJobStatus.Completed), await Call(s => s.GetJobStatus(jobId)));

        var found = await Call(s => s.FindExistingJobResultsToothNumberOnly(labels, teeth, []));
        // Each result step lists its tooth, so two crown teeth give 16, 16, 36, 36; 37 gives none.
        Assert.Equal([16, 16, 36, 36], found.Item1);
        Assert.Equal(CrownGenerationJobStatus.Completed, found.Item2);

        // This call reports under its own operation name instead of the default. The request times
        // it returns are used below to mark results as downloaded.
        var crowns = await Call(s => s.FindExistingJobResultsAndDownloadThem(labels, _upper, _lower, teeth, [], new AsyncOperationWatchDog(), null,
            _ => Task.CompletedTask, null, null, null), "FindExistingJobResultsAndDownloadThem");
        Assert.Equal([(16, CrownGenerationStep.FeatureLine), (16, CrownGenerationStep.PreviewMesh), (36, CrownGenerationStep.FeatureLine), (36, CrownGenerationStep.PreviewMesh)],
            crowns.Select(r => (r.MissingToothId.Value, r.Step)));
        Assert.All(crowns, r => Assert.NotNull(r.RequestDateTimeOffset));
        Assert.Equal(8, crowns.Last().OutputMesh.TriangleCount);
    }

    [Fact]
    public async Task FindingJobResultsSkipsWhatWasDownloadedAndOtherCases()
    {
        var labels = new CrownGenerationCaseLabels { ProjectGuid = Guid.NewGuid().ToString() };
        CrownGenerationToothConfig[] teeth = [Tooth(16), Tooth(36)];
        await Call(s => s.CreateJob(_lower, _upper, CacheControl.FullCaching, teeth, null, [], labels));
        var all = await Call(s => s.FindExistingJobResultsAndDownloadThem(labels, _upper, _lower, teeth, [], new AsyncOperationWatchDog(), null,
            _ => Task.CompletedTask, null, null, null), "FindExistingJobResultsAndDownloadThem");
        var first = all.First();

        // Downloaded: same tooth and request, time within a second of the stored start.
        CrownGenerationAlreadyDownloadedCrown[] downloaded = [new(16, first.RequestId, first.RequestDateTimeOffset.Value.AddSeconds(0.8), null)];
        // 0.8 s after the stored start is within a second, so tooth 16 is skipped and only 36's
        // two steps remain.
        Assert.Equal([36, 36], (await Call(s => s.FindExistingJobResultsToothNumberOnly(labels, teeth, downloaded))).Item1);
        // 1.5 s off both times: not the same result.
        downloaded = [new(16, first.RequestId, first.RequestDateTimeOffset.Value.AddSeconds(1.5), first.RequestDateTimeOffset.Value.AddSeconds(-1.5))];
        // Neither time lies within a second of the stored start, so 16 is listed again.
        Assert.Equal([16, 16, 36, 36], (await Call(s => s.FindExistingJobResultsToothNumberOnly(labels, teeth, downloaded))).Item1);

        var otherCase = new CrownGenerationCaseLabels { ProjectGuid = Guid.NewGuid().ToString() };
        var nothing = await Call(s => s.FindExistingJobResultsToothNumberOnly(otherCase, teeth, []));
        Assert.Empty(nothing.Item1);
        // A case with no jobs yields no results and a null job status.
        Assert.Null(nothing.Item2);
        Assert.Empty(await Call(s => s.FindExistingJobResultsAndDownloadThem(otherCase, _upper, _lower, teeth, [], new AsyncOperationWatchDog(), null,
            _ => Task.CompletedTask, null, null, null), "FindExistingJobResultsAndDownloadThem"));
    }

    [Fact]
    public async Task FeedbackReachesTheService()
    {
        var requestId = Guid.NewGuid().ToString();
        var moved = Matrix4.Identity;
        // Puts a translation of 2 along x into row 0, column 3.
        moved[0, 3] = 2;
        // A strip at height 5 is sent as tooth 36's hand-finished crown.
        var crown = Jaw(5);
        // Tooth 36 sends its config, crown mesh, occlusal axis and the moved antagonist matrix.
        // Tooth 16 sends only its number and an identity matrix. The call reports under the
        // accepted-crown operation.
        await Call(s => s.ReportMultiCrownGenerationFeedback(requestId, _lower, _upper,
            [new CrownGenerationToothFeedback(36, Config, crown, null, null, null, new Vec3(0, 0, 1), null, null, moved),
             new CrownGenerationToothFeedback(16, null, null, null, null, null, null, null, null, Matrix4.Identity)],
            "original-use-case", "original reason", "fits"), "crown-generation.report-accepted-crown");

        // The backend's recorded feedback, picked out by this test's request id.
        var sent = CrownGenerationBackend.Feedback.Single(f => f.CrownGenerationRequestId == requestId);
        Assert.Equal(("original-use-case", "original reason", "fits"), (sent.OriginalUseCaseId, sent.OriginalRequestReason, sent.AdditionalFeedback));
        // The lower jaw was uploaded, and its stored key resolves in the mesh store.
        Assert.NotNull(MeshStore.Find(sent.LowerJawMeshKey.Hash));
        var (first, second) = (sent.FeedbackPerTooth[0], sent.FeedbackPerTooth[1]);
        Assert.Equal((36, Config, 1f), (first.MissingToothNo.Fdi, first.AppliedConfig, first.OcclusalAxis.Z));
        // Three indices per triangle, so the stored crown keeps the sent triangle count.
        Assert.Equal(crown.TriangleCount, MeshStore.ReadMesh(first.HandFinishedCrownMeshKey).Triangles.Length / 3);
        // The matrix is sent row by row, so element [0,3] is value 0·4 + 3 = 3, holding the 2 set
        // above.
        Assert.Equal(2f, first.AntagonistMatrix.Values[3]);
        // An untouched (identity) antagonist matrix and missing parts are not sent.
        Assert.Equal((16, null, null, null), (second.MissingToothNo.Fdi, second.AntagonistMatrix, second.OcclusalAxis, second.HandFinishedCrownMeshKey));
    }

    [Fact]
    public void ConfigSetsRoundTrip()
    {
        // Config converts to a set and back, both from the set itself and from its JSON text.
        var set = RemoteCrownGenerationServiceV2.ToCrownConfigSet(Config);
        Assert.Equal(Config, RemoteCrownGenerationServiceV2.ParseConfigSet(set));
        Assert.Equal(Config, RemoteCrownGenerationServiceV2.ParseConfigSet(JsonSerializer.Serialize(set)));

        // A value of another type and JSON null throw ArgumentException. Malformed JSON throws
        // JsonException unless throwOnError is false, in which case null is returned.
        Assert.Throws<ArgumentException>(() => RemoteCrownGenerationServiceV2.ParseConfigSet(42));
        Assert.Throws<ArgumentException>(() => RemoteCrownGenerationServiceV2.ParseConfigSet("null"));
        Assert.Throws<JsonException>(() => RemoteCrownGenerationServiceV2.ParseConfigSet("{"));
        Assert.Null(RemoteCrownGenerationServiceV2.ParseConfigSet("{", throwOnError: false));
    }
}
