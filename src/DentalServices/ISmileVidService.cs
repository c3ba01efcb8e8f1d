using Google.Protobuf;

using Solveren.Rpc.Restoplan;
using Solveren.Rpc.Smilevid.V1;

namespace DentalServices;

/// <summary>
/// Apart from FindPatient, which looks a patient up by the initial id string, every call is keyed
/// by the PatientId that PushInitialBite returns. Bites are stored per OperationStep, so a pull
/// only sees what was pushed under the same step. The per-call defaults differ: GenerateVideo uses
/// SmilevidInput, PushRestoratives uses Fipos, and ChangeToothNumbers and RemoveTeeth use
/// Segmented. Pass the step explicitly when working on any other bite.
/// </summary>
public interface ISmileVidService : IDentalService
{
	/// <summary>
	/// Push initial bite on SmileVid Server and create a patient for it
	/// </summary>
	/// <param name="initialId">
	/// The initial id for this patient
	/// </param>
	/// <param name="lowerJaw">
	/// The lower jaw mesh
	/// </param>
	/// <param name="upperJaw">
	/// The upper jaw mesh
	/// </param>
	/// <param name="metadata">
	/// Scan metadata
	/// </param>
	/// <returns>
	/// The PatientId guid for the patient on this server
	/// </returns>
	Task<PatientId> PushInitialBite(string initialId, ToothPartMesh lowerJaw, ToothPartMesh upperJaw, IScanMetadata metadata);

    /// <summary>
    /// Push a bite on SmileVid Server
    /// </summary>
    /// <param name="iid">
    /// The PatientId of the patient to push the bite for
    /// </param>
    /// <param name="step">
    /// The operation step the bite depicts
    /// </param>
    /// <param name="alfStream">
    /// The .ALF data as a stream
    /// </param>
    /// <returns>
    /// Task that completes when the operation has completed
    /// </returns>
    Task PushBite(PatientId iid, OperationStep step, Stream alfStream);

    /// <summary>
    /// Finds patient to customer error with initialId.
    /// </summary>
    /// <param name="initialId">
    /// The initial patientId to check if exists in the cloud.
    /// </param>
    /// <returns>
    /// The Task that returns the FIND patient result. It will tell you if the patient exists.
    /// </returns>
    Task<FindPatientResult> FindPatient(string initialId);

    /// <summary>
    /// Gets the completed operation steps on the server.
    /// </summary>
    /// <param name="iid">
    /// The initial id of the patient in the cloud
    /// </param>
    /// <returns>
    /// The Task that returns the completed operations.
    /// </returns>
    Task<IReadOnlyList<OperationStep>> GetCompletedOperationSteps(PatientId iid);

    /// <summary>
    /// Pulls the last pushed bite for a given PatientId.
    /// </summary>
    /// <param name="iid">
    /// The initial id of the patient.
    /// </param>
    /// <param name="step">
    /// The requested operation step the bite depicts 
    /// </param>
    /// <param name="forceRecreate">
    /// Whether or not to verify (with expensive checks) if a cache entry from an identical request already exists. 
    /// If so, reuse cache entry, if not return new cache entry
    /// </param>
    /// <returns>
    /// The .alf file as a stream in the PullBiteResult if the operation has a result.
    /// </returns>
    Task<PullBiteResult> PullBite(PatientId iid, OperationStep step, bool forceRecreate);

    /// <summary>
    /// Pulls the input jaw pair after running segmentation in the cloud.
    /// </summary>
    /// <param name="iid">
    /// The initial id of the patient.
    /// </param>
    /// <param name="forceRecreate">
    /// Whether or not to verify (with expensive checks) if a cache entry from an identical segmentation already exists. 
    /// If so, reuse cache entry, if not run segmentation again
    /// </param>
    /// <param name="toothShape">
    /// The shape / region of teeth to use during segmentation
    /// </param>
    /// <returns>
    /// The ModelResult containing the upper and lower input jaws if the operation has a result.
    /// Otherwise the ModelResult is null.
    /// </returns>
    Task<SegmentedJawPair> PullSegmentedBite(PatientId iid, bool forceRecreate, SegmentedBiteToothShape toothShape);

    /// <summary>
    /// videoStreamLength is nullable, so a stream of unknown length can be passed. Being an int, a
    /// known length cannot exceed int.MaxValue bytes, about 2 GiB.
    /// </summary>
    Task<UploadVideoResult> UploadVideo(PatientId iid, Stream videoStream, int? videoStreamLength, string patientEmail, string patientContactInfo, string contentType);

    /// <summary>
    /// biteStep defaults to OperationStep.SmilevidInput, not to the step used by PushRestoratives
    /// or the tooth-number edits.
    /// </summary>
    Task<GenerateVideoResult> GenerateVideo(PatientId iid, string videoId, string disclaimerLanguage,
        GenerateVideoRequest.Types.PipelineParameters parameters, float videoDurationSeconds, PlanningId planningId,
        OperationStep biteStep = OperationStep.SmilevidInput);

    /// <summary>
    /// Determines the properties of a video. It will check that the resolution and framerate fulfifll the requested criteria.
    /// </summary>
    Task<VideoValidationResult> ValidateVideo(VideoProperties properties);

    /// <summary>
    /// Pushes the restoratives to the FIPOS design.
    /// </summary>
    Task PushRestoratives(PatientId iid, IReadOnlyCollection<RestorativeToothPartMesh> restoratives, IReadOnlyCollection<int> nonMovableTeethFdi, ToothPartMesh lowerJawGingiva, ToothPartMesh upperJawGingiva, OperationStep biteStep = OperationStep.Fipos);

    /// <summary>
    /// Changes multiple FDI tooth numbers in the server's SmileVid project, used in confliect solver.
    /// </summary>
    Task ChangeToothNumbers(PatientId iid, IReadOnlyDictionary<int, int> toothNumberRemapping, OperationStep step = OperationStep.Segmented);

    /// <summary>
    /// Removes the specified teeth from the server's project.
    /// </summary>
    Task RemoveTeeth(PatientId iid, IReadOnlySet<int> toothNumbers, OperationStep step = OperationStep.Segmented);

    /// <summary>
    /// Query the current case status on the backend.
    /// </summary>
    Task<CaseStatus> GetCaseStatus(PatientId iid);

    /// <summary>
    /// Checks the status of a job (given it's unique request/job ID) in our system. 
    /// </summary>
    Task<JobStatusResponse.Types.JobStatus> GetJobStatus(PatientId iid, string requestId);
}
