// Part of the cloud-backend stand-in: ortho planning with a plain levelling plan (no planning engine).
using Google.Protobuf.WellKnownTypes;
using Grpc.Core;
using Solveren.Rpc;
using Solveren.Rpc.Ai.Segmentation.Common;
using Solveren.Rpc.Exoortho.V1;
using Solveren.Rpc.Restoplan;

namespace Backend;

/// <summary>
/// The ortho planning service: the shared bite operations of <see cref="PatientStore"/>, and a plain FIPOS plan that
/// levels each jaw's teeth to their mean height (the non-movable teeth stay), with the interdental distances between neighbours. A completed
/// planning (feedback) locks the patient against changes until it is unlocked.
/// </summary>
public class OrthoBackend : SolverenOrthoService.SolverenOrthoServiceBase
{
    /// <summary> Millimetres a tooth may move in one stage of the plan. </summary>
    const float StageStep = 0.25f;

    public override Task<IidMessage> PushInitialBite(PushInitialBiteRequest request, ServerCallContext context) => Task.FromResult(PatientStore.PushInitialBite(request));

    public override async Task<Empty> PushBite(IAsyncStreamReader<PushBiteRequest> requestStream, ServerCallContext context)
    {
        await PatientStore.PushBite(requestStream);
        return new Empty();
    }

    public override Task<Empty> PushBiteChanges(PushBiteChangesRequest request, ServerCallContext context)
    {
        Unlocked(request.Iid);
        PatientStore.PushBiteChanges(request);
        return Task.FromResult(new Empty());
    }

    public override Task PullBite(PullBiteRequest request, IServerStreamWriter<PullBiteResponse> responseStream, ServerCallContext context) => PatientStore.PullBite(request, responseStream);

    public override Task PullSegmentedBite(PullSegmentedBiteRequest request, IServerStreamWriter<PullSegmentedBiteResponse> responseStream, ServerCallContext context) => PatientStore.PullSegmentedBite(request, responseStream);

    public override Task<CompletedOperationStepsResponse> GetCompletedOperationSteps(IidMessage request, ServerCallContext context) => Task.FromResult(PatientStore.GetCompletedOperationSteps(request));

    public override Task<FindPatientResponse> FindPatient(FindPatientRequest request, ServerCallContext context) => Task.FromResult(PatientStore.FindPatient(request));

    public override Task<Empty> PushRestorativeObjects(PushRestorativeObjectsRequest request, ServerCallContext context)
    {
        Unlocked(request.Iid);
        PatientStore.PushRestoratives(request.Iid, request.RestorativeObjects, request.NonMovableTeeth);
        return Task.FromResult(new Empty());
    }

    /// <summary> Drops the step and every later one, with what they produced. </summary>
    public override Task<ResetPatientDataResponse> ResetPatientData(ResetPatientDataRequest request, ServerCallContext context)
    {
        var patient = PatientStore.Get(request.Iid);
        lock (patient)
        {
            patient.CompletedSteps.RemoveWhere(step => step >= request.Step);
            patient.Alfs.Keys.Where(step => step >= request.Step).ToList().ForEach(step => patient.Alfs.Remove(step));
            if (request.Step <= OperationStep.Segmented)
                patient.Segmentation = null;
            if (request.Step <= OperationStep.Restoratives)
            {
                patient.Restoratives.Clear();
                patient.NonMovableTeeth.Clear();
            }
            return Task.FromResult(new ResetPatientDataResponse { CompletedSteps = { patient.CompletedSteps.Select(step => new OperationStepInfo { Step = step }) } });
        }
    }

