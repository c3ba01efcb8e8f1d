namespace DentalServices;

// The services DentalServiceFactoryBase hands out. Those without a client in this library have no members yet.

/// <summary> Shares bite splints and jaw scans between dentist and lab; no client in this library. </summary>
public interface IBiteSplintService : IDentalService
{
}

/// <summary> Crown design with the backend's own design software; no client in this library. </summary>
public interface ICrownDesignService : IDentalService
{
}

public interface IMidasSegmentationService : IDentalService
{
    Task<MidasSegmentationResult> ExecuteSegmentationAsync(ToothPartMesh inputMesh, bool isUpperJaw, string inputFilename, Solveren.Rpc.Ai.Midassegmentation.V1.MidasQuality outputQuality, bool ignoreCachedResults);

    Task<MidasSegmentationStreamResult> ExecuteSegmentationIntactAsync(ToothPartMesh inputMesh, bool isUpperJaw, string inputFilename, Solveren.Rpc.Ai.Midassegmentation.V1.MidasQuality outputQuality);

    Task<MidasSegmentationWithToothExtractionResult> ExecuteSegmentationExtractingTeethAsync(ToothPartMesh inputMesh, bool isUpperJaw, MidasToothExtractionParameters extractionParameters, string inputFilename, Solveren.Rpc.Ai.Midassegmentation.V1.MidasQuality outputQuality);
}

/// <summary> Finds eyes and mouth in face photos and aligns a smile photo with a retracted one. </summary>
public interface IImageFeatureDetectionService : IDentalService, IDisposable
{
    bool IsDisposed { get; }

    /// <summary> Wraps a bitmap for the Detect calls; the bitmap stays the caller's. </summary>
    DentalData.SmileDesign.IFaceImage CreateFaceImage(System.Drawing.Bitmap bitmap, string fileName, CancellationToken cancellationToken, string requestReasonDescription);

    Task<System.Drawing.Point> DetectLeftEye(DentalData.SmileDesign.IFaceImage faceImage, CancellationToken cancellationToken, string requestReasonDescription);

    Task<System.Drawing.Point> DetectRightEye(DentalData.SmileDesign.IFaceImage faceImage, CancellationToken cancellationToken, string requestReasonDescription);

    /// <summary> The outline of the mouth; empty when none was found. </summary>
    Task<System.Drawing.Point[]> DetectMouth(DentalData.SmileDesign.IFaceImage faceImage, CancellationToken cancellationToken, string requestReasonDescription);

    /// <summary> The transform that lays the retracted image onto the smile image, or null when it cannot be computed. </summary>
    Task<double[]?> ComputeAlignmentMatrix(DentalData.SmileDesign.IFaceImage smileImage, DentalData.SmileDesign.IFaceImage retractedImage, CancellationToken cancellationToken, string requestReasonDescription);
}

public interface IAlignMidasSegmentationService : IDentalService
{
    Task<SegmentJawsResult> SegmentJaws(ToothPartMesh lowerJaw, ToothPartMesh upperJaw, Solveren.Rpc.Ai.Alignmidassegmentation.V1.TeethSearchType teethSearchType, IScanMetadata metadata, Solveren.Rpc.Ai.Alignmidassegmentation.V1.SegmentationOutputMode outputMode, DentalBaseDotNet.AsyncOperationWatchDog watchDog);
}

public interface ICrownGenerationService : IDentalService
{
}

/// <summary> Ortho planning on the backend: a patient's bites, segmentation, restoratives and FIPOS plan. </summary>
public interface ISolverenOrthoService : IDentalService
{
    Task<PatientId> PushInitialBite(string initialId, ToothPartMesh lowerJaw, ToothPartMesh upperJaw, IScanMetadata metadata);
    Task PushBite(PatientId iid, Solveren.Rpc.Restoplan.OperationStep step, Stream alfStream);
    Task<IReadOnlyList<Solveren.Rpc.Restoplan.OperationStep>> GetCompletedOperationSteps(PatientId iid);
    Task<FindPatientResult> FindPatient(string initialId);
    Task<PullBiteResult> PullBite(PatientId iid, Solveren.Rpc.Restoplan.OperationStep step, bool forceRecreate);
    Task<SegmentedJawPair> PullSegmentedBite(PatientId iid, bool forceRecreate, Solveren.Rpc.Restoplan.SegmentedBiteToothShape toothShape);
    Task<IReadOnlyDictionary<int, ToothPartMesh>> PullRestoratives(PatientId iid);
    Task ResetPatientData(PatientId iid, Solveren.Rpc.Restoplan.OperationStep step);
    Task PushRestoratives(PatientId iid, IReadOnlyCollection<RestorativeToothPartMesh> restoratives, IReadOnlyCollection<int> nonMovableTeethFdi, Solveren.Rpc.Exoortho.V1.FiposEngineProductType fiposEngineType, RxFormParameters rxFormParameters);
    Task ChangeToothNumbers(PatientId iid, IReadOnlyDictionary<int, int> toothNumberRemapping, Solveren.Rpc.Restoplan.OperationStep step);
    Task RemoveTeeth(PatientId iid, IReadOnlySet<int> toothNumbers, Solveren.Rpc.Restoplan.OperationStep step = Solveren.Rpc.Restoplan.OperationStep.Segmented);
    Task<FiposResult> PullFipos(PatientId iid, bool forceRecreate);
    Task<PushFeedbackResponse> PushFeedback(PatientId iid, string pullFiposRequestId, IReadOnlyCollection<RestorativeToothPartMesh> restoratives, Solveren.Rpc.Exoortho.V1.RxFormData rxFormData, bool planningFinished);
    Task UnlockPatient(PatientId iid);
}

public interface ISmilePhotoService : IDentalService
{
}

public interface IMultiToothSegmentationService : IDentalService
{
    /// <summary> The position of each requested tooth (FDI numbers) found in the jaw scan; a tooth not found is absent. </summary>
    Task<Dictionary<int, DentalBaseDotNet.Vec3>> PerformAutoDetection(ToothPartMesh jawScan, DentalData.Midas.JawType jawType, HashSet<int> fdiToothNumbers, float? skipPenalty, Solveren.Rpc.Dentalbase.Multitoothsegmentation.V1.SegmentationContext segmentationContext, IProgress<string> progress, CancellationToken cancellationToken, ServiceRequestReason requestReason);
}
