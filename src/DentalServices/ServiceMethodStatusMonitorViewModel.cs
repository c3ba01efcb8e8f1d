/*
 * Keeps the monitor's rows and each call's cancellation source, keyed by invocation id. The
 * private constructor subscribes to the factory's call event, so rows start appearing once
 * Instance is first used. Later updates find rows by id under one lock, and calls tagged as hidden
 * services get no row.
 */
using System.Collections.ObjectModel;
using DentalServices.Data;

namespace DentalServices;

/// <summary>
/// The rows of the service status monitor: one per service call, added when <see cref="DentalService"/>
/// starts a call and updated when it ends or is cancelled.
/// </summary>
public class ServiceMethodStatusMonitorViewModel
{
    public enum Status
    {
        InProgress,
        Success,
        Error,
        Canceled
    }

    public static readonly ServiceMethodStatusMonitorViewModel Instance = new();

    readonly object _lock = new();
    /// <summary>
    /// Kept apart from the rows, so a call retagged as hidden keeps its source even though its row
    /// is gone, and UpdateInvocationTag can rebuild a row from it.
    /// </summary>
    readonly Dictionary<InvocationId, CancellationTokenSource> _cancelSources = new();

    ServiceMethodStatusMonitorViewModel()
    {
        DentalServiceFactory.ServiceMethodCalled += (_, args) =>
        {
            if (args.InvocationTag is InvocationTag.HiddenService) return;
            lock (_lock)
            {
                _cancelSources[args.InvocationId] = args.CancelSource;
                Services.Add(new ServiceMethodStatusViewModel(args));
            }
        };
    }

    public ObservableCollection<ServiceMethodStatusViewModel> Services { get; } = new();

    ServiceMethodStatusViewModel Find(InvocationId invocationId) => Services.FirstOrDefault(s => s.InvocationId.Equals(invocationId));

    /// <summary>
    /// Replaces a row in place: a row at index 2 is removed and its new form is inserted at 2. With
    /// no row, Find gives null, IndexOf gives -1 and the new row goes at the end. A hidden tag
    /// leaves no row.
    /// </summary>
    public void AddOrUpdate(InvocationId invocationId, string operationName, InvocationTag invocationTag, CancellationTokenSource cancelSource, Status status)
    {
        lock (_lock)
        {
            var index = Services.IndexOf(Find(invocationId));
            if (index >= 0)
                Services.RemoveAt(index);
            _cancelSources[invocationId] = cancelSource;
            if (invocationTag is not InvocationTag.HiddenService)
                Services.Insert(index >= 0 ? index : Services.Count, new ServiceMethodStatusViewModel(invocationId, operationName, invocationTag, cancelSource, status));
        }
    }

    public void UpdateStatus(InvocationId invocationId, Status status)
    {
        lock (_lock)
        {
            var row = Find(invocationId);
            if (row != null)
                row.Status = status;
        }
    }

    public void UpdateDescription(InvocationId invocationId, string description)
    {
        lock (_lock)
        {
            var row = Find(invocationId);
            if (row != null)
                row.Description = description;
        }
    }

    public void UpdateInvocationTag(InvocationId invocationId, InvocationTag invocationTag)
    {
        lock (_lock)
        {
            var row = Find(invocationId);
            if (row != null)
                AddOrUpdate(invocationId, row.OperationName, invocationTag, _cancelSources[invocationId], row.Status);
        }
    }

    public void CancelMethod(InvocationId invocationId)
    {
        ServiceMethodStatusViewModel row;
        lock (_lock) row = Find(invocationId);
        // Cancel runs after the lock is released, so the lock is not held while cancellation runs.
        row?.Cancel();
    }

    public void Clear()
    {
        lock (_lock)
        {
            Services.Clear();
            _cancelSources.Clear();
        }
    }
}
