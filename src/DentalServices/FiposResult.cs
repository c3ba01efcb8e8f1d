using DentalBaseDotNet;

namespace DentalServices;

/// <summary>
/// A FIPOS plan: the transform that moves each tooth (and each restorative) into its planned position, by FDI number,
/// with the plan's stage count, engine version, interdental distances, constraints and the request id that
/// feedback refers to.
/// </summary>
public record FiposResult(
    IReadOnlyDictionary<int, Matrix4> ToothTransforms,
    IReadOnlyDictionary<int, Matrix4> RestorativeTransforms,
    int MinStageCount,
    string DaliVersion,
    IReadOnlyList<InterdentalDistance> InterdentalDistances,
    IReadOnlyList<ConstraintInfo> BoundaryConstraints,
    string RequestId);
