namespace DentalServices;

/// <summary> A service created by <see cref="DentalServiceFactory"/> and called through <see cref="DentalService.Invoke{TService, TResult}(Func{DentalServiceFactory, TService}, Func{TService, Task{TResult}}, string, ServiceRequestReason, CancellationToken)"/>. </summary>
public interface IDentalService
{
}

/// <summary> Whoever created a remote service: it knows the backend address the service talks to. </summary>
public interface IDentalServiceOwner
{
    string RemoteAddress { get; }
}
