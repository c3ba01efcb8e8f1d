// Stand-in for the CAD program's configuration and telemetry that hosts this library: settings
// providers, session events, error reports and usage statistics. Events go to Trace and are kept
// in memory; nothing is sent anywhere.
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Reflection;

namespace DentalConfig
{
    public class ApplicationSettingsProviderBase
    {
        public Assembly AssemblyForVersion { get; set; } = typeof(ApplicationSettingsProviderBase).Assembly;
        public int EngineBuild { get; set; } = 1;
        public string LanguageId { get; set; } = "en";
        public string VendorProductName { get; set; }
    }

    public static partial class ConfigBase
    {
        public static ApplicationSettingsProviderBase ApplicationSettings { get; set; } = new DentalData.ApplicationSettingsProviderCAD();

        /// <summary> The program is being shut down hard; errors are no longer reported. </summary>
        public static bool HasHardShutdownStarted { get; set; }
    }

    public static class ErrorReporting
    {
        public static readonly string StartGuid = Guid.NewGuid().ToString();
        public static readonly DateTime StartTime = DateTime.Now;
        public static readonly ConcurrentQueue<string> SessionEvents = new();
        public static readonly ConcurrentQueue<Exception> ReportedExceptions = new();
        public static readonly ConcurrentDictionary<string, string> MetaData = new();

        public static void AddSessionEvent(string sessionEvent)
        {
            SessionEvents.Enqueue(sessionEvent);
            Trace.WriteLine(sessionEvent, "SessionEvent");
        }

        public static void HandleExceptionHiddenButReportAsOnlineServiceError(Exception exc, string context)
        {
            ReportedExceptions.Enqueue(exc);
            Trace.WriteLine($"{context}: {exc}", "ErrorReport");
        }

        /// <summary> An exception the program reports (kept with the others); <paramref name="hidden"/> reports it without telling the user. </summary>
        public static void HandleException(Exception exc, bool hidden = false, string context = null)
        {
            ReportedExceptions.Enqueue(exc);
            Trace.WriteLine($"{context}{(hidden ? " (hidden)" : "")}: {exc}", "ErrorReport");
        }

        // Session events of the calls to the dental services. The overloads follow the call shapes of the
        // CAD program's logger; all of them end in one line of the session log.
        public static void AddSessionEventForDentalCADRPC(string message, bool newProblem = false, string codeFile = null, string method = null, string useCaseId = null, string requestReason = null, string iid = null, string additional = null, object reason = null)
            => AddRpcEvent("", message, method, useCaseId ?? iid, requestReason ?? additional ?? reason?.ToString());

        public static void AddSessionEventForDentalCADRPC(string message, bool sendNow, string useCaseId, string requestReason)
            => AddRpcEvent("", message, null, useCaseId, requestReason);

        public static void AddSessionEventForDentalCADRPC(string message, string className, bool newProblem, string useCaseId = null, string requestReason = null)
            => AddRpcEvent("", message, className, useCaseId, requestReason);

        public static void AddSessionEventForDentalCADRPC(string message, string className, string method, bool newProblem, string useCaseId = null, string requestReason = null)
            => AddRpcEvent("", message, className + "." + method, useCaseId, requestReason);

        public static void AddSessionEventForDentalCADRPCMissingResultError(string message = null, string method = null, string useCaseId = null, string requestReason = null, string iid = null, string additional = null, object reason = null)
            => AddRpcEvent("MissingResultError", message, method, useCaseId ?? iid, requestReason ?? additional ?? reason?.ToString());

        public static void AddSessionEventForDentalCADRPCResult(string message = null, string method = null, string useCaseId = null, string requestReason = null, string iid = null, string additional = null)
            => AddRpcEvent("Result", message, method, useCaseId ?? iid, requestReason ?? additional);

        public static void AddSessionEventForDentalCADRPCProgress(object progress, string message = null, string method = null, string useCaseId = null, string requestReason = null)
            => AddRpcEvent("Progress", $"{progress} {message}", method, useCaseId, requestReason);

        public static void AddSessionEventForDentalCADRPCCancellation(string className, string operation, string details = null, string requestReason = null)
            => AddRpcEvent("Cancellation", details, className + "." + operation, null, requestReason);

        static void AddRpcEvent(string kind, string message, string method, string useCaseId, string requestReason)
            => AddSessionEvent($"DentalCADRPC{kind}(Message=\"{message}\", Method=\"{method}\", UseCaseId=\"{useCaseId}\", RequestReason=\"{requestReason}\")");

        public static string GetMetaData(string key) => MetaData.TryGetValue(key, out var value) ? value : null;
    }
}

namespace DentalData
{
    public class ApplicationSettingsProviderCAD : DentalConfig.ApplicationSettingsProviderBase
    {
        public string CloudLegalDocumentChannelId { get; set; } = "release";
        public string CloudLegalDocumentClientLicenseModel { get; set; } = "any";
        public string CloudLegalDocumentClientBrandingId { get; set; } = "generic";
        public string CloudLegalDocumentClientEntity { get; set; } = "gmbh";
    }

    /// <summary> The program's viewer state; a customer id of 0 is an in-house installation. </summary>
    public static class Viewer
    {
        public static int CustomerID { get; set; }
    }
}

namespace welnodor.Maintenance
{
    public static class SolverenAppInfo
    {
        public static readonly ConcurrentDictionary<string, long> Statistics = new();

        public static void StatisticsLogUsage(string key) => StatisticsLogUsageWithCount(key, 1);
        public static void GetStatisticsLogUsage(string key) => StatisticsLogUsage(key);
        public static void StatisticsLogUsageWithCount(string key, long count) => Statistics.AddOrUpdate(key, count, (_, old) => old + count);
    }
}

namespace DentalData.SmileDesign.Helpers
{
    /// <summary> The SmileVid usage counters: one usage statistic per step and place, "SmileVid_{place}_{step}". </summary>
    public static class SmileVidStatisticsUtil
    {
        public static void StatisticLogsUsage(string step, string place) => welnodor.Maintenance.SolverenAppInfo.StatisticsLogUsage($"SmileVid_{place}_{step}");
    }
}
