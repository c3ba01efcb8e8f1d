using System.Net.Sockets;
using Grpc.Core;

namespace DentalConfig.Utils;

public static class ExceptionHelper
{
    /// <summary> The exception itself or the first of its inner exceptions (aggregates included) that is a T, else null. </summary>
    public static T FindInnerExceptionOfType<T>(this Exception exc) where T : Exception
        => Chain(exc).OfType<T>().FirstOrDefault();

    /// <summary> The messages of the exception and all its inner exceptions, outermost first, joined by " --> ". </summary>
    public static string GetExceptionMessageIncludingInnerExceptions(this Exception exc)
        => exc == null ? "" : string.Join(" --> ", Chain(exc).Select(e => $"{e.GetType().Name}: {e.Message}"));

    /// <summary>
    /// True where the exception or one of its inner exceptions says that the operation was cancelled
    /// or the connection was dropped under it; timeouts count as well unless <paramref name="timeoutCountsAsCancellation"/> is false.
    /// </summary>
    public static bool IsOperationCancelledExceptionOrSimilarCause(this Exception exc, bool timeoutCountsAsCancellation = true)
        => Chain(exc).Any(e => e switch
        {
            OperationCanceledException => true,
            RpcException rpc => rpc.StatusCode == StatusCode.Cancelled || (timeoutCountsAsCancellation && rpc.StatusCode == StatusCode.DeadlineExceeded),
            SocketException socket => socket.SocketErrorCode is SocketError.ConnectionReset or SocketError.ConnectionAborted or SocketError.OperationAborted,
            TimeoutException => timeoutCountsAsCancellation,
            _ => false
        });

    static IEnumerable<Exception> Chain(Exception exc)
    {
        if (exc == null) yield break;
        yield return exc;
        var inner = exc is AggregateException aggregate ? aggregate.InnerExceptions : (IEnumerable<Exception>)[exc.InnerException];
        foreach (var e in inner.SelectMany(Chain))
            yield return e;
    }
}
