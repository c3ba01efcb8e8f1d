/*
 * Drives the shared SmileVid generator against the test backend. The tests cover segmentation of a
 * configured jaw, upload of restoratives with handling of tooth-number mismatches, renumbering and
 * removal of teeth, and video upload and generation. Each test first calls Configure, which gives
 * the generator a new jaw, scene and patient id. Segmentation has to run before any upload or
 * renumbering. Dialog choices come from queued answers. Dialog and notification results are read
 * back from their Shown lists, and the backend state comes from GetCaseStatus.
 */
using DentalBaseDotNet;
using DentalData;
using DentalData.Config;
using DentalGUIHelper;
using DentalServices.Application;
using DentalServices.Data;
using Solveren.Rpc.Restoplan;
using Solveren.Rpc.Smilevid.V1;

namespace DentalServices.Tests;

[Collection(BackendCollection.Name)]
public class SmileVidTests
{
    static readonly ServiceRequestReason Reason = new("test");
    static SmileVidGenerator Generator => SmileVidGenerator.Instance;

    public SmileVidTests(BackendFixture backend)
    {
        ApplicationSettings.CloudBackendAddress = backend.GrpcAddress;
        WebPortalService.Current.SignIn("tester");
    }

    static ToothPart Part(ToothPartType type, ToothPartMesh mesh) => new(type, mesh.MeshPtr);

    /// <summary>
    /// Lower teeth sit 10 below the upper ones, which matches the lift applied to the lower scan.
    /// </summary>
    static Vec3 Lower(Vec3 v) => v + new Vec3(0, 0, -10);

    /// <summary>
    /// A jaw whose tooth 11 carries the upper scan (2 boxes a side) and tooth 31 the lower scan (1 box a side, placed
    /// 10 mm lower); each of <paramref name="cadTeeth"/> gets a SegmentedAutomatic box in the given slot. Configured
    /// under a new patient id.
    /// </summary>
    static (Jaw Jaw, string PatientId) Configure(params (int Fdi, int Side, int K)[] cadTeeth)
    {
        var jaw = new Jaw();
        foreach (var (fdi, side, k) in cadTeeth)
        {
            var tooth = new Tooth(fdi);
            // Upper numbers (below 30) go at the arch position, and lower numbers go 10 below it;
            // each box spans 3 above and 3 below its centre in z.
            tooth.AddPart(Part(ToothPartType.SegmentedAutomatic, TestJaws.Box(fdi < 30 ? TestJaws.Centre(side, k) : Lower(TestJaws.Centre(side, k)))));
            jaw.AddTooth(tooth);
        }
        var lowerScan = Part(ToothPartType.Jaw, TestJaws.Jaw(1));
        var lift = Matrix4.Identity;
        // Row 2, column 3 holds the z translation, which moves the lower scan down by 10 to match
        // Lower.
        lift[2, 3] = -10;
        lowerScan.Transformation = lift;
        foreach (var (fdi, scan) in new[] { (11, Part(ToothPartType.Jaw, TestJaws.Jaw(2))), (31, lowerScan) })
        {
            // If Configure was given a CAD tooth 11 or 31, the scan joins that tooth, so no number
            // appears twice.
            if (jaw.Teeth.All(t => t.ToothNumber != fdi))
                jaw.AddTooth(new Tooth(fdi));
            jaw.Teeth.Single(t => t.ToothNumber == fdi).AddPart(scan);
        }
        var patientId = Guid.NewGuid().ToString();
        // A new patient id keeps each test's backend case separate, even though the generator
        // instance is shared.
        Generator.Configure(jaw, new Scene(), patientId);
        return (jaw, patientId);
    }

    static Tooth ToothOf(Jaw jaw, int fdi) => jaw.Teeth.Single(t => t.ToothNumber == fdi);

    static Task<bool> Upload(Jaw jaw, SmileVidRestorativesUploadData data)
        => Generator.UploadSmileVid(jaw, data, null, new AsyncOperationWatchDog(), null, CancellationToken.None, Reason);

    static Task<CaseStatus> CaseStatusOf(string patientId) => DentalService.Invoke(factory => factory.CreateSmileVidService(),
        service => service.GetCaseStatus(PatientId.Create(patientId)), OperationIds.SmileVidGetCaseStatus.Value, Reason, CancellationToken.None);

