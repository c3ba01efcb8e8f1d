/*
 * Carries a host's name, version and commit hash, mapped to fixed JSON property names.
 */
using System.Text.Json.Serialization;

namespace DentalServices;

public class RpcHostInfo
{
	[JsonPropertyName("rpcHostName")] public string Name { get; init; }
	[JsonPropertyName("rpcHostVersion")] public string Version { get; init; }

	[JsonPropertyName("gitCommitHash")] public string GitCommitHash { get; init; }
}
