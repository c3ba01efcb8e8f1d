/*
 * Checks the status monitor's shared list of service calls in two ways: through its dummy updater
 * commands, and through a real model-repo call that is cancelled from its row. The monitor is one
 * instance for the whole process, so each test empties it first.
 */
using DentalData.Config;
using DentalServices.Remote;
using Status = DentalServices.ServiceMethodStatusMonitorViewModel.Status;

namespace DentalServices.Tests;

[Collection(BackendCollection.Name)]
public class ServiceStatusMonitorTests
{
    static ServiceMethodStatusMonitorViewModel Monitor => ServiceMethodStatusMonitorViewModel.Instance;

    public ServiceStatusMonitorTests(BackendFixture backend)
    {
        ApplicationSettings.CloudBackendAddress = backend.GrpcAddress;
        WebPortalService.Current.SignIn("tester");
    }

    [Fact]
    public void DummyUpdaterAddsUpdatesAndClearsRows()
    {
        var updater = ServiceStatusMonitorDummyUpdater.Instance;
        // Clearing first removes rows left by earlier tests, so the two rows added next sit at
        // indexes 0 and 1.
        updater.ClearDummyServicesCommand.Execute(null);
        updater.AddDummyInProgressServiceCommand.Execute(null);
        updater.AddDummyErrorServiceCommand.Execute(null);

        Assert.Equal([Status.InProgress, Status.Error], Monitor.Services.Select(s => s.Status));
        Assert.Equal("Dummy.Operation-dummyService_0 - Status: InProgress, Lorem ipsum dolor sit amet, consetetur sadipscing elitr", Monitor.Services[0].Description);

        var first = Monitor.Services[0];
        Assert.True(first.CancelCommand.CanExecute(null));
        updater.UpdateDummySuccessServiceCommand.Execute(first);
        // The update changes the status of the same row in place and keeps its invocation id.
        Assert.Equal((first.InvocationId, Status.Success), (Monitor.Services[0].InvocationId, Monitor.Services[0].Status));

        updater.ClearDummyServicesCommand.Execute(null);
        Assert.Empty(Monitor.Services);
    }

    [Fact]
    public async Task CancelCommandOfARowCancelsItsCall()
    {
        Monitor.Clear();
        var started = new TaskCompletionSource();
        // The body signals that it has started, then waits forever on the service's own
        // cancellation token. The outer token is None, so only the row's cancel command can end
        // the call.
        var call = DentalService.Invoke(factory => factory.CreateModelRepoService(), async service =>
        {
            started.SetResult();
            await Task.Delay(Timeout.Infinite, ((RemoteDentalService)service).CurrentCancellationToken);
        }, OperationIds.ModelRepoPullParameters.Value, new ServiceRequestReason("test"), CancellationToken.None);
        // Waiting for the signal makes sure the row exists before it is read.
        await started.Task;

        var row = Monitor.Services.Single();
        Assert.Equal(Status.InProgress, row.Status);
        Assert.Equal("Model repo: pull parameters", row.Description);
        row.CancelCommand.Execute(null);

        await Assert.ThrowsAnyAsync<OperationCanceledException>(() => call);
        Assert.Equal(Status.Canceled, row.Status);
        // Once a row is cancelled, its cancel command is disabled.
        Assert.False(row.CancelCommand.CanExecute(null));
    }
}
