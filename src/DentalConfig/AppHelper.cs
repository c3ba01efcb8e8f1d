using System.Reflection;

namespace DentalConfig;

/// <summary> Build information of the running program, from the entry assembly's <c>[AssemblyMetadata("BranchName", ...)]</c>. </summary>
public static class AppHelper
{
    /// <summary> The branch the program was built from, or null where the build did not record it. </summary>
    public static string _BuildInfo_GetBranchName()
        => (Assembly.GetEntryAssembly() ?? typeof(AppHelper).Assembly).GetCustomAttributes<AssemblyMetadataAttribute>()
            .FirstOrDefault(a => a.Key == "BranchName")?.Value;

    /// <summary> Whether the build comes from a release branch ("release..."); <paramref name="valueIfUnknown"/> where no branch is recorded. </summary>
    public static bool _BuildInfo_CheckForReleaseBranch(bool valueIfUnknown)
    {
        var branchName = _BuildInfo_GetBranchName();
        return string.IsNullOrWhiteSpace(branchName) ? valueIfUnknown : branchName.StartsWith("release", StringComparison.OrdinalIgnoreCase);
    }
}
