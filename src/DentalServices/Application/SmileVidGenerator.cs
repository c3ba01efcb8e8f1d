/*
 * Coordinates the backend side of the smile video workflow for one jaw. Configure sets the jaw,
 * scene and patient id, and creates the model that makes the backend calls. Segmentation uploads
 * the initial bite and pulls back the segmented jaw. UploadSmileVid then compares the segmented
 * tooth numbers with the local jaw, may offer to renumber or remove teeth, and uploads the
 * restoratives. Video upload, video generation and authorization are passed straight to the model.
 * A single CurrentState gates which operation may start. Its check-and-set steps run under one
 * lock, and one shared CancellationTokenSource lets CancelAllTasks and InvalidateSegmentation stop
 * a run in progress.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using DentalBaseDotNet;
using DentalConfig;
using DentalConfig.Utils;
using DentalData;
using DentalData.Config;
using DentalData.SmileDesign.Helpers;
using DentalGUIHelper;
using DentalServices.Application.ToothMismatchSolver;
using DentalServices.Data;
using EnumerableExtensions;
using Solveren.Rpc.Restoplan;
using Solveren.Rpc.Smilevid.V1;
using GenerateVideoRequest = Solveren.Rpc.Smilevid.V1.GenerateVideoRequest;

namespace DentalServices.Application;

/// <summary>
/// Generator that drives the segmentation and the SmileVid uploads against the backend
/// </summary>
public sealed class SmileVidGenerator
{
    /// <summary>
    /// Holds the arguments of the last public BeginSegmentation call, so that a later invalidation
    /// can restart segmentation with the same callback, watchdog, authentication, token and request
    /// reason.
    /// </summary>
    private record SegmentationParams(Action<IJaw?, CallbackState> IsFinishedCallback, AsyncOperationWatchDog WatchDog, AuthenticationContext? AuthContext, CancellationToken CancelToken, ServiceRequestReason? RequestReason);
    /// <summary>
    /// Stays null until the public BeginSegmentation is first called with a configured jaw. It is
    /// stored before the state gate, so it also changes when that call then declines to start.
    /// </summary>
    private SegmentationParams _lastSegmentationParams;
    /// <summary>
    /// Created by Configure and cleared by ReleaseResources. Most members dereference it with the
    /// null-forgiving operator, so Configure has to run before them.
    /// </summary>
    private SmileVidModel? _smileVidModel;
    /// <summary>
    /// Backing field of CurrentState. ReleaseResources writes it directly, which skips the
    /// state-change session event.
    /// </summary>
    private State _CurrentState;
    /// <summary>
    /// Set by InvalidateSegmentation and cleared when StartSegmentationAsync begins a run. While
    /// set, it lets StartSegmentationAsync past its state gate and makes UploadSmileVid segment
    /// again before uploading.
    /// </summary>
    private bool _isSegmentationInvalid;
    /// <summary>
    /// Set by InvalidateSegmentation when a rescheduled run is wanted. The cancellation handlers in
    /// StartSegmentationAsync read it, start a new background segmentation and clear it.
    /// </summary>
    private bool _isRestartRequired;

    public Func<string, string, bool>? ToothMismatchMessageBoxFunc;

    /// <summary>
    /// States of the generator
    /// </summary>
    public enum State
    {
        /// <summary>
        /// Configure moves the generator from NotConfigured to NotStarted. StartSegmentationAsync
        /// sets the Segmentation states and UploadSmileVid sets the SmileVid states.
        /// BeginSegmentation only returns SegmentationStarted, while CurrentState goes straight to
        /// SegmentationRunning.
        /// </summary>
        NotConfigured = 0,
        NotStarted = 1,
        SegmentationStarted = 2,
        SegmentationRunning = 3,
        SegmentationFailed = 4,
        SegmentationAborted = 5,
        SegmentationDone = 6,
        SmileVidStarted = 7,
        SmileVidRunning = 8,
        SmileVidFailed = 9,
        SmileVidAborted = 10,
        SmileVidDone = 11,
    }

    /// <summary>
    /// Callback state for a segmentation task. Whether it succeeded, failed or was aborted.
    /// </summary>
    public enum CallbackState
    {
        /// <summary>
        /// BeginSegmentation derives this value from the state returned by StartSegmentationAsync.
        /// SegmentationDone gives Success, SegmentationAborted gives Aborted, and
        /// SegmentationFailed or any other state gives Failed.
        /// </summary>
        Success = 0,
        Failed = 1,
        Aborted = 2,
    }

    /// <summary>
    /// Actions to perform when a segmentation is invalidated, i.e., after a tooth removal.
    /// </summary>
    public enum SegmentationInvalidationAction
    {
        /// <summary>
        /// Cancels the current work and marks the segmentation invalid, so the next
        /// StartSegmentationAsync or UploadSmileVid call segments again.
        /// </summary>
        OnlyCancelRunningTasks = 0,
        /// <summary>
        /// Also restarts segmentation with the last stored parameters. This happens at once when
        /// nothing is running; otherwise the cancelled run restarts itself from its cancellation
        /// handler.
        /// </summary>
        CancelRunningTasksAndScheduleSegmentationForAsSoonAsPossible = 1
    }

    /// <summary>
    /// The current state of the generator
    /// </summary>
    public State CurrentState
    {
        // The setter takes no lock. Only the gate checks in StartSegmentationAsync,
        // BeginSegmentation and UploadSmileVid hold _stateChangeLock.
        get { return _CurrentState; }
        private set
        {
            // The old value is kept so that a session event is written only on a real change, and
            // each event carries the current patient id.
            var oldState = _CurrentState;
            _CurrentState = value;
            if (oldState != value)
            {
                ErrorReporting.AddSessionEvent(
                    $"SmileVidGeneratorStateChange(CurrentState={value}, OldState={oldState}, " +
                    $"{nameof(PatientIdForBackend)}=\"{PatientIdForBackend}\")");
            }
        }
    }

    /// <summary>
    /// Makes the read-and-set of CurrentState at the start of a segmentation or an upload atomic,
    /// so two callers cannot both pass the same gate. Later transitions inside those methods happen
    /// outside the lock.
    /// </summary>
    private readonly object _stateChangeLock = new();


    /// <summary>
    /// Initialize and set this new generator as singleton, so it can be only used once at runtime
    /// </summary>
    static SmileVidGenerator()
    {
        // The static constructor runs once, before Instance is first used, and the private
        // constructor keeps other code from creating more instances.
        Instance = new SmileVidGenerator();
    }

    /// <summary>
    /// _CurrentState already defaults to NotConfigured (0), so this assignment does not change the
    /// value and logs no state-change event.
    /// </summary>
    private SmileVidGenerator() { CurrentState = State.NotConfigured; }

    /// <summary>
    /// Gets the instance of this singleton
    /// </summary>
    public static SmileVidGenerator Instance { get; }

    /// <summary>
    /// Generates a patient id using a reproducible scheme, using GUID and a prefix from settings.
    /// </summary>
    /// <param name="jaw"></param>
    /// <returns></returns>
    public static string GetOrGenerateBackendPatientIdForJaw(Jaw jaw)
    {
        // An id that the jaw already carries is returned unchanged. A new id is generated only
        // when that property is null or blank.
        var patientId = jaw.PatientIdForSolverenOrthoBackend;
        if (string.IsNullOrWhiteSpace(jaw.PatientIdForSolverenOrthoBackend))
        {
            if (ApplicationSettings.UseRandomPatientId)
            {
                // 256 random bytes are hashed with SHA-256, and the 32-byte digest becomes 64
                // uppercase hex characters once BitConverter's dashes are removed. The prefix and
                // a colon are put in front, and the result is stored on the jaw.
                var random256ByteArray = new byte[256];
                RandomNumberGenerator.Fill(random256ByteArray);

                var sha256 = SHA256.Create();
                var hashOfRandom256Array = sha256.ComputeHash(random256ByteArray);
                string pseudoGUID = BitConverter.ToString(hashOfRandom256Array).Replace("-", "");
                patientId = ApplicationSettings.SolverenOrthoPatientIdForSolverenOrthoBackendPrefix + ":" + pseudoGUID;
                jaw.PatientIdForSolverenOrthoBackend = patientId;
            }
            else if (!string.IsNullOrWhiteSpace(ApplicationSettings.SolverenOrthoPatientIdForSolverenOrthoBackend))
            {
                // In this branch the configured fixed id is returned but not written to the jaw,
                // so later calls read the setting again.
                patientId = ApplicationSettings.SolverenOrthoPatientIdForSolverenOrthoBackend;
            }
            else
            {
                if (ApplicationSettings.SolverenOrthoPatientIdForSolverenOrthoBackendUseProjectNameOnlyAsDefault &&
                    !string.IsNullOrWhiteSpace(jaw.ProjectName))
                {
                    // Dashes and underscores are stripped from the project name. For example, a
                    // project "My-Case_1" gives the prefix, a colon and "MyCase1".
                    patientId = ApplicationSettings.SolverenOrthoPatientIdForSolverenOrthoBackendPrefix + ":" + jaw.ProjectName.Replace("-", "")
                        .Replace("_", "");
                }
                else
                {
                    // The seed joins project name, project GUID and patient id with underscores.
                    // Hashing it gives the same id for the same jaw data. Encoding.ASCII turns any
                    // non-ASCII character into '?' before hashing.
                    var patientIdSeed = jaw.ProjectName + "_" + jaw.ProjectGUID + "_" + jaw.PatientId;
                    patientId = ApplicationSettings.SolverenOrthoPatientIdForSolverenOrthoBackendPrefix + ":" +
                                BitConverter.ToString(SHA256.Create().ComputeHash(Encoding.ASCII.GetBytes(patientIdSeed))).Replace(
                                    "-", "");
                }

                jaw.PatientIdForSolverenOrthoBackend = patientId;
            }

            // Logged for every branch that had to produce a new id, including the fixed-id branch
            // that does not store it.
            ErrorReporting.AddSessionEvent($"SmileVidGeneratorGeneratedPatientIdForBackend(PatientIdForSolverenOrthoBackend=\"{patientId}\")");
        }

        return patientId;
    }

    /// <summary>
    /// Gets the patient id to use with the backend
    /// </summary>
    public string? PatientIdForBackend => !string.IsNullOrWhiteSpace(_PatientIdForBackend)
        ? _PatientIdForBackend
        : Jaw?.PatientIdForSolverenOrthoBackend;

    private string? _PatientIdForBackend;

    /// <summary>
    /// Configures the generator with the jaw (as reference!), the scene with an atlas and an optional patientId used for communication with the backend
    /// </summary>
    public void Configure(IJaw jaw, IScene scene, string patientId)
    {
        // The id is stored before the jaw check, so log events written by the cancellation below
        // already show the new id.
        _PatientIdForBackend = patientId;
        // Running work is cancelled only when a different jaw replaces the configured one.
        // Reconfiguring the same jaw keeps any run going while its model and state are replaced.
        if (Jaw != null && Jaw != jaw)
        {
            CancelAllTasks();
            if (_smileVidModel != null)
            {
                _smileVidModel = null;
            }
        }

        Jaw = jaw;
        // A new model is created on every call, and the state returns to NotStarted whatever it
        // was before. This discards any earlier segmentation result.
        _smileVidModel = new SmileVidModel(jaw, scene, patientId);
        CurrentState = State.NotStarted;
    }

    /// <summary>
    /// Release/Reset all resources used by all tasks in case the related window is closed. One should not continue using this generator instance afterwards,
    /// but rather create a new one.
    /// </summary>
    public async void ReleaseResources()
    {
        // Because this is async void, callers cannot await it, and an exception surfaces on the
        // captured context rather than to the caller. After cancelling, it polls once per second
        // until no segmentation or upload is in a running or started state.
        CancelAllTasks();
        while (CurrentState is State.SegmentationRunning or State.SegmentationStarted or State.SmileVidStarted or State.SmileVidRunning)
        {
            await Task.Delay(TimeSpan.FromSeconds(1));
        }

        // If the state is NotStarted at this point, the model and jaw are kept and the generator
        // stays configured.
        if (_CurrentState == State.NotStarted)
        {
            return;
        }

        // The fields are cleared and the state is reset through the backing field, so no
        // state-change event is logged for this reset.
        _smileVidModel = null;
        Jaw = null;
        _CurrentState = State.NotConfigured;
    }

    /// <summary>
    /// A reference to this jaw being processed (weak, non-owning reference)
    /// </summary>
    public IJaw? Jaw { get; private set; } = null;

    /// <summary>
    /// The task used for performing the automatic segmentation to get the midas result.
    /// </summary>
    public Task? SegmentationTaskCurrentlyRunning { get; private set; } = null;

    /// <summary>
    /// This cancellation token source will be used to be linked with the cancellation token from <see cref="StartSegmentationAsync"/> such that a reset all tasks reset this.
    /// </summary>
    private CancellationTokenSource? _cancellationTokenSource;

    /// <summary>
    /// Try to cancel as many running tasks as possible in order to abort the process.
    /// Not guaranteed that this can be done with all parts of the process.
    /// </summary>
    public void CancelAllTasks()
    {
        // Cancelling triggers the linked tokens of any backend call in progress. Clearing the
        // field afterwards makes a second call a no-op until a new run creates a source.
        if (_cancellationTokenSource != null)
        {
            _cancellationTokenSource?.Cancel();
            _cancellationTokenSource = null;
        }
    }

    /// <summary>
    /// Log a specific information as trace log message
    /// </summary>
    /// <param name="prefix"></param>
    /// <param name="msg"></param>
    public void LogMessage(string prefix, string msg)
    {
        // For example, the prefix "Step" and the message "ok" give the event text
        // SmileVidGenerator_Step+(Message="ok").
        ErrorReporting.AddSessionEvent($"{nameof(SmileVidGenerator)}_{prefix}+(Message=\"{msg}\")");
    }

    /// <summary>
    /// Request the backend to segment this jaw and pull the resulting jaw
    /// </summary>
    public async Task<State> StartSegmentationAsync(AsyncOperationWatchDog watchDog, AuthenticationContext? authContext, CancellationToken customCancellationTokenForThisCall, ServiceRequestReason? requestReason)
    {
        // Proceeds only when the segmentation was invalidated or the state is NotStarted,
        // SegmentationAborted, SegmentationDone or SmileVidDone. In any other state it returns the
        // current state and starts nothing.
        lock (_stateChangeLock)
        {
            if (!_isSegmentationInvalid
                && CurrentState is not (State.NotStarted or State.SegmentationAborted or State.SegmentationDone or State.SmileVidDone))
            {
                return CurrentState;
            }
            // The source is created and the state is claimed inside the lock, so a concurrent
            // caller sees SegmentationRunning and is turned away.
            _cancellationTokenSource = new CancellationTokenSource();
            _isSegmentationInvalid = false;
            CurrentState = State.SegmentationRunning;
        }

        // The linked token fires when either the caller's token or CancelAllTasks cancels, and
        // both backend phases below use it.
        using var linkedCts =
            CancellationTokenSource.CreateLinkedTokenSource(customCancellationTokenForThisCall, _cancellationTokenSource.Token);

        ErrorReporting.AddSessionEventForDentalCADRPC(
            $"{nameof(SmileVidGenerator)}.{nameof(StartSegmentationAsync)}(PatientIdForBackend=\"{PatientIdForBackend}\")", requestReason: requestReason?.ToSessionEventString());

        ErrorReporting.AddSessionEventForDentalCADRPC(
            $"{nameof(SmileVidGenerator)}.{nameof(StartSegmentationAsync)}.{nameof(SmileVidModel.UploadInitialBite)}(PatientIdForBackend=\"{PatientIdForBackend}\")", requestReason: requestReason?.ToSessionEventString());

        SmileVidStatisticsUtil.StatisticLogsUsage("UploadInitialBite", "Generator_StartSegmentation");
        try
        {
            // First phase: upload the initial bite. A non-Ok code is turned into an exception so
            // that one catch block handles both outcomes. The OperationCanceled code becomes
            // OperationCanceledException and therefore takes the abort path.
            var result = await _smileVidModel!.UploadInitialBite(authContext, linkedCts.Token, requestReason);
            if (result != OrthoErrorCode.Ok)
            {
                if (result == OrthoErrorCode.OperationCanceled)
                {
                    // else we cancelled the SolverenOrthoProtoClient .. but there is not really a reasonable cancellation token here..
                    throw new OperationCanceledException();
                }
                throw new OrthoErrorCodeException(result);
            }
        }
        catch (Exception ex)
        {
            // Cancellation ends in SegmentationAborted. If an invalidation asked for a restart,
            // the saved parameters start a new background run, which BeginSegmentation accepts
            // because Aborted is one of its allowed states.
            if (ex.IsOperationCancelledExceptionOrSimilarCause())
            {
                ErrorReporting.AddSessionEventForDentalCADRPC(
                    $"{nameof(SmileVidGenerator)}.{nameof(StartSegmentationAsync)}.{nameof(SmileVidModel.UploadInitialBite)}.Canceled(PatientIdForBackend=\"{PatientIdForBackend}\")", requestReason: requestReason?.ToSessionEventString());
                CurrentState = State.SegmentationAborted;

                if (_isSegmentationInvalid && _isRestartRequired)
                {
                    ErrorReporting.AddSessionEventForDentalCADRPC(
                        $"{nameof(SmileVidGenerator)}.{nameof(StartSegmentationAsync)}.{nameof(SmileVidModel.UploadInitialBite)}.Cancelled.Restarting(PatientIdForBackend=\"{PatientIdForBackend}\")", requestReason: requestReason?.ToSessionEventString());
                    BeginSegmentation(_lastSegmentationParams);
                    _isRestartRequired = false; 
                }
                return CurrentState;
            }

            ErrorReporting.AddSessionEventForDentalCADRPC(
                $"{nameof(SmileVidGenerator)}.{nameof(StartSegmentationAsync)}.{nameof(SmileVidModel.UploadInitialBite)}.FailedWithException(PatientIdForBackend=\"{PatientIdForBackend}\", Exception={ex.GetExceptionMessageIncludingInnerExceptions()})", requestReason: requestReason?.ToSessionEventString());
            // When the notification helper does not handle the exception, it is reported as a
            // handled exception instead. Either way the run ends in SegmentationFailed.
            if (!SolverenNotificationWithRelationToOnlinePortals.ShowForDentalServiceRelatedTaskException(ex, "DentalServicesOperation.SmileVid.Notification.SegmentationFailed", "DentalServicesOperation.SmileVid.Notification.SegmentationFailed.Title", nameof(SmileVidGenerator) + "." + nameof(StartSegmentationAsync) + "." + nameof(SmileVidModel.UploadInitialBite)))
            {
                ErrorReporting.HandleException(new Exception($"{nameof(SmileVidGenerator)}.{nameof(StartSegmentationAsync)}.{nameof(SmileVidModel.UploadInitialBite)}.FailedWithException", ex), false, "ServiceRequestReason=" + requestReason?.ToSessionEventString());
            }

            CurrentState = State.SegmentationFailed;

            return CurrentState;
        }

        ErrorReporting.AddSessionEventForDentalCADRPC(
            $"{nameof(SmileVidGenerator)}.{nameof(StartSegmentationAsync)}.{nameof(SmileVidModel.PullSegmentedJaw)}(PatientIdForBackend=\"{PatientIdForBackend}\")", requestReason: requestReason?.ToSessionEventString());

        SmileVidStatisticsUtil.StatisticLogsUsage("PullSegmentedJaw", "Generator_StartSegmentation");

        try
        {
            // Second phase: pull the segmented jaw. It runs only after the bite upload succeeded
            // and uses the same linked token.
            var result = await _smileVidModel!.PullSegmentedJaw(authContext, linkedCts.Token, requestReason);
            if (result != OrthoErrorCode.Ok)
            {
                if (result == OrthoErrorCode.OperationCanceled)
                {
                    // else we cancelled the SolverenOrthoProtoClient .. but there is not really a reasonable cancellation token here..
                    throw new OperationCanceledException();
                }

                throw new OrthoErrorCodeException(result);
            }
        }
        catch (Exception ex)
        {
            // Cancellation and failure here are handled as in the first phase. Both branches fall
            // through to the same return of CurrentState.
            if (ex.IsOperationCancelledExceptionOrSimilarCause())
            {
                ErrorReporting.AddSessionEventForDentalCADRPC(
                    $"{nameof(SmileVidGenerator)}.{nameof(StartSegmentationAsync)}.{nameof(SmileVidModel.PullSegmentedJaw)}.Cancelled(PatientIdForBackend=\"{PatientIdForBackend}\")", requestReason: requestReason?.ToSessionEventString());
                CurrentState = State.SegmentationAborted;

                if (_isSegmentationInvalid && _isRestartRequired)
                {
                    ErrorReporting.AddSessionEventForDentalCADRPC(
                        $"{nameof(SmileVidGenerator)}.{nameof(StartSegmentationAsync)}.{nameof(SmileVidModel.PullSegmentedJaw)}.Cancelled.Restarting(PatientIdForBackend=\"{PatientIdForBackend}\")", requestReason: requestReason?.ToSessionEventString());
                    BeginSegmentation(_lastSegmentationParams);
                    _isRestartRequired = false; 
                }
            }
            else
            {
                if (!SolverenNotificationWithRelationToOnlinePortals.ShowForDentalServiceRelatedTaskException(ex, "DentalServicesOperation.SmileVid.Notification.SegmentationFailedPull", "DentalServicesOperation.SmileVid.Notification.SegmentationFailed.Title", nameof(SmileVidGenerator) + "." + nameof(StartSegmentationAsync) + "." + nameof(SmileVidModel.UploadInitialBite)))
                {
                    ErrorReporting.HandleException(
                        new Exception($"{nameof(SmileVidGenerator)}.{nameof(StartSegmentationAsync)}.{nameof(SmileVidModel.PullSegmentedJaw)}.FailedWithException", ex), false, "ServiceRequestReason=" + requestReason?.ToSessionEventString());
                }

                ErrorReporting.AddSessionEventForDentalCADRPC(
                    $"{nameof(SmileVidGenerator)}.{nameof(StartSegmentationAsync)}.{nameof(SmileVidModel.PullSegmentedJaw)}.FailedWithException(PatientIdForBackend=\"{PatientIdForBackend}\", Exception={ex.GetExceptionMessageIncludingInnerExceptions()})", requestReason: requestReason?.ToSessionEventString());
                CurrentState = State.SegmentationFailed;
            }

            return CurrentState;
        }

        ErrorReporting.AddSessionEventForDentalCADRPC(
            $"{nameof(SmileVidGenerator)}.{nameof(StartSegmentationAsync)}.Finished(PatientIdForBackend=\"{PatientIdForBackend}\")", requestReason: requestReason?.ToSessionEventString());
        SmileVidStatisticsUtil.StatisticLogsUsage("SegmentationFinished", "Generator_StartSegmentation");


        // SegmentationDone is reached only when both phases returned Ok.
        CurrentState = State.SegmentationDone;
        return CurrentState;
    }

    /// <summary>
    /// Begins the segmentation in a task spawned where a callback can be registered to notify the caller when the segmentation is done, aborted or failed.
    /// </summary>
    /// <param name="isFinishedCallback"></param>
    /// <param name="watchDog"></param>
    /// <param name="authContext"></param>
    /// <param name="cancelToken"></param>
    /// <returns>The current state; <see cref="State.SegmentationStarted"/> when the segmentation started as well</returns>
    public State BeginSegmentation(Action<IJaw?, CallbackState> isFinishedCallback, AsyncOperationWatchDog watchDog, AuthenticationContext? authContext, CancellationToken cancelToken, ServiceRequestReason? requestReason)
    {
        // The jaw is captured now, so the callback receives this jaw even if Configure swaps it
        // while the task runs. Without a configured jaw the call returns NotConfigured and stores
        // no parameters.
        var jaw = Jaw;
        if (jaw == null)
        {
            return State.NotConfigured;
        }
        _lastSegmentationParams = new SegmentationParams(isFinishedCallback, watchDog, authContext, cancelToken, requestReason);
        var currentState = State.NotConfigured;
        lock (_stateChangeLock)
        {
            currentState = CurrentState;
            // This check only reads the state. The actual claim happens inside
            // StartSegmentationAsync, which can still decline and return, for example,
            // SmileVidRunning; the default arm below then reports Failed.
            if (currentState is not (State.NotStarted or State.SegmentationDone or State.SegmentationAborted or
                State.SegmentationFailed or State.SmileVidDone))
            {
                return currentState;
            }
        }

        ErrorReporting.AddSessionEventForDentalCADRPC(
            $"{nameof(SmileVidGenerator)}.{nameof(BeginSegmentation)}(PatientIdForBackend=\"{PatientIdForBackend}\")", requestReason: requestReason?.ToSessionEventString());

        // The task is started with cancelToken, so if that token is already cancelled before the
        // task begins, the delegate never runs and the callback is not invoked.
        Task.Run(async () =>
        {
            var newCallbackState = await StartSegmentationAsync(watchDog, authContext, cancelToken, requestReason) switch
            {
                State.SegmentationDone => CallbackState.Success,
                State.SegmentationFailed => CallbackState.Failed,
                State.SegmentationAborted => CallbackState.Aborted,
                _ => CallbackState.Failed,
            };
            isFinishedCallback?.Invoke(jaw, newCallbackState);
        }, cancelToken);

        ErrorReporting.AddSessionEventForDentalCADRPC(
            $"{nameof(SmileVidGenerator)}.{nameof(BeginSegmentation)}.TaskSpawned(PatientIdForBackend=\"{PatientIdForBackend}\")", requestReason: requestReason?.ToSessionEventString());
        SmileVidStatisticsUtil.StatisticLogsUsage("TaskSpawned", "Generator_BeginSegmentation");

        // SegmentationStarted only means a task was spawned; CurrentState itself is set to
        // SegmentationRunning by StartSegmentationAsync.
        return State.SegmentationStarted;
    }

    /// <summary>
    /// This overload simply uses the <see cref="_lastSegmentationParams"/> 
    /// </summary>
    /// <param name="segmentationParams"></param>
    /// <returns></returns>
    private State BeginSegmentation(SegmentationParams segmentationParams)
    {
        // Expects parameters already stored by an earlier public BeginSegmentation call.
        return BeginSegmentation(segmentationParams.IsFinishedCallback, segmentationParams.WatchDog, segmentationParams.AuthContext, segmentationParams.CancelToken, segmentationParams.RequestReason);
    }

    /// <summary>
    /// Call this method when a segmentation must be invalidated, e.g. if a tooth was removed
    /// </summary>
    /// <param name="invalidationAction"></param>
    public void InvalidateSegmentation(SegmentationInvalidationAction invalidationAction)
    {
        _isSegmentationInvalid = true;
        // A restart is wanted only when the generator has moved past NotStarted and the caller
        // asked for rescheduling.
        _isRestartRequired = CurrentState is not (State.NotConfigured or State.NotStarted) && invalidationAction == SegmentationInvalidationAction.CancelRunningTasksAndScheduleSegmentationForAsSoonAsPossible; 
        // A running segmentation restarts itself from its cancellation handler, so the restart
        // here is needed only in other states. Example: with a scheduling action in
        // SegmentationRunning, the restart flag is true and needsRestart is false; in
        // SegmentationDone, both are true.
        var needsRestart = _isRestartRequired && CurrentState != State.SegmentationRunning; 
        
        ErrorReporting.AddSessionEventForDentalCADRPC(
            $"{nameof(SmileVidGenerator)}.{nameof(InvalidateSegmentation)}(PatientIdForBackend=\"{PatientIdForBackend}\")", requestReason: _lastSegmentationParams?.RequestReason?.ToSessionEventString());
        SmileVidStatisticsUtil.StatisticLogsUsage("Started",
            "Generator_InvalidateSegmentation");

        // Cancelling first stops a running bite upload, pull or restorative upload before any new
        // run begins.
        CancelAllTasks();

        if (needsRestart)
        {
            ErrorReporting.AddSessionEventForDentalCADRPC(
                $"{nameof(SmileVidGenerator)}.{nameof(InvalidateSegmentation)}.Restarts(PatientIdForBackend=\"{PatientIdForBackend}\")", requestReason: _lastSegmentationParams?.RequestReason?.ToSessionEventString());
            SmileVidStatisticsUtil.StatisticLogsUsage(
                "RestartAfterInvalidation", "Generator_InvalidateSegmentation");
            BeginSegmentation(_lastSegmentationParams);
        }
    }

    /// <summary>
    /// Checks the consistency between the tooth numbers in the segemented result and in the current jaw,
    /// and return the faulty tooth numbers as csv, if any, else an empty string.
    /// </summary>
    /// <param name="faultyMidasToothNumbersCsv"></param>
    /// <param name="faultyDentalCadToothNumbersCsv"></param>
    /// <returns><c>true</c> if tooth numbers are consistent, <c>false</c> if faulty numbers are detected</returns>
    private bool CheckConsistencyOfSegmentation(out string faultyMidasToothNumbersCsv, out string faultyDentalCadToothNumbersCsv)
    {
        // Builds one list of the tooth numbers from both arches of the last segmentation result.
        var segmentedToothNumbers = new List<int>();
        segmentedToothNumbers.AddRange(_smileVidModel!.LastMidasResult!.Lower.Teeth.Keys);
        segmentedToothNumbers.AddRange(_smileVidModel!.LastMidasResult!.Upper.Teeth.Keys);

        // Only local teeth that have an OrthoCurveAdjustOnly part count as present on the local
        // side.
        var toothNumbersPresentDentalCad = Jaw!.Teeth.Where(tooth => tooth[ToothPartType.OrthoCurveAdjustOnly] != null)
            .Select(e => e.ToothNumber).ToList();
        faultyMidasToothNumbersCsv = string.Empty;
        faultyDentalCadToothNumbersCsv = string.Empty;
        // Set differences are taken in both directions and sorted; Except also drops duplicates.
        // Example: segmented {11,12,21} and local {11,21,22} leave 12 only in the result and 22
        // only locally.
        var toothNumbersOnlyInMidasResult = segmentedToothNumbers.Except(toothNumbersPresentDentalCad).OrderBy(toothNumber => toothNumber)
            .ToList();
        var toothNumbersOnlyInDentalCadResult = toothNumbersPresentDentalCad.Except(segmentedToothNumbers)
            .OrderBy(toothNumber => toothNumber).ToList();
        if (toothNumbersOnlyInMidasResult.Any() || toothNumbersOnlyInDentalCadResult.Any())
        {
            var toothNumberCsv = string.Empty;
            // Each number is formatted for display with ", " after it, and the trailing separator
            // is trimmed. Both out strings stay empty when the sets match.
            toothNumbersOnlyInMidasResult.ForEach(
                (toothNumber) => { toothNumberCsv += (I18nProvider.GetToothNumberForDisplay(toothNumber) + ", "); });
            faultyMidasToothNumbersCsv = toothNumberCsv.TrimEnd(' ', ',');

            toothNumberCsv = string.Empty;
            toothNumbersOnlyInDentalCadResult.ForEach(
                (toothNumber) => { toothNumberCsv += (I18nProvider.GetToothNumberForDisplay(toothNumber) + ", "); });
            faultyDentalCadToothNumbersCsv = toothNumberCsv.TrimEnd(' ', ',');

            return false;
        }

        return true;
    }

    /// <summary>
    /// Return all fdi tooth numbers that were part of the segmented result from the segmentation; ordered by fdi tooth number
    /// </summary>
    /// <returns></returns>
    public IReadOnlyList<int>? GetSegmentedToothNumbersFromLastRunFdi()
    {
        // Returns null when there is no model or no segmentation result yet. Otherwise the upper
        // and lower arches are joined and sorted ascending; for example, upper {21,11} and lower
        // {41,31} give [11,21,31,41].
        return _smileVidModel?.LastMidasResult is { } result
            ? result.Upper.Teeth.Keys.Concat(_smileVidModel.LastMidasResult.Lower.Teeth.Keys)
                .OrderBy(toothNumber => toothNumber).ToList() : null;
    }

    #region UploadSmileVid and any relevant steps

    /// <summary>
    /// Uploads a video to the Solveren Backend.
    /// </summary>
    /// <param name="jaw">The jaw containing the relevant teeth to operate on</param>
    /// <param name="uploadData">The data to upload (planning, restoratives, design, etc....)</param>
    /// <param name="biteStep">The bite step to be used</param>
    /// <param name="watchDog">Watchdog that maintains the constant update of progress changes done via the callback method</param>
    /// <param name="authContext">The authentication context</param>
    /// <param name="cancellationToken">The cancellation token used for aborting the generation if the caller chooses to do that</param>
    /// <param name="requestReason">A reason why this operation was instigated.</param>
    /// <returns>True, if the restorative upload succeeded</returns>
    public async Task<bool> UploadSmileVid(IJaw jaw, SmileVidRestorativesUploadData uploadData, OperationStep? biteStep,
        AsyncOperationWatchDog watchDog, AuthenticationContext? authContext, CancellationToken cancellationToken, ServiceRequestReason? requestReason)
    {
        // A null jaw returns false before anything is logged or changed.
        if (jaw == null)
        {
            return false;
        }

        ErrorReporting.AddSessionEventForDentalCADRPC(
            $"{nameof(SmileVidGenerator)}.{nameof(UploadSmileVid)}(PatientIdForBackend=\"{PatientIdForBackend}\")", requestReason: requestReason?.ToSessionEventString());
        SmileVidStatisticsUtil.StatisticLogsUsage("Started",
            "Generator_UploadSmileVid");
        // The assertion only reports a jaw that differs from the configured one; execution
        // continues with the configured Jaw.
        Trace.Assert(Jaw == jaw, "Jaw instance mismatch - makes sure to call Configure first correctly");
        lock (_stateChangeLock)
        {
            // In NotStarted, SegmentationRunning and SegmentationFailed the state is left alone,
            // because segmentation is handled below. After a finished segmentation or upload, the
            // call claims SmileVidRunning with a fresh source. Any other state, including
            // SmileVidRunning from a concurrent upload, returns false.
            switch (CurrentState)
            {
                case State.NotStarted:
                case State.SegmentationRunning:
                case State.SegmentationFailed:
                    break;
                case State.SegmentationDone:
                case State.SmileVidFailed:
                case State.SmileVidAborted:
                case State.SmileVidDone:
                    _cancellationTokenSource = new CancellationTokenSource(); 
                    CurrentState = State.SmileVidRunning;
                    break;
                default:
                    ErrorReporting.AddSessionEventForDentalCADRPC(
                        $"{nameof(SmileVidGenerator)}.{nameof(UploadSmileVid)}.UnknownFailure(PatientIdForBackend=\"{PatientIdForBackend}\", CurrentState={CurrentState})", requestReason: requestReason?.ToSessionEventString());
                    return false;
            }
        }

        // Holds the state after the gate, for example SmileVidRunning when this call claimed the
        // upload. The final upload check compares against it.
        var stateBeforeSegmentation = CurrentState;
        // Segments again when the result was invalidated or no usable segmentation exists. An
        // invalidated result still passes StartSegmentationAsync's gate while the state is
        // SmileVidRunning.
        if (_isSegmentationInvalid || stateBeforeSegmentation is State.NotStarted or State.SegmentationFailed)
        {
            ErrorReporting.AddSessionEventForDentalCADRPC(
                $"{nameof(SmileVidGenerator)}.{nameof(UploadSmileVid)}.{nameof(StartSegmentationAsync)}(PatientIdForBackend=\"{PatientIdForBackend}\")", requestReason: requestReason?.ToSessionEventString());
            var watiErrorCode = await StartSegmentationAsync(watchDog, authContext, cancellationToken, requestReason);
            if (watiErrorCode is State.SegmentationFailed or State.SegmentationAborted)
            {
                ErrorReporting.AddSessionEventForDentalCADRPC(
                    $"{nameof(SmileVidGenerator)}.{nameof(UploadSmileVid)}.{nameof(StartSegmentationAsync)}.FailedOrAborted(PatientIdForBackend=\"{PatientIdForBackend}\", Result={watiErrorCode})", requestReason: requestReason?.ToSessionEventString());
                SmileVidStatisticsUtil.StatisticLogsUsage("FailedOrAborted",
                    "Generator_UploadSmileVid");
                return false;
            }
        }
        else if (stateBeforeSegmentation == State.SegmentationRunning)
        {
            // Waits for a background segmentation started by BeginSegmentation, checking once per
            // second. If that run fails or aborts, the loop keeps waiting until its timeout.
            int counter = 0;
            var maxCountUntilCancellation = ApplicationSettings.SmileVideoGeneratorWaitTimeSecondsMax;
            var dtStart = DateTime.UtcNow;
            while (CurrentState != State.SegmentationDone)
            {
                var secondsElapsed = (int)Math.Round((DateTime.UtcNow - dtStart).TotalSeconds); 
                ErrorReporting.AddSessionEventForDentalCADRPCProgress(counter, $"{nameof(SmileVidGenerator)}.{nameof(UploadSmileVid)}.SegmentationRunningAndWaiting(PatientIdForBackend=\"{PatientIdForBackend}\", CurrentState={CurrentState}, ElapsedSeconds={secondsElapsed})", requestReason: requestReason?.ToSessionEventString());
                // When the caller's token is cancelled, Task.Delay throws and the exception leaves
                // UploadSmileVid, because this loop has no catch.
                await Task.Delay(1000, cancellationToken); // test every 1000ms
                // The counter is compared before it is incremented. With a maximum of 3, the check
                // first succeeds on the fifth pass, after about five one-second delays.
                if (counter++ > maxCountUntilCancellation || secondsElapsed > ApplicationSettings.SmileVideoGeneratorWaitTimeSecondsMax)
                {
                    SmileVidStatisticsUtil.StatisticLogsUsage("TimeoutOccurred",
                        "Generator_UploadSmileVid");
                    ErrorReporting.AddSessionEventForDentalCADRPCMissingResultError(
                        $"{nameof(SmileVidGenerator)}.{nameof(UploadSmileVid)}.SegmentationRunningEndedWithoutResultAfterTimeout(PatientIdForBackend=\"{PatientIdForBackend}\", CurrentState={CurrentState}, ElapsedSeconds={secondsElapsed})", requestReason: requestReason?.ToSessionEventString());
                    return false;
                }

                // Another UploadSmileVid call claimed the upload once the segmentation finished,
                // so this call leaves the work to that one.
                if (CurrentState == State.SmileVidRunning)
                {
                    SmileVidStatisticsUtil.StatisticLogsUsage("SmileVidRunningFailure",
                        "Generator_UploadSmileVid");
                    ErrorReporting.AddSessionEventForDentalCADRPC(
                        $"{nameof(SmileVidGenerator)}.{nameof(UploadSmileVid)}.SegmentationRunningEndedDueToSmileVidRunning(PatientIdForBackend=\"{PatientIdForBackend}\", CurrentState={CurrentState}, ElapsedSeconds={secondsElapsed})", requestReason: requestReason?.ToSessionEventString());
                    return false;
                }
            }
        }

        // Replaces any source created in the gate, so a CancelAllTasks from this point on has a
        // source to cancel.
        _cancellationTokenSource = new CancellationTokenSource();
        using var linkedCts =
            CancellationTokenSource.CreateLinkedTokenSource(cancellationToken, _cancellationTokenSource.Token);

        // A finished segmentation without a result is treated as an error and thrown as an
        // exception, not returned as false, so callers must handle it.
        if (_smileVidModel?.LastMidasResult == null)
        {
            ErrorReporting.AddSessionEventForDentalCADRPC(
                $"{nameof(SmileVidGenerator)}.{nameof(UploadSmileVid)}.SegmentationEndedButLastMidasResultNull(PatientIdForBackend=\"{PatientIdForBackend}\", CurrentState={CurrentState})", requestReason: requestReason?.ToSessionEventString());
            throw new DentalServiceException("SegmentationEndedButLastMidasResultNull");
        }

        ErrorReporting.AddSessionEventForDentalCADRPC(
            $"{nameof(SmileVidGenerator)}.{nameof(UploadSmileVid)}.SegmentationEndedWithResult(PatientIdForBackend=\"{PatientIdForBackend}\", CurrentState={CurrentState})", requestReason: requestReason?.ToSessionEventString());
        SmileVidStatisticsUtil.StatisticLogsUsage("SegmentationEndedWithResult",
            "Generator_UploadSmileVid");

        #region ToothMismatch

        // The part type found on most local teeth tells the mismatch solver which tooth geometry
        // to compare with the segmented result.
        ToothPartType toothPartTypeForMismatchSolving = DetectToothPartTypeWithMostOccurrences(Jaw);

        // The mismatch handling may set SmileVidAborted. The state check before the restorative
        // upload then fails, and the method returns false.
        await CheckAndResolveToothNumberMismatchesAutomatically();

        async Task CheckAndResolveToothNumberMismatchesAutomatically()
        {
            // Entries are formatted as source->destination and joined with ';'. For example,
            // instructions 12 to 22 and 11 to 21 give "12->22" and "11->21", ordered by the
            // extended tooth number of their source.
            static string GetInstructionForDisplay(List<SwitchToothNumberInstruction> instructions)
            {
                var convertedToothStrings = string.Join(';', instructions
                    .OrderBy(changeInstruction => Tooth.TOOTH_NUMBER_TO_EXTENDED(changeInstruction.SourceToothNumberFdi))
                    .Select(instruction =>
                        $"{instruction.SourceToothNumberFdi}->{instruction.DestinationToothNumberFdi}"));
                return convertedToothStrings;
            }

            // Deletions run before renumbering. RemoveTeeth returns quietly on a backend error,
            // while ChangeToothNumbersAsync throws. Any exception here ends with CancelAllTasks
            // and SmileVidAborted, so the restorative upload is skipped.
            async Task UpdateToothNumbersAsyncDefault(List<SwitchToothNumberInstruction> instructions)
            {
                try
                {
                    var instructionsToDelete = instructions.Where(instruction => instruction.IsMarkedForDeletion).ToList();
                    var instructionsToChange = instructions.Where(instruction => !instruction.IsMarkedForDeletion).ToList();

                    await RemoveTeeth(instructionsToDelete.ToHashSet(), authContext, cancellationToken, requestReason);

                    var resultChangeTeeth = await ChangeToothNumbersAsync(instructionsToChange, authContext, cancellationToken,
                        requestReason);

                    if (resultChangeTeeth != OrthoErrorCode.Ok)
                    {
                        if (resultChangeTeeth == OrthoErrorCode.OperationCanceled)
                        {
                            throw new OperationCanceledException();
                        }

                        throw new OrthoErrorCodeException(resultChangeTeeth);
                    }

                    SmileVidStatisticsUtil.StatisticLogsUsage(
                        "ChangeToothNumbersAsync_Done",
                        "Generator_UploadSmileVid");
                    ErrorReporting.AddSessionEventForDentalCADRPC(
                        $"{nameof(SmileVidGenerator)}.{nameof(UploadSmileVid)}.Segmentation.ToothNumberMismatchesFound.{nameof(ChangeToothNumbersAsync)}.Done(PatientIdForBackend=\"{PatientIdForBackend}\", CurrentState={CurrentState}, ToothNumberSwitch=\"{GetInstructionForDisplay(instructions)}\")", requestReason: requestReason?.ToSessionEventString());
                    // Each instruction's string form becomes one line of the notification body.
                    var toothToolTip = string.Join('\n', instructions);
                    SolverenNotification.Show(
                        ConfigBase.Translation.StringFormat(
                            "SmileDesign.ToothMismatch.AutomaticSynchronization.Info.Body", toothToolTip),
                        ConfigBase.Translation["SmileDesign.ToothMismatch.AutomaticSynchronization.Info.Title"],
                        MessageBoxImage.Information);
                }
                catch (Exception ex)
                {
#pragma warning disable CS0618
                    // Cancellation is only logged and counted. Other exceptions are logged and
                    // then shown as a notification or reported as a handled exception.
                    if (ex.IsOperationCancelledExceptionOrSimilarCause())
#pragma warning restore CS0618
                    {
                        ErrorReporting.AddSessionEventForDentalCADRPC(
                            $"{nameof(SmileVidGenerator)}.{nameof(UploadSmileVid)}.UploadRestorativesForSmileVid.Canceled(PatientIdForBackend=\"{PatientIdForBackend}\", CurrentState={CurrentState})", requestReason: requestReason?.ToSessionEventString());

                        SmileVidStatisticsUtil.StatisticLogsUsage(
                            "ChangeToothNumbersAsync_Canceled",
                            "Generator_UploadSmileVid");
                    }
                    else
                    {
                        SmileVidStatisticsUtil.StatisticLogsUsage(
                            "ChangeToothNumbersAsync_Aborted",
                            "Generator_UploadSmileVid");
                        ErrorReporting.AddSessionEventForDentalCADRPC(
                            $"{nameof(SmileVidGenerator)}.ToothNumberMismatchesFound.{nameof(ChangeToothNumbersAsync)}.AbortedWithException(PatientIdForBackend=\"{PatientIdForBackend}\", CurrentState={CurrentState}, ToothNumberSwitch=\"{GetInstructionForDisplay(instructions)}\", Exception={ex.GetExceptionMessageIncludingInnerExceptions()}))", requestReason: requestReason?.ToSessionEventString());

                        if (!SolverenNotificationWithRelationToOnlinePortals.ShowForDentalServiceRelatedTaskException(ex, "DentalServicesOperation.SmileVid.Notification.SegmentationFailedPull", "DentalServicesOperation.SmileVid.Notification.SegmentationFailed.Title", nameof(SmileVidGenerator) + "." + nameof(ChangeToothNumbersAsync)))
                        {
                            ErrorReporting.HandleException(new Exception($"{nameof(SmileVidGenerator)}.{nameof(ChangeToothNumbersAsync)}.FailedWithException", ex), false, "ServiceRequestReason=" + requestReason?.ToSessionEventString());
                        }
                    }

                    CancelAllTasks();
                    CurrentState = State.SmileVidAborted;
                }
            }

            if (ApplicationSettings.SmileVideoAutomaticToothNumberMismatchResolveEnabled)
            {
                // Compares the local jaw with the last segmentation result, using the part type
                // chosen above.
                var toothMismatchSolver =
                    new BoundingBoxBasedSolver(Jaw!, _smileVidModel.LastMidasResult!, toothPartTypeForMismatchSolving);
                if (toothMismatchSolver.HasToothNumberMismatches)
                {
                    SmileVidStatisticsUtil.StatisticLogsUsage("ToothNumberMismatchesFound",
                        "Generator_UploadSmileVid");
                    ErrorReporting.AddSessionEventForDentalCADRPC(
                        $"{nameof(SmileVidGenerator)}.{nameof(UploadSmileVid)}.Segmentation.ToothNumberMismatchesFound(PatientIdForBackend=\"{PatientIdForBackend}\", CurrentState={CurrentState})", requestReason: requestReason?.ToSessionEventString());

                    var toothNumbersOnlyInMidas = toothMismatchSolver.ToothNumbersOnlyInMidas.ToList();
                    var toothNumbersOnlyInDentalCad = toothMismatchSolver.ToothNumbersOnlyInDentalCad.ToList();
                    // The return value tells whether every mismatch can be resolved. Instructions
                    // can exist even when it is false, and in that case the automatic option is
                    // not offered.
                    var canBeResolvedAutomatically = toothMismatchSolver.TryResolveToothNumberMismatches(out var changeInstructions);
                    if (changeInstructions.Any())
                    {
                        var messageBoxForAutomaticToothConversion = new MultiMessageBoxItemData(
                            ConfigBase.Translation["SmileDesign.SmileVid.VideoUpload.SegmentationMismatch.AutomaticSuggestion.MessageBox.Title"],
                            ConfigBase.Translation.StringFormat(
                                "SmileDesign.SmileVid.VideoUpload.SegmentationMismatch.AutomaticSuggestion.MessageBox.Body",
                                string.Join('\n', changeInstructions)),
                            ConfigBase.Icon["AcceptIcon"] as ImageSource);

                        var messageBoxForRemovalOfEntity = new MultiMessageBoxItemData(
                            ConfigBase.Translation["SmileDesign.SmileVid.VideoUpload.SegmentationMismatch.AutomaticSuggestion.MessageBox.Cancel.Title"],
                            ConfigBase.Translation["SmileDesign.SmileVid.VideoUpload.SegmentationMismatch.AutomaticSuggestion.MessageBox.Cancel.Text"],
                            ConfigBase.Icon["Cancel.Icon"] as ImageSource);

                        var messageBoxForContinueAnyway = new MultiMessageBoxItemData(
                            ConfigBase.Translation["SmileDesign.SmileVid.VideoUpload.SegmentationMismatch.AutomaticSuggestion.MessageBox.ProceedAnyway.Title"],
                            ConfigBase.Translation["SmileDesign.SmileVid.VideoUpload.SegmentationMismatch.AutomaticSuggestion.MessageBox.ProceedAnyway.Text"],
                            ConfigBase.Icon["AcceptIcon"] as ImageSource);

                        // The options are ordered as automatic fix (when offered), continue
                        // anyway, cancel. With all three present, for example, choosing index 1
                        // matches neither branch below, and the upload continues with the
                        // mismatches left in place.
                        var multiMessageBoxOptions = new List<MultiMessageBoxItemData>();
                        if (canBeResolvedAutomatically)
                        {
                            multiMessageBoxOptions.Add(messageBoxForAutomaticToothConversion);
                        }
                        multiMessageBoxOptions.Add(messageBoxForContinueAnyway);
                        multiMessageBoxOptions.Add(messageBoxForRemovalOfEntity);

                        var multiMessageBoxResult = MultiMessageBox.Show(ConfigBase.Translation["SmileDesign.SmileVid.VideoUpload.SegmentationMismatch.Title"], GetNotificationContentString(ToothList.ToothNumbersForDisplay(toothNumbersOnlyInMidas), ToothList.ToothNumbersForDisplay(toothNumbersOnlyInDentalCad)), multiMessageBoxOptions, MessageBoxImage.Question);

                        // The instruction list is logged before the user's choice is applied,
                        // whatever that choice was.
                        string ToothInstructionsCsv = GetInstructionForDisplay(changeInstructions); 
                        SmileVidStatisticsUtil.StatisticLogsUsage("ChangeToothNumbersAsync",
                            "Generator_UploadSmileVid");
                        ErrorReporting.AddSessionEventForDentalCADRPC(
                            $"{nameof(SmileVidGenerator)}.{nameof(UploadSmileVid)}.Segmentation.ToothNumberMismatchesFound.{nameof(ChangeToothNumbersAsync)}(PatientIdForBackend=\"{PatientIdForBackend}\", CurrentState={CurrentState}, ToothNumberSwitch=\"{ToothInstructionsCsv}\")", requestReason: requestReason?.ToSessionEventString());

                        // The chosen index is compared with each option's position in the list,
                        // because the list length depends on whether the automatic fix is offered.
                        if (multiMessageBoxResult == multiMessageBoxOptions.IndexOf(messageBoxForAutomaticToothConversion))
                        {
                            await UpdateToothNumbersAsyncDefault(changeInstructions);
                        }
                        else if (multiMessageBoxResult == multiMessageBoxOptions.IndexOf(messageBoxForRemovalOfEntity))
                        {
                            // Cancelling here aborts the upload; the state check further down then
                            // makes the method return false.
                            CancelAllTasks();
                            CurrentState = State.SmileVidAborted;
                        }
                    }
                    else
                    {
                        // When the solver produces no instructions at all, this is only logged and
                        // counted, and the upload continues without asking the user.
                        SmileVidStatisticsUtil.StatisticLogsUsage(
                            "GenerateAutomaticFixesFailed",
                            "Generator_UploadSmileVid");
                        ErrorReporting.AddSessionEventForDentalCADRPC(
                            $"{nameof(SmileVidGenerator)}.{nameof(UploadSmileVid)}.Segmentation.ToothNumberMismatchesFound.GenerateAutomaticFixesFailed(PatientIdForBackend=\"{PatientIdForBackend}\", CurrentState={CurrentState})", requestReason: requestReason?.ToSessionEventString());
                    }
                }
            }
        }

        string GetNotificationContentString(
            string faultyMoveListToothNumbersCsv, string faultySegmentedToothNumbersCsv)
        {
            // Set when any part of the local jaw reports the virtual tooth extraction processor.
            // In that case an extra note is added to the message.
            var notContainsExtractedTeeth = Jaw!.AllParts.Any(part => part.GetProcessorsUsed("DentalProcessors.VirtualToothExtractionProcessor"));
            string content = string.Empty;
            // The first argument receives the numbers found only in the segmented result and the
            // second those found only locally. Each list adds its own line only when it is not
            // empty, and the advice text always follows.
            content += faultyMoveListToothNumbersCsv.Length > 0
                ? ConfigBase.Translation.StringFormat(
                    "SmileDesign.SmileVid.VideoUpload.SegmentationMismatch.Midas", faultyMoveListToothNumbersCsv) + "\n"
                : string.Empty;
            content += faultySegmentedToothNumbersCsv.Length > 0
                ? ConfigBase.Translation.StringFormat(
                    "SmileDesign.SmileVid.VideoUpload.SegmentationMismatch.DentalCad", faultySegmentedToothNumbersCsv) + "\n"
                : string.Empty;
            content += ConfigBase.Translation["SmileDesign.SmileVid.VideoUpload.SegmentationMismatch.Advice"];
            if (notContainsExtractedTeeth)
            {
                content += "\n\n" + ConfigBase.Translation[
                    "SmileDesign.SmileVid.VideoUpload.SegmentationMismatch.ExtractedTeeth"];
            }

            return content;
        }

        #endregion //ToothMismatch

        var restorativeUploadResult = OrthoErrorCode.UploadError;
        // The restorative upload happens from SegmentationDone, or from the SmileVidRunning that
        // this call took in the lock above. Any other state here ends in the FailedDueToWrongState return.
        if (CurrentState == State.SegmentationDone || (CurrentState == State.SmileVidRunning && stateBeforeSegmentation == State.SmileVidRunning))
        {
            ErrorReporting.AddSessionEventForDentalCADRPC(
                $"{nameof(SmileVidGenerator)}.{nameof(UploadSmileVid)}.UploadRestorativesForSmileVid(PatientIdForBackend=\"{PatientIdForBackend}\", CurrentState={CurrentState})", requestReason: requestReason?.ToSessionEventString());
            SmileVidStatisticsUtil.StatisticLogsUsage("UploadRestorativesForSmileVid",
                "Generator_UploadSmileVid");
            // Setting SmileVidRunning also when coming from SegmentationDone makes concurrent
            // UploadSmileVid calls fail at the gate.
            CurrentState = State.SmileVidRunning;
            try
            {
                // Without a bite step, OperationStep.Fipos is used. The call receives the caller's
                // cancellation token.
                var result = await _smileVidModel!.UploadRestoratives(uploadData, null, biteStep ?? OperationStep.Fipos, authContext,
                    cancellationToken, requestReason);
                if (result != OrthoErrorCode.Ok)
                {
                    if (result == OrthoErrorCode.OperationCanceled)
                    {
                        // else we cancelled the SolverenOrthoProtoClient .. but there is not really a reasonable cancellation token here..
                        throw new OperationCanceledException();
                    }

                    throw new OrthoErrorCodeException(result);
                }
            }
            catch (Exception ex)
            {
                // Cancellation ends in SmileVidAborted and any other failure in SmileVidFailed;
                // both return false.
                if (ex.IsOperationCancelledExceptionOrSimilarCause())
                {
                    ErrorReporting.AddSessionEventForDentalCADRPC(
                        $"{nameof(SmileVidGenerator)}.{nameof(UploadSmileVid)}.UploadRestorativesForSmileVid.Canceled(PatientIdForBackend=\"{PatientIdForBackend}\", CurrentState={CurrentState})", requestReason: requestReason?.ToSessionEventString());

                    SmileVidStatisticsUtil.StatisticLogsUsage(
                        "UploadRestorativesForSmileVid_Canceled",
                        "Generator_UploadSmileVid");

                    CurrentState = State.SmileVidAborted;
                }
                else
                {
                    if (!SolverenNotificationWithRelationToOnlinePortals.ShowForDentalServiceRelatedTaskException(
                            ex, "DentalServicesOperation.SmileVid.Notification.UploadRestorativesFailed",
                            "DentalServicesOperation.SmileVid.Notification.UploadRestorativesFailed.Title",
                            $"{nameof(SmileVidGenerator)}.{nameof(UploadSmileVid)}.UploadRestoratives"
                        ))
                    {
                        ErrorReporting.HandleException(
                        new Exception($"{nameof(SmileVidGenerator)}.{nameof(UploadSmileVid)}.UploadRestorativesForSmileVid.FailedWithException", ex), 
                        false, "ServiceRequestReason=" + requestReason?.ToSessionEventString());
                    }

                    ErrorReporting.AddSessionEventForDentalCADRPC(
                        $"{nameof(SmileVidGenerator)}.{nameof(StartSegmentationAsync)}.{nameof(SmileVidModel.PullSegmentedJaw)}.FailedWithException(PatientIdForBackend=\"{PatientIdForBackend}\", Exception={ex.GetExceptionMessageIncludingInnerExceptions()})", requestReason: requestReason?.ToSessionEventString());
                    CurrentState = State.SmileVidFailed;
                }

                return false;
            }

            // SmileVidDone lets a later UploadSmileVid or StartSegmentationAsync pass its gate
            // again.
            CurrentState = State.SmileVidDone;
            ErrorReporting.AddSessionEventForDentalCADRPC(
                $"{nameof(SmileVidGenerator)}.{nameof(UploadSmileVid)}.UploadRestorativesForSmileVid.Finished(PatientIdForBackend=\"{PatientIdForBackend}\", CurrentState={CurrentState})", requestReason: requestReason?.ToSessionEventString());
            SmileVidStatisticsUtil.StatisticLogsUsage(
                "UploadRestorativesForSmileVid_Finished",
                "Generator_UploadSmileVid");
            return true;
        }

        // Reached when the state was changed during this call, for example to SmileVidAborted by
        // the mismatch handling.
        ErrorReporting.AddSessionEventForDentalCADRPC(
            $"{nameof(SmileVidGenerator)}.{nameof(UploadSmileVid)}.FailedDueToWrongState(PatientIdForBackend=\"{PatientIdForBackend}\", CurrentState={CurrentState})", requestReason: requestReason?.ToSessionEventString());
        SmileVidStatisticsUtil.StatisticLogsUsage("FailedDueToWrongState",
            "Generator_UploadSmileVid");
        return false;
    }
    #endregion //UploadSmileVid

    #region Tooth Numbers

    public async Task<OrthoErrorCode> ChangeToothNumbersAsync(IReadOnlyList<SwitchToothNumberInstruction> switchToothNumberInstructions, AuthenticationContext authContext, CancellationToken cancelToken, ServiceRequestReason requestReason)
    {
        // A null or empty list is a success without any backend call.
        if (switchToothNumberInstructions.IsNullOrEmpty())
        {
            return OrthoErrorCode.Ok;
        }

        ErrorReporting.AddSessionEventForDentalCADRPC(
            $"{nameof(SmileVidGenerator)}.{nameof(ChangeToothNumbersAsync)}(PatientIdForBackend=\"{PatientIdForBackend}\", CurrentState={CurrentState})", requestReason: requestReason?.ToSessionEventString());

        // ToDictionary throws ArgumentException when two instructions share a source number;
        // ValidateDuplicateAssignment checks for this first.
        var dictionaryWithFdiToothNumberReference = switchToothNumberInstructions.ToDictionary(
            switchToothNumberInstruction => switchToothNumberInstruction.SourceToothNumberFdi,
            switchToothNumberInstruction => switchToothNumberInstruction.DestinationToothNumberFdi);

        try
        {
            // Error codes are turned into exceptions, logged and rethrown, so the caller decides
            // how to report them.
            var result = await _smileVidModel!.ChangeToothNumbers(dictionaryWithFdiToothNumberReference, authContext,
                cancelToken, requestReason);
            if (result != OrthoErrorCode.Ok)
            {
                if (result == OrthoErrorCode.OperationCanceled)
                {
                    // else we cancelled the SolverenOrthoProtoClient .. but there is not really a reasonable cancellation token here..
                    throw new OperationCanceledException();
                }

                throw new OrthoErrorCodeException(result);
            }
        }
        catch (Exception ex)
        {
            ErrorReporting.AddSessionEventForDentalCADRPC(
                $"{nameof(SmileVidGenerator)}.{nameof(ChangeToothNumbersAsync)}.ChangeToothNumbersFailedWithException(PatientIdForBackend=\"{PatientIdForBackend}\", CurrentState={CurrentState}, Exception={ex.GetExceptionMessageIncludingInnerExceptions()})", requestReason: requestReason?.ToSessionEventString());
            
            throw;
        }

        // The notification is shown only after the backend accepted the renumbering, and before
        // the jaw is pulled again.
        SolverenNotification.Show(ConfigBase.Translation.StringFormat("SmileVid.ToothMismatch.SwitchTeeth.Result.Message",
                string.Join('\n', switchToothNumberInstructions)),
            ConfigBase.Translation["SmileVid.ToothMismatch.SwitchTeeth.Result.Title"],
            MessageBoxImage.Information);

        ErrorReporting.AddSessionEventForDentalCADRPC(
            $"{nameof(SmileVidGenerator)}.{nameof(ChangeToothNumbersAsync)}.{nameof(_smileVidModel.PullSegmentedJaw)}(PatientIdForBackend=\"{PatientIdForBackend}\", CurrentState={CurrentState})", requestReason: requestReason?.ToSessionEventString());
        try
        {
            // Pulls the segmented jaw again after the renumbering. A failure here is also logged
            // and rethrown.
            var result = await _smileVidModel.PullSegmentedJaw(authContext, cancelToken, requestReason);
            if (result != OrthoErrorCode.Ok)
            {
                if (result == OrthoErrorCode.OperationCanceled)
                {
                    // else we cancelled the SolverenOrthoProtoClient .. but there is not really a reasonable cancellation token here..
                    throw new OperationCanceledException();
                }

                throw new OrthoErrorCodeException(result);
            }
        }
        catch (Exception ex)
        {
            ErrorReporting.AddSessionEventForDentalCADRPC(
                $"{nameof(SmileVidGenerator)}.{nameof(ChangeToothNumbersAsync)}.{nameof(_smileVidModel.PullSegmentedJaw)}FailedWithException(PatientIdForBackend=\"{PatientIdForBackend}\", CurrentState={CurrentState}, Exception={ex.GetExceptionMessageIncludingInnerExceptions()})", requestReason: requestReason?.ToSessionEventString());
            throw;
        }

        return OrthoErrorCode.Ok;
    }

    public async Task RemoveTeeth(IReadOnlySet<SwitchToothNumberInstruction> deleteInstructions, AuthenticationContext authContext,
        CancellationToken cancelToken, ServiceRequestReason requestReason)
    {
        // A null or empty set returns without a backend call.
        if (deleteInstructions == null || deleteInstructions.Count == 0)
        {
            return;
        }

        // Only the source numbers are sent, collected into a set so each tooth is listed once.
        var fdiToothNumberReferencesForDeletion = new HashSet<int>(deleteInstructions
            .Select(instruction => instruction.SourceToothNumberFdi));

        // Any result other than Ok, including cancellation, ends the method quietly, with no
        // notification, no pull and no exception.
        var result = await _smileVidModel!.RemoveTeeth(fdiToothNumberReferencesForDeletion, authContext,
            cancelToken, requestReason);
        if (result != OrthoErrorCode.Ok)
        {
            return;
        }

        SolverenNotification.Show(ConfigBase.Translation.StringFormat("SmileVid.ToothMismatch.DeleteTeeth.Result.Message",
                string.Join('\n', deleteInstructions)),
            ConfigBase.Translation["SmileVid.ToothMismatch.DeleteTeeth.Result.Title"],
            MessageBoxImage.Information);

        // The pull's own result code is not checked.
        await _smileVidModel.PullSegmentedJaw(authContext, cancelToken, requestReason, false);
    }

    #region Tooth Number Validation

    public bool ChangeToothNumberInstructionValidation(IReadOnlyList<SwitchToothNumberInstruction> switchToothNumberInstructions)
    {
        // An empty list is rejected here, while ChangeToothNumbersAsync treats it as nothing to
        // do.
        if (switchToothNumberInstructions.IsNullOrEmpty())
        {
            return false;
        }

        var toothNumberRemappingTable = switchToothNumberInstructions.ToDictionary(
            switchToothNumberInstruction => switchToothNumberInstruction.SourceToothNumberFdi,
            switchToothNumberInstruction => switchToothNumberInstruction.DestinationToothNumberFdi);

        // Simulates the renumbering: source numbers are removed and destinations added. For
        // example, segmented [11,12,21] with 12 to 21 gives [11,21,21], so 21 is reported and
        // false is returned; with 12 to 22 it gives [11,21,22], which is valid.
        var resultingToothNumbers = GetSegmentedToothNumbersFromLastRunFdi().ToList();
        resultingToothNumbers.RemoveAll(toothNumber => toothNumberRemappingTable.Keys.Contains(toothNumber));
        resultingToothNumbers.AddRange(toothNumberRemappingTable.Values);
        var duplicates = GetDuplicates(resultingToothNumbers);
        if (duplicates.Count > 0)
        {
            var toothNumberCsv = string.Empty;
            duplicates.ForEach((toothNumber) =>
            {
                toothNumberCsv += (I18nProvider.GetToothNumberForDisplay(toothNumber) + ", ");
            });
            string formattedToothNumbersCsv = toothNumberCsv.TrimEnd(' ', ',');

            SolverenNotification.Show(
                ConfigBase.Translation.StringFormat("SmileDesign.ToothMismatch.Validation.Error.Message", formattedToothNumbersCsv),
                ConfigBase.Translation["SmileDesign.ToothMismatch.Validation.Error.Title"],
                MessageBoxImage.Error);

            return false;
        }

        return true;
    }

    /// <summary>
    /// Ensures there is no tooth number duplicate in the resulting bit
    /// </summary>
    /// <param name="toothNumberInstructions"></param>
    /// <returns></returns>
    public bool ValidateDuplicateAssignment(IReadOnlyList<SwitchToothNumberInstruction> toothNumberInstructions)
    {
        // Sources are checked before destinations, and the first duplicate found shows its message
        // and returns false. Example: 11 to 21 and 12 to 21 pass the source check and fail on
        // destination 21.
        var duplicates = GetDuplicates(toothNumberInstructions
            .Select(instruction => instruction.SourceToothNumberFdi).ToList());
        if (duplicates.Count > 0)
        {
            SolverenNotification.Show(
                ConfigBase.Translation["SmileDesign.ToothMismatch.Validation.Remote.DuplicateAssignment.Message"],
                ConfigBase.Translation["SmileDesign.ToothMismatch.Validation.DuplicateAssignment.Title"],
                MessageBoxImage.Error);

            return false;
        }

        duplicates = GetDuplicates(toothNumberInstructions
            .Select(instruction => instruction.DestinationToothNumberFdi).ToList());
        if (duplicates.Count > 0)
        {
            SolverenNotification.Show(
                ConfigBase.Translation["SmileDesign.ToothMismatch.Validation.NewToothNumber.DuplicateAssignment.Message"],
                ConfigBase.Translation["SmileDesign.ToothMismatch.Validation.DuplicateAssignment.Title"],
                MessageBoxImage.Error);
            return false;
        }

        return true;
    }

    private List<int> GetDuplicates(IReadOnlyList<int> input)
    {
        // Sorting puts equal values next to each other, so a value that appears k times is added
        // k-1 times. For example, [3,1,3,3] gives [3,3]. Empty or single-item input returns an
        // empty list.
        var inputSorted = input.OrderBy(item => item).ToList();
        var duplicates = new List<int>();
        for (int i = 0; i < inputSorted.Count - 1; i++)
        {
            if (inputSorted[i] == inputSorted[i + 1])
            {
                duplicates.Add(inputSorted[i]);
            }
        }

        return duplicates;
    }

    #endregion //Tooth Number Validation

    #endregion //ToothNumbers

    #region Video Generation

    public async Task<(bool Success, string VideoGenerationVersion)> UploadVideoAsync(string patientId,
        string videoFileFormat, Stream inputStream, AuthenticationContext authContext, ServiceRequestReason requestReason,
        CancellationToken cancelToken)
    {
        // Passes through to the model with the patient id supplied by the caller, not
        // PatientIdForBackend.
        return await _smileVidModel!.UploadVideoAsync(patientId, videoFileFormat, inputStream,
            authContext, requestReason, cancelToken);
    }

    public async Task<(bool Success, string VideoGenerationVersion)> GenerateVideoAsync(GenerateVideoRequest.Types.PipelineParameters generateVideoParams,
        string videoId,string disclaimerLanguage, float videoDurationSeconds,
        PlanningId planningId, ServiceRequestReason requestReason, CancellationToken cancelToken)
    {
        // Uses PatientIdForBackend, so Configure or a stored jaw id must have provided one.
        return await _smileVidModel!.GenerateVideoAsync(generateVideoParams, PatientIdForBackend!, videoId, disclaimerLanguage, videoDurationSeconds, planningId, requestReason, cancelToken);
    }
    #endregion

    public Task<AuthenticationContext?> AuthorizeOperation(OperationId operation, CancellationToken cancelToken, ServiceRequestReason requestReason)
    {
        // Calls a static model method, so it works even before Configure.
        return SmileVidModel.AuthorizeOperation(operation, cancelToken, requestReason);
    }

    internal static ToothPartType DetectToothPartTypeWithMostOccurrences(IJaw jaw)
    {
        // Counts how often each segmented part type, including the ortho planned tooth type,
        // occurs across all teeth of the jaw.
        var toothPartTypeWithOccurrences =
            jaw.Teeth.SelectMany(tooth => tooth.ToothPartTypes.Where(partType =>
                ToothPartTypeCollection.SegmentedToothPartTypesIncludingOrthoPlannedTooth.Contains(partType)).ToList())
                .Aggregate(new Dictionary<ToothPartType, int>(), (aggregate, partType) =>
                {
                    if (!aggregate.TryAdd(partType, 1))
                    {
                        aggregate[partType]++;
                    }

                    return aggregate;
                });

        // When OrthoCurveAdjustOnly ties with a segmented part type, it is removed so the
        // segmented type wins. For example, counts of 14 and 14 return the segmented type.
        if (toothPartTypeWithOccurrences.TryGetValue(ToothPartType.OrthoCurveAdjustOnly, out var occurrences) &&
            toothPartTypeWithOccurrences.Any(keyValuePair =>
                ToothPartTypeCollection.SegmentedToothPartTypes.Contains(keyValuePair.Key) &&
                keyValuePair.Value == occurrences))
        {
            toothPartTypeWithOccurrences.Remove(ToothPartType.OrthoCurveAdjustOnly);
        }

        // Other ties go to the first maximum MaxBy meets. A jaw with none of these part types
        // gives an empty count, and MaxBy over key-value pairs then throws
        // InvalidOperationException.
        return toothPartTypeWithOccurrences.MaxBy(keyValuePair => keyValuePair.Value).Key;
    }
}
