/*
 * Runs one patient through the ortho backend's planning steps in order: initial bite, bite files,
 * segmentation with renumbering and removal, restoratives, the fipos plan, feedback that locks the
 * patient, unlock, and reset. Each step reads back what the earlier steps pushed, so the calls
 * must keep this order. The constructor points the settings at the fixture's gRPC address before
 * any service is created.
 */
using DentalData;
using DentalData.Config;
using Grpc.Core;
using Solveren.Rpc.Exoortho.V1;
using Solveren.Rpc.Restoplan;

namespace DentalServices.Tests;

[Collection(BackendCollection.Name)]
public class OrthoServiceTests
{
    public OrthoServiceTests(BackendFixture backend)
    {
        ApplicationSettings.CloudBackendAddress = backend.GrpcAddress;
        WebPortalService.Current.SignIn("tester");
    }

    static RestorativeToothPartMesh Restorative(int fdi, ToothPartMesh mesh)
    {
        // Builds a DigitalFull part on a new tooth with the given number, then wraps the same mesh
        // as a restorative at scale 1.
        var part = new ToothPart(ToothPartType.DigitalFull, mesh.MeshPtr);
        new Tooth(fdi).AddPart(part);
        return new RestorativeToothPartMesh(mesh.MeshPtr, part) { Scale = 1 };
    }

    [Fact]
    public async Task PlansAPatientFromTheInitialBiteToTheFeedback()
    {
        var ortho = new DentalServiceFactory().CreateSolverenOrthoService();
        var initialId = Guid.NewGuid().ToString();
        var iid = await ortho.PushInitialBite(initialId, TestJaws.Jaw(3), TestJaws.Jaw(2), null);
        Assert.Equal(new FindPatientResult(true, iid), await ortho.FindPatient(initialId));
        Assert.False((await ortho.FindPatient("nobody")).Found);

        var bite = await ortho.PullBite(iid, OperationStep.Unspecified, false);
        // TestJaws.Jaw(n) has 16n + 3 vertices, so 35 and 51 are the 2-box and 3-box jaws pushed
        // above.
        Assert.Equal((35, 51), (bite.UpperJaw.VertexCount, bite.LowerJaw.VertexCount));
        await ortho.PushBite(iid, OperationStep.SmilevidInput, new MemoryStream("alf"u8.ToArray()));
        Assert.Equal("alf"u8.ToArray(), ((MemoryStream)(await ortho.PullBite(iid, OperationStep.SmilevidInput, false)).Alf).ToArray());

        var segmented = await ortho.PullSegmentedBite(iid, false, SegmentedBiteToothShape.Default);
        Assert.Equal([11, 12, 21, 22], segmented.Upper.Teeth.Keys.Order());
        // Both renames go in a single call, so 11 can take 12 while 12 moves to 13. After 22 is
        // removed, this leaves 12, 13 and 21.
        await ortho.ChangeToothNumbers(iid, new Dictionary<int, int> { [12] = 13, [11] = 12 }, OperationStep.Segmented);
        await ortho.RemoveTeeth(iid, new HashSet<int> { 22 });
        Assert.Equal([12, 13, 21], (await ortho.PullSegmentedBite(iid, false, SegmentedBiteToothShape.Default)).Upper.Teeth.Keys.Order());

        await ortho.PushRestoratives(iid, [Restorative(16, segmented.Upper.Teeth[21])], [21], FiposEngineProductType.Default, null);
        Assert.Equal([16], (await ortho.PullRestoratives(iid)).Keys);

        var plan = await ortho.PullFipos(iid, false);
        Assert.Equal([12, 13, 21, 31, 32, 33, 41, 42, 43], plan.ToothTransforms.Keys.Order());
        Assert.Equal([16], plan.RestorativeTransforms.Keys);
        // The count fits one distance per pair of neighbouring teeth: the 3 upper teeth give 2 and
        // the 6 lower teeth give 5.
        Assert.Equal(2 + 5, plan.InterdentalDistances.Count);
        Assert.Equal([OperationStep.Segmented, OperationStep.Restoratives, OperationStep.Fipos, OperationStep.SmilevidInput], await ortho.GetCompletedOperationSteps(iid));

        Assert.NotNull((await ortho.PushFeedback(iid, plan.RequestId, [], new RxFormData(), planningFinished: true)).PlanningId);
        // Finishing the planning locks the patient, so edits fail with FailedPrecondition until
        // UnlockPatient is called.
        var locked = await Assert.ThrowsAsync<RpcException>(() => ortho.RemoveTeeth(iid, new HashSet<int> { 21 }));
        Assert.Equal(StatusCode.FailedPrecondition, locked.StatusCode);
        await ortho.UnlockPatient(iid);
        await ortho.RemoveTeeth(iid, new HashSet<int> { 21 });

        await ortho.ResetPatientData(iid, OperationStep.Restoratives);
        // Resetting from Restoratives also removes Fipos and SmilevidInput, leaving only
        // Segmented.
        Assert.Equal([OperationStep.Segmented], await ortho.GetCompletedOperationSteps(iid));
    }
}
