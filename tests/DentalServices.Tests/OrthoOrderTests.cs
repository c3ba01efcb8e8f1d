/*
 * Checks that creating an ortho order passes a portal URL to the system opener and reports
 * success, and that when no opener can be found it returns false and shows an error box. A shell
 * script named xdg-open is placed on a temporary PATH and writes the URL it receives to a file,
 * which the test reads back.
 */
using System.Web;
using DentalData;
using DentalGUIHelper;
using DentalServices.Application;

namespace DentalServices.Tests;

/// <summary>
/// Tests in one xUnit collection run one after another, which matters here because PATH and the
/// signed-in portal user are shared by the whole process.
/// </summary>
[Collection(BackendCollection.Name)]
public class OrthoOrderTests
{
    [Fact]
    public async Task CreateOrderOpensTheOrderPageOrShowsWhyItCannot()
    {
        var jaw = new Jaw { PlanningId = "plan-7", PatientIdForSolverenOrthoBackend = "patient 1", ProjectGUID = "guid-1" };
        WebPortalService.Current.SignIn("doctor");
        WebPortalService.Current.EMailAddress = "doctor@example.org";
        var bin = Directory.CreateTempSubdirectory().FullName;
        var opened = Path.Combine(bin, "opened");
        // The script writes its first argument, the URL, to the file named opened; the next line
        // gives the owner execute permission so the shell can run it.
        File.WriteAllText(Path.Combine(bin, "xdg-open"), $"#!/bin/sh\necho \"$1\" > {opened}\n");
        File.SetUnixFileMode(Path.Combine(bin, "xdg-open"), UnixFileMode.UserRead | UnixFileMode.UserExecute | UnixFileMode.UserWrite);
        var path = Environment.GetEnvironmentVariable("PATH");
        try
        {
            Environment.SetEnvironmentVariable("PATH", bin);
            Assert.True(await OrthoCreateOrderHelper.CreateOrder(jaw, "test"));
            // The opener may run after CreateOrder returns, so the file is polled up to 50 times
            // at 100 ms, about 5 seconds in all.
            for (int i = 0; i < 50 && !File.Exists(opened); i++)
                await Task.Delay(100);
            // ParseQueryString decodes the query, so "patient 1" keeps its space only if the URL
            // encoded it correctly.
            var query = HttpUtility.ParseQueryString(new Uri(File.ReadAllText(opened).Trim()).Query);
            Assert.Equal(("test", "plan-7", "patient 1", "guid-1", "doctor", "doctor@example.org", "OrthoCreateOrder"),
                (query["Reason"], query["SolverenPlanningId"], query["SolverenPatientId"], query["ProjectGUID"], query["SolverenUserName"], query["SolverenUserEmail"], query["OR"]));
            Assert.Equal("OrthoCreateOrderHelperWebBrowserOpened.Title", SolverenNotification.Shown.Last().Title);

            // An empty temporary directory as PATH leaves no xdg-open to find.
            Environment.SetEnvironmentVariable("PATH", Directory.CreateTempSubdirectory().FullName);
            Assert.False(await OrthoCreateOrderHelper.CreateOrder(jaw, "test"));
            Assert.Equal(("OrthoCreateOrderHelperWebBrowserError.Title", System.Windows.MessageBoxImage.Error), (SolverenMessageBox.Shown.Last().Title, SolverenMessageBox.Shown.Last().Icon));
        }
        finally
        {
            Environment.SetEnvironmentVariable("PATH", path);
            // The other tests in the collection expect the user tester, so that user is signed in
            // again.
            WebPortalService.Current.SignIn("tester");
        }
    }
}
