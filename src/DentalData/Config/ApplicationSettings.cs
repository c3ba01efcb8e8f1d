namespace DentalData.Config;

/// <summary> The settings this library reads. Defaults point at a backend on this machine. </summary>
public static class ApplicationSettings
{
    /// <summary> Base address of the cloud backend: gRPC services and /available-operations. </summary>
    public static string CloudBackendAddress { get; set; } = "http://localhost:5000";

    public static bool CloudBackendEnabled { get; set; } = true;

    public static bool CloudBackendForbidden { get; set; }

    public static long CloudBackendModelRepoMaxBlobSizeBytes { get; set; } = 512L * 1024 * 1024;

    /// <summary> The model file of the local face-landmark detector (smile design). </summary>
    public static string SmileDesignDetectionModelFileNameFullPath { get; set; } = Path.Combine(AppContext.BaseDirectory, "SmileDesign", "face-landmarks.model");

    public static int CloudBackendConnectivityDelaySendTestForSimulationOfHighPingMS { get; set; }

    public static int CloudBackendConnectivityDentalServiceHttpClientHandlerLoggingLevel { get; set; }

    /// <summary> Gap width in mm to leave for a tooth, indexed by its FDI number (the mesio-distal width of such a tooth). </summary>
    public static double[] OrthoGapModeDistancesPerToothNumber { get; set; } = BuildToothWidths();

    public static bool OrthoOverrideGapWithPonticWidth { get; set; }

    public static double OrthoPonticSizeCalculationCorrectionFactor { get; set; } = 1.0;

    public static bool OrthoDoNotSendKeepGapAsIntervalRestriction { get; set; }

    static double[] BuildToothWidths()
    {
        double[] upper = [8.5, 6.5, 7.5, 7.0, 6.5, 10.0, 9.0, 8.5], lower = [5.0, 5.5, 7.0, 7.0, 7.0, 11.0, 10.5, 10.0];
        var widths = new double[49];
        for (int position = 1; position <= 8; position++)
        {
            widths[10 + position] = widths[20 + position] = upper[position - 1];
            widths[30 + position] = widths[40 + position] = lower[position - 1];
        }
        return widths;
    }

    /// <summary> Temporary folder of the program (debug copies of meshes go below it). </summary>
    public static string TEMP { get; set; } = Path.GetTempPath().TrimEnd(Path.DirectorySeparatorChar);

    public static bool MeshSaveToDebugFile { get; set; }

    public static bool CloudBackendMeshSaveToDebugFile { get; set; }

    public static bool CloudBackendMeshWithTextures { get; set; } = true;

    public static bool CloudBackendMeshIgnoreCacheForUpload { get; set; }

    public static int CloudBackendMeshDelayUploadArtificiallyMS { get; set; }

    public static int CloudBackendMeshServiceMaxBlobSizeBytes { get; set; } = 512 * 1024 * 1024;

    /// <summary> Vertices per KB of a compressed mesh, for upload time estimates; must be positive. </summary>
    public static int CloudBackendMeshVerticesPerKByte { get; set; } = 40;

    public static int CloudBackendThroughputFallbackUploadBytesPerSecond { get; set; } = 1_000_000;

    /// <summary> Penalty for a skipped tooth position in the backend's tooth detection; null leaves it to the backend. </summary>
    public static float? CloudBackendMultiToothSegmentationPerformAutoDetectionSkipPenalty { get; set; }

    /// <summary> Name of the backend environment shown in notifications and QR strings; any other than "Production" is shown with the message. </summary>
    public static string CloudBackendAddressEnvironment { get; set; } = "Local";

    public static bool CloudBackendConnectivityTotalCreditsAPIEnabled { get; set; } = true;

    public static TimeSpan CloudBackendConnectivityTotalCreditsRefreshInterval { get; set; } = TimeSpan.FromMinutes(10);

    public static TimeSpan CloudBackendConnectivityTotalCreditsRefreshIntervalSoon { get; set; } = TimeSpan.FromMinutes(1);

