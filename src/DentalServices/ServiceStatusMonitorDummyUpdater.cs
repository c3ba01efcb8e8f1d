/*
 * Supplies UI commands that push made-up entries into the shared status monitor singleton for
 * manual testing. Add commands build a new invocation id from a running counter and report it with
 * a fixed status. Update commands take the bound ServiceMethodStatusViewModel as their parameter
 * and report its id again with a new status. Clear resets the counter and empties the monitor.
 * Each report calls AddOrUpdate, then sets a filler description formatted from the id and status.
 */
using System.Windows.Input;
using DentalConfig;
using DentalGUIHelper;
using DentalServices.Data;

namespace DentalServices;

/// <summary>
/// Creates dummy ServiceStatusViewModels for testing.
/// </summary>
public class ServiceStatusMonitorDummyUpdater
{
    /// <summary>
    /// Singleton with a private constructor; the static helpers reach the counter through this
    /// instance.
    /// </summary>
    public static readonly ServiceStatusMonitorDummyUpdater Instance = new();

    public ICommand AddDummyInProgressServiceCommand { get; private set; }
    public ICommand AddDummySuccessServiceCommand { get; private set; }
    public ICommand AddDummyErrorServiceCommand { get; private set; }
    public ICommand AddDummyCanceledServiceCommand { get; private set; }
    public ICommand UpdateDummyInProgressServiceCommand { get; private set; }
    public ICommand UpdateDummySuccessServiceCommand { get; private set; }
    public ICommand UpdateDummyErrorServiceCommand { get; private set; }
    public ICommand ClearDummyServicesCommand { get; private set; }

    /// <summary>
    /// {0} receives the invocation id's string form, {1} the status name.
    /// </summary>
    const string LOREM_IPSUM = "{0} - Status: {1}, Lorem ipsum dolor sit amet, consetetur sadipscing elitr";

    /// <summary>
    /// Suffix for the next dummy id; starts at 0 and is set back to 0 by Reset.
    /// </summary>
    private int _counter;

    private ServiceStatusMonitorDummyUpdater()
    {
        AddDummyInProgressServiceCommand = new RelayCommand(o => AddDummyService(ServiceMethodStatusMonitorViewModel.Status.InProgress));
        AddDummySuccessServiceCommand    = new RelayCommand(o => AddDummyService(ServiceMethodStatusMonitorViewModel.Status.Success));
        AddDummyErrorServiceCommand      = new RelayCommand(o => AddDummyService(ServiceMethodStatusMonitorViewModel.Status.Error));
        AddDummyCanceledServiceCommand   = new RelayCommand(o => AddDummyService(ServiceMethodStatusMonitorViewModel.Status.Canceled));

        // These commands expect the command parameter to be the row's view model.
        UpdateDummyInProgressServiceCommand = new RelayCommand(o => UpdateDummyService(o, ServiceMethodStatusMonitorViewModel.Status.InProgress));
        UpdateDummySuccessServiceCommand    = new RelayCommand(o => UpdateDummyService(o, ServiceMethodStatusMonitorViewModel.Status.Success));
        UpdateDummyErrorServiceCommand      = new RelayCommand(o => UpdateDummyService(o, ServiceMethodStatusMonitorViewModel.Status.Error));
        ClearDummyServicesCommand           = new RelayCommand(o => Reset());

    }

    private static void Reset()
    {
        Instance._counter = 0;
        // The counter is reset together with clearing the monitor, so restarted numbering does not
        // meet old entries.
        ServiceMethodStatusMonitorViewModel.Instance.Clear();
    }

    private static void AddDummyService(ServiceMethodStatusMonitorViewModel.Status status)
    {
        // With the counter at 3 this reports "dummyService_3", then increments, so ids stay
        // distinct until the next Reset.
        UpdateDummyServiceStatus(new InvocationId("Dummy.Operation", $"dummyService_{Instance._counter}"), status);
        Instance._counter++;
    }

    private static void UpdateDummyServiceStatus(InvocationId invocationId, ServiceMethodStatusMonitorViewModel.Status status)
    {
        // Every dummy uses the same operation name, tooth tag 11 and no cancel source, so no
        // cancellation callback is attached.
        ServiceMethodStatusMonitorViewModel.Instance.AddOrUpdate( invocationId, "dummyOperation", new InvocationTag.ToothNumber(11), null, status );
        ServiceMethodStatusMonitorViewModel.Instance.UpdateDescription( invocationId, string.Format(LOREM_IPSUM, invocationId, status) );
    }

    private static void UpdateDummyService(object o, ServiceMethodStatusMonitorViewModel.Status status)
    {
        // A null parameter or one of any other type is ignored.
        if (o is not ServiceMethodStatusViewModel) return;
        var serviceMethodStatusViewModel = (ServiceMethodStatusViewModel)o;
        UpdateDummyServiceStatus(serviceMethodStatusViewModel.InvocationId, status);
    }

}
