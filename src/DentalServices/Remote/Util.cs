using Grpc.Core;

namespace DentalServices.Remote;

/// <summary> Shared pieces of the gRPC calls: headers, deadline and chunked streams. </summary>
internal static partial class Util
{
    /// <summary> Bytes per message of a streamed blob. </summary>
    public const int BlobChunkSize = 64 * 1024;

    static readonly TimeSpan RpcTimeout = TimeSpan.FromMinutes(30);

    /// <summary> The deadline of a call that starts now. </summary>
    public static DateTime RpcDeadline() => DateTime.UtcNow + RpcTimeout;

    /// <summary> The call headers for the authorisation headers (none for null). </summary>
    public static Metadata GenerateMetadata(this KeyValuePair<string, string>[] authHeaders)
    {
        var metadata = new Metadata();
        foreach (var (key, value) in authHeaders ?? [])
            metadata.Add(key, value ?? "");
        return metadata;
    }

    /// <summary>
    /// Cuts the data into chunks of at most <paramref name="chunkSize"/> bytes: the first becomes a message
    /// made by <paramref name="first"/>, the others by <paramref name="rest"/>. Empty data still gives the first message.
    /// The chunks are slices of <paramref name="data"/>, not copies.
    /// </summary>
    public static IEnumerable<T> ProduceMessageStream<T>(byte[] data, int chunkSize, Func<ReadOnlyMemory<byte>, T> first, Func<ReadOnlyMemory<byte>, T> rest)
    {
        data ??= [];
        int offset = 0;
        do
        {
            var chunk = data.AsMemory(offset, Math.Min(chunkSize, data.Length - offset));
            yield return offset == 0 ? first(chunk) : rest(chunk);
            offset += chunk.Length;
        } while (offset < data.Length);
    }

    /// <summary> Like the byte-array form, reading the stream from its current position; each chunk is a new array. </summary>
    public static IEnumerable<T> ProduceMessageStream<T>(Stream data, int chunkSize, Func<ReadOnlyMemory<byte>, T> first, Func<ReadOnlyMemory<byte>, T> rest)
    {
        bool isFirst = true;
        while (true)
        {
            var buffer = new byte[chunkSize];
            int length = data.ReadAtLeast(buffer, chunkSize, throwOnEndOfStream: false);
            if (length == 0 && !isFirst)
                yield break;
            yield return isFirst ? first(buffer.AsMemory(0, length)) : rest(buffer.AsMemory(0, length));
            isFirst = false;
            if (length < chunkSize)
                yield break;
        }
    }
}
