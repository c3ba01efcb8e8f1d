/*
 * Holds the ids of the backend operations this library authorises, each one a public static
 * OperationId field. It also builds from those fields, by reflection, a lookup from id string to
 * OperationId that Find uses. Lookups go by the string value and not by the field name, so
 * SolverenMidasExecuteSegmentation is found under "midas.execute-segmentation".
 */
namespace DentalServices;

/// <summary> The backend operations this library calls; the ids are the ones the web portal lists and the backend authorises. </summary>
public static class OperationIds
{
    /// <summary>
    /// Any new public field of type OperationId is picked up by the lookup below with no further
    /// registration. Its value must differ from that of every other field, or building the lookup
    /// throws.
    /// </summary>
    public static readonly OperationId AlignMidasExecuteSegmentation = new("align-midas.execute-segmentation");
    public static readonly OperationId CrownGenerationGenerateCrown = new("crown-generation.generate-crown");
    public static readonly OperationId CrownGenerationReportAcceptedCrown = new("crown-generation.report-accepted-crown");
    public static readonly OperationId ImageFeatureDetectionDetectFeatures = new("image-feature-detection.detect-features");
    public static readonly OperationId ImageFeatureDetectionPushImage = new("image-feature-detection.push-image");
    public static readonly OperationId ModelRepoPullParameters = new("model-repo.pull-parameters");
    public static readonly OperationId ModelRepoPullParametersCtJawboneSegmentation = new("model-repo.pull-parameters-ct-jawbone-segmentation");
    public static readonly OperationId ModelRepoPullParametersCtToMeshAlignment = new("model-repo.pull-parameters-ct-to-mesh-alignment");
    public static readonly OperationId MultiToothSegmentationPerformAutoDetection = new("multi-tooth-segmentation.perform-auto-detection");
    public static readonly OperationId SmileVidGenerateVideo = new("smile-vid.generate-video");
    public static readonly OperationId SmileVidGetCaseStatus = new("smile-vid.get-case-status");
    public static readonly OperationId SmileVidGetCompletedOperationSteps = new("smile-vid.get-completed-operation-steps");
    public static readonly OperationId SmileVidGetJobStatus = new("smile-vid.get-job-status");
    /// <summary>
    /// The SmileVid client's FindPatient is authorised under this id.
    /// </summary>
    public static readonly OperationId SmileVidGetPatientId = new("smile-vid.get-patient-id");
    public static readonly OperationId SmileVidPullBite = new("smile-vid.pull-bite");
    public static readonly OperationId SmileVidPullSegmentedBite = new("smile-vid.pull-segmented-bite");
    public static readonly OperationId SmileVidPushBite = new("smile-vid.push-bite");
    /// <summary>
    /// Shared by two calls of the SmileVid client, ChangeToothNumbers and RemoveTeeth. Their
    /// requests differ only in which change they carry.
    /// </summary>
    public static readonly OperationId SmileVidPushBiteChanges = new("smile-vid.push-bite-changes");
    public static readonly OperationId SmileVidPushInitialBite = new("smile-vid.push-initial-bite");
    public static readonly OperationId SmileVidPushRestoratives = new("smile-vid.push-restoratives");
    public static readonly OperationId SmileVidUploadVideo = new("smile-vid.upload-video");
    public static readonly OperationId SmileVidValidateVideo = new("smile-vid.validate-video");
    public static readonly OperationId SolverenMidasExecuteSegmentation = new("midas.execute-segmentation");
    public static readonly OperationId SolverenOrthoFindPatient = new("ortho.find-patient");
    public static readonly OperationId SolverenOrthoGetCompletedOperationSteps = new("ortho.get-completed-operation-steps");
    public static readonly OperationId SolverenOrthoPullBite = new("ortho.pull-bite");
    public static readonly OperationId SolverenOrthoPullFipos = new("ortho.pull-fipos");
    public static readonly OperationId SolverenOrthoPullRestorativeObjects = new("ortho.pull-restorative-objects");
    public static readonly OperationId SolverenOrthoPullSegmentedBite = new("ortho.pull-segmented-bite");
    public static readonly OperationId SolverenOrthoPushBite = new("ortho.push-bite");
    public static readonly OperationId SolverenOrthoPushBiteChanges = new("ortho.push-bite-changes");
    public static readonly OperationId SolverenOrthoPushFeedback = new("ortho.push-feedback");
    public static readonly OperationId SolverenOrthoPushInitialBite = new("ortho.push-initial-bite");
    public static readonly OperationId SolverenOrthoPushRestorativeObjects = new("ortho.push-restorative-objects");
    public static readonly OperationId SolverenOrthoResetPatientData = new("ortho.reset-patient-data");
    public static readonly OperationId SolverenOrthoUnlockPatient = new("ortho.unlock-patient");

    /// <summary>
    /// Static initializers run in text order, so this field must stay below all the id fields. If
    /// it were placed above them, GetValue would return default OperationIds with a null Value, and
    /// ToDictionary would throw on the null key. A duplicate Value also makes ToDictionary throw,
    /// which surfaces as a TypeInitializationException on first use of the class. Find uses the
    /// default case-sensitive comparer and checks for null first, because TryGetValue throws on a
    /// null key.
    /// </summary>
    static readonly Dictionary<string, OperationId> _byValue = typeof(OperationIds).GetFields()
        .Where(f => f.FieldType == typeof(OperationId))
        .Select(f => (OperationId)f.GetValue(null))
        .ToDictionary(id => id.Value);

    /// <summary> The known operation with this id, or null. </summary>
    public static OperationId? Find(string operationId)
        => operationId != null && _byValue.TryGetValue(operationId, out var id) ? id : null;
}
