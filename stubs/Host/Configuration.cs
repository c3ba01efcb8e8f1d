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
    }

    public static class ConfigBase
    {
        public static ApplicationSettingsProviderBase ApplicationSettings { get; set; } = new DentalData.ApplicationSettingsProviderCAD();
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
