/*
 * Pairs a crown generation job identifier with its reported job status.
 */
using Solveren.Rpc.Ai.Crowngeneration.V2;

namespace DentalServices
{
    public record CrownGenerationJobStatusResult(string Id, CrownGenerationJobStatus Status);
}
