namespace Grpc.Core.Utils;

/// <summary> Writing a sequence of messages to a request or response stream. </summary>
public static class AsyncStreamWriterExtensions
{
    /// <summary>
    /// Writes the messages one after the other, each awaited before the next is taken from the sequence.
    /// Does not complete the stream.
    /// </summary>
    public static async Task WriteAllAsync<T>(this IAsyncStreamWriter<T> writer, IEnumerable<T> messages, CancellationToken cancellationToken)
    {
        foreach (var message in messages)
        {
            cancellationToken.ThrowIfCancellationRequested();
            await writer.WriteAsync(message, cancellationToken).ConfigureAwait(false);
        }
    }
}
