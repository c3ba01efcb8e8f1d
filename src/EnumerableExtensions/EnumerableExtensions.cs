namespace EnumerableExtensions;

public static class EnumerableExtensions
{
    public static void ForEach<T>(this IEnumerable<T> source, Action<T> action)
    {
        foreach (var item in source)
            action(item);
    }

    /// <summary> Each value that occurs more than once, once, in order of its first occurrence. </summary>
    public static IEnumerable<T> GetDuplicates<T>(this IEnumerable<T> source)
        => source.GroupBy(item => item).Where(group => group.Count() > 1).Select(group => group.Key);

    /// <summary> True for null or for a sequence without items. </summary>
    public static bool IsNullOrEmpty<T>(this IEnumerable<T> source) => source == null || !source.Any();
}