    /// <summary> Operation ids that may be listed; null lists every one. </summary>
    public static string[] CloudBackendListedServicesWhitelist { get; set; }

    /// <summary> Operation ids that are never listed; null drops none. </summary>
    public static string[] CloudBackendListedServicesBlacklist { get; set; }

    public static bool CloudBackendSolverenNotificationWithRelationToOnlinePortalsSendErrorReport { get; set; } = true;

    public static bool CloudBackendSolverenNotificationWithRelationToOnlinePortalsSendErrorReportForOutOfQuota { get; set; }

    public static bool CloudBackendSolverenNotificationShowQRCode { get; set; } = true;

    public static bool SolverenNotificationQRCodeEnabled { get; set; } = true;

    public static bool CloudBackendLinkToSolverenNotificationWithRelationToOnlinePortals { get; set; } = true;

    public static int CloudBackendThroughputFallbackDownloadBytesPerSecond { get; set; } = 1_000_000;

    /// <summary> Seconds a crown generation takes on the backend when the backend's features do not say. </summary>
    public static double CloudBackendCrownGenerationEstimatedDuration { get; set; } = 60;

    /// <summary> Share of the estimated duration that each tooth beyond the first adds. </summary>
    public static double CloudBackendCrownGenerationEstimatedDurationFactorPerAdditionalTooth { get; set; } = 0.25;

    /// <summary> Measure the connection before a crown generation when no upload rate is known. </summary>
    public static bool CloudBackendCrownGenerationMeasureThroughputRequired { get; set; }

    /// <summary> Triangles of a generated crown, for download time estimates. </summary>
    public static int CloudBackendCrownGenEstimatedNumberOfTrianglesForCrown { get; set; } = 20_000;

    /// <summary> Debug: a positive value fails each crown generation with DeadlineExceeded after that many seconds. </summary>
    public static int CloudBackendCrownGenerationDebugSimulateCalculationFailureAfterSecondsInDownloadMeshes { get; set; }

    /// <summary> Show the crown feedback calls with their tooth numbers in the service status monitor. </summary>
    public static bool CloudBackendCrownGenerationReportAcceptedCrownShown { get; set; }

    /// <summary> Give each case a new random backend patient id instead of one derived from the project. </summary>
    public static bool UseRandomPatientId { get; set; }

    /// <summary> Prefix of the backend patient ids this program derives ("prefix:..."). </summary>
    public static string SolverenOrthoPatientIdForSolverenOrthoBackendPrefix { get; set; } = "local";

    /// <summary> A fixed backend patient id for every case (debugging); null derives one per case. </summary>
    public static string SolverenOrthoPatientIdForSolverenOrthoBackend { get; set; }

    /// <summary> Derive the backend patient id from the project name alone, where there is one. </summary>
    public static bool SolverenOrthoPatientIdForSolverenOrthoBackendUseProjectNameOnlyAsDefault { get; set; }

    /// <summary> Import the backend's segmented teeth in low resolution (alone) into the jaw. </summary>
    public static bool SolverenOrthoShowLowResMidasSegmentation { get; set; }

    /// <summary> Import the backend's segmented teeth in high resolution into the jaw; with neither setting nothing is imported. </summary>
    public static bool SolverenOrthoShowHighResMidasSegmentation { get; set; } = true;

    /// <summary> Debug: draw the axes of imported segmented teeth. </summary>
    public static bool SolverenOrthoVisualizeToothAxes { get; set; }

    /// <summary> Seconds a SmileVid upload waits for a running segmentation. </summary>
    public static int SmileVideoGeneratorWaitTimeSecondsMax { get; set; } = 60;

    /// <summary> Offer to solve tooth-number mismatches between the jaw and the segmentation before a SmileVid upload. </summary>
    public static bool SmileVideoAutomaticToothNumberMismatchResolveEnabled { get; set; } = true;

    /// <summary> Leave out restoratives whose tooth the segmentation does not have. </summary>
    public static bool SmileVideoIgnoreRestorativesWithoutTeeth { get; set; } = true;
}
