using DentalData.Config;
using DentalServices.Data;
using DentalServices.Remote;
using Grpc.Core;
using Grpc.Net.Client;

namespace DentalServices;

/// <summary>
/// The start: creates the remote services that have a client in this library, all on one gRPC channel to
/// <see cref="ApplicationSettings.CloudBackendAddress"/> (the channel is made anew when the address changes).
/// Services without a client stay unsupported, as the base class says.
/// </summary>
public class DentalServiceFactory : DentalServiceFactoryBase, IDentalServiceOwner
{
    static readonly object ChannelLock = new();
    static GrpcChannel _channel;
    static string _channelAddress;

    public string RemoteAddress { get; } = ApplicationSettings.CloudBackendAddress;

    /// <summary> Raised when <see cref="DentalService"/> starts a service call; the status monitor adds a row for it. </summary>
    public static event EventHandler<ServiceMethodCalledEventArgs> ServiceMethodCalled;

    /// <summary> Watches the backend's features and connection speed; set by the host program, none by default. </summary>
    public static IMonitoringService MonitoringServiceInstance { get; set; }

    /// <summary> Whether the backend may be used at all: switched on and not forbidden by the settings. </summary>
    public static bool IsBackendOnline => ApplicationSettings.CloudBackendEnabled && !ApplicationSettings.CloudBackendForbidden;

    CallInvoker Invoker()
    {
        lock (ChannelLock)
        {
            if (_channelAddress != RemoteAddress)
            {
                _channel?.Dispose();
                _channelAddress = RemoteAddress;
                _channel = GrpcChannel.ForAddress(RemoteAddress, new GrpcChannelOptions
                {
                    HttpHandler = new DentalServiceHttpClientHandler(),
                    MaxReceiveMessageSize = null
                });
            }
            return _channel.CreateCallInvoker();
        }
    }

    public override Task<IImageFeatureDetectionService> CreateImageFeatureDetectionService() => RemoteImageFeatureDetectionService.ForInvokerAsync(Invoker, this);

    public override IModelRepoService CreateModelRepoService() => RemoteModelRepoService.ForInvoker(Invoker, this);

    public override ISolverenOrthoService CreateSolverenOrthoService() => RemoteSolverenOrthoService.ForInvoker(Invoker, this);

    public override IMidasSegmentationService CreateMidasSegmentationService() => RemoteMidasSegmentationService.ForInvoker(Invoker, this);

    public override IAlignMidasSegmentationService CreateAlignMidasSegmentationService() => RemoteAlignMidasSegmentationService.ForInvoker(Invoker, this);

    public override IMultiToothSegmentationService CreateMultiToothSegmentationService() => RemoteMultiToothSegmentationService.ForInvoker(Invoker, this);

    public override ICrownGenerationService CreateCrownGenerationService() => RemoteCrownGenerationServiceV2.ForInvoker(Invoker, this);

    public override ISmileVidService CreateSmileVidService() => RemoteSmileVidService.ForInvoker(Invoker, this);

    /// <summary> Authorises the operation for the signed-in user under a new use case. </summary>
    public static async Task<AuthenticationContext> AuthorizeOperation(OperationId operation, ServiceRequestReason requestReason, CancellationToken cancelToken)
    {
        var useCaseId = Guid.NewGuid().ToString();
        var headers = await AuthenticationUtils.AuthenticateOperation(operation, ApplicationSettings.CloudBackendAddress, requestReason, useCaseId, cancelToken);
        return new AuthenticationContext(operation, headers, useCaseId);
    }

    internal static void OnServiceMethodCalled(ServiceMethodCalledEventArgs args) => ServiceMethodCalled?.Invoke(null, args);

    public class ServiceMethodCalledEventArgs(InvocationId invocationId, string operationName, InvocationTag invocationTag, CancellationTokenSource cancelSource) : EventArgs
    {
        public InvocationId InvocationId { get; } = invocationId;
        public string OperationName { get; } = operationName;
        public InvocationTag InvocationTag { get; } = invocationTag;
        public CancellationTokenSource CancelSource { get; } = cancelSource;
    }
}
