/*
 * Immutable record of completed operation steps, the latest raw video id, and whether a simulation
 * video exists.
 */
using Newtonsoft.Json;
using System.Text.Json.Serialization;
using Solveren.Rpc.Restoplan;
using OperationStep = Solveren.Rpc.Restoplan.OperationStep;

namespace DentalServices;

public record CaseStatus(IReadOnlySet<OperationStep> CompletedOperationSteps, string LatestRawVideoId, bool HasSimulationVideo);
