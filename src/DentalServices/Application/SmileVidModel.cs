/*
 * Drives the SmileVid round trip between the local jaw model and the remote backend. The bite
 * scans are pushed to create a backend patient record, the segmented result is pulled back and
 * turned into teeth in the local jaw, and restoratives, tooth renumberings, tooth removals, video
 * uploads and video generation are then sent against that record. UploadInitialBite stores the
 * backend id in _patientId, which the pull, restorative, renumber and removal calls read, so it
 * has to run first; ChangeToothNumbers can fetch the id itself when it is missing.
 * PullSegmentedJaw keeps its result in LastMidasResult, which restorative preparation reads when
 * restoratives without segmented teeth are to be skipped. The OrthoErrorCode methods log session
 * events, often show a notification, and return a code; all of them except RemoveTeeth can rethrow
 * instead when asked.
 */
using Solveren.Rpc.Restoplan;
using Solveren.Rpc.Smilevid.V1;
using DentalConfig;
using DentalConfig.Utils;

using DentalData;
using DentalData.Config;
using DentalData.Debugging;
using DentalData.Midas;
using DentalData.Midas.Exceptions;
using DentalData.SmileDesign.Helpers;
using DentalGUIHelper;
using DentalServices.Data;
using DentalServices.Remote;
using System.Runtime.InteropServices;
using System.Windows;


namespace DentalServices.Application
{
    /// <summary>
    /// Each instance is stateful across calls: it keeps one jaw, one scene and one backend
    /// connector, and every call reads or updates the backend patient id or the last segmentation
    /// result.
    /// </summary>
    public class SmileVidModel
    {
        private const bool PreserveOriginalJaw = true;
        /// <summary>
        /// Local jaw: its parts supply the initial bite meshes, and it receives the segmented teeth
        /// on import.
        /// </summary>
        private readonly IJaw _jaw;
        private readonly IScene _scene;
        /// <summary>
        /// Patient id given by the caller. It is sent with the initial bite upload and used to look
        /// up the backend id in ChangeToothNumbers.
        /// </summary>
        private readonly string _initialPatientId;
        private readonly SmileVidBackendConnector _backendConnector;
        /// <summary>
        /// Backend patient id. It keeps its default until UploadInitialBite succeeds or
        /// ChangeToothNumbers fetches it, and a failed upload leaves the previous value in place.
        /// </summary>
        private PatientId _patientId;
        /// <summary>
        /// Set on every successful pull, even when the shape is Default and nothing is imported. It
        /// stays null until the first pull, so PullSegmentedJaw has to run before restorative
        /// preparation filters against it.
        /// </summary>
        public SegmentedJawPair? LastMidasResult { get; private set; }
        public SmileVidModel(IJaw jaw, IScene scene, string patientId)
        {
            _jaw = jaw;
            _scene = scene;
            _initialPatientId = patientId;
            // Each model owns its own connector, and every backend call of this instance goes
            // through it.
            _backendConnector = new SmileVidBackendConnector();
        }

        /// <summary>
        /// Uploads the current upper and lower jaw meshes as the initial bite and keeps the backend
        /// patient id that comes back. It returns Ok, OperationCanceled or UploadError, or rethrows
        /// the caught exception when throwExceptionsInsteadOfShowingNotifications is set.
        /// </summary>
        public async Task<OrthoErrorCode> UploadInitialBite(AuthenticationContext authContext, CancellationToken cancelToken, ServiceRequestReason requestReason, bool throwExceptionsInsteadOfShowingNotifications = false)
        {
            // get upper jaw with gingiva from local DentalCAD session
            var upperJawWithGingivaFromLocalSession = _jaw.AllParts.FirstOrDefault(item => item.JawType is JawType.Upper 
                        && item.PartType is ToothPartType.Jaw or ToothPartType.Teeth);
            // Same lookup for the lower jaw: the first part of type Jaw or Teeth is taken. If the
            // jaw has no such part, the variable is null and that null is passed on to
            // ToothPartMesh.FromToothPart.
            var lowerJawWithGingivaFromLocalSession = _jaw.AllParts.FirstOrDefault(item => item.JawType is JawType.Lower 
                        && item.PartType is ToothPartType.Jaw or ToothPartType.Teeth);
            // Bakes each part's current transformation into its mesh, so the uploaded vertices
            // match the displayed position. The null-conditional skips a missing part.
            upperJawWithGingivaFromLocalSession?.ApplyTransformationToMesh();
            lowerJawWithGingivaFromLocalSession?.ApplyTransformationToMesh();
            try
            {
                // The lower mesh goes first and the upper mesh second. The returned id replaces
                // _patientId only when the await completes without an exception.
                _patientId = await _backendConnector.PushInitialBite(ToothPartMesh.FromToothPart(lowerJawWithGingivaFromLocalSession), ToothPartMesh.FromToothPart(upperJawWithGingivaFromLocalSession), _initialPatientId, authContext, cancelToken, requestReason);
                
            }
            catch (OperationCanceledException)
            {
                // With the flag set, the cancellation reaches the caller unchanged and nothing is
                // logged here.
                if (throwExceptionsInsteadOfShowingNotifications)
                    throw;

                // A cancellation is logged as its own event kind with a dotted caller path, and no
                // notification is shown to the user.
                ErrorReporting.AddSessionEventForDentalCADRPCCancellation(nameof(SmileVidModel), nameof(SmileVidModel) + "." + nameof(UploadInitialBite) + "." + nameof(SmileVidBackendConnector.PushInitialBite), null, requestReason.Reason);
                return OrthoErrorCode.OperationCanceled;
            }
            catch (Exception ex)
            {
                if (throwExceptionsInsteadOfShowingNotifications)
                    throw;

                // Any other failure shows a forced notification with the exception attached, then
                // records the exception message as a failed session event.
                SolverenNotificationWithRelationToOnlinePortals.Show(ConfigBase.Translation["DentalServices.SmileVidModel.Notification.ScanUploadFailed"],
                    ConfigBase.Translation["DentalServices.SmileVidModel.Notification.ScanUploadFailed.Title"], MessageBoxImage.None, forceShow: true, reason: "ScanUploadFailed", ex);
                ErrorReporting.AddSessionEventForDentalCADRPC(ex.Message, nameof(SmileVidModel), nameof(UploadInitialBite), false,requestReason: requestReason.Reason);
                return OrthoErrorCode.UploadError;
            }

            return OrthoErrorCode.Ok;
        }