    public override async Task PullFipos(PullFiposRequest request, IServerStreamWriter<PullFiposResponse> responseStream, ServerCallContext context)
    {
        var patient = PatientStore.Get(request.Iid);
        await responseStream.WriteAsync(new PullFiposResponse { OperationProgress = new OperationProgress { Step = 1, StepInfo = "Planning" } });
        var segmentation = PatientStore.Segment(patient, false);
        List<RestorativeObject> restoratives;
        HashSet<int> nonMovable;
        lock (patient)
            (restoratives, nonMovable) = (patient.Restoratives.ToList(), patient.NonMovableTeeth.ToHashSet());
        var teeth = Measure(segmentation.Upper.Teeth.Concat(segmentation.Lower.Teeth).Select(t => (t.ToothId.Fdi, t.MeshKey)));
        var result = new PullFiposResult { DaliVersion = "stand-in 1", RequestId = Guid.NewGuid().ToString() };
        result.ToothTransforms.AddRange(Level(teeth, teeth, nonMovable));
        result.RestorativeTransforms.AddRange(Level(Measure(restoratives.Select(r => (r.ToothId.Fdi, r.MeshKey))), teeth, nonMovable));
        result.MinStageCount = (int)Math.Ceiling(result.ToothTransforms.Select(t => Math.Abs(t.Transform.Matrix.Values[11])).DefaultIfEmpty(0).Max() / StageStep);
        foreach (var jaw in teeth.GroupBy(t => PatientStore.IsUpper(t.Fdi)))
        {
            var inArchOrder = jaw.OrderBy(t => t.MinX).ToList();
            for (int i = 1; i < inArchOrder.Count; i++)
            {
                float distance = inArchOrder[i].MinX - inArchOrder[i - 1].MaxX;
                result.InterdentalDistances.Add(new InterdentalDistance
                {
                    FirstToothId = new ToothNumber { Fdi = inArchOrder[i - 1].Fdi },
                    SecondToothId = new ToothNumber { Fdi = inArchOrder[i].Fdi },
                    Distance = distance,
                    DistanceType = distance < 0 ? InterdentalDistanceType.Collision : distance < 0.05f ? InterdentalDistanceType.Contact : InterdentalDistanceType.Space
                });
            }
        }
        lock (patient)
            patient.CompletedSteps.Add(OperationStep.Fipos);
        await responseStream.WriteAsync(new PullFiposResponse { Result = result });
    }

    record ToothSize(int Fdi, float MinX, float MaxX, float CenterZ);

    static List<ToothSize> Measure(IEnumerable<(int Fdi, MeshKey Key)> teeth) => teeth.Select(t =>
    {
        var vertices = MeshStore.ReadMesh(t.Key).Vertices;
        var xs = Enumerable.Range(0, vertices.Length / 3).Select(i => vertices[3 * i]).ToList();
        var zs = Enumerable.Range(0, vertices.Length / 3).Select(i => vertices[3 * i + 2]).ToList();
        return new ToothSize(t.Fdi, xs.Min(), xs.Max(), (zs.Min() + zs.Max()) / 2);
    }).ToList();

    /// <summary> A translation of each tooth along z to the mean height of its jaw's segmented teeth; none for a non-movable tooth. </summary>
    static IEnumerable<ToothTransform> Level(List<ToothSize> teeth, List<ToothSize> jawTeeth, HashSet<int> nonMovable) => teeth.Select(tooth =>
    {
        var level = nonMovable.Contains(tooth.Fdi) ? tooth.CenterZ : jawTeeth.Where(t => PatientStore.IsUpper(t.Fdi) == PatientStore.IsUpper(tooth.Fdi)).Select(t => t.CenterZ).DefaultIfEmpty(tooth.CenterZ).Average();
        var matrix = new Solveren.Rpc.Matrix4 { Values = { 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, level - tooth.CenterZ, 0, 0, 0, 1 } };
        return new ToothTransform { ToothId = new ToothNumber { Fdi = tooth.Fdi }, Transform = new Transform { Matrix = matrix } };
    });

    /// <summary> A new planning id; a completed planning locks the patient. </summary>
    public override Task<PushFeedbackResponse> PushFeedback(PushFeedbackRequest request, ServerCallContext context)
    {
        var patient = PatientStore.Get(request.Iid);
        lock (patient)
            patient.Locked |= request.PlanningStatus == PlanningStatus.Complete;
        return Task.FromResult(new PushFeedbackResponse { PlanningId = new PlanningId { Id = Guid.NewGuid().ToString() } });
    }

    public override Task<Empty> UnlockPatient(IidMessage request, ServerCallContext context)
    {
        var patient = PatientStore.Get(request.Iid);
        lock (patient)
            patient.Locked = false;
        return Task.FromResult(new Empty());
    }

    static void Unlocked(Iid iid)
    {
        if (PatientStore.Get(iid).Locked)
            throw new RpcException(new Status(StatusCode.FailedPrecondition, "the patient's planning is completed; unlock it first"));
    }
}
