using System.Net.Http;
using DentalConfig;
using DentalServices.Remote;
using Exocad.WebPortalClient;

namespace DentalServices;

/// <summary>
/// Authorises backend calls for the user signed in to the web portal: the headers name the user, the device,
/// the operation, the use case and the request reason. Nobody signed in ends in
/// <see cref="DentalServiceOperationForbiddenDueToNotLoggedInException"/>.
/// </summary>
public static class AuthenticationUtils
{
    /// <summary> The client for the backend's plain HTTP endpoints; it asks for HTTP/2 as the gRPC channel does. </summary>
    public static HttpClient HttpClient { get; } = new(new DentalServiceHttpClientHandler())
    {
        DefaultRequestVersion = System.Net.HttpVersion.Version20,
        DefaultVersionPolicy = HttpVersionPolicy.RequestVersionExact
    };

    public static Task<KeyValuePair<string, string>[]> AuthenticateOperation(OperationId operationId, string remoteAddress, ServiceRequestReason requestReason, string useCaseId, CancellationToken cancellationToken)
    {
        cancellationToken.ThrowIfCancellationRequested();
        ErrorReporting.AddSessionEventForDentalCADRPC($"AuthenticateOperation(Operation={operationId}, RemoteAddress={remoteAddress})", useCaseId: useCaseId, requestReason: requestReason?.ToSessionEventString());
        return Task.FromResult(Headers(operationId, requestReason, useCaseId));
    }

    /// <summary> Authorises an operation on a number of crowns; the count goes with the headers. </summary>
    public static async Task<KeyValuePair<string, string>[]> AuthenticateOperation(OperationId operationId, string remoteAddress, int crownCount, ServiceRequestReason requestReason, string useCaseId, CancellationToken cancellationToken)
    {
        var headers = await AuthenticateOperation(operationId, remoteAddress, requestReason, useCaseId, cancellationToken).ConfigureAwait(false);
        return [.. headers, new(CrownCountHeader, crownCount.ToString(System.Globalization.CultureInfo.InvariantCulture))];
    }

    /// <summary> The number of crowns an operation is authorised for. </summary>
    public const string CrownCountHeader = "WelnodorRpcHost-CrownCount";

    /// <summary> Headers for calls that relay an operation authorised before (jobs, finding earlier results). </summary>
    public static Task<KeyValuePair<string, string>[]> GetRelayAuthenticationHeaders(ServiceRequestReason requestReason, string useCaseId, bool hiddenCall)
    {
        ErrorReporting.AddSessionEventForDentalCADRPC($"GetRelayAuthenticationHeaders(Hidden={hiddenCall})", useCaseId: useCaseId, requestReason: requestReason?.ToSessionEventString());
        return Task.FromResult(Headers(null, requestReason, useCaseId));
    }

    public static Task<HttpRequestMessage> CreateAuthenticationRequestMessage(HttpMethod method, string url, string useCaseId, ServiceRequestReason requestReason)
    {
        // Asks for HTTP/2 as HttpClient does: the client's defaults apply only to the requests it creates itself.
        var message = new HttpRequestMessage(method, url) { Version = HttpClient.DefaultRequestVersion, VersionPolicy = HttpClient.DefaultVersionPolicy };
        foreach (var (key, value) in Headers(null, requestReason, useCaseId))
            message.Headers.TryAddWithoutValidation(key, value);
        return Task.FromResult(message);
    }

    static KeyValuePair<string, string>[] Headers(OperationId? operationId, ServiceRequestReason requestReason, string useCaseId)
    {
        var portal = WebPortalService.Current;
        if (portal?.IsUserLoggedIn() != true)
            throw operationId is { } id
                ? new DentalServiceOperationForbiddenDueToNotLoggedInException("DentalServices.NotLoggedIn", id)
                : new DentalServiceOperationForbiddenDueToNotLoggedInException("DentalServices.NotLoggedIn");
        List<KeyValuePair<string, string>> headers =
        [
            new(CustomHeaderNames.AuthenticationUsername, portal.UserName),
            new(CustomHeaderNames.AuthenticationDeviceId, portal.DeviceId),
            new(CustomHeaderNames.UseCaseId, useCaseId ?? ""),
            new(CustomHeaderNames.ClientStartGuid, ErrorReporting.StartGuid),
        ];
        if (operationId is { } operation)
            headers.Add(new(CustomHeaderNames.AuthenticationAuthority, operation.Value));
        if (requestReason != null)
        {
            headers.Add(new(CustomHeaderNames.RequestReason, Uri.EscapeDataString(requestReason.Reason ?? "")));
            headers.Add(new(CustomHeaderNames.RequestReasonGuid, requestReason.GuidString));
        }
        return [.. headers];
    }
}
