/*
 * Checks which cloud operations the probe offers for a scene. The offer depends on the signed-in
 * user's operation list from the backend, on the teeth in the scene, and on the configured
 * blacklist or whitelist. The test changes shared settings and the user's operation list, and puts
 * them back in finally.
 */
using DentalData.Config;
using Exocad.WebPortalClient.Models;
using static DentalServices.OperationProbe;

namespace DentalServices.Tests;

[Collection(BackendCollection.Name)]
public class OperationProbeTests
{
    static readonly OperationId Generate = OperationIds.CrownGenerationGenerateCrown, Report = OperationIds.CrownGenerationReportAcceptedCrown,
        Midas = OperationIds.SolverenMidasExecuteSegmentation, Align = OperationIds.AlignMidasExecuteSegmentation;

    public OperationProbeTests(BackendFixture backend)
    {
        ApplicationSettings.CloudBackendAddress = backend.GrpcAddress;
        WebPortalService.Current.SignIn("tester");
    }

    static Task<IReadOnlySet<OperationId>> Probe(params ToothInfo[] teeth)
        => new OperationProbe().GetOperationsAvailableForScene(new SceneInfo(teeth), DentalServiceFactory.MonitoringServiceInstance, new ServiceRequestReason("test"), "use-case", CancellationToken.None);

    /// <summary>
    /// Only the FDI number, reconstruction type and design status vary; the other tooth fields are
    /// left empty or false.
    /// </summary>
    static ToothInfo Tooth(int fdi, string reconstructionType, DesignStatus designStatus) => new(fdi, reconstructionType, "", false, "", designStatus, "");

    [Fact]
    public async Task AsksTheBackendForTheUsersOperationsFilteredByTheLists()
    {
        var operations = WebPortalService.Current.CloudOperations.Operations;
        // Align is listed but unavailable, and the unknown id matches no operation, so neither is
        // ever offered.
        operations.AddRange([new(Generate.Value, true), new(Report.Value, true), new(Midas.Value, true), new(Align.Value, false), new("unknown.operation", true)]);
        var needsCrown = Tooth(11, "ReconstructionTypeManual", DesignStatus.DesignRequested);
        var bare = Tooth(21, "ReconstructionTypeNone", DesignStatus.None);
        try
        {
            ApplicationSettings.CloudBackendListedServicesBlacklist = [Midas.Value];
            // A tooth awaiting a design offers crown generation; Midas is blacklisted, and
            // reporting only appears once a design exists.
            Assert.Equal([Generate], await Probe(needsCrown, bare));
            Assert.Equal([Report], await Probe(Tooth(11, "ReconstructionTypeManual", DesignStatus.DesignAlreadyExists)));
            Assert.Empty(await Probe());

            ApplicationSettings.CloudBackendListedServicesBlacklist = null;
            ApplicationSettings.CloudBackendListedServicesWhitelist = [Report.Value, Midas.Value];
            // With a whitelist only its listed operations can appear, and for the bare tooth that
            // leaves Midas.
            Assert.Equal([Midas], await Probe(bare));

            ApplicationSettings.CloudBackendListedServicesWhitelist = [];
            // An empty whitelist gives null rather than an empty set, and so does a signed-out
            // user.
            Assert.Null(await Probe(needsCrown));

            ApplicationSettings.CloudBackendListedServicesWhitelist = null;
            WebPortalService.Current.SignOut();
            Assert.Null(await Probe(needsCrown));
        }
        finally
        {
            ApplicationSettings.CloudBackendListedServicesWhitelist = ApplicationSettings.CloudBackendListedServicesBlacklist = null;
            operations.Clear();
            WebPortalService.Current.SignIn("tester");
        }
    }
}
