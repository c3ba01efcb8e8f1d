using System.IO.Compression;

namespace DentalConfig.Compression;

/// <summary> GZip, the format the legal-documents server compresses document contents with. </summary>
public static class Compressor
{
    public static byte[] DecompressBytes(byte[] compressed)
    {
        using var gzip = new GZipStream(new MemoryStream(compressed), CompressionMode.Decompress);
        using var output = new MemoryStream();
        gzip.CopyTo(output);
        return output.ToArray();
    }
}
