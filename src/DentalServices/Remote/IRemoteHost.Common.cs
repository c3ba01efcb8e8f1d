namespace DentalServices.Remote;

/// <summary>
/// Provides basic information about a remote host.
/// </summary>
public class RemoteHostInfo(string name, string version, string gitCommitHash)
{
    /// <summary>
    /// All three values are fixed at construction and cannot change afterwards.
    /// </summary>
    public string Name { get; } = name;

    public string Version { get; } = version;

    public string GitCommitHash { get; } = gitCommitHash;
}
