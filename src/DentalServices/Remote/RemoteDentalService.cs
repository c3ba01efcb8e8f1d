using DentalServices.Data;
using Grpc.Core;

namespace DentalServices.Remote;

/// <summary>
/// Base of the gRPC service clients. <see cref="DentalService.Invoke{TService, TResult}(Func{DentalServiceFactory, TService}, Func{TService, Task{TResult}}, string, ServiceRequestReason, CancellationToken)"/>
/// sets the Current... values before each call; a service reads them once at the start of a method.
/// </summary>
internal abstract class RemoteDentalService : IDentalService
{
    static ulong _globalUploadedKBytes, _globalDownloadedKBytes;
    readonly Func<CallInvoker> _invokerProvider;

    protected RemoteDentalService(Func<CallInvoker> invokerProvider, IDentalServiceOwner owner)
    {
        _invokerProvider = invokerProvider ?? throw new ArgumentNullException(nameof(invokerProvider));
        Owner = owner;
    }

    public IDentalServiceOwner Owner { get; }

    /// <summary>
    /// True: <see cref="DentalService.Invoke{TService, TResult}(Func{DentalServiceFactory, TService}, Func{TService, Task{TResult}}, string, ServiceRequestReason, CancellationToken)"/>
    /// authorises the operation for the use case before the call. False: the service authenticates each call itself.
    /// </summary>
    public virtual bool RemoteServiceRequiresCaseTracking => true;

    public string CurrentUseCaseId { get; set; }
    public ServiceRequestReason CurrentRequestReason { get; set; }
    public CancellationToken CurrentCancellationToken { get; set; }
    public KeyValuePair<string, string>[] CurrentAuthHeaders { get; set; }
    public InvocationId CurrentInvocationId { get; set; }

    protected TClient CreateRpcClient<TClient>(Func<CallInvoker, TClient> create) => create(_invokerProvider());

    /// <summary> Shows what the running call works on (e.g. tooth numbers) in its row of the status monitor. </summary>
    protected void SetInvocationTag(InvocationTag tag)
    {
        if (CurrentInvocationId != null)
            ServiceMethodStatusMonitorViewModel.Instance.UpdateInvocationTag(CurrentInvocationId, tag);
    }

    public void StatisticsAddUploadedDataKBytes(uint kbytes) => StatisticsAddUploadedDataKBytesGlobalWithoutInstance(kbytes);

    public void StatisticsAddDownloadedDataKBytes(uint kbytes) => StatisticsAddDownloadedDataKBytesGlobalWithoutInstance(kbytes);

    public static void StatisticsAddUploadedDataKBytesGlobalWithoutInstance(uint kbytes) => Interlocked.Add(ref _globalUploadedKBytes, kbytes);
    public static void StatisticsAddDownloadedDataKBytesGlobalWithoutInstance(uint kbytes) => Interlocked.Add(ref _globalDownloadedKBytes, kbytes);
}
