/*
 * Checks how RemoteCreditsService refreshes the balance. The tests drive the shared portal
 * singleton: its billing balance, a billing failure, the credits-API switch and the signed-in
 * user. They then watch TotalCredits, the TotalCreditsChanged count and the process-wide call
 * statistics. Each test puts the shared state back in a finally block, because the other tests in
 * the collection see the same statics.
 */
using DentalData.Config;
using DentalServices.Remote;
using welnodor.Maintenance;

namespace DentalServices.Tests;

[Collection(BackendCollection.Name)]
public class CreditsTests
{
    /// <summary>
    /// The billing object of the process-wide portal; both tests change it, so they reset it
    /// afterwards.
    /// </summary>
    static CloudOperations Billing => WebPortalService.Current.CloudOperations;

    [Fact]
    public async Task RefreshReportsTheBillingBalanceAndRaisesOnChangesOnly()
    {
        WebPortalService.Current.SignIn("tester");
        using var credits = new RemoteCreditsService();
        var changes = 0;
        credits.TotalCreditsChanged += (_, _) => changes++;
        try
        {
            await credits.RefreshTotalCreditsAsync(true, "test");
            // The starting balance differs from 0, so the first answer of 0 raises the event once.
            Assert.Equal((0d, 1), (credits.TotalCredits, changes));

            Billing.TotalCredits = 42.5;
            // Two forced refreshes at 42.5 raise the event only once, because the second finds no
            // change.
            await credits.RefreshTotalCreditsAsync(true, "test");
            await credits.RefreshTotalCreditsAsync(true, "test");
            Assert.Equal((42.5, 2), (credits.TotalCredits, changes));

            // Unforced calls within the interval ask nothing; an unknown balance is retried after the short interval.
            Billing.TotalCredits = 7;
            await credits.RefreshTotalCreditsAsync(false, "test");
            // The unforced call asked nothing, so the 7 set above is not seen yet.
            Assert.Equal(42.5, credits.TotalCredits);

            Billing.Failure = new HttpRequestException("portal down");
            // A failing portal makes the balance unknown (NaN), which counts as a change. Tuple
            // equality compares with Equals, for which NaN equals NaN, so this assertion can hold.
            await credits.RefreshTotalCreditsAsync(true, "test");
            Assert.Equal((double.NaN, 3), (credits.TotalCredits, changes));

            Billing.Failure = null;
            await credits.RefreshTotalCreditsAsync(false, "test");
            Assert.True(double.IsNaN(credits.TotalCredits));
            // With the failure cleared, the unforced call above kept NaN. A zero short interval
            // lets the next unforced call fetch 7, the fourth change.
            credits.RefreshIntervalSoon = TimeSpan.Zero;
            await credits.RefreshTotalCreditsAsync(false, "test");
            Assert.Equal((7d, 4), (credits.TotalCredits, changes));
        }
        finally
        {
            Billing.TotalCredits = 0;
            Billing.Failure = null;
        }
    }

    [Fact]
    public async Task NothingIsAskedWhenSwitchedOffOrSignedOut()
    {
        using var credits = new RemoteCreditsService();
        // Counts started GetTotalCredits calls in the process-wide statistics; an unchanged count
        // means no request was made.
        long Asked() => SolverenAppInfo.Statistics.GetValueOrDefault("DentalCADRPC_GetTotalCredits.Started");
        var asked = Asked();
        try
        {
            WebPortalService.Current.SignIn("tester");
            // A forced refresh with the API switched off and one with nobody signed in must both
            // leave the counter and the unknown balance unchanged.
            ApplicationSettings.CloudBackendConnectivityTotalCreditsAPIEnabled = false;
            await credits.RefreshTotalCreditsAsync(true, "test");
            ApplicationSettings.CloudBackendConnectivityTotalCreditsAPIEnabled = true;
            WebPortalService.Current.SignOut();
            await credits.RefreshTotalCreditsAsync(true, "test");
            Assert.Equal(asked, Asked());
            Assert.True(double.IsNaN(credits.TotalCredits));
        }
        finally
        {
            // Restores the switch and signs the shared user back in, which the other tests in the
            // collection expect.
            ApplicationSettings.CloudBackendConnectivityTotalCreditsAPIEnabled = true;
            WebPortalService.Current.SignIn("tester");
        }
    }
}
