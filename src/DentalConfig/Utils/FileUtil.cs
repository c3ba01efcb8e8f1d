namespace DentalConfig.Utils;

public static class FileUtil
{
    static readonly char[] InvalidFileNameChars =
        Path.GetInvalidFileNameChars().Concat("<>:\"/\\|?*").Concat(Enumerable.Range(0, 32).Select(c => (char)c)).Distinct().ToArray();

    /// <summary> The name with every character that a file name may not hold (on any system) replaced by '_'. </summary>
    public static string MakeValidFileName(string name)
        => string.Concat(name.Select(c => Array.IndexOf(InvalidFileNameChars, c) >= 0 ? '_' : c));
}
