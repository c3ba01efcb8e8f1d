/*
 * Checks how failures of cloud operations become user notifications: the chosen icon and text,
 * whether an error report is sent, the query string behind the QR code, and the action that opens
 * the account page. Two keys get translations so the expected text is known; other keys appear as
 * their own names. Each test starts with an empty queue of shown notifications.
 */
using System.Web;
using DentalConfig;
using DentalConfig.Exceptions;
using DentalData.Config;
using DentalGUIHelper;
using Grpc.Core;

namespace DentalServices.Tests;

[Collection(BackendCollection.Name)]
public class NotificationTests
{
    static readonly string NL = Environment.NewLine;

    public NotificationTests()
    {
        WebPortalService.Current.SignIn("tester");
        ConfigBase.Translation.Texts["DentalServices.CloudOperationWasCancelled"] = "Cancelled";
        ConfigBase.Translation.Texts["DentalServices.CloudOperationUserForbidden"] = "Not allowed";
        // Each ShowFor call drains one entry from Shown, so the queue must start empty for the
        // final emptiness check to mean anything.
        SolverenNotification.Shown.Clear();
    }

    static SolverenNotification.Notification ShowFor(Exception exc)
    {
        // Fails unless the exception is handled as service-related and a notification was queued,
        // then returns that notification.
        Assert.True(SolverenNotificationWithRelationToOnlinePortals.ShowForDentalServiceRelatedTaskException(exc, "Upload failed", "Upload", "Upload"));
        Assert.True(SolverenNotification.Shown.TryDequeue(out var shown));
        return shown;
    }

    [Fact]
    public void DentalServiceFailuresAreShownWithTheirIconAndText()
    {
        var reports = ErrorReporting.ReportedExceptions.Count;
        var cancelled = ShowFor(new DentalServiceException("stopped", new OperationCanceledException()));
        // Cancellation shows as information with the translated prefix and no QR code.
        Assert.Equal(("Cancelled: Upload failed", "Information", null), (cancelled.Message, cancelled.IconKeyword, cancelled.QrCodeString));

        var forbidden = ShowFor(new DentalServiceOperationForbiddenException("denied", null, OperationIds.ModelRepoPullParameters));
        Assert.Equal(($"Not allowed:  {NL}Upload failed{NL}CloudBackend_Environment:Local{NL}", "Error"), (forbidden.Message, forbidden.IconKeyword));
        Assert.Equal(reports + 1, ErrorReporting.ReportedExceptions.Count);
        var query = HttpUtility.ParseQueryString(forbidden.QrCodeString);
        // OR joins the passed Upload with the kind of failure, and OID is the operation's string
        // id; the forbidden case is also reported once.
        Assert.Equal(("Upload.CloudOperationForbidden", "model-repo.pull-parameters"), (query["OR"], query["OID"]));
        forbidden.Actions.Single().Command.Execute(null);
        // The notification's single action opens the account page with that same reason.
        Assert.Contains("reason=Upload.CloudOperationForbidden", WebPortalService.Current.OpenedAccountPages.Last().Query);

        // Out of quota gets its own icon and, by default, no error report.
        var quota = ShowFor(new DentalServiceOperationQuotaExceededException("no credits", null));
        Assert.Equal(("DentalServices.CloudOperationUserOutOfQuota", reports + 1), (quota.IconKeyword, ErrorReporting.ReportedExceptions.Count));

        var failed = ShowFor(new DentalServiceException("failed", new RpcException(new Status(StatusCode.Unavailable, "down"))));
        Assert.Equal("Error", failed.IconKeyword);
        // This key has no translation set, so it shows as its own name, followed by the exception
        // chain.
        Assert.StartsWith($"DentalServices.CloudOperationGeneralDentalServiceException:  {NL}Upload failed{NL}(DentalServiceException: failed --> RpcException: ", failed.Message);
        // For a general failure the reason ends with the full type name of the inner exception.
        Assert.Equal("Upload.CloudOperationException_Grpc.Core.RpcException", HttpUtility.ParseQueryString(failed.QrCodeString)["OR"]);

        // A reported notification is shown as information; other ignore-and-continue failures and foreign ones are not shown.
        var report = ShowFor(new DentalServiceReportSolverenNotificationWithRelationToOnlinePortals("note", new RpcException(new Status(StatusCode.Internal, "x"))));
        // A reported notification takes CloudOperationNotification as reason prefix instead of
        // Upload.
        Assert.Equal(("Information", "CloudOperationNotification.CloudOperationException_Grpc.Core.RpcException"), (report.IconKeyword, HttpUtility.ParseQueryString(report.QrCodeString)["OR"]));
        Assert.True(SolverenNotificationWithRelationToOnlinePortals.ShowForDentalServiceRelatedTaskException(new DentalServiceIgnoreAndContinueException("skip"), "m", "t", "r"));
        Assert.False(SolverenNotificationWithRelationToOnlinePortals.ShowForDentalServiceRelatedTaskException(new InvalidOperationException("other"), "m", "t", "r"));
        // The ignore-and-continue call counts as handled but queues nothing; the foreign exception
        // is declined, so Shown stays empty.
        Assert.Empty(SolverenNotification.Shown);
    }