        /// <summary>
        /// starts the segmentation task and add the segmented teeth to dental cad
        /// </summary>
        public async Task<OrthoErrorCode> PullSegmentedJaw(AuthenticationContext authContext, CancellationToken cancelToken, ServiceRequestReason requestReason, bool throwExceptionsInsteadOfShowingNotifications = false)
        {
            // Maps the two resolution settings onto one shape, and HighRes wins when both are on.
            // For example, LowRes on and HighRes on gives HighRes; LowRes on and HighRes off gives
            // LowRes; LowRes off and HighRes on gives HighRes; both off gives Default.
            SegmentedBiteToothShape wantedShape = ApplicationSettings.SolverenOrthoShowLowResMidasSegmentation ?
                                                   ApplicationSettings.SolverenOrthoShowHighResMidasSegmentation ? SegmentedBiteToothShape.HighRes : SegmentedBiteToothShape.LowRes : ApplicationSettings.SolverenOrthoShowHighResMidasSegmentation ? SegmentedBiteToothShape.HighRes : SegmentedBiteToothShape.Default;

            try
            {
                // Requests the segmentation for the id stored by UploadInitialBite, in the chosen
                // shape.
                SegmentedJawPair midasResult = await _backendConnector.PullSegmentedBite(_patientId, wantedShape, authContext, cancelToken, requestReason);
                // The result is stored before the import, so it is kept even if the import below
                // throws.
                LastMidasResult = midasResult;
                // With the Default shape the result is only remembered, and no teeth are added to
                // the local jaw.
                if (wantedShape != SegmentedBiteToothShape.Default)
                    ImportMidasResult(midasResult, _jaw, _scene);
            }
            catch (OperationCanceledException)
            {
                if (throwExceptionsInsteadOfShowingNotifications)
                    throw;

                ErrorReporting.AddSessionEventForDentalCADRPCCancellation(nameof(SmileVidModel), nameof(SmileVidModel) + "." + nameof(PullSegmentedJaw) + "." + nameof(SmileVidBackendConnector.PullSegmentedBite), null, requestReason.Reason);
                return OrthoErrorCode.OperationCanceled;
            }
            catch (Exception ex)
            {
                if (throwExceptionsInsteadOfShowingNotifications)
                    throw;

                SolverenNotificationWithRelationToOnlinePortals.Show(ConfigBase.Translation["DentalServices.SmileVidModel.Notification.SegmentationFailed"],
                    ConfigBase.Translation["DentalServices.SmileVidModel.Notification.SegmentationFailed.Title"], MessageBoxImage.None, forceShow: true, reason: "SegmentationFailed", ex);
                ErrorReporting.AddSessionEventForDentalCADRPC(ex.Message, nameof(SmileVidModel), nameof(PullSegmentedJaw), false, requestReason: requestReason.Reason);
                return OrthoErrorCode.DownloadError;
            }

            return OrthoErrorCode.Ok;
        }

        /// <summary>
        /// Turns a segmentation result into scene parts and attaches them to the jaw. Both jaw
        /// scans become parts first, because every segmented tooth also gets its jaw scan part
        /// added to its Tooth.
        /// </summary>
        private void ImportMidasResult(SegmentedJawPair midasResult, IJaw jaw, IScene scene)
        {
            // The jaw scans have to exist as tooth parts before the loops below, which read
            // JawScan.ToothPart for every tooth.
            midasResult.Lower.JawScan.CreateToothPartFromMeshPointer(scene, ToothPartType.Jaw_SmileVidInitialScan);
            midasResult.Upper.JawScan.CreateToothPartFromMeshPointer(scene, ToothPartType.Jaw_SmileVidInitialScan);

            // When a jaw came back without segmented teeth, its whole scan is attached to a single
            // Tooth: number 31 for the lower jaw and 21 for the upper jaw.
            if (midasResult.Lower.Teeth.Count == 0)
                AddJawToJawObject(midasResult.Lower.JawScan.ToothPart, jaw, 31);
            if (midasResult.Upper.Teeth.Count == 0)
                AddJawToJawObject(midasResult.Upper.JawScan.ToothPart, jaw, 21);

            // Dictionary keys are tooth numbers. Each key selects both the tooth mesh and its axes
            // in ToothAxes, and it decides which Tooth of the jaw receives the part.
            foreach (KeyValuePair<int, ToothPartMesh> lowerTooth in midasResult.Lower.Teeth)
            {
                lowerTooth.Value.CreateToothPartFromMeshPointer(scene, ToothPartType.TeethOrganized_SmileVidInitialScan);
                ToothPart toothPart = lowerTooth.Value.ToothPart;
                // The occlusal and mesial axes come from the backend result rather than being
                // computed locally.
                toothPart.AxisOcclusal = midasResult.Lower.ToothAxes[lowerTooth.Key].Occlusal;
                toothPart.AxisMesial = midasResult.Lower.ToothAxes[lowerTooth.Key].Mesial;
                AddToothToJawFromToothPart(toothPart, lowerTooth.Key, midasResult.Lower.JawScan.ToothPart, jaw);
                // Axis visualization is added only when the setting is on. It goes to the model's
                // own scene.
                if (ApplicationSettings.SolverenOrthoVisualizeToothAxes)
                    Visualizations.VisualizeAxes(toothPart, _scene, 15);
            }

            // Same steps for the upper jaw, with the upper jaw scan as the shared part.
            foreach (KeyValuePair<int, ToothPartMesh> upperTooth in midasResult.Upper.Teeth)
            {
                upperTooth.Value.CreateToothPartFromMeshPointer(scene, ToothPartType.TeethOrganized_SmileVidInitialScan);
                ToothPart toothPart = upperTooth.Value.ToothPart;

                toothPart.AxisOcclusal = midasResult.Upper.ToothAxes[upperTooth.Key].Occlusal;
                toothPart.AxisMesial = midasResult.Upper.ToothAxes[upperTooth.Key].Mesial;
                AddToothToJawFromToothPart(toothPart, upperTooth.Key, midasResult.Upper.JawScan.ToothPart, jaw);
                if (ApplicationSettings.SolverenOrthoVisualizeToothAxes)
                    Visualizations.VisualizeAxes(toothPart, _scene, 15);
            }
        }

