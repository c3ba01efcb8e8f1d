using DentalData.Config;

namespace DentalServices;

/// <summary> 
/// We inherit from HttpClientHandler, so we can apply certain settings to outside HttpClient objects 
/// That wouldn't be possible otherwise.  
/// Until now: Added logging functionality to the send method.
/// Additionally, every send can be delayed to simulate a high ping to the cloud backend.
/// </summary>
public class DentalServiceHttpClientHandler : HttpClientHandler
{
    /// <summary>
    /// Delays every send() by a few 100 milliseconds, to compare local vs. remote backend performance.
    /// </summary>
    int _delaySendForSimulationOfHighPing = ApplicationSettings.CloudBackendConnectivityDelaySendTestForSimulationOfHighPingMS;

    /// <summary>
    /// Both settings are read once, when the handler is constructed. Any logging level above 0 logs
    /// the URI and method, and 5 or more also adds the call stack.
    /// </summary>
    int _logging = ApplicationSettings.CloudBackendConnectivityDentalServiceHttpClientHandlerLoggingLevel;

    /// <summary> 
    /// Logging all clientHandler->send calls for Client to Backend communication.
    /// 
    /// Every client call passes through here. 
    /// </summary>
    protected override HttpResponseMessage Send(HttpRequestMessage request,
                                             CancellationToken cancellationToken)
    {
        if (_logging > 0)
            LogRequestAccordingToLogLevel(request);

        // Thread.Sleep blocks the calling thread, and cancellation is not checked during the
        // sleep.
        if (_delaySendForSimulationOfHighPing > 0)
            System.Threading.Thread.Sleep(_delaySendForSimulationOfHighPing);

        return base.Send(request, cancellationToken);
    }

    /// <summary> 
    /// Logging all clientHandler->send calls for Client to Backend communication.
    /// 
    /// Every client call passes through here. 
    /// </summary>
    protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request,
                                                              CancellationToken cancellationToken)
    {
        if (_logging > 0)
            LogRequestAccordingToLogLevel(request);

        // The delay takes no cancellation token. Unwrap turns the nested task into one, so the
        // caller waits for the real response and not just for the continuation.
        if (_delaySendForSimulationOfHighPing > 0)
            return Task.Delay(_delaySendForSimulationOfHighPing)
                .ContinueWith(_ => SendRequestAfterDelay(request, cancellationToken)).Unwrap();

        return base.SendAsync(request, cancellationToken);
    }

    /// <summary>
    /// Calls the base handler rather than this override, so logging and the delay are not applied a
    /// second time.
    /// </summary>
    private Task<HttpResponseMessage> SendRequestAfterDelay(HttpRequestMessage request, CancellationToken cancellationToken)
        => base.SendAsync(request, cancellationToken);

    /// <summary>
    /// Logging all clientHandler->send calls for Client to Backend communication.
    /// 
    /// Every client call passes through here. 
    /// </summary>
    public void LogRequestAccordingToLogLevel(HttpRequestMessage request)
    {
        if (request == null || _logging <= 0)
            return;
        string arguments = "";
        if (_delaySendForSimulationOfHighPing > 0)
            arguments += $", DebugSendDelay={_delaySendForSimulationOfHighPing}";

        if (_logging >= 5)
        {
            // Line endings are replaced so that each log entry stays on a single trace line.
            string callStack = System.Environment.StackTrace.ToString().ReplaceLineEndings("<newline>");
            arguments += ", CallStack=\"" + callStack + "\"";
        }

        System.Diagnostics.Trace.WriteLine($"DentalServiceHttpClientHandler(RequestUri={request.RequestUri}, RequestMethod={request.Method}{arguments})");
    }
}
