// Part of the cloud-backend stand-in: the in-memory patients and bite operations of ortho and SmileVid.
using System.Collections.Concurrent;
using Google.Protobuf;
using Grpc.Core;
using Solveren.Rpc;
using Solveren.Rpc.Ai.Segmentation.Common;
using Solveren.Rpc.Restoplan;

namespace Backend;

/// <summary>
/// The patients of the ortho and SmileVid services, in memory, with the bite operations both protocols share:
/// initial bite (jaw mesh keys), pushed bites (ALF files per step), segmentation (by <see cref="Segmentation"/>),
/// renumbering and removal of teeth, restoratives with the non-movable teeth and the completed steps.
/// </summary>
public static class PatientStore
{
    public sealed class Patient
    {
        public string Iid { get; init; }
        public string InitialId { get; init; }
        public MeshKey UpperJaw { get; set; }
        public MeshKey LowerJaw { get; set; }
        public Dictionary<OperationStep, byte[]> Alfs { get; } = new();
        public SortedSet<OperationStep> CompletedSteps { get; } = new();
        public SegmentedJawPair Segmentation { get; set; }
        public List<RestorativeObject> Restoratives { get; } = new();
        public HashSet<int> NonMovableTeeth { get; } = new();
        public bool Locked { get; set; }
    }

    const int ChunkSize = 64 * 1024;
    static readonly ConcurrentDictionary<string, Patient> Patients = new();

    /// <summary> The patient with the backend id; NotFound for an unknown one. </summary>
    public static Patient Get(Iid iid)
        => iid != null && Patients.TryGetValue(iid.Id, out var patient) ? patient : throw new RpcException(new Status(StatusCode.NotFound, $"no patient \"{iid?.Id}\""));

    static Patient FindByInitialId(string initialId) => Patients.Values.FirstOrDefault(p => p.InitialId == initialId);

    /// <summary> Keeps both jaws (which must be in the mesh store) for the patient with the initial id, a new one if need be. </summary>
    public static IidMessage PushInitialBite(PushInitialBiteRequest request)
    {
        MeshStore.Get(request.LowerJawMeshKey);
        MeshStore.Get(request.UpperJawMeshKey);
        var patient = FindByInitialId(request.PatientId.Id) ?? Patients.GetOrAdd(Guid.NewGuid().ToString("N"), iid => new Patient { Iid = iid, InitialId = request.PatientId.Id });
        lock (patient)
        {
            patient.LowerJaw = request.LowerJawMeshKey;
            patient.UpperJaw = request.UpperJawMeshKey;
            patient.Segmentation = null;
        }
        return new IidMessage { Iid = new Iid { Id = patient.Iid } };
    }

    public static async Task PushBite(IAsyncStreamReader<PushBiteRequest> requests)
    {
        Patient patient = null;
        var step = OperationStep.Unspecified;
        using var alf = new MemoryStream();
        await foreach (var part in requests.ReadAllAsync())
        {
            if (patient == null)
            {
                patient = Get(part.Iid);
                step = part.Step;
            }
            part.AlfPart.WriteTo(alf);
        }
        if (patient == null)
            throw new RpcException(new Status(StatusCode.InvalidArgument, "no bite was sent"));
        lock (patient)
        {
            patient.Alfs[step] = alf.ToArray();
            patient.CompletedSteps.Add(step);
        }
    }

    public static FindPatientResponse FindPatient(FindPatientRequest request)
        => FindByInitialId(request.PatientId.Id) is { } patient
            ? new FindPatientResponse { Found = true, Iid = new Iid { Id = patient.Iid } }
            : new FindPatientResponse { Found = false, Iid = new Iid() };

    public static CompletedOperationStepsResponse GetCompletedOperationSteps(IidMessage request)
    {
        var patient = Get(request.Iid);
        lock (patient)
            return new CompletedOperationStepsResponse { Steps = { patient.CompletedSteps.Select(step => new OperationStepInfo { Step = step }) } };
    }

    /// <summary> The pushed ALF file of the step, in parts, or else both jaws of the initial bite. </summary>
    public static async Task PullBite(PullBiteRequest request, IServerStreamWriter<PullBiteResponse> responses)
    {
        var patient = Get(request.Iid);
        await responses.WriteAsync(new PullBiteResponse { OperationProgress = new OperationProgress { Step = 1, StepInfo = "Preparing bite" } });
        byte[] alf;
        PullBiteResult jaws;
        lock (patient)
        {
            patient.Alfs.TryGetValue(request.Step, out alf);
            jaws = new PullBiteResult { LowerJawMeshKey = patient.LowerJaw, UpperJawMeshKey = patient.UpperJaw };
        }
        if (alf == null)
        {
            await responses.WriteAsync(new PullBiteResponse { Result = jaws });
            return;
        }
        for (int offset = 0; offset == 0 || offset < alf.Length; offset += ChunkSize)
            await responses.WriteAsync(new PullBiteResponse { Result = new PullBiteResult { AlfPart = ByteString.CopyFrom(alf, offset, Math.Min(ChunkSize, alf.Length - offset)) } });
    }