    [Fact]
    public async Task SegmentationAddsTheSegmentedTeethToTheJaw()
    {
        var (jaw, _) = Configure();

        // With no CAD teeth, the jaw gets its teeth from the segmentation alone: 2 boxes a side
        // above and 1 below give 11, 12, 21, 22, 31 and 41.
        Assert.Equal(SmileVidGenerator.State.SegmentationDone, await Generator.StartSegmentationAsync(new AsyncOperationWatchDog(), null, CancellationToken.None, Reason));

        Assert.Equal([11, 12, 21, 22, 31, 41], jaw.Teeth.Select(t => t.ToothNumber).Order());
        Assert.Equal([11, 12, 21, 22, 31, 41], Generator.GetSegmentedToothNumbersFromLastRunFdi());
        var tooth41 = ToothOf(jaw, 41)[ToothPartType.TeethOrganized_SmileVidInitialScan];
        // Tooth 41 is the first box on the right, lowered: x = -25 sin 0.15, about -3.74, compared
        // to 3 decimal places.
        Assert.Equal(Lower(TestJaws.Centre(-1, 1)).x, tooth41.GetCenter().x, 3);
        Assert.Equal(new Vec3(0, 0, 1), tooth41.AxisOcclusal);
        Assert.Contains(ToothOf(jaw, 41).Parts, p => p.PartType == ToothPartType.Jaw_SmileVidInitialScan);
    }

    [Fact]
    public async Task UploadSmileVidSolvesAToothNumberMismatchAndPushesTheRestoratives()
    {
        // The jaw skips 22 on the upper left (the segmentation's 22 is the jaw's 23); 24 has no segmented tooth.
        var (jaw, patientId) = Configure((11, -1, 1), (12, -1, 2), (21, 1, 1), (23, 1, 2), (24, 1, 3), (31, 1, 1), (41, -1, 1));
        // The restorative is tooth 23's own box, which sits where the segmentation puts its 22.
        var restorative = ToothOf(jaw, 23)[ToothPartType.SegmentedAutomatic];
        var gingiva = Part(ToothPartType.Gingiva, TestJaws.Plane(0));
        var segmented = new TaskCompletionSource<SmileVidGenerator.CallbackState>();
        // This is the callback form of segmentation; the completion source turns the final
        // callback state into something the test can await.
        Generator.BeginSegmentation((_, state) => segmented.SetResult(state), new AsyncOperationWatchDog(), null, CancellationToken.None, Reason);
        Assert.Equal(SmileVidGenerator.CallbackState.Success, await segmented.Task);

        // No answer is queued here, unlike in the next test. The upper boxes span z 0 to 6, so the
        // gingiva plane at z 0 meets them.
        Assert.True(await Upload(jaw, new SmileVidRestorativesUploadData { UpperGingiva = gingiva, Restoratives = { restorative } }));

        Assert.Equal(SmileVidGenerator.State.SmileVidDone, Generator.CurrentState);
        // The mismatch dialog offered three options.
        Assert.Equal(3, MultiMessageBox.Shown.Last().Options.Count);
        var renumbered = ToothOf(jaw, 23).Parts.Last(p => p.PartType == ToothPartType.TeethOrganized_SmileVidInitialScan);
        // The segmented scan that was 22 now belongs to 23, because its centre x matches the
        // second box on the left.
        Assert.Equal(TestJaws.Centre(1, 2).x, renumbered.GetCenter().x, 3);
        Assert.Contains(OperationStep.Restoratives, (await CaseStatusOf(patientId)).CompletedOperationSteps);
        // Uploading the same data a second time also succeeds.
        Assert.True(await Upload(jaw, new SmileVidRestorativesUploadData { UpperGingiva = gingiva, Restoratives = { restorative } }));
    }

