/*
 * Runs the three segmentation services against the test backend on synthetic box jaws from
 * TestJaws. The tests check tooth numbers, mesh sizes, axes, progress counts and cancellation. The
 * expected figures follow from the mesh layout: each box has 8 vertices and 12 triangles, and
 * every jaw has one stray triangle of 3 vertices.
 */
using System.Text.Json;
using DentalBaseDotNet;
using DentalConfig;
using DentalData.Config;
using DentalData.Midas;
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

    [Fact]
    public async Task MidasSegmentsAJawIntoItsTeeth()
    {
        var service = new DentalServiceFactory().CreateMidasSegmentationService();
        var jaw = TestJaws.Jaw(4);
        // Jaw(4) has 8 boxes, which gives 64 + 3 vertices and 96 + 1 triangles.
        Assert.Equal((67, 97), (jaw.VertexCount, jaw.TriangleCount));

        var segmented = await service.ExecuteSegmentationAsync(jaw, false, "jaw.obj", MidasQuality.Default, false);
        // The segmented mesh keeps all 8 boxes and drops the stray triangle.
        Assert.Equal((64, 96), (segmented.OutputMesh.VertexCount, segmented.OutputMesh.TriangleCount));

        var intact = await service.ExecuteSegmentationIntactAsync(jaw, true, null, MidasQuality.Default);
        // The intact result gives every vertex a label: the 3 stray vertices get 0, and each
        // tooth's 8 vertices get its number.
        var labels = JsonDocument.Parse(intact.OutputData).RootElement.GetProperty("labels").EnumerateArray().Select(l => l.GetInt32()).ToList();
        Assert.Equal([(0, 3), (11, 8), (12, 8), (13, 8), (14, 8), (21, 8), (22, 8), (23, 8), (24, 8)],
            labels.GroupBy(l => l).Select(g => (g.Key, g.Count())).Order());

        // With false as the second argument, the same boxes that got upper numbers with true above
        // come back as lower-jaw numbers 31 to 44.
        var extracted = await service.ExecuteSegmentationExtractingTeethAsync(jaw, false, null, null, MidasQuality.Default);
        Assert.Equal([31, 32, 33, 34, 41, 42, 43, 44], extracted.ToothMeshes.Keys.Order());
        Assert.All(extracted.ToothMeshes.Values, tooth => Assert.Equal((8, 12), (tooth.VertexCount, tooth.TriangleCount)));
    }

    [Fact]
    public async Task AlignMidasSegmentsBothJaws()
    {
        var watchDog = new AsyncOperationWatchDog();
        var result = await new DentalServiceFactory().CreateAlignMidasSegmentationService()
            .SegmentJaws(TestJaws.Jaw(4), TestJaws.Jaw(3), TeethSearchType.Default, null, SegmentationOutputMode.Meshes, watchDog);

        var (upper, lower) = (result.SegmentedJaws.Upper, result.SegmentedJaws.Lower);
        // The upper teeth come from Jaw(3), the second jaw passed, with 3 per side; the lower
        // teeth come from Jaw(4).
        Assert.Equal([11, 12, 13, 21, 22, 23], upper.Teeth.Keys.Order());
        Assert.Equal([31, 32, 33, 34, 41, 42, 43, 44], lower.Teeth.Keys.Order());
        Assert.Equal((51, 67), (upper.JawScan.VertexCount, lower.JawScan.VertexCount));
        Assert.Equal(new ToothAxes(new Vec3(0, 0, -1), new Vec3(1, 0, 0)), upper.ToothAxes[11]);
        Assert.Equal(new Vec3(0, 0, 1), lower.ToothAxes[33].Occlusal);
        Assert.Contains("\"fdi\":44", result.SegmentationJson);
        // The watch dog recorded two main steps and one sub-step.
        Assert.Equal((2, 1), (watchDog.MainStepsDone, watchDog.SubStepsDone));
    }

    [Fact]
    public async Task AutoDetectionFindsTheRequestedTeeth()
    {
        var service = new DentalServiceFactory().CreateMultiToothSegmentationService();
        var jaw = TestJaws.Jaw(5);
        var reason = new ServiceRequestReason("auto-detection");

        // Only 31 and 43 are found. 21 is an upper number, and 46 would be a sixth box on the
        // right, but Jaw(5) has only five a side.
        var found = await service.PerformAutoDetection(jaw, JawType.Lower, [31, 43, 46, 21], CancellationToken.None, null, reason);
        Assert.Equal([31, 43], found.Keys.Order());
        // Tooth 43 is the third box on the patient's right: Centre(-1, 3) is about (-17.04, 18.29,
        // 3).
        Assert.True(found[43].distanceTo(TestJaws.Centre(-1, 3)) < 1e-4);
        Assert.Contains(ErrorReporting.SessionEvents, e => e.Contains("PerformAutoDetection(JawType=Lower") && e.Contains(reason.GuidString));

        // A token that is already cancelled ends the call with OperationCanceledException.
        await Assert.ThrowsAnyAsync<OperationCanceledException>(() => service.PerformAutoDetection(jaw, JawType.Lower, [31], new CancellationToken(true), null, reason));
    }
}
