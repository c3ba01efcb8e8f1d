// Stand-in for the web-portal and sign-in client of the CAD program. Sign-in is not rebuilt: a test,
// the example or the host sets the signed-in user with SignIn.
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
    }
}