        /// <summary>
        /// Attaches a segmented tooth part, together with its jaw scan, to the Tooth that has the
        /// given number, and creates that Tooth when the jaw lacks it. nonSegmentedJawScanToRemove
        /// is removed only when the Tooth already exists.
        /// </summary>
        private static void AddToothToJawFromToothPart(ToothPart toothPart, int toothNumber, ToothPart jawScan, IJaw jaw, ToothPart nonSegmentedJawScanToRemove = null)
        {
            // After applying pivot center of rotation to the tooth part, the jaw scan got removed because they are overlapping (jaw scan is transformed with a different frame then tooth scan and they are overlapping with other jaw. 
            // The removal of the non-segmented jawScan is necessary, because SmileVid automatically segments the lower and upper as teeth in case the patient is toothless.
            // So due to that, after applying pivot center of rotation onto tooth part, the jaw scan got overlapped with its contra-part.
            // to fix this solveren specific problem, we removed the jawscan and added it with job-frame after the apply of pivot rotation to the tooth part.
            toothPart.NameOverrideForDisplay = "Midas_Segmented";
            // Matches on ToothNumber alone, so at most one existing Tooth receives the part. If
            // several match, the first in jaw order is used.
            Tooth tooth = jaw.Teeth.FirstOrDefault(tooth => tooth.ToothNumber == toothNumber);


            if (tooth is null)
            {
                // A newly created Tooth is marked as a manual reconstruction. Unlike the
                // existing-tooth branch, this branch adds jawScan without a null check.
                Tooth newTooth = new Tooth(toothNumber) {ReconstructionType = ReconstructionType.ReconstructionTypeManual};
                newTooth.AddPart(toothPart);
                newTooth.AddPart(jawScan);
                jaw.AddTooth(newTooth);
            }
            else
            {
                // In the existing-tooth branch, the old scan is removed before the new parts are
                // added, so the Tooth never holds the old scan and the new one together.
                if (nonSegmentedJawScanToRemove is not null)
                    tooth.RemovePart(nonSegmentedJawScanToRemove);
                tooth.AddPart(toothPart);
                // A null jaw scan is skipped here, and the tooth part alone is added.
                if (jawScan is not null)
                    tooth.AddPart(jawScan);
            }
        }

        /// <summary>
        /// Wraps a whole jaw scan in a new Tooth with the given number and adds it to the jaw. No
        /// reconstruction type is set, and no check is made for an existing Tooth with that number.
        /// </summary>
        private static void AddJawToJawObject(ToothPart jawScan, IJaw jaw, int toothNumber)
        {
            Tooth tooth = new Tooth(toothNumber);
            tooth.AddPart(jawScan);
            jaw.AddTooth(tooth);
        }

