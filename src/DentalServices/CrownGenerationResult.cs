using DentalBaseDotNet;
using Solveren.Rpc.Ai.Crowngeneration.V2;

namespace DentalServices;

/// <summary>
/// One result of a crown generation, as the client hands it to the caller: the crown mesh of a tooth (or only its
/// margin line, for <see cref="CrownGenerationStep.FeatureLine"/>), the config it was made with, and where and when
/// it was requested.
/// </summary>
public class CrownGenerationResult
{
    public CrownGenerationResult(int errorCode, MultiCrownGenerationConfig config, CrownGenerationStep step, ToothPartMesh outputMesh,
        string outputInfoJson, IEnumerable<Vec3> marginLineSpline, string currentUseCaseId, ServiceRequestReason currentRequestReason,
        string requestId, int? missingToothFdiNo, DateTimeOffset? GenerationRequestTimeStampUtc,
        string jobStartedAddonClientName, string jobStartedAddonClientVersion)
    {
        ErrorCode = errorCode;
        Config = config;
        Step = step;
        OutputMesh = outputMesh;
        InfoJson = outputInfoJson;
        MarginLine = marginLineSpline;
        UseCaseId = currentUseCaseId;
        RequestReason = currentRequestReason;
        RequestId = requestId;
        MissingToothId = missingToothFdiNo;
        RequestDateTimeOffset = GenerationRequestTimeStampUtc;
        RequestClient = jobStartedAddonClientName;
        RequestClientVersion = jobStartedAddonClientVersion;
    }

    /// <summary> 0 for a result the service delivered. </summary>
    public int ErrorCode { get; }

    /// <summary> The config the crown was generated with, as the service returned it. </summary>
    public MultiCrownGenerationConfig Config { get; }

    public CrownGenerationStep Step { get; }

    /// <summary> The downloaded crown; null for a margin-line result. </summary>
    public ToothPartMesh OutputMesh { get; }

    public string InfoJson { get; }

    /// <summary> The margin line; null for a mesh result. </summary>
    public IEnumerable<Vec3> MarginLine { get; }

    /// <summary> The use case and request reason of the call that received this result. </summary>
    public string UseCaseId { get; }

    public ServiceRequestReason RequestReason { get; }

    /// <summary> The service's id of the generation request (feedback refers to it). </summary>
    public string RequestId { get; }

    /// <summary> FDI number of the tooth the crown is for. </summary>
    public int? MissingToothId { get; }

    /// <summary> When the generation was requested; null for a result that arrived live. </summary>
    public DateTimeOffset? RequestDateTimeOffset { get; }

    /// <summary> The program (name and version) that started the generation. </summary>
    public string RequestClient { get; }

    public string RequestClientVersion { get; }
}
