using System.Net.Http;
using System.Runtime.ExceptionServices;
using System.Text.Json;
using DentalConfig.Utils;
using DentalServices.Data;
using DentalServices.Remote;
using Grpc.Core;

namespace DentalServices;

/// <summary>
/// Runs one call of a dental service: creates a factory and the service, authorises the operation, shows the
/// call in the status monitor, calls the service and translates its failures into the DentalService...Exception types.
/// </summary>
public static class DentalService
{
    public static Task<TResult> Invoke<TService, TResult>(Func<DentalServiceFactory, TService> createService, Func<TService, Task<TResult>> call, string operationName, ServiceRequestReason requestReason, CancellationToken cancellationToken)
        => Invoke(createService, call, operationName, requestReason, null, cancellationToken);

    public static Task Invoke<TService>(Func<DentalServiceFactory, TService> createService, Func<TService, Task> call, string operationName, ServiceRequestReason requestReason, CancellationToken cancellationToken)
        => Invoke(createService, call, operationName, requestReason, null, cancellationToken);

    public static Task Invoke<TService>(Func<DentalServiceFactory, TService> createService, Func<TService, Task> call, string operationName, ServiceRequestReason requestReason, AuthenticationContext authContext, CancellationToken cancellationToken)
        => Invoke(createService, async service => { await call(service); return true; }, operationName, requestReason, authContext, cancellationToken);

    /// <summary>
    /// With an <paramref name="authContext"/>, the call runs under its use case and headers; without one, under a new use
    /// case, authorised here unless the service authenticates each call itself.
    /// </summary>
    public static async Task<TResult> Invoke<TService, TResult>(Func<DentalServiceFactory, TService> createService, Func<TService, Task<TResult>> call, string operationName, ServiceRequestReason requestReason, AuthenticationContext authContext, CancellationToken cancellationToken)
    {
        var operationId = OperationIds.Find(operationName) ?? new OperationId(operationName);
        var useCaseId = authContext?.UseCaseId ?? Guid.NewGuid().ToString();
        var invocationId = new InvocationId(operationName, useCaseId);
        using var cancelSource = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
        // The monitor subscribes to the event when it is first used, so it is fetched before the event is raised.
        var monitor = ServiceMethodStatusMonitorViewModel.Instance;
        DentalServiceFactory.OnServiceMethodCalled(new(invocationId, operationName, null, cancelSource));
        try
        {
            var service = createService(new DentalServiceFactory());
            if (service is RemoteDentalService remote)
            {
                remote.CurrentUseCaseId = useCaseId;
                remote.CurrentRequestReason = requestReason;
                remote.CurrentCancellationToken = cancelSource.Token;
                remote.CurrentInvocationId = invocationId;
                remote.CurrentAuthHeaders = authContext?.AuthHeaders
                    ?? (remote.RemoteServiceRequiresCaseTracking
                        ? await AuthenticationUtils.AuthenticateOperation(operationId, remote.Owner.RemoteAddress, requestReason, useCaseId, cancelSource.Token)
                        : null);
            }
            var result = await call(service);
            monitor.UpdateStatus(invocationId, ServiceMethodStatusMonitorViewModel.Status.Success);
            return result;
        }
        catch (Exception ex)
        {
            monitor.UpdateStatus(invocationId, IsOperationCancelledExceptionOrSimilarCause(ex)
                ? ServiceMethodStatusMonitorViewModel.Status.Canceled
                : ServiceMethodStatusMonitorViewModel.Status.Error);
            var translated = Translate(ex, operationId, cancelSource.Token);
            if (translated == ex)
                ExceptionDispatchInfo.Throw(ex);
            throw translated;
        }
    }

    static Exception Translate(Exception ex, OperationId operationId, CancellationToken cancellationToken) => ex switch
    {
        RpcException { StatusCode: StatusCode.Cancelled } rpc => new OperationCanceledException(rpc.Status.Detail, rpc, cancellationToken),
        RpcException { StatusCode: StatusCode.Unauthenticated } rpc => new DentalServiceOperationForbiddenDueToNotLoggedInException(rpc, operationId),
        RpcException { StatusCode: StatusCode.PermissionDenied } rpc => new DentalServiceOperationForbiddenException(ExtractProblemDetails(rpc), rpc, operationId),
        RpcException { StatusCode: StatusCode.ResourceExhausted } rpc => new DentalServiceOperationQuotaExceededException(ExtractProblemDetails(rpc), rpc, operationId),
        RpcException { StatusCode: StatusCode.Unavailable } rpc => new DentalServiceNotAvailableException(ExtractProblemDetails(rpc), rpc, operationId),
        RpcException rpc => new DentalServiceException(ExtractProblemDetails(rpc), rpc, operationId),
        HttpRequestException http => new DentalServiceNotAvailableException(http.Message, http, operationId),
        _ => ex
    };

    /// <summary>
    /// The readable part of a failed call's status: the "detail" (else "title") of a JSON problem-details text,
    /// else the status detail as it is.
    /// </summary>
    public static string ExtractProblemDetails(RpcException exception)
    {
        var detail = exception.Status.Detail;
        try
        {
            using var json = JsonDocument.Parse(detail);
            if (json.RootElement.ValueKind == JsonValueKind.Object)
                foreach (var name in new[] { "detail", "title" })
                    if (json.RootElement.TryGetProperty(name, out var value) && value.ValueKind == JsonValueKind.String)
                        return value.GetString();
        }
        catch (JsonException)
        {
        }
        return detail;
    }

    public static bool IsOperationCancelledExceptionOrSimilarCause(Exception exception) => exception.IsOperationCancelledExceptionOrSimilarCause();
}