        /// <summary>
        /// Prepares restorative meshes with their lines around the tooth, then pushes them with
        /// both gingivae, the fixed teeth and the bite step to the backend record. The preparation
        /// phase and the push phase each have their own try block, so a failure can be told apart
        /// as PreparationError, DataIncomplete, UploadError or OperationCanceled.
        /// </summary>
        public async Task<OrthoErrorCode> UploadRestoratives(SmileVidRestorativesUploadData uploadData, IReadOnlyList<int> nonMovableTeethFdi,
             OperationStep biteStep, AuthenticationContext authContext, CancellationToken cancelToken, ServiceRequestReason requestReason,
             bool throwExceptionsInsteadOfShowingNotifications = false)
        {
            // Null upload data or a null restorative list is a caller error and is thrown in every
            // mode, whatever the flag says.
            if (uploadData is null)
            {
                throw new ArgumentNullException("uploadData");
            }

            if (uploadData.Restoratives is null)
            {
                throw new ArgumentNullException("restoratives");
            }

            // The gingivae are read once here. They are used again only for the pushed gingiva
            // meshes after preparation.
            ToothPart lowerGingiva = uploadData.LowerGingiva;
            ToothPart upperGingiva = uploadData.UpperGingiva;
            string restorativeSessionString = uploadData.GetSessionInfoStringThatDescribeRestoratives();
            // The backend id and a description of the restoratives are put into one string. It is
            // reused in every session event of this call, so the log lines of one upload can be
            // matched.
            string sessionStringInfo = $"PatientIdForBackend=\"{_patientId}\", {restorativeSessionString}";
            SmileVidStatisticsUtil.StatisticLogsUsage("Start", "Model_UploadRestoratives");
            // Start event. requestReason is read with a null-conditional here, but it is
            // dereferenced directly in the cancellation and failure branches of the push.
            ErrorReporting.AddSessionEventForDentalCADRPC($"SmileVidGenerator.UploadRestorativesForSmileVid(PatientIdForBackend=\"{_patientId}\", {sessionStringInfo})", requestReason: requestReason?.ToSessionEventString());

            // A null list is sent as an empty list, meaning no tooth is marked as non-movable.
            nonMovableTeethFdi ??= Array.Empty<int>();
            IReadOnlyList<RestorativeToothPartMesh> preparedRestoratives = null;
            try
            {
                // Each restorative is paired with the gingiva of its own jaw. IsLower null counts
                // as upper, so a restorative of unknown side gets the upper gingiva.
                List<(ToothPart Restorative, ToothPart Gingiva)> restorativesWithGingivae =
                    uploadData.Restoratives.Select(restorative
                        => (Restorative: restorative, Gingiva: restorative.IsLower ?? false ? uploadData.LowerGingiva : uploadData.UpperGingiva)).ToList();

                // The setting decides whether restoratives on teeth missing from the last
                // segmentation are dropped before preparation.
                OrthoErrorCode orthoErrorCode = PrepareRestorativesForUploading(restorativesWithGingivae, ApplicationSettings.SmileVideoIgnoreRestorativesWithoutTeeth, out preparedRestoratives, requestReason, throwExceptionsInsteadOfShowingNotifications);

                if (orthoErrorCode != OrthoErrorCode.Ok)
                {
                    ErrorReporting.AddSessionEventForDentalCADRPC("SmileVidGenerator.UploadRestorativesForSmileVid.PrepareRestorativesForUploadingFailed" + $"(Result={orthoErrorCode}, {sessionStringInfo})", requestReason: requestReason?.ToSessionEventString());

                    // These throws sit inside the try, so the catch below receives them. It
                    // rethrows the exception when ExceptionHelper classifies it as cancellation,
                    // and otherwise wraps it as PrepareRestorativesForUploading.Problem.
                    if (throwExceptionsInsteadOfShowingNotifications)
                    {
                        if (orthoErrorCode == OrthoErrorCode.OperationCanceled)
                            throw new OperationCanceledException();
                        else
                            throw new OrthoErrorCodeException(orthoErrorCode);
                    }

                    return orthoErrorCode;
                }

                if (preparedRestoratives is null)
                {
                    ErrorReporting.AddSessionEventForDentalCADRPC("SmileVidGenerator.UploadRestorativesForSmileVid.PrepareRestorativesForUploadingFailedWithoutValidRestoratives" + $"(Result={orthoErrorCode}, {sessionStringInfo}), RestorativeTeeth={restorativeSessionString})", requestReason: requestReason?.ToSessionEventString());

                    if (throwExceptionsInsteadOfShowingNotifications)
                        throw new Exception("PrepareRestorativesForUploading.NoValidRestorativeToothPartMeshes");
                    else
                        return OrthoErrorCode.PreparationError;
                }

                ErrorReporting.AddSessionEventForDentalCADRPC($"SmileVidGenerator.UploadRestorativesForSmileVid.PrepareRestorativesForUploadingDone(Result={orthoErrorCode}, {sessionStringInfo})", requestReason: requestReason?.ToSessionEventString());
            }
            catch (Exception e)
            {
                // ExceptionHelper decides what counts as a cancellation, so this check is not
                // limited to OperationCanceledException itself.
                if (ExceptionHelper.IsOperationCancelledExceptionOrSimilarCause(e))
                {
                    ErrorReporting.AddSessionEventForDentalCADRPC("SmileVidGenerator.UploadRestorativesForSmileVid.PrepareRestorativesForUploading.Canceled" + $"({sessionStringInfo})", requestReason: requestReason?.ToSessionEventString());
                    if (throwExceptionsInsteadOfShowingNotifications)
                        throw;
                    else
                        return OrthoErrorCode.OperationCanceled;
                }
                ErrorReporting.AddSessionEventForDentalCADRPC("SmileVidGenerator.UploadRestorativesForSmileVid.PrepareRestorativesForUploading." + $"FailedWithException({sessionStringInfo},Exception={ExceptionHelper.GetExceptionMessageIncludingInnerExceptions(e)},RestorativeTeeth={restorativeSessionString})", requestReason: requestReason?.ToSessionEventString());

                // Other preparation failures are wrapped in a fixed message with the original
                // exception as inner, or reported as PreparationError. No notification is shown
                // here.
                if (throwExceptionsInsteadOfShowingNotifications)
                    throw new Exception("PrepareRestorativesForUploading.Problem", e);
                else
                    return OrthoErrorCode.PreparationError;
            }

            // The push runs only after preparation returned Ok with a non-null list.
            try
            {
                SmileVidStatisticsUtil.StatisticLogsUsage("Push", "Model_UploadRestoratives");
                ErrorReporting.AddSessionEventForDentalCADRPC("SmileVidGenerator.UploadRestorativesForSmileVid.Push" + $"({sessionStringInfo})", requestReason: requestReason?.ToSessionEventString());
                // The gingiva meshes are built from the parts read at the start. The backend id is
                // the one stored by the initial bite upload or by ChangeToothNumbers.
                await _backendConnector.PushRestoratives(_patientId, preparedRestoratives, nonMovableTeethFdi, ToothPartMesh.FromToothPart(lowerGingiva), ToothPartMesh.FromToothPart(upperGingiva),
                   biteStep, authContext, cancelToken, requestReason);
                SmileVidStatisticsUtil.StatisticLogsUsage("Success", "Model_UploadRestoratives");
                ErrorReporting.AddSessionEventForDentalCADRPC("SmileVidGenerator.UploadRestorativesForSmileVid.Push.Succeeded" + $"({sessionStringInfo})", requestReason: requestReason?.ToSessionEventString());
            }
            catch (OperationCanceledException)
            {
                // The push cancellation is logged in both modes before the flag decides between
                // rethrowing and returning a code.
                ErrorReporting.AddSessionEventForDentalCADRPC("SmileVidGenerator.UploadRestorativesForSmileVid.Push.Canceled" + $"({sessionStringInfo})", requestReason: requestReason?.ToSessionEventString());
                if (throwExceptionsInsteadOfShowingNotifications)
                    throw;

                ErrorReporting.AddSessionEventForDentalCADRPCCancellation(nameof(SmileVidModel), nameof(SmileVidModel) + ".UploadRestorativesForSmileVid.PushRestorativesForSmileVid", null, requestReason.Reason);
                return OrthoErrorCode.OperationCanceled;
            }
            catch (Exception ex)
            {
                // The failure is counted in statistics and logged with the full inner-exception
                // message before the flag is checked, so it is recorded even when the exception is
                // rethrown.
                SmileVidStatisticsUtil.StatisticLogsUsage("Failed", "Model_UploadRestoratives");
                ErrorReporting.AddSessionEventForDentalCADRPC("SmileVidGenerator.UploadRestorativesForSmileVid.Push." + $"FailedWithException({sessionStringInfo},Exception={ExceptionHelper.GetExceptionMessageIncludingInnerExceptions(ex)},RestorativeTeeth={restorativeSessionString})", requestReason: requestReason?.ToSessionEventString());

                if (throwExceptionsInsteadOfShowingNotifications)
                    throw;

                // Only the non-throwing mode shows a user notification for a failed push.
                SolverenNotificationWithRelationToOnlinePortals.Show(ConfigBase.Translation["DentalServices.SmileVidModel.Notification.RestorativesUploadFailed"],
                    ConfigBase.Translation["DentalServices.SmileVidModel.Notification.RestorativesUploadFailed.Title"], MessageBoxImage.None, forceShow: true, reason: "RestorativesUploadFailed", ex);
                ErrorReporting.AddSessionEventForDentalCADRPC(ex.Message, nameof(SmileVidModel), "UploadRestorativesForSmileVid", false, requestReason: requestReason.Reason);
                return OrthoErrorCode.UploadError;
            }

            return OrthoErrorCode.Ok;
        }

