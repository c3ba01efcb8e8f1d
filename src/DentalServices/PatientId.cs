using Solveren.Rpc.Restoplan;

namespace DentalServices;

/// <summary> The backend's id of a patient (case), as it hands it out when the initial bite is pushed. </summary>
public readonly record struct PatientId(string Value)
{
    public static PatientId Create(string value) => new(value);

    public Iid ToIid() => new() { Id = Value };

    public override string ToString() => Value;
}

/// <summary> Whether the backend knows a patient under an initial id, and its patient id. </summary>
public record FindPatientResult(bool Found, PatientId Iid);
