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
}
