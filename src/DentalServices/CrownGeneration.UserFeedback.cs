/*
 * Sends feedback about a crown or pontic that the user may have adjusted to the cloud crown
 * generation backend. On the calling thread it checks that the tooth's result was accepted, finds
 * the running crown generation task that produced it, and takes temporary copies of the tooth's
 * processed meshes. The copies sit in dictionaries that all share one key, the copy of the
 * ready-for-crown-generation part. A background task then moves each copy into the task's
 * coordinate system, builds a JSON message with feedback and session statistics, and calls the V2
 * or V1 service depending on the API version. Every temporary copy is disposed when that
 * background task ends.
 */
using DentalBaseDotNet;
using DentalConfig;
using DentalConfig.Utils;
using DentalData;
using DentalData.Config;
using DentalServices.Remote;
using EnumerableExtensions;
using Solveren.Rpc.Ai.Crowngeneration.V2;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace DentalServices
{
    public partial class CrownGeneration
    {
        /// <summary>
        /// Returns as soon as the background work is queued, so callers cannot await the send or
        /// see its errors. Only a Tooth parameter produces any work; any other parameter type
        /// leaves the dictionaries empty, and the background loop has nothing to do.
        /// </summary>
        public static void RecordUserFeedbackOfPossiblyUserAdjustedCrownOrPontics(DentalServiceFunctionContext context, string additionalMessage = null)
        {
            // A missing context or parameter means there is nothing to report.
            if (context?.Parameter == null) return;

            // Every successful temporary copy is added here so the finally block of the background
            // task can dispose it, whether the send succeeds, is skipped or fails.
            List<ToothPart> meshesToDispose = new List<ToothPart>();
            // All five dictionaries are keyed by the copy of the ready-for-crown-generation part;
            // this one maps it to its task, the others map it to its tooth and to its optional
            // companion parts.
            Dictionary<ToothPart, RunningTaskInformation> partsForCrownGenCopies = new Dictionary<ToothPart, RunningTaskInformation>();
            Dictionary<ToothPart, Tooth> partsForCrownGenCopies_Teeth = new Dictionary<ToothPart, Tooth>();
            Dictionary<ToothPart, ToothPart> partsForCrownGenCopies_MinThickness = new Dictionary<ToothPart, ToothPart>();
            Dictionary<ToothPart, ToothPart> partsForCrownGenCopies_CrownPreparation = new Dictionary<ToothPart, ToothPart>();
            Dictionary<ToothPart, ToothPart> partsForCrownGenCopies_CrownBottom = new Dictionary<ToothPart, ToothPart>();

            // Returns null and records nothing when the copy cannot be created, so callers must
            // treat null as "part not available".
            Func<ToothPart, ToothPart> createTemporaryCopy = (ToothPart part) =>
            {
                ToothPart copy = CrownGeneration.CreateTemporaryMeshCopy(part);
                if (copy == null)
                {
                    return null;
                }
                meshesToDispose.Add(copy);
                return copy;
            };

            if (context.Parameter is Tooth t)
            {
                // Feedback is only recorded for results the reject controller marked as Accepted,
                // and only when the tooth still has running tasks to match against.
                if (t.Parent == null || t.Parent.RejectControllerResult.ControllerResultType != RejectControllerResultType.Accepted) return;
                if (t.RunningTasks is null || t.RunningTasks.Count == 0) return;

                // The parent's current request reason, its GUID and the jaw's request ID identify
                // which generation run produced the crown now shown.
                string oldRequestReason = t.Parent.RequestReason.Reason;
                string oldRequestReasonGuid = t.Parent.RequestReason.GuidString;

                // Jaw side is decided by membership in the lower jaw's teeth; any tooth not found
                // there is treated as upper, and the request ID is read from that jaw.
                bool isLower = t.Parent.toothPartMeshLowerJaw.Teeth.Contains(t);
                string oldRequestId = (isLower) ? t.Parent.toothPartMeshLowerJaw.CrownGenerationRequestId : t.Parent.toothPartMeshUpperJaw.CrownGenerationRequestId;

                // Takes the first task that is not disposed, is a real generation task rather than
                // a feedback task, covers this tooth and holds a mesh for the tooth's jaw. An
                // empty request reason or request ID acts as a wildcard; a non-empty one must
                // match the task.
                CrownGeneration.RunningTaskInformation runningCrownGenerationTask = t.RunningTasks.FirstOrDefault((RunningTaskInformation x) =>
                    x.IsDisposed != true &&
                    !x.IsPureFeedbackTask &&
                    x.TeethInformation != null &&
                    x.TeethInformation.ContainsKey(t) &&
                    (string.IsNullOrWhiteSpace(oldRequestReason) || x.RequestReasonMatchesMeshMetaDataStrings(oldRequestReason, oldRequestReasonGuid)) &&
                    ((isLower && x.toothPartMeshLowerJaw != null) ||
                    (!isLower && x.toothPartMeshUpperJaw != null)) &&
                    (string.IsNullOrWhiteSpace(oldRequestId) || String.Equals(x.CrownGenerationRequestId, oldRequestId))
                    );

                if (runningCrownGenerationTask == null) return;

                // Copy tooth meshes which have been processed and are not shell meshes in order to preserve only the area of interest of tooth.
                // The processed meshes have the same mesh configuration as the crown generation mesh and the crown result mesh and therefore fit together

                ToothPart toothPartReadyForCrownGen = t.ToothPartReadyForCrownGen != null ? createTemporaryCopy(t.ToothPartReadyForCrownGen) : null;
                // Without the ready part there is no dictionary key, so no copy is made and
                // nothing is sent.
                if (toothPartReadyForCrownGen == null) return;

                // Optional parts are stored as null when the tooth lacks them or the copy fails,
                // and the loop below checks for that null.
                partsForCrownGenCopies[toothPartReadyForCrownGen] = runningCrownGenerationTask;
                partsForCrownGenCopies_Teeth[toothPartReadyForCrownGen] = t;
                partsForCrownGenCopies_MinThickness[toothPartReadyForCrownGen] = t.ToothPartForMinimumThickness != null ? createTemporaryCopy(t.ToothPartForMinimumThickness) : null;
                partsForCrownGenCopies_CrownPreparation[toothPartReadyForCrownGen] = t.ToothPartCrownPreparation != null ? createTemporaryCopy(t.ToothPartCrownPreparation) : null;
                partsForCrownGenCopies_CrownBottom[toothPartReadyForCrownGen] = t.ToothPartCrownBottom != null ? createTemporaryCopy(t.ToothPartCrownBottom) : null;
            }

            // The returned task is not kept; every exception is caught inside, so failures never
            // reach the caller.
            Task.Run(
                async () =>
                {
                    try
                    {
                        foreach (ToothPart p in partsForCrownGenCopies.Keys)
                        {
                            CrownGeneration.RunningTaskInformation runningTask = partsForCrownGenCopies[p];
                            // Skips tasks that were disposed meanwhile or never received a request
                            // ID, since the backend call identifies the run by that ID.
                            if (runningTask.IsDisposed == true || string.IsNullOrEmpty(runningTask.CrownGenerationRequestId))
                            {
                                continue;
                            }

                            // Defaults to the task's first tooth; for a bridge with several teeth,
                            // the tooth that owns this part is used instead when it belongs to the
                            // task.
                            Tooth toothHolder = runningTask.Teeth.FirstOrDefault();

                            // Find a tooth in case of a larger bridge
                            if (partsForCrownGenCopies_Teeth.TryGetValue(p, out Tooth partTooth) && partTooth != null && partTooth != toothHolder && runningTask.Teeth.Contains(partTooth))
                            {
                                toothHolder = partTooth;
                            }

                            // A task with no teeth has no tooth number to report.
                            if (toothHolder == null)
                            {
                                continue;
                            }

                            // The task's tooth information supplies the tooth number for the V1
                            // call only.
                            RunningTaskToothInformation rtTooth = runningTask.GetRunningTaskToothInformationForTooth(toothHolder);
                            // Read before any transformation is applied; used for config parsing
                            // in V2 and passed through unchanged in V1.
                            string configSetStr = p.GetMeshData_String("CloudCrownGenerationConfigSet");

                            // The jaw scan carries the matrix that relates scan data to the scene,
                            // so an empty or missing scan leaves no way to place the meshes.
                            ToothPart transformationHolder = runningTask.JawScanOfToothInScene;
                            if (transformationHolder == null || transformationHolder.TriangleCount == 0)
                            {
                                continue;
                            }

                            // Transform pre-processed meshes to tooth coordinate system etc.

                            Matrix4 dataTransform = transformationHolder.GetMeshData_Matrix4("LoadToothPartMatrix") ?? transformationHolder.GetMeshData_Matrix4("DentalProjectFileReaderIdentityMatrix") ?? Matrix4.Zero;
                            // The matrix comes from LoadToothPartMatrix, then
                            // DentalProjectFileReaderIdentityMatrix, then Zero; a zero or identity
                            // result is normalized to Identity so that the later Inverse call
                            // works on an invertible matrix.
                            if (dataTransform.isAlmostEqual_SinglePrecision(Matrix4.Zero) || dataTransform.isAlmostEqual_SinglePrecision(Matrix4.Identity))
                            {
                                dataTransform = Matrix4.Identity;
                            }

                            ToothPart newJawAntagonistMesh = runningTask.JawScanOfAntagonistInScene;
                            Matrix4 newAntagonistTransform = Matrix4.Zero;
                            // Identity stands for "antagonist not moved relative to the jaw scan"
                            // and is sent when there is no antagonist or its matrix equals the
                            // jaw's.
                            Matrix4 matrixOfAntagonistChangedRelativeToJawScan = Matrix4.Identity;

                            if (newJawAntagonistMesh != null && newJawAntagonistMesh.TriangleCount > 0)
                            {
                                newAntagonistTransform = newJawAntagonistMesh.GetMeshData_Matrix4("LoadToothPartMatrix") ?? newJawAntagonistMesh.GetMeshData_Matrix4("DentalProjectFileReaderIdentityMatrix") ?? Matrix4.Zero;
                                if (newAntagonistTransform.isAlmostEqual_SinglePrecision(Matrix4.Zero) || newAntagonistTransform.isAlmostEqual_SinglePrecision(Matrix4.Identity))
                                {
                                    newAntagonistTransform = Matrix4.Identity;
                                }

                                // The difference is inverse(data) times antagonist. Example: data
                                // is a translation by (0,0,5) and the antagonist one by (0,0,7);
                                // the result is a translation by (0,0,2).
                                if (!newAntagonistTransform.isAlmostEqual_SinglePrecision(dataTransform))
                                {
                                    matrixOfAntagonistChangedRelativeToJawScan = dataTransform.Inverse() * newAntagonistTransform;
                                }
                            }

                            // Acts on the temporary copy only, leaving the scene's tooth part
                            // untouched; the occlusal and mesial axes are read after the jaw
                            // transformation, and a missing axis becomes Vec3.Zero.
                            p.ApplyTransformationToMeshUsingJawMatrix(toothHolder.CurrentJawTransformation);
                            Vec3 toothPartReadyForCrownGen_axisO = p.GetMeshData_Direction("ToothModelAxisOcclusal", true) ?? Vec3.Zero;
                            Vec3 toothPartReadyForCrownGen_axisM = p.GetMeshData_Direction("ToothModelAxisMesial", true) ?? Vec3.Zero;

                            Matrix4 inv = dataTransform.Inverse();

                            // For tasks that ran in scan-data coordinates, the mesh is moved by
                            // the data transform, and both axes are mapped through the inverse
                            // matrix as directions, so translation does not affect them.
                            if (runningTask.RunningInScanDataCoordinateSystem)
                            {
                                p.ApplyTransformationToMeshRelative(dataTransform);

                                toothPartReadyForCrownGen_axisO = inv.MultDirMatrix(toothPartReadyForCrownGen_axisO);
                                toothPartReadyForCrownGen_axisM = inv.MultDirMatrix(toothPartReadyForCrownGen_axisM);
                            }

                            ToothPart toothPartMinThickness = null;
                            ToothPart toothPartCrownPreparation = null;
                            ToothPart toothPartCrownBottom = null;

                            // The companion parts get the same jaw and data transformations as the
                            // main part, so all meshes sent together share one coordinate system.
                            if (partsForCrownGenCopies_MinThickness.TryGetValue(p, out toothPartMinThickness) && toothPartMinThickness != null)
                            {
                                toothPartMinThickness.ApplyTransformationToMeshUsingJawMatrix(toothHolder.CurrentJawTransformation);
                                if (runningTask.RunningInScanDataCoordinateSystem)
                                {
                                    toothPartMinThickness.ApplyTransformationToMeshRelative(dataTransform);
                                }
                            }

                            if (partsForCrownGenCopies_CrownPreparation.TryGetValue(p, out toothPartCrownPreparation) && toothPartCrownPreparation != null)
                            {
                                toothPartCrownPreparation.ApplyTransformationToMeshUsingJawMatrix(toothHolder.CurrentJawTransformation);
                                if (runningTask.RunningInScanDataCoordinateSystem)
                                {
                                    toothPartCrownPreparation.ApplyTransformationToMeshRelative(dataTransform);
                                }
                            }

                            if (partsForCrownGenCopies_CrownBottom.TryGetValue(p, out toothPartCrownBottom) && toothPartCrownBottom != null)
                            {
                                toothPartCrownBottom.ApplyTransformationToMeshUsingJawMatrix(toothHolder.CurrentJawTransformation);
                                if (runningTask.RunningInScanDataCoordinateSystem)
                                {
                                    toothPartCrownBottom.ApplyTransformationToMeshRelative(dataTransform);
                                }
                            }

                            // These hold native mesh handles; they are declared outside the try so
                            // the finally block can free them on each iteration, including after
                            // continue or a rethrow.
                            ToothPartMesh toothPartMeshReadyForCrownGen = null;
                            ToothPartMesh toothPartMeshCrownPreparation = null;
                            ToothPartMesh toothPartMeshCrownBottom = null;
                            ToothPartMesh toothPartMeshMinThickness = null;
                            try
                            {
                                string crownUseCaseId = p.GetMeshData_String("CloudCrownGenerationServiceUseCaseId");
                                // The config set ID comes from integer metadata, then from string
                                // metadata, and falls back to 0. Example: stored as the string "
                                // 12 " it trims and parses to 12; "abc" gives 0.
                                int configSetId = p.GetMeshData_Int("CloudCrownGenerationConfigSetId") ?? -1;
                                if (configSetId < 0)
                                {
                                    string configSetIdStr = p.GetMeshData_String("CloudCrownGenerationConfigSetId");
                                    if (string.IsNullOrWhiteSpace(configSetIdStr) || !int.TryParse(configSetIdStr.Trim(), out configSetId))
                                    {
                                        configSetId = 0;
                                    }
                                }

                                toothPartMeshReadyForCrownGen = ToothPartMesh.FromToothPart(p);
                                toothPartMeshCrownPreparation = toothPartCrownPreparation != null ? ToothPartMesh.FromToothPart(toothPartCrownPreparation) : null;
                                toothPartMeshCrownBottom = toothPartCrownBottom != null ? ToothPartMesh.FromToothPart(toothPartCrownBottom) : null;
                                toothPartMeshMinThickness = toothPartMinThickness != null ? ToothPartMesh.FromToothPart(toothPartMinThickness) : null;

                                // Extends the original reason with part type, use case ID, the
                                // generation start time and the feedback start time, both in UTC
                                // with LogDateTimeFormat and invariant culture; the original GUID
                                // is copied so the feedback links to the generating request.
                                ServiceRequestReason requestReason = new ServiceRequestReason(
                                    runningTask.RequestReason.Reason +
                                    "_RecordUserFeedback_PartType_" + p.PartType.ToString() +
                                    "_FromUseCaseId_" + crownUseCaseId +
                                    "_CrownGenStartTimeUtc_" + runningTask.StartTime.ToUniversalTime().ToString(CrownGeneration.LogDateTimeFormat, CultureInfo.InvariantCulture) +
                                    "_FeedbackStartTimeUtc_" + DateTime.Now.ToUniversalTime().ToString(CrownGeneration.LogDateTimeFormat, CultureInfo.InvariantCulture));
                                requestReason.GuidString = runningTask.RequestReason.GuidString;
                                // The default token is never cancelled, so the backend call is
                                // only interrupted by the service itself.
                                CancellationToken cancellationToken = default(CancellationToken);

                                // Starts as the raw additional message, which is what gets sent if
                                // building the JSON envelope below throws.
                                string messageToSendToBackend = additionalMessage;
                                try
                                {
                                    string feedbackJson = null;
                                    // Feedback JSON is only produced for AI crown parts; a blank
                                    // result or one shorter than 10 characters becomes "{}" so the
                                    // Content field is always valid JSON.
                                    if (CrownGenerationToothPartInformation.IsCrownGenerationToothPart(p))
                                    {
                                        CrownGenerationToothPartInformation toothPartInformation = new CrownGenerationToothPartInformation(p);
                                        if (toothPartInformation != null)
                                        {
                                            feedbackJson = toothPartInformation.GetFeedbackAsJson();
                                        }
                                    }
                                    if (string.IsNullOrWhiteSpace(feedbackJson) || feedbackJson.Length < 10)
                                    {
                                        feedbackJson = "{}";
                                    }

                                    string messageType = "CrownGenerationFeedbackToothPartInformation";
                                    string messageVersion = "3";
                                    string additionalInformation = "";
                                    // JsonConvert.ToString yields a quoted, escaped JSON string
                                    // literal; a blank message leaves an empty string that is then
                                    // wrapped into "" so the field is still a JSON string.
                                    if (!string.IsNullOrWhiteSpace(additionalMessage))
                                    {
                                        additionalInformation = JsonConvert.ToString(additionalMessage);
                                    }
                                    if (!additionalInformation.StartsWith("\""))
                                    {
                                        additionalInformation = "\"" + additionalInformation + "\"";
                                    }

                                    // Null statistics are replaced by an empty dictionary so the
                                    // per-part values below can always be added.
                                    Dictionary<string, uint> statistics = ErrorReporting.GetStatisticEvents(true);
                                    if (statistics == null)
                                    {
                                        statistics = new Dictionary<string, uint>();
                                    }

                                    Dictionary<string, int> processorsUsed = p.ProcessorsUsed;
                                    if (!processorsUsed.IsNullOrEmpty())
                                    {
                                        foreach (KeyValuePair<string, int> processor in processorsUsed)
                                        {
                                            // Each processor count gets its own prefixed key and
                                            // is clamped at zero before the uint cast. Example: -3
                                            // becomes 0, 4 stays 4.
                                            statistics["CrownGenerationToothProcessorUsed_" + processor.Key] = (uint)Math.Max(0, processor.Value);
                                        }
                                    }

                                    // Merge and shrink statuses are added only when the part
                                    // carries them.
                                    int? mergedStatus = p.GetMeshData_Int("CrownGenerationToothMergedStatus");
                                    if (mergedStatus.HasValue)
                                    {
                                        statistics["CrownGenerationToothMergedStatus"] = (uint)mergedStatus.Value;
                                    }
                                    int? shrinkStatus = p.GetMeshData_Int("CrownGenerationToothShrinkStatus");
                                    if (shrinkStatus.HasValue)
                                    {
                                        statistics["CrownGenerationToothShrinkStatus"] = (uint)shrinkStatus.Value;
                                    }

                                    string statisticsJson = ErrorReporting.ConvertStatisticDictionaryToJsonString(statistics, true);
                                    string cadSessionStatistics = "";
                                    if (!string.IsNullOrWhiteSpace(statisticsJson))
                                    {
                                        // The statistics JSON is Base64-encoded as UTF-8 with a
                                        // prefix, so it can sit inside a JSON string field without
                                        // escaping.
                                        cadSessionStatistics = "Base64Json_" + Convert.ToBase64String(Encoding.UTF8.GetBytes(statisticsJson));
                                    }

                                    // Doubled braces are literal braces; Content holds raw JSON,
                                    // additionalInformation an already quoted JSON string, and
                                    // cadSessionStatistics a plain string.
                                    messageToSendToBackend = $"{{\"messageType\": \"{messageType}\", \n \"messageVersion\": \"{messageVersion}\", \n \"Content\": {feedbackJson},\n \"additionalInformation\": {additionalInformation},\n \"cadSessionStatistics\": \"{cadSessionStatistics}\"}}";
                                }
                                catch (Exception jsonException)
                                {
                                    // A failure here is only logged; sending continues with the
                                    // raw additional message.
                                    ErrorReporting.AddSessionEvent($"CrownGenerationFeedbackCrownGenerationToothPartInformationJsonError(ToothNumber={toothHolder.ToothNumber}, CrownUseCasedId={crownUseCaseId}, RequestReason={requestReason?.ToSessionEventString()}, Exc=\"{ExceptionHelper.GetExceptionMessageIncludingInnerExceptions(jsonException)}\")");
                                }

                                // Starts from the default version, caps it in production, and a
                                // positive version recorded on the task overrides both. Example:
                                // default 3 with production cap 2 gives 2; a task version of 1
                                // gives 1.
                                int apiVersion = ApplicationSettings.CloudBackendCrownGenerationAPIVersionDefault;
                                if (ApplicationSettings.CloudBackendAddressEnvironmentIsProduction)
                                {
                                    apiVersion = Math.Min(apiVersion, ApplicationSettings.CloudBackendCrownGenerationAPIVersionInProductionEnvironment);
                                }
                                if (runningTask.TaskAPIVersion > 0)
                                {
                                    apiVersion = runningTask.TaskAPIVersion;
                                }

                                // Line endings are removed and double quotes turned into single
                                // quotes so the message fits inside the quoted Message field of
                                // the session event.
                                ErrorReporting.AddSessionEvent($"CrownGenerationFeedbackChannelInvoked(ToothNumber={toothHolder.ToothNumber}, CrownUseCasedId={crownUseCaseId}, RequestReason={requestReason?.ToSessionEventString()}, APIVersion={apiVersion}, Message=\"{messageToSendToBackend?.ReplaceLineEndings("")?.Replace("\"", "'")}\")");

                                try
                                {
                                    // Version 2 and above sends a structured per-tooth feedback
                                    // object with a parsed config; older versions pass the raw
                                    // config string and the numeric config set ID.
                                    if (apiVersion >= 2)
                                    {
                                        MultiCrownGenerationConfig config = null;
                                        try
                                        {
                                            // An empty config string is an error for AI crowns:
                                            // the exception is caught below, so it is reported and
                                            // an empty config is used. Non-AI results use an empty
                                            // config and only log a session event.
                                            if (string.IsNullOrWhiteSpace(configSetStr))
                                            {
                                                if (CrownGenerationToothPartInformation.IsCrownGenerationToothPart(p))
                                                {
                                                    throw new ArgumentException("CloudCrownGenerationConfigSet is empty for AI crown");
                                                }
                                                config = new MultiCrownGenerationConfig();
                                                ErrorReporting.AddSessionEvent($"CrownGenerationFeedbackChannelForNonAICrownResult(ToothNumber={toothHolder.ToothNumber}, CrownUseCasedId={crownUseCaseId}, RequestReason={requestReason?.ToSessionEventString()}, APIVersion={apiVersion}, Message=\"{messageToSendToBackend?.ReplaceLineEndings("")?.Replace("\"", "'")}\")");
                                            }
                                            else
                                            {
                                                config = RemoteCrownGenerationServiceV2.ParseConfigSet(configSetStr);
                                            }
                                        }
                                        catch (Exception parseException)
                                        {
                                            // A parse failure does not stop the send; an empty
                                            // config is used and the failure is reported as a
                                            // hidden exception.
                                            config = new MultiCrownGenerationConfig();
                                            ErrorReporting.HandleException(
                                                new DentalServiceHiddenUserFeedbackFailedException("MultiCrownGenerationConfigParserFailed", parseException),
                                                true,
                                                $"PartType={p.PartType}, ToothNumber={toothHolder?.ToothNumber}, PartName=\"{p.Name}\", ConfigSetStr=\"{configSetStr}\"");
                                        }

                                        // One feedback object covers this part; it goes to the
                                        // service as a single-element list.
                                        CrownGenerationToothFeedback feedback = new CrownGenerationToothFeedback(
                                            toothHolder.ToothNumber,
                                            config,
                                            toothPartMeshReadyForCrownGen,
                                            toothPartMeshCrownPreparation,
                                            toothPartMeshCrownBottom,
                                            toothPartMeshMinThickness,
                                            toothPartReadyForCrownGen_axisO,
                                            toothPartReadyForCrownGen_axisM,
                                            null,
                                            matrixOfAntagonistChangedRelativeToJawScan);

                                        // Both branches use the same operation ID, request reason
                                        // and token; only the service interface and argument
                                        // layout differ.
                                        await DentalService.Invoke<ICrownGenerationServiceV2>(
                                            (IDentalServiceFactory factory) => factory.CreateCrownGenerationServiceV2(),
                                            (ICrownGenerationServiceV2 service) => service.ReportMultiCrownGenerationFeedback(
                                                runningTask.CrownGenerationRequestId,
                                                runningTask.toothPartMeshLowerJaw,
                                                runningTask.toothPartMeshUpperJaw,
                                                new List<CrownGenerationToothFeedback>() { feedback },
                                                runningTask.DentalServiceUseCaseId,
                                                runningTask.RequestReason.Reason,
                                                messageToSendToBackend),
                                            OperationIds.CrownGenerationReportAcceptedCrown.Value,
                                            requestReason,
                                            cancellationToken);

                                        ErrorReporting.AddSessionEvent($"CrownGenerationFeedbackChannelEnded(ToothNumber={toothHolder.ToothNumber}, CrownUseCasedId={crownUseCaseId}, RequestReason={requestReason?.ToSessionEventString()}, APIVersion={apiVersion})");
                                    }
                                    else
                                    {
                                        await DentalService.Invoke<ICrownGenerationService>(
                                            (IDentalServiceFactory factory) => factory.CreateCrownGenerationServiceV1(),
                                            (ICrownGenerationService service) => service.ReportCrownGenerationFeedback(
                                                runningTask.CrownGenerationRequestId,
                                                runningTask.toothPartMeshLowerJaw,
                                                runningTask.toothPartMeshUpperJaw,
                                                rtTooth.ToothNumber,
                                                configSetStr,
                                                toothPartMeshReadyForCrownGen,
                                                toothPartMeshCrownPreparation,
                                                toothPartMeshCrownBottom,
                                                toothPartMeshMinThickness,
                                                toothPartReadyForCrownGen_axisO,
                                                toothPartReadyForCrownGen_axisM,
                                                null,
                                                runningTask.DentalServiceUseCaseId,
                                                runningTask.RequestReason.Reason,
                                                messageToSendToBackend,
                                                configSetId,
                                                matrixOfAntagonistChangedRelativeToJawScan),
                                            OperationIds.CrownGenerationReportAcceptedCrown.Value,
                                            requestReason,
                                            cancellationToken);

                                        ErrorReporting.AddSessionEvent($"CrownGenerationFeedbackChannelEnded(ToothNumber={toothHolder.ToothNumber}, CrownUseCasedId={crownUseCaseId}, RequestReason={requestReason?.ToSessionEventString()}, APIVersion={apiVersion})");
                                    }
                                }
                                catch (Exception feedbackException)
                                {
                                    // After logging, a cancellation-like cause becomes
                                    // OperationCanceledException, which ends the whole loop
                                    // quietly. A nested DentalServiceException skips to the next
                                    // part; anything else is wrapped and rethrown to the outer
                                    // catch.
                                    ErrorReporting.AddSessionEvent($"CrownGenerationFeedbackChannelFailed(ToothNumber={toothHolder.ToothNumber}, CrownUseCasedId={crownUseCaseId}, RequestReason={requestReason?.ToSessionEventString()}, APIVersion={apiVersion}, Exception={ExceptionHelper.GetExceptionMessageIncludingInnerExceptions(feedbackException)})");
                                    if (DentalService.IsOperationCancelledExceptionOrSimilarCause(feedbackException))
                                    {
                                        throw new OperationCanceledException();
                                    }
                                    if (ExceptionHelper.FindInnerExceptionOfType<DentalServiceException>(feedbackException) != null)
                                    {
                                        continue;
                                    }
                                    throw new DentalServiceHiddenUserFeedbackFailedException("CrownGenerationFeedbackFailed", feedbackException);
                                }
                            }
                            finally
                            {
                                // Frees the native meshes created from this iteration's copies on
                                // every path out of the iteration.
                                toothPartMeshReadyForCrownGen?.DeleteAndFreeMeshPtr(null);
                                toothPartMeshCrownPreparation?.DeleteAndFreeMeshPtr(null);
                                toothPartMeshCrownBottom?.DeleteAndFreeMeshPtr(null);
                                toothPartMeshMinThickness?.DeleteAndFreeMeshPtr(null);
                            }
                        }
                    }
                    catch (DentalBaseDotNet.UserBreakException) { }
                    catch (OperationCanceledException) { }
                    catch (Exception ex)
                    {
                        // User breaks and cancellations are swallowed above; other errors are
                        // reported unless they are cancellation-like or contain a
                        // DentalServiceException.
                        if (!DentalService.IsOperationCancelledExceptionOrSimilarCause(ex) && ExceptionHelper.FindInnerExceptionOfType<DentalServiceException>(ex) == null)
                        {
                            ErrorReporting.HandleException(new Exception("RecordUserFeedbackOfPossiblyUserAdjustedCrownOrPonticsError", ex), true);
                        }
                    }
                    finally
                    {
                        // Disposes every temporary copy made on the calling thread, including
                        // companion parts of skipped iterations, then empties the list.
                        foreach (ToothPart vo in meshesToDispose)
                        {
                            vo?.Dispose();
                        }
                        meshesToDispose.Clear();
                    }
                });
        }
    }
}