        /// <summary>
        /// Turns each restorative into an upload mesh with a line around the tooth, and collects
        /// per-tooth failures instead of stopping at the first one. It returns Ok, PreparationError
        /// when any tooth failed, or DataIncomplete when the user cancels the incomplete-data
        /// dialog. preparedRestoratives is assigned on every return path.
        /// </summary>
        private OrthoErrorCode PrepareRestorativesForUploading(IReadOnlyList<(ToothPart Restorative, ToothPart Gingiva)> restorativesWithGingivae,
            bool ignoreRestorativesWithoutTeeth, out IReadOnlyList<RestorativeToothPartMesh> preparedRestoratives, ServiceRequestReason requestReason, bool throwExceptionsInsteadOfShowingNotifications)
        {
            // A null input list counts as nothing to upload: Ok with an empty list.
            if (restorativesWithGingivae is null)
            {
                preparedRestoratives = new List<RestorativeToothPartMesh>();
                return OrthoErrorCode.Ok;
            }

            var restorativesWithTeeth = restorativesWithGingivae.ToList();
            // Drops a restorative when its tooth number is in neither the lower nor the upper
            // teeth of LastMidasResult. For example, a restorative on tooth 18 is dropped when the
            // segmentation has no tooth 18 in either jaw.
            if (ignoreRestorativesWithoutTeeth)
                restorativesWithTeeth.RemoveAll(
                restorativeAndGingiva => !LastMidasResult.Lower.Teeth.Keys.Contains(restorativeAndGingiva.Restorative.Tooth.ToothNumber)
                                            &&
                                              !LastMidasResult.Upper.Teeth.Keys.Contains(restorativeAndGingiva.Restorative.Tooth.ToothNumber));
                

            // remember the bite for which we have uploaded
            PatientId uploadedPatientId = _patientId;

            // prepare the valid restoratives for switching to the planned state
            List<RestorativeToothPartMesh> preparedRestorativesBuffer = new List<RestorativeToothPartMesh>();
            // Failed teeth are gathered here so that one notification can list all of them after
            // the loop.
            List<ToothException> toothExceptionsBuffer = new List<ToothException>();
            foreach ((ToothPart restorative, ToothPart gingiva) in restorativesWithTeeth)
            {
                // The gingiva is added to the restorative's own Tooth if it is missing. This
                // changes the local jaw model even when the conversion below then fails.
                if (gingiva is not null && !restorative.Tooth.Parts.Contains(gingiva))
                    restorative.Tooth.AddPart(gingiva);
                
                try
                {
                    // The conversion bakes the part's transformation into its mesh and may compute
                    // the line around the tooth remotely, so it can fail for each tooth on its
                    // own.
                    RestorativeToothPartMesh restorativeToothPartMesh = ToRestorativeToothPartMesh(restorative, gingiva);
                    
                    preparedRestorativesBuffer.Add(restorativeToothPartMesh);
                }
                catch(GenerateLineAroundToothFailedException generateLineAroundToothFailedException)
                {
                    // A failed line calculation is logged and collected in both modes, and is
                    // never rethrown. It is wrapped as a ToothException so it can be listed by
                    // tooth number.
                    ErrorReporting.AddSessionEventForDentalCADRPC($"PrepareRestorativesForUploading_Failed(PatientIdForBackend=\"{uploadedPatientId}\", Exception={generateLineAroundToothFailedException.Message}", requestReason: requestReason?.ToSessionEventString());
                    toothExceptionsBuffer.Add(new ToothException(restorative, generateLineAroundToothFailedException.Message));
                }
                catch (ToothException toothException)
                {
                    // A ToothException is rethrown when the caller wants exceptions; otherwise it
                    // is collected with the others.
                    ErrorReporting.AddSessionEventForDentalCADRPC($"PrepareRestorativesForUploading_Failed(PatientIdForBackend=\"{uploadedPatientId}\", Exception={toothException.Message}", requestReason: requestReason?.ToSessionEventString());
                    if (throwExceptionsInsteadOfShowingNotifications)
                        throw;
                    toothExceptionsBuffer.Add(toothException);
                }
            }

            // The out list is assigned before the failure check, so even on PreparationError it
            // holds the teeth that did convert.
            preparedRestoratives = preparedRestorativesBuffer.AsReadOnly();

            // validate the ready parameters - showing the error notifications in case of any wrong parameters
            if (toothExceptionsBuffer.Any())
            {
                // Each failed tooth number is formatted for display and joined with commas into
                // one error notification.
                List<string> toothNumbers = toothExceptionsBuffer.Select(exception => I18nProvider.GetToothNumberForDisplay(exception.ToothNumber)).ToList();
                var toothNumbersString = string.Join(", ", toothNumbers);
                SolverenNotification.Show(ConfigBase.Translation.StringFormat("DentalServices.SmileVidModel.Notification.LatNotAroundTooth", toothNumbersString),
                    ConfigBase.Translation["DentalServices.SmileVidModel.Notification.LatNotAroundTooth.Title"], icon: MessageBoxImage.Error);
                return OrthoErrorCode.PreparationError;
            }
            
            // A prepared mesh counts as valid only when it carries a line around the tooth.
            List<RestorativeToothPartMesh> validRestorativesToothPartMeshes =
                preparedRestoratives.Where(restorativeToothPartMesh => restorativeToothPartMesh.LineAroundTooth is not null).ToList();
            var validRestorativesToothPartMeshesReadOnlyList = validRestorativesToothPartMeshes.AsReadOnly();

            // Meshes without a line are offered to the user. Answering OK continues with Ok, and
            // answering Cancel returns DataIncomplete.
            bool hasToCancel = RestorativesWithoutValidDataWereFound(allRestoratives: preparedRestoratives, throwExceptionsInsteadOfShowingNotifications);

            return hasToCancel ? OrthoErrorCode.DataIncomplete : OrthoErrorCode.Ok;

            bool RestorativesWithoutValidDataWereFound(IReadOnlyList<RestorativeToothPartMesh> allRestoratives, bool throwExceptionsInsteadOfShowingNotifications)
            {
                // Set difference of all prepared meshes minus the valid ones, using the default
                // equality of RestorativeToothPartMesh.
                List<RestorativeToothPartMesh> restorativesWithoutValidMeshes = allRestoratives.Except(validRestorativesToothPartMeshesReadOnlyList).ToList();
                if (restorativesWithoutValidMeshes.Any())
                {
                    string toothNumbersStringHere = ToothList.ToothNumbersForDisplay(restorativesWithoutValidMeshes.Select(restorative => restorative.ToothNumber).ToList());
                    var result = SolverenMessageBox.Show(ConfigBase.Translation.StringFormat("DentalServices.SmileVidModel.RestorativesDataIncomplete.Message", toothNumbersStringHere),
                        ConfigBase.Translation["DentalServices.SmileVidModel.RestorativesDataIncomplete.Title"], MessageBoxButton.OKCancel);

                    // Only an explicit Cancel stops the upload. OK lets it proceed with the data
                    // as it is.
                    return result == MessageBoxResult.Cancel;
                }
                return false;
            }
        }