    [Fact]
    public async Task UploadSmileVidStopsOnACancelledMismatchOrALineAroundToothOffTheGingiva()
    {
        // Here 11 and 12 sit in each other's positions, and the queued answer 2 makes the mismatch
        // dialog abort the upload.
        var (jaw, patientId) = Configure((12, -1, 1), (11, -1, 2), (21, 1, 1), (22, 1, 2), (23, 1, 3), (31, 1, 1), (41, -1, 1));
        MultiMessageBox.Answers.Enqueue(2);
        Assert.False(await Upload(jaw, new SmileVidRestorativesUploadData()));
        Assert.Equal(SmileVidGenerator.State.SmileVidAborted, Generator.CurrentState);

        (jaw, patientId) = Configure((11, -1, 1), (12, -1, 2), (21, 1, 1), (22, 1, 2), (31, 1, 1), (41, -1, 1));
        // This restorative is the lowered first box on the left and spans z -10 to -4. The gingiva
        // plane at z 0 lies above it, so the line around the tooth misses it.
        var restorative = Part(ToothPartType.DigitalFull, TestJaws.Box(Lower(TestJaws.Centre(1, 1))));
        ToothOf(jaw, 31).AddPart(restorative);
        Assert.False(await Upload(jaw, new SmileVidRestorativesUploadData { LowerGingiva = Part(ToothPartType.Gingiva, TestJaws.Plane(0)), Restoratives = { restorative } }));
        Assert.Equal(SmileVidGenerator.State.SmileVidFailed, Generator.CurrentState);
        Assert.Contains(SolverenNotification.Shown, n => n.Title == "DentalServices.SmileVidModel.Notification.LatNotAroundTooth.Title");
        // The failed upload left no Restoratives step on the backend case.
        Assert.DoesNotContain(OperationStep.Restoratives, (await CaseStatusOf(patientId)).CompletedOperationSteps);
    }

    [Fact]
    public async Task ChangesAndRemovesToothNumbersButRefusesAClash()
    {
        Configure();
        await Generator.StartSegmentationAsync(new AsyncOperationWatchDog(), null, CancellationToken.None, Reason);
        // Builds a rename from one FDI number to another.
        static SwitchToothNumberInstruction Switch(int from, int to) => new() { SourceToothNumberFdi = from, DestinationToothNumberFdi = to };

        // Renaming two teeth to 13 is a duplicate, so validation fails.
        Assert.False(Generator.ValidateDuplicateAssignment([Switch(11, 13), Switch(12, 13)]));
        // Renaming 22 to 23 and 12 to 13 clashes with no existing tooth.
        Assert.Equal(OrthoErrorCode.Ok, await Generator.ChangeToothNumbersAsync([Switch(22, 23), Switch(12, 13)], null, CancellationToken.None, Reason));
        await Generator.RemoveTeeth(new HashSet<SwitchToothNumberInstruction> { new() { SourceToothNumberFdi = 41, IsMarkedForDeletion = true } }, null, CancellationToken.None, Reason);

        // After 12 and 22 are renamed and 41 is deleted, five numbers remain.
        Assert.Equal([11, 13, 21, 23, 31], Generator.GetSegmentedToothNumbersFromLastRunFdi());
        // 48 is not among the segmented teeth, so this rename throws.
        await Assert.ThrowsAsync<OrthoErrorCodeException>(() => Generator.ChangeToothNumbersAsync([Switch(48, 47)], null, CancellationToken.None, Reason));
    }

    [Fact]
    public async Task UploadsAndGeneratesAVideo()
    {
        var (_, patientId) = Configure();
        await Generator.StartSegmentationAsync(new AsyncOperationWatchDog(), null, CancellationToken.None, Reason);
        var video = "not really a video"u8.ToArray();

        // The bytes only need to round-trip: the URL from the generate step must return them
        // unchanged.
        var (uploaded, videoId) = await Generator.UploadVideoAsync(patientId, "mp4", new MemoryStream(video), null, Reason, CancellationToken.None);
        var (generated, url) = await Generator.GenerateVideoAsync(new GenerateVideoRequest.Types.PipelineParameters(), videoId, "en", 10, new PlanningId { Id = "plan" }, Reason, CancellationToken.None);

        Assert.True(uploaded && generated);
        Assert.Equal(video, await AuthenticationUtils.HttpClient.GetByteArrayAsync(url));
        var status = await CaseStatusOf(patientId);
        Assert.Equal((videoId, true), (status.LatestRawVideoId, status.HasSimulationVideo));
        // An upload in wmv format is refused.
        Assert.False((await Generator.UploadVideoAsync(patientId, "wmv", new MemoryStream(video), null, Reason, CancellationToken.None)).Success);

        var validation = await DentalService.Invoke(factory => factory.CreateSmileVidService(),
            service => service.ValidateVideo(new VideoProperties(1920, 1080, video.Length, "mp4", 12, "h264", 10, null)), OperationIds.SmileVidValidateVideo.Value, Reason, CancellationToken.None);
        Assert.False(validation.IsValid);
        Assert.Equal(new PropertyError("fps", new PropertyValueRange.Integer(24, 60)), validation.Errors.Single());
    }
}
