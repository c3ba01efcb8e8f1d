// Stand-in for the web-portal and sign-in client of the CAD program. Sign-in is not rebuilt: a test,
// the example or the host sets the signed-in user with SignIn. Billing is not rebuilt either: the
// balance and the operations the user may run are what a test or the host sets (none by default).
// Opening the account page is recorded, no browser is started.
using Exocad.WebPortalClient.Models;

namespace Exocad.WebPortalClient
{
    public class WebPortalService
    {
        public static WebPortalService Current { get; set; } = new();

        public string UserName { get; private set; }
        public string DeviceId { get; } = Environment.MachineName;

        public bool IsUserLoggedIn() => UserName != null;

        public void SignIn(string userName)
        {
            UserName = userName;
            DentalConfig.ErrorReporting.MetaData["WebPortalClient.LoginUserHash"] = Convert.ToHexStringLower(System.Security.Cryptography.SHA256.HashData(System.Text.Encoding.UTF8.GetBytes(userName)));
        }

        public void SignOut() => UserName = null;

        public WebPortalService() => CloudOperations = new(this);

        public CloudOperations CloudOperations { get; }

        public Uri WebPortalBaseUri { get; set; } = new("http://localhost/portal/");

        /// <summary> The signed-in user's account, or null. </summary>
        public Account GetActiveAccount() => IsUserLoggedIn() ? new Account(UserName, new AccountDetails(EMailAddress)) : null;

        public string EMailAddress { get; set; }

        /// <summary> The account pages "opened", in order. </summary>
        public List<Uri> OpenedAccountPages { get; } = new();

        public bool CanOpenAccountProfileInDefaultBrowser() => IsUserLoggedIn() && WebPortalBaseUri != null;

        public void OpenAccountProfileInDefaultBrowser(string reason, string operationId, string operationUuid, string checkData, string serviceRequestReason)
        {
            var query = System.Web.HttpUtility.ParseQueryString("");
            query["reason"] = reason;
            query["operationId"] = operationId;
            query["operationUuid"] = operationUuid;
            query["checkData"] = checkData;
            query["serviceRequestReason"] = serviceRequestReason;
            var page = new Uri(WebPortalBaseUri, "account/profile?" + query);
            OpenedAccountPages.Add(page);
            System.Diagnostics.Trace.WriteLine(page, "WebPortal");
        }
    }

    /// <summary> The portal's billing and operation listing for the signed-in user; nobody signed in gets 401. </summary>
    public class CloudOperations(WebPortalService portal)
    {
        /// <summary> The balance billing answers with. </summary>
        public double TotalCredits { get; set; }

        /// <summary> The operations the portal lists for the user. </summary>
        public List<CloudOperationInfo> Operations { get; } = new();

        /// <summary> Set, the portal fails every request with this exception (status 503). </summary>
        public Exception Failure { get; set; }

        public Task<TotalCreditsResult> GetTotalCreditsAsync(CancellationToken cancellationToken)
            => Task.FromResult(Answer(new TotalCreditsResult { TotalCredits = TotalCredits }, cancellationToken));

        public Task<CloudOperationStatusResult> GetStatusAsync(CancellationToken cancellationToken)
            => Task.FromResult(Answer(new CloudOperationStatusResult { Operations = Operations.ToArray() }, cancellationToken));

        T Answer<T>(T result, CancellationToken cancellationToken) where T : WebPortalResult, new()
        {
            cancellationToken.ThrowIfCancellationRequested();
            if (Failure != null)
                return new T { StatusCode = System.Net.HttpStatusCode.ServiceUnavailable, Exception = Failure };
            if (!portal.IsUserLoggedIn())
                return new T { StatusCode = System.Net.HttpStatusCode.Unauthorized };
            result.StatusCode = System.Net.HttpStatusCode.OK;
            return result;
        }
    }
}

namespace Exocad.WebPortalClient.Models
{
    public class WebPortalResult
    {
        public System.Net.HttpStatusCode StatusCode { get; set; }
        public Exception Exception { get; set; }
        public bool IsSuccess() => (int)StatusCode is >= 200 and < 300 && Exception == null;
    }

    public class TotalCreditsResult : WebPortalResult
    {
        public double TotalCredits { get; set; } = double.NaN;
    }

    public class CloudOperationStatusResult : WebPortalResult
    {
        public IReadOnlyList<CloudOperationInfo> Operations { get; set; } = [];
    }

    public record CloudOperationInfo(string OperationId, bool IsAllowed, bool IsHidden = false, double ExpectedDuration = 0);

    public record Account(string UserId, AccountDetails Details);

    public record AccountDetails(string EMailAddress);
}