        /// <summary>
        /// Builds the upload description of one restorative: the raw mesh pointer, the line around
        /// the tooth, the universal tooth number, the part's center and its axes. It throws
        /// NoLatException when no line can be obtained.
        /// </summary>
        private static unsafe RestorativeToothPartMesh ToRestorativeToothPartMesh(ToothPart toothPart, ToothPart gingiva)
        {
            toothPart.ApplyTransformationToMesh();
            // The transformation is baked in first, so the mesh behind this pointer and the center
            // and axes read below refer to the same placement.
            IntPtr mesh = (IntPtr)toothPart.GetMesh();
            Solveren.Rpc.Restoplan.LineAroundTooth lineAroundTooth = GetLineAroundTooth(toothPart, gingiva);
            if (lineAroundTooth == null)
            {
                throw new NoLatException(toothPart);
            }
            // Both recalculation flags are set and the scale is fixed at 1. The labial axis is
            // taken from the part's buccal axis.
            return new RestorativeToothPartMesh(mesh, toothPart)
            {
                AxisRecalculation = true,
                DentalTypeId = I18nProvider.GetToothNumberUniversal(toothPart.Tooth.ToothNumber),
                LineAroundTooth = lineAroundTooth,
                LineAroundToothRecalculation = true,
                Scale = 1.0f,
                
                // recalculate tooth centers
                Center = toothPart.GetCenter(),
                AxisOcclusal = toothPart.AxisOcclusal,
                AxisMesial = toothPart.AxisMesial,
                AxisLabial = toothPart.AxisBuccal,
            };
        }

        /// <summary>
        /// Get the LAT to be used for the restorative. It might be a new one calculated (with gingiva) or an existing one (3shape approach).
        /// </summary>

        private static Solveren.Rpc.Restoplan.LineAroundTooth GetLineAroundTooth(ToothPart toothPart, ToothPart gingiva)
        {
            // With a gingiva, the line is computed by the remote service. CancellationToken.None
            // is passed, so the caller's token cannot stop this call.
            if (gingiva != null)
                return RemoteSmilePhotoService.GenerateLineAroundTooth(toothPart, toothPart.Tooth, CancellationToken.None);
            else
            {
                DentalData.Midas.LineAroundTooth lineAroundTooth = null;
                // Without a gingiva, a line stored in the mesh metadata is used, but only when
                // both the labial and the lingual keys are present.
                if (toothPart.GetMeshDataKeys()
                        .Contains("Alf_LineAroundToothLabial") &&
                    toothPart.GetMeshDataKeys()
                        .Contains("Alf_LineAroundToothLingual"))
                {
                    lineAroundTooth = DentalData.Midas.LineAroundTooth.GetLineAroundToothFromMetaData(toothPart);
                }

                // If there is no metadata line, or reading it returned null, the line is taken
                // from the feature label instead.
                if (lineAroundTooth == null)
                {
                    lineAroundTooth = DentalData.Midas.LineAroundTooth.GetLineAroundToothFromFeatureLabel(toothPart);
                }

                // The labial and lingual control points are copied in their original order into a
                // new RPC message.
                var lat = new Solveren.Rpc.Restoplan.LineAroundTooth();
                lat.Labial.AddRange(ToRpcVectors(lineAroundTooth.LabialControlPoints));
                lat.Lingual.AddRange(ToRpcVectors(lineAroundTooth.LingualControlPoints));

                return lat;
            }
        }