    [Fact]
    public void QrCodeStringCarriesTheNotificationAndItsContext()
    {
        ConfigBase.ApplicationSettings.VendorProductName = "Lab CAD";
        var errorReport = new ErrorReportTraceabilityMetaData(new DateTime(2024, 5, 6, 7, 8, 9, DateTimeKind.Utc), "report-1");
        var reason = new ServiceRequestReason("Upload");
        try
        {
            var qr = SolverenNotificationWithRelationToOnlinePortals.QRCodeGenerateSolverenNotificationString("Upload failed", "Upload", "Error", "Upload.Failed",
                new DentalServiceException("failed"), "op-1", "uuid-1", errorReport, reason, "a=1");
            // The string starts with a fixed scheme and carries its fields as URL query
            // parameters.
            Assert.StartsWith("exocadNotificationRPC&", qr);
            var q = HttpUtility.ParseQueryString(qr);
            // ERT is the report time written as year, month, day, hour, minute and second joined
            // by dashes. EXC is the exception's type name and message.
            Assert.Equal<string>(["report-1", "2024-05-06-07-08-09", ErrorReporting.StartGuid, "http://localhost/portal/", "Online", "Local", reason.ToSessionEventString(),
                    "Upload.Failed", "op-1", "uuid-1", "a=1", ErrorReporting.GetMetaData("WebPortalClient.LoginUserHash"), "Lab CAD",
                    "DentalServiceException: failed", "Upload", "Error", "Upload failed"],
                new[] { "ER", "ERT", "S", "WPURL", "RPCStat", "RPCEnv", "OSR", "OR", "OID", "OUID", "TecDet", "LH", "PN", "EXC", "NT", "NI", "NM" }.Select(k => q[k]));
            Assert.NotEmpty(q["EX"]);

            ApplicationSettings.CloudBackendEnabled = false;
            q = HttpUtility.ParseQueryString(SolverenNotificationWithRelationToOnlinePortals.QRCodeGenerateSolverenNotificationString("m", "", "", "", new OperationCanceledException(), "", "", null, null));
            // With the backend disabled, RPCStat reads Disabled and no environment is sent. A
            // cancellation is named Cancel in EXC, and an empty operation id leaves OID out.
            Assert.Equal(("Disabled", null, "Cancel", null), (q["RPCStat"], q["RPCEnv"], q["EXC"], q["OID"]));
        }
        finally
        {
            // Restoring both settings keeps the vendor name and the backend switch from leaking
            // into other tests.
            ApplicationSettings.CloudBackendEnabled = true;
            ConfigBase.ApplicationSettings.VendorProductName = null;
        }
    }
}
