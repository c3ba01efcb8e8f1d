using System.Text.Json;
using DentalBaseDotNet;
using DentalConfig;
using DentalData.Config;
using DentalData.Midas;
using Exocad.WebPortalClient;
using Solveren.Rpc.Ai.Alignmidassegmentation.V1;
using Solveren.Rpc.Ai.Midassegmentation.V1;

namespace DentalServices.Tests;

[Collection(BackendCollection.Name)]
public class SegmentationTests
{
    public SegmentationTests(BackendFixture backend)
    {
        ApplicationSettings.CloudBackendAddress = backend.GrpcAddress;
        WebPortalService.Current.SignIn("tester");
    }

    /// <summary> Centre of the k-th box (from the midline) on the patient's right (side -1) or left (side 1) of the arch. </summary>
    static Vec3 Centre(int side, int k) => new(side * 25 * Math.Sin(0.3 * k - 0.15), 25 * Math.Cos(0.3 * k - 0.15), 3);

    /// <summary> A jaw of separate 4 x 4 x 6 boxes along an arch, n per side, and a stray triangle: 8n + 3 vertices. </summary>
    static ToothPartMesh Jaw(int n)
    {
        var file = Path.Combine(Directory.CreateTempSubdirectory().FullName, "jaw.obj");
        using (var writer = new StreamWriter(file))
        {
            int box = 0;
            foreach (var side in new[] { -1, 1 })
                for (int k = 1; k <= n; k++, box++)
                {
                    var c = Centre(side, k);
                    for (int corner = 0; corner < 8; corner++)
                        writer.WriteLine(FormattableString.Invariant($"v {c.x + ((corner & 1) * 4 - 2)} {c.y + ((corner & 2) * 2 - 2)} {(corner & 4) * 1.5}"));
                    foreach (var face in new[] { "1 3 4 2", "5 6 8 7", "1 2 6 5", "3 7 8 4", "1 5 7 3", "2 4 8 6" })
                        writer.WriteLine("f " + string.Join(" ", face.Split(' ').Select(v => int.Parse(v) + 8 * box)));
                }
            writer.WriteLine("v 0 0 0\nv 1 0 0\nv 0 1 0");
            writer.WriteLine($"f {8 * box + 1} {8 * box + 2} {8 * box + 3}");
        }
        return new ToothPartMesh(file, null);
    }

    [Fact]
    public async Task MidasSegmentsAJawIntoItsTeeth()
    {
        var service = new DentalServiceFactory().CreateMidasSegmentationService();
        var jaw = Jaw(4);
        Assert.Equal((67, 97), (jaw.VertexCount, jaw.TriangleCount));

        var segmented = await service.ExecuteSegmentationAsync(jaw, false, "jaw.obj", MidasQuality.Default, false);
        Assert.Equal((64, 96), (segmented.OutputMesh.VertexCount, segmented.OutputMesh.TriangleCount));

        var intact = await service.ExecuteSegmentationIntactAsync(jaw, true, null, MidasQuality.Default);
        var labels = JsonDocument.Parse(intact.OutputData).RootElement.GetProperty("labels").EnumerateArray().Select(l => l.GetInt32()).ToList();
        Assert.Equal([(0, 3), (11, 8), (12, 8), (13, 8), (14, 8), (21, 8), (22, 8), (23, 8), (24, 8)],
            labels.GroupBy(l => l).Select(g => (g.Key, g.Count())).Order());

        var extracted = await service.ExecuteSegmentationExtractingTeethAsync(jaw, false, null, null, MidasQuality.Default);
        Assert.Equal([31, 32, 33, 34, 41, 42, 43, 44], extracted.ToothMeshes.Keys.Order());
        Assert.All(extracted.ToothMeshes.Values, tooth => Assert.Equal((8, 12), (tooth.VertexCount, tooth.TriangleCount)));
    }

    [Fact]
    public async Task AlignMidasSegmentsBothJaws()
    {
        var watchDog = new AsyncOperationWatchDog();
        var result = await new DentalServiceFactory().CreateAlignMidasSegmentationService()
            .SegmentJaws(Jaw(4), Jaw(3), TeethSearchType.Default, null, SegmentationOutputMode.Meshes, watchDog);

        var (upper, lower) = (result.SegmentedJaws.Upper, result.SegmentedJaws.Lower);
        Assert.Equal([11, 12, 13, 21, 22, 23], upper.Teeth.Keys.Order());
        Assert.Equal([31, 32, 33, 34, 41, 42, 43, 44], lower.Teeth.Keys.Order());
        Assert.Equal((51, 67), (upper.JawScan.VertexCount, lower.JawScan.VertexCount));
        Assert.Equal(new ToothAxes(new Vec3(0, 0, -1), new Vec3(1, 0, 0)), upper.ToothAxes[11]);
        Assert.Equal(new Vec3(0, 0, 1), lower.ToothAxes[33].Occlusal);
        Assert.Contains("\"fdi\":44", result.SegmentationJson);
        Assert.Equal((2, 1), (watchDog.MainStepsDone, watchDog.SubStepsDone));
    }

    [Fact]
    public async Task AutoDetectionFindsTheRequestedTeeth()
    {
        var service = new DentalServiceFactory().CreateMultiToothSegmentationService();
        var jaw = Jaw(5);
        var reason = new ServiceRequestReason("auto-detection");

        var found = await service.PerformAutoDetection(jaw, JawType.Lower, [31, 43, 46, 21], CancellationToken.None, null, reason);
        Assert.Equal([31, 43], found.Keys.Order());
        Assert.True(found[43].distanceTo(Centre(-1, 3)) < 1e-4);
        Assert.Contains(ErrorReporting.SessionEvents, e => e.Contains("PerformAutoDetection(JawType=Lower") && e.Contains(reason.GuidString));

        await Assert.ThrowsAnyAsync<OperationCanceledException>(() => service.PerformAutoDetection(jaw, JawType.Lower, [31], new CancellationToken(true), null, reason));
    }
}
