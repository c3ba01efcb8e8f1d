/*
 * Defines a named blob part and a helper that pulls a model's parameters as one unextracted byte
 * buffer.
 */
using System.Text.Json.Serialization;

namespace DentalServices;

public record BlobPart(string Name, ReadOnlyMemory<byte> Bytes);

public static class ModelRepoServiceExtensions
{
    /// <summary>
    /// Requests no extraction, then Single throws unless exactly one part comes back, so zero or
    /// several parts fail rather than being merged.
    /// </summary>
    public static async Task<ReadOnlyMemory<byte>> PullParametersBlob(this IModelRepoService @this,
                                                                      string                 modelName,
                                                                      string                 modelVersion)
        => (await @this.PullParametersBlob(modelName, modelVersion, false)).Single().Bytes;
}
