namespace DentalData.Config;

/// <summary> The settings this library reads. Defaults point at a backend on this machine. </summary>
public static class ApplicationSettings
{
    /// <summary> Base address of the cloud backend: gRPC services and /available-operations. </summary>
    public static string CloudBackendAddress { get; set; } = "http://localhost:5000";

    public static bool CloudBackendEnabled { get; set; } = true;

    public static bool CloudBackendForbidden { get; set; }

    public static long CloudBackendModelRepoMaxBlobSizeBytes { get; set; } = 512L * 1024 * 1024;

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
}
