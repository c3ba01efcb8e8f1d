namespace DentalConfig;

/// <summary> A memory stream that refuses to grow past a maximum length. </summary>
public class SizeLimitedMemoryStream(long maxLength) : MemoryStream
{
    public override void Write(byte[] buffer, int offset, int count) => base.Write(buffer, offset, CheckedCount(count));

    public override void Write(ReadOnlySpan<byte> buffer) => base.Write(buffer[..CheckedCount(buffer.Length)]);


    int CheckedCount(int count) => Position + count > maxLength
        ? throw new InvalidDataException($"The data is longer than the allowed {maxLength} bytes.")
        : count;
}
