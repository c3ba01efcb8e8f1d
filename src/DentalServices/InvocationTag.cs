using DentalConfig;

namespace DentalServices;

/// <summary> What a running service call works on, shown with its row in the service status monitor. </summary>
public abstract record InvocationTag
{
    public sealed record ToothNumber(int Fdi) : InvocationTag;

    public sealed record ToothNumbers(IReadOnlyList<int> Fdis) : InvocationTag;

    /// <summary> The call runs in the background and gets no row of its own. </summary>
    public sealed record HiddenService : InvocationTag;

    /// <summary> The text that fills the "{0}" of a translated operation description. </summary>
    public static string GetValueForDisplay(InvocationTag tag) => tag switch
    {
        ToothNumber t => t.Fdi.ToString(),
        ToothNumbers t => string.Join(", ", t.Fdis),
        _ => ""
    };

    /// <summary> Appended to a description that has no "{0}" for the tag, e.g. " (11, 21)". </summary>
    public static string GetTranslatedSuffixForUnexpectedInvocationTag(InvocationTag tag)
    {
        var value = GetValueForDisplay(tag);
        if (value.Length == 0)
            return "";
        string format = " ({0})";
        ConfigBase.Translation.TryTranslate("DentalServiceOperation.InvocationTagSuffix", ref format);
        return string.Format(format, value);
    }
}