        private static IEnumerable<Solveren.Rpc.Vec3> ToRpcVectors(IEnumerable<DentalBaseDotNet.Vec3> dentalBaseVectors)
        {
            // Converts lazily, so each point is cast to float only when the RPC list enumerates
            // it.
            return dentalBaseVectors.Select(dentalBaseVector => new Solveren.Rpc.Vec3 { X = (float)dentalBaseVector.x, Y = (float)dentalBaseVector.y, Z = (float)dentalBaseVector.z });
        }

        /// <summary>
        /// Sends a tooth renumbering table, keyed and valued by tooth number, for the segmented
        /// step of the backend record. It returns Ok, OperationCanceled or DownloadError, or
        /// rethrows when asked.
        /// </summary>
        public async Task<OrthoErrorCode> ChangeToothNumbers(IReadOnlyDictionary<int, int> toothNumberRemappingTable, AuthenticationContext authContext, CancellationToken cancelToken, ServiceRequestReason requestReason, bool throwExceptionsInsteadOfShowingNotifications = false)
        {
            try
            {
                // If no backend id is known yet, it is first fetched from the caller's patient id
                // and stored, so later calls reuse it.
                if (_patientId.Value is null)
                {
                    // if we are enhancing - this should already have an id, but if for some other reason its missing gets the patient id.
                    var result = await _backendConnector.GetPatientId(_initialPatientId, authContext, cancelToken, requestReason);
                    _patientId = result.Iid;
                }
                // The renumbering always targets the Segmented operation step.
                await _backendConnector.ChangeToothNumber(
                    _patientId, toothNumberRemappingTable, OperationStep.Segmented, authContext, cancelToken, requestReason);
            }
            catch (OperationCanceledException)
            {
                if (throwExceptionsInsteadOfShowingNotifications)
                    throw;

                ErrorReporting.AddSessionEventForDentalCADRPCCancellation(nameof(SmileVidModel), nameof(SmileVidModel) + "." + nameof(ChangeToothNumbers) + "." + "CallSolverenOrthoService" + nameof(_backendConnector.ChangeToothNumber), null, requestReason.Reason);
                return OrthoErrorCode.OperationCanceled;
            }
            catch (Exception ex)
            {
                if (throwExceptionsInsteadOfShowingNotifications)
                    throw;

                // Failures show a forced notification whose text comes from OrthoFiposModel keys.
                // The method then returns DownloadError.
                SolverenNotificationWithRelationToOnlinePortals.Show(ConfigBase.Translation["DentalServices.OrthoFiposModel.Notification.ChangingToothNumbersFailed"],
                    ConfigBase.Translation["DentalServices.OrthoFiposModel.Notification.ChangingToothNumbersFailed.Title"], MessageBoxImage.None, forceShow: true, reason: "ChangingToothNumbersFailed", ex);
                ErrorReporting.AddSessionEventForDentalCADRPC(ex.Message, nameof(SmileVidModel), nameof(ChangeToothNumbers), false, requestReason: requestReason.Reason);
                return OrthoErrorCode.DownloadError;
            }

            return OrthoErrorCode.Ok;
        }

        /// <summary>
        /// Removes the given teeth from the segmented step of the backend record. This method has
        /// no rethrow option.
        /// </summary>
        public async Task<OrthoErrorCode> RemoveTeeth(IReadOnlySet<int> toothNumbers, AuthenticationContext authContext, CancellationToken cancelToken, ServiceRequestReason requestReason)
        {
            try
            {
                await _backendConnector.RemoveTeeth(_patientId, toothNumbers, OperationStep.Segmented, authContext, cancelToken, requestReason);
            }
            catch (Exception ex)
            {
                // A cancellation also lands in this catch, so it shows the failure notification
                // and returns DownloadError like any other error.
                SolverenNotificationWithRelationToOnlinePortals.Show(ConfigBase.Translation["DentalServices.SmileVidModel.Notification.RemoveTeeth"],
                    ConfigBase.Translation["DentalServices.SmileVidModel.Notification.RemoveTeeth.Title"], MessageBoxImage.None, forceShow: true, reason: "RemoveTeethFailed", ex);
                ErrorReporting.AddSessionEventForDentalCADRPC(ex.Message, requestReason: requestReason.Reason);
                return OrthoErrorCode.DownloadError;
            }

            return OrthoErrorCode.Ok;
        }

