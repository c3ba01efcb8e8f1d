using System.Collections.Generic;

namespace DentalServices;

/// <summary>
/// Represents the result of validating a set of video properties.
/// </summary>
/// <param name="IsValid">Indicates whether all properties are within their allowed ranges.</param>
/// <param name="Errors">The list of properties that failed validation.</param>
public record VideoValidationResult(bool IsValid, IReadOnlyList<PropertyError> Errors);

/// <summary>
/// Describes a single video property that failed validation.
/// </summary>
/// <param name="PropertyName">The name of the property that failed validation.</param>
/// <param name="Range">The supported range that the property should fall within.</param>
public record PropertyError(string PropertyName, PropertyValueRange Range);

/// <summary>
/// Describes the range (or allowed value set) for a single video property.
/// </summary>
public abstract record PropertyValueRange
{
    /// <summary>An inclusive integer range.</summary>
    /// <param name="Min">The minimum value (inclusive).</param>
    /// <param name="Max">The maximum value (inclusive).</param>
    public sealed record Integer(int Min, int Max) : PropertyValueRange;

    /// <summary>An inclusive floating-point range.</summary>
    /// <param name="Min">The minimum value (inclusive).</param>
    /// <param name="Max">The maximum value (inclusive).</param>
    public sealed record Float(float Min, float Max) : PropertyValueRange;

    /// <summary>A fixed set of allowed values.</summary>
    /// <param name="Values">The list of allowed values.</param>
    public sealed record Enum(IReadOnlyList<string> Values) : PropertyValueRange;

    /// <summary>A free-form description of the allowed values.</summary>
    /// <param name="Info">The descriptive text.</param>
    public sealed record Generic(string Info) : PropertyValueRange;
}
