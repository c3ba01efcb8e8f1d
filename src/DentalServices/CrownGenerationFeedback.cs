using Solveren.Rpc.Ai.Crowngeneration.V2;
using DentalBaseDotNet;

namespace DentalServices;

/// <summary>
/// Keeps feedback on how the crown was generated.
/// </summary>
/// <param name="MissingToothFdiNo">The number of the missing tooth (fdi).</param>
/// <param name="AppliedConfig">Parameters used to generate the crown mesh.</param>
/// <param name="OcclusalAxis">The occlusal orientation used to generate the crown mesh.</param>
/// <param name="MesialAxis">The mesial orientation used to generate the crown mesh.</param>
/// <param name="BuccalAxis">The buccal orientation used to generate the crown mesh.</param>
/// <param name="AntagonistMatrix">Matrix of the antagonist relative to the crown used to generate the crown mesh.</param>
public record CrownGenerationToothFeedback(int MissingToothFdiNo, MultiCrownGenerationConfig AppliedConfig,
    ToothPartMesh HandFinishedCrownMesh, ToothPartMesh PreparationMesh, ToothPartMesh CrownBottomMesh,
    ToothPartMesh MinimumThicknessMesh, Vec3? OcclusalAxis, Vec3? MesialAxis, Vec3? BuccalAxis,
    Matrix4? AntagonistMatrix);

/// <summary>
/// Keeps information regarding feature flag.
/// </summary>
/// <param name="FeatureName">The name of the feature flag</param>
/// <param name="FeatureStatus">The status of the feature flag</param>
public record CrownGenerationFeatureFlag(string FeatureName, FeatureStatus FeatureStatus);
