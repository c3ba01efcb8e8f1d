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
}
