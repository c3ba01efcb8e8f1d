/*
 * Opens an order-creation web page with the system's default handler, using a query string built
 * from the jaw's planning, patient, project and order identifiers plus the active portal account.
 * Only identifiers that are set are added, each URL-encoded, followed by a UTC timestamp, a
 * notification string and license check data. The attempt and its outcome are logged as session
 * events and usage statistics. The user sees an information notification on success or an error
 * box on failure, and the returned bool reports which.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Threading.Tasks;
using System.Web;
using System.Windows;
using DentalConfig;
using DentalConfig.Utils;
using DentalData;
using DentalGUIHelper;
using Exocad.WebPortalClient;
using welnodor.Maintenance;

namespace DentalServices.Application
{
    public class OrthoCreateOrderHelper
    {
        public static async Task<bool> CreateOrder(Jaw jaw, string callerReason)
        {
            if (jaw == null)
            {
                throw new ArgumentNullException(nameof(jaw));
            }

            // Captured before the URL is built, so the Now parameter reflects when the request
            // started.
            DateTime now = DateTime.Now;
            string url = @"https://create-order.example/?";
            url += "&Reason=" + HttpUtility.UrlEncode(callerReason);

            if (jaw.PlanningId != null)
            {
                url += "&SolverenPlanningId=" + HttpUtility.UrlEncode(jaw.PlanningId.ToString());
            }

            if (string.IsNullOrWhiteSpace(jaw.PatientIdForSolverenOrthoBackend) == false)
            {
                url += "&SolverenPatientId=" + HttpUtility.UrlEncode(jaw.PatientIdForSolverenOrthoBackend);
            }

            if (string.IsNullOrWhiteSpace(jaw.ProjectGUID) == false)
            {
                url += "&ProjectGUID=" + HttpUtility.UrlEncode(jaw.ProjectGUID);
            }

            if (string.IsNullOrWhiteSpace(jaw.ProjectGUIDHistory) == false)
            {
                url += "&ProjectGUIDHistory=" + HttpUtility.UrlEncode(jaw.ProjectGUIDHistory);
            }

            if (string.IsNullOrWhiteSpace(jaw.ImportedOrderId) == false)
            {
                url += "&ImportedOrderId=" + HttpUtility.UrlEncode(jaw.ImportedOrderId);
            }

            // Adds the user id, and the email only when it is present and differs from the id, so
            // the same value is not sent twice.
            if (WebPortalService.Current?.GetActiveAccount() is {} account)
            {
                url += "&SolverenUserName=" + HttpUtility.UrlEncode(account.UserId);
                if (account.Details != null && string.IsNullOrWhiteSpace(account.Details.EMailAddress) == false && account.UserId != account.Details.EMailAddress)
                {
                    url += "&SolverenUserEmail=" + HttpUtility.UrlEncode(account.Details.EMailAddress);
                }
            }

            // Converted to UTC and formatted with the invariant culture, so the timestamp does not
            // depend on the machine's locale.
            url += "&Now=" + now.ToUniversalTime().ToString("yyyy-MM-dd-HH-mm-ss", CultureInfo.InvariantCulture);
            string solverenNotification = SolverenNotificationWithRelationToOnlinePortals.QRCodeGenerateSolverenNotificationString(
                message: "",
                title: "",
                iconKeyword: "",
                reason: "OrthoCreateOrder",
                null,
                null,
                null,
                null,
                null,
                null
            );
            // Ensures the generated parameters join the query as separate fields.
            if (solverenNotification.StartsWith("&") == false)
            {
                solverenNotification = "&" + solverenNotification;
            }

            url += solverenNotification;
            // Falls back to Unknown when no metadata exists, and is appended only if the value
            // does not already appear in the URL.
            string licenseCheckData = ErrorReporting.GetMetaData("CheckData") ?? "Unknown";
            if (url.Contains(licenseCheckData) == false)
            {
                url += "&LicenseCheckData=" + HttpUtility.UrlEncode(licenseCheckData);
            }

            ErrorReporting.AddSessionEvent($"OrthoCreateOrderOpenURL(URL=\"{url}\")");
            SolverenAppInfo.StatisticsLogUsage("OrthoCreateOrderOpenURL");

            try
            {
                // Shell execution hands the URL to the system's default handler, which
                // Process.Start needs to open a URL.
                ProcessStartInfo pi = new(url) { UseShellExecute = true };
                // Runs on a worker thread, so the awaiting caller is not held up. Exceptions from
                // starting surface at the await and reach the catch.
                await Task.Run(() => Process.Start(pi));

                SolverenNotification.Show(ConfigBase.Translation.StringFormat("OrthoCreateOrderHelperWebBrowserOpened.Details", jaw.PlanningId?.ToString(), jaw.PatientIdForSolverenOrthoBackend, jaw.ProjectGUID, jaw.ImportedOrderId),
                    ConfigBase.Translation["OrthoCreateOrderHelperWebBrowserOpened.Title"],
                    MessageBoxImage.Information);
                SolverenAppInfo.StatisticsLogUsage("OrthoCreateOrderOpenURLSucceeded");
                ErrorReporting.AddSessionEvent($"OrthoCreateOrderOpenSucceeded");
                return true;
            }
            catch (Exception e)
            {
                // The error message shows the full exception chain and the URL, and false tells
                // the caller nothing was opened.
                ErrorReporting.AddSessionEvent($"OrthoCreateOrderOpenURLFailed(URL=\"{url}\", Exception=\"{e.GetExceptionMessageIncludingInnerExceptions()}\")");
                SolverenAppInfo.StatisticsLogUsage("OrthoCreateOrderOpenURLFailed");
                SolverenMessageBox.Show(ConfigBase.Translation.StringFormat("OrthoCreateOrderHelperWebBrowserError.Details", e.GetExceptionMessageIncludingInnerExceptions(), url),
                    ConfigBase.Translation["OrthoCreateOrderHelperWebBrowserError.Title"],
                    MessageBoxButton.OK,
                    MessageBoxImage.Error);
                return false;
            }
        }
    }
}