        /// <summary>
        /// Uploads a video stream for the given patient id and returns whether it worked together
        /// with the backend video id. It uses the caller's id, not _patientId.
        /// </summary>
        public async Task<(bool, string)> UploadVideoAsync(string patientId, string videoFileFormat, Stream inputStream, AuthenticationContext authContext, ServiceRequestReason requestReason, CancellationToken cancelToken)
        {
            // A missing request reason is replaced with a fixed one, so the later
            // null-conditionals on requestReason always see a value.
            requestReason = requestReason is null ? new ServiceRequestReason("SmileVidUploadView.UploadVideo") : requestReason;
            string sessionInfoString = $"PatientIdForBackend =\"{patientId}\"";
            ErrorReporting.AddSessionEventForDentalCADRPC($"SmileVid.UploadAndGenerateAsync.StartUploadAsync({sessionInfoString})", requestReason: requestReason?.ToSessionEventString());
            SmileVidStatisticsUtil.StatisticLogsUsage("Start", "Model_UploadVideo");


            // Matching is exact and case-sensitive. For example, "MP4" or "webm" maps to an empty
            // content type, and the upload is still attempted.
            var videoContentType = videoFileFormat switch
            {
                "avi" => "video/x-msvideo",
                "mkv" => "video/x-matroska",
                "mov" => "video/quicktime",
                "mp4" => "video/mp4",
                _ => ""
            };

            var videoId = string.Empty;

            try
            {
                // The three nulls are passed unchanged to the connector. Only the content type
                // describes the stream.
                var uploadResult = await _backendConnector.UploadVideo(PatientId.Create(patientId), inputStream, null, null, null, videoContentType, authContext: authContext, cancelToken: cancelToken, requestReason: requestReason);
                videoId = uploadResult?.VideoId;

                // A cancellation requested while the upload was finishing is turned into an
                // exception, so a late result is not reported as success.
                if (cancelToken.IsCancellationRequested)
                    throw new OperationCanceledException();

                // A missing or blank id is logged as a missing result and thrown, so it goes
                // through the same catch as transport errors.
                if (string.IsNullOrWhiteSpace(videoId))
                {
                    ErrorReporting.AddSessionEventForDentalCADRPCMissingResultError($"SmileVidVideoUploadFailed.UploadVideo({sessionInfoString})", requestReason: requestReason?.ToSessionEventString());
                    throw new Exception("videoId returned as empty");
                }
            }
            catch (Exception ex)
            {
                // If the shared helper returns false, the exception is also passed to the general
                // exception handler, wrapped with a fixed message and the session info.
                string userMessage = ConfigBase.Translation.StringFormat("SmileDesign.SmileVid.VideoUpload.Failed.Warning", patientId, string.Empty);
                if (!SolverenNotificationWithRelationToOnlinePortals.ShowForDentalServiceRelatedTaskException(ex, userMessage,
                       "SmileDesign.SmileVid.VideoUpload.Title.Generic", "SmileDesign.SmileVid.VideoUpload", "SmileVidVideoUpload", serviceRequestReason: requestReason))
                {
                    ErrorReporting.HandleException(new Exception("SmileDesign.SmileVid.VideoUpload.Failed", ex), true,
                        $"{sessionInfoString}, ServiceRequestReason={requestReason?.ToSessionEventString()}");
                }
                // On failure the id part holds whatever was assigned before the error: the empty
                // default, null, or a blank value.
                return (false, videoId);
            }

            return (true, videoId);
        }


        /// <summary>
        /// Starts video generation for an uploaded video and returns whether it worked together
        /// with the generated video address. A success notification is shown before the method
        /// returns.
        /// </summary>
        public async Task<(bool, string)> GenerateVideoAsync(GenerateVideoRequest.Types.PipelineParameters generateVideoParams, string patientId, string videoId, string disclaimerLanguage, float videoDurationSeconds, PlanningId planningId, ServiceRequestReason requestReason, CancellationToken cancelToken)
        {
            requestReason = requestReason is null ? new ServiceRequestReason("SmileVidUploadView.StartGenerate") : requestReason;
            ErrorReporting.AddSessionEventForDentalCADRPC($"SmileVid.UploadAndGenerateAsync.StartGenerateAsync(PatientIdForBackend=\"{patientId}\")", requestReason: requestReason?.ToSessionEventString());
            SmileVidStatisticsUtil.StatisticLogsUsage("Start", "Model_GenerateVideo");
            string sessionInfoString = $"PatientIdForBackend =\"{patientId}\"";
            try
            {
                // The authentication context is not passed here, unlike in the other backend calls
                // of this class.
                var generateVideoResult = await _backendConnector.GenerateVideo(PatientId.Create(patientId), videoId, disclaimerLanguage, generateVideoParams, videoDurationSeconds, planningId, cancelToken, requestReason);

                // As in the upload, a cancellation requested during the call becomes an exception
                // even if a result arrived.
                if (cancelToken.IsCancellationRequested)
                    throw new OperationCanceledException();

                // A null result is turned into an exception so that it reaches the shared failure
                // handling in the catch.
                if (generateVideoResult == null)
                    throw new NullReferenceException("generateVideoResult is null");

                SolverenNotification.Show(ConfigBase.Translation.StringFormat("SmileDesign.SmileVid.GenerateVideo.Success.Information", patientId),
                                     ConfigBase.Translation["SmileDesign.SmileVid.GenerateVideo.Title.Generic"], icon: MessageBoxImage.Information, loggingEnabled: true);

                // A result without an address still counts as success and returns an empty string.
                var videoUrl = generateVideoResult?.VideoUrl?.ToString() ?? "";
                return (true, videoUrl);
            }
            catch (Exception ex)
            {
                string userMessage = ConfigBase.Translation.StringFormat("SmileDesign.SmileVid.GenerateVideo.Failed.Warning", patientId, string.Empty);
                if (!SolverenNotificationWithRelationToOnlinePortals.ShowForDentalServiceRelatedTaskException(ex, userMessage,
                       "SmileDesign.SmileVid.GenerateVideo.Title.Generic", "SmileDesign.SmileVid.GenerateVideo", "SmileVidGenerateVideo", serviceRequestReason: requestReason))
                {
                    ErrorReporting.HandleException(new Exception("SmileDesign.SmileVid.GenerateVideo.Failed", ex), true,
                        $"{sessionInfoString}, ServiceRequestReason={requestReason?.ToSessionEventString()}");
                }
                // Failure returns a null address, unlike UploadVideoAsync, which returns the id it
                // has so far.
                return (false, null);
            }
        }


        /// <summary>
        /// Gets the authentication context that the instance methods take for their backend calls,
        /// by delegating to the connector's static method.
        /// </summary>
        public static Task<AuthenticationContext> AuthorizeOperation(OperationId operation, CancellationToken cancelToken, ServiceRequestReason requestReason)
        {
            return SmileVidBackendConnector.AuthorizeOperation(operation, cancelToken, requestReason);
        }
    }
}
