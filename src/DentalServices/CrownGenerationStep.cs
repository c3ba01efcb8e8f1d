namespace DentalServices;

/// <summary>
/// The step a crown generation result belongs to, as the client hands it on. The service's own steps are
/// <see cref="Solveren.Rpc.Ai.Crowngeneration.V2.CrownGenerationStep"/>; the client maps them to these.
/// </summary>
public enum CrownGenerationStep
{
    /// <summary> The finished crown of a tooth. </summary>
    Final = 0,
    /// <summary> A crown mesh that is a proposal for the tooth (the version 2 service's crown). </summary>
    PreviewMesh,
    /// <summary> Only the margin line of the preparation, no mesh. </summary>
    FeatureLine,
}
