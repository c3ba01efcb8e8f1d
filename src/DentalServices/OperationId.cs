namespace DentalServices;

/// <summary> The id of a backend operation that a call is authorised for, such as "solveren.ortho.pull-fipos". </summary>
public readonly record struct OperationId(string Value)
{
    public override string ToString() => Value ?? "";
}