    /// <summary>
    /// The segmented bite (segmented when first asked for or when forced), or for the step Restoratives the pushed
    /// restoratives, each in the jaw of its quadrant.
    /// </summary>
    public static async Task PullSegmentedBite(PullSegmentedBiteRequest request, IServerStreamWriter<PullSegmentedBiteResponse> responses)
    {
        var patient = Get(request.Iid);
        await responses.WriteAsync(new PullSegmentedBiteResponse { OperationProgress = new OperationProgress { Step = 1, StepInfo = "Segmenting bite" } });
        SegmentedJawPair result;
        if (request.Step == OperationStep.Restoratives)
        {
            lock (patient)
                result = JawPair(patient.Restoratives.Select(r => new ToothMesh { ToothId = r.ToothId, MeshKey = r.MeshKey, AxisOcclusal = r.Axes?.Occlusal, AxisMesial = r.Axes?.Mesial }));
        }
        else
            result = Segment(patient, request.CreationControl == CreationControl.Force);
        await responses.WriteAsync(new PullSegmentedBiteResponse { Result = new PullSegmentedBiteResult { SegmentationOutputMeshes = result } });
    }

    /// <summary> The patient's segmented bite: its jaws split into teeth by the segmentation rule the first time (or when forced). </summary>
    public static SegmentedJawPair Segment(Patient patient, bool force)
    {
        lock (patient)
        {
            if (patient.Segmentation == null || force)
            {
                if (patient.UpperJaw == null || patient.LowerJaw == null)
                    throw new RpcException(new Status(StatusCode.FailedPrecondition, "no initial bite was pushed"));
                var teeth = Backend.Segmentation.SplitJaw(MeshStore.ReadMesh(patient.UpperJaw), upper: true)
                    .Concat(Backend.Segmentation.SplitJaw(MeshStore.ReadMesh(patient.LowerJaw), upper: false))
                    .Select(SegmentationBackend.ToothMesh);
                patient.Segmentation = JawPair(teeth);
                patient.Segmentation.Upper.JawScanMeshKey = patient.UpperJaw;
                patient.Segmentation.Lower.JawScanMeshKey = patient.LowerJaw;
                patient.CompletedSteps.Add(OperationStep.Segmented);
            }
            return patient.Segmentation.Clone();
        }
    }

    static SegmentedJawPair JawPair(IEnumerable<ToothMesh> teeth)
    {
        var pair = new SegmentedJawPair { Upper = new SegmentedJaw(), Lower = new SegmentedJaw() };
        foreach (var tooth in teeth)
            (IsUpper(tooth.ToothId.Fdi) ? pair.Upper : pair.Lower).Teeth.Add(tooth);
        return pair;
    }

    public static bool IsUpper(int fdi) => fdi / 10 is 1 or 2 or 5 or 6;

    /// <summary> Renumbers (all at once) and removes teeth of the segmented bite; a number it does not hold is NotFound. </summary>
    public static void PushBiteChanges(PushBiteChangesRequest request)
    {
        var patient = Get(request.Iid);
        lock (patient)
        {
            var teeth = patient.Segmentation?.Upper.Teeth.Concat(patient.Segmentation.Lower.Teeth).ToList()
                ?? throw new RpcException(new Status(StatusCode.FailedPrecondition, "the bite is not segmented"));
            ToothMesh Find(ToothNumber number) => teeth.FirstOrDefault(t => t.ToothId.Fdi == number.Fdi)
                ?? throw new RpcException(new Status(StatusCode.NotFound, $"no tooth {number.Fdi} in the bite"));
            var renamed = (request.ToothNumberRemapping?.Mapping ?? []).Select(m => (Tooth: Find(m.OldToothNumber), m.NewToothNumber)).ToList();
            var removed = (request.ToothNumberDeletion?.ToothNumbers ?? []).Select(Find).ToList();
            foreach (var (tooth, number) in renamed)
                tooth.ToothId = number.Clone();
            teeth.RemoveAll(removed.Contains);
            var jawScans = (patient.Segmentation.Upper.JawScanMeshKey, patient.Segmentation.Lower.JawScanMeshKey);
            patient.Segmentation = JawPair(teeth);
            (patient.Segmentation.Upper.JawScanMeshKey, patient.Segmentation.Lower.JawScanMeshKey) = jawScans;
        }
    }

    /// <summary> Keeps the restoratives (their meshes must be in the mesh store) and the non-movable teeth, and completes the step Restoratives. </summary>
    public static void PushRestoratives(Iid iid, IEnumerable<RestorativeObject> restoratives, IEnumerable<ToothNumber> nonMovableTeeth)
    {
        var patient = Get(iid);
        var list = restoratives.ToList();
        list.ForEach(r => MeshStore.Get(r.MeshKey));
        lock (patient)
        {
            patient.Restoratives.Clear();
            patient.Restoratives.AddRange(list);
            patient.NonMovableTeeth.Clear();
            patient.NonMovableTeeth.UnionWith(nonMovableTeeth.Select(tooth => tooth.Fdi));
            patient.CompletedSteps.Add(OperationStep.Restoratives);
        }
    }
}
