namespace DentalServices;

/// <summary> The name a value is written under when serialised, where it differs from the member's name. </summary>
[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Parameter)]
public sealed class CustomSerialisedNameAttribute(string name) : Attribute
{
    public string Name { get; } = name;
}
