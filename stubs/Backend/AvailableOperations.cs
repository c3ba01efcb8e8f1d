// Part of the cloud-backend stand-in: POST /available-operations, the operations a scene allows.
using DentalData;
using DentalServices;
using static DentalServices.OperationProbe;

namespace Backend;

/// <summary>
/// POST /available-operations: for the scene in the request, which of the listed operations are available. A plain
/// rule on the teeth: generating a crown needs a tooth with a reconstruction type whose design does not exist yet,
/// reporting an accepted crown needs a tooth whose design exists, every other operation needs at least one tooth.
/// </summary>
public static class AvailableOperations
{
    public static void Map(WebApplication app) => app.MapPost("/available-operations", (AvailableOperationsRequest request) =>
        new AvailableOperationsResponse(request.Operations
            .Select(o => new OperationStatusInfo(o.OperationId, IsAvailable(o.OperationId, request.Scene?.Teeth ?? []) ? OperationStatus.Available : OperationStatus.Unavailable))
            .ToArray()));

    static bool IsAvailable(string operationId, IReadOnlyCollection<ToothInfo> teeth)
    {
        if (operationId == OperationIds.CrownGenerationGenerateCrown.Value)
            return teeth.Any(t => !string.IsNullOrEmpty(t.ReconstructionType) && t.ReconstructionType != nameof(ReconstructionType.ReconstructionTypeNone)
                                  && t.DesignStatus != DesignStatus.DesignAlreadyExists);
        if (operationId == OperationIds.CrownGenerationReportAcceptedCrown.Value)
            return teeth.Any(t => t.DesignStatus == DesignStatus.DesignAlreadyExists);
        return teeth.Count > 0;
    }
}
