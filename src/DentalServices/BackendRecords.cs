using System.Collections.Generic;

namespace DentalServices;

/// <summary>
/// Response from the feedback push endpoint.
/// </summary>
/// <remarks>
/// The PlanningId may differ from the requested ID if the backend
/// created a new planning entity (instead of overwriting the source).
/// </remarks>
public record PushFeedbackResponse(string PlanningId);

/// <summary>
/// IPR settings for upper and lower jaws.
/// </summary>
public record IprSettings(IprJawSettings Upper, IprJawSettings Lower);

/// <summary>
/// IPR settings for a single jaw (upper or lower) with regional breakdown.
/// </summary>
/// <remarks>
/// Null values indicate that the constraint was not modified by the user.
/// The backend interprets null as "keep existing value".
/// </remarks>
public record IprJawSettings(
    IprType? PosteriorRight,
    IprType? Anterior,
    IprType? PosteriorLeft);

/// <summary>
/// Interdental distance measurement between two adjacent teeth.
/// </summary>
/// <remarks>
/// Used for IPR (Interproximal Reduction) planning solver.
/// Transmitted as part of training data (PostLoad) to help the solver
/// understand the original tooth spacing configuration.
/// </remarks>
/// <param name="ToothFdi1">First tooth in FDI notation (11-48)</param>
/// <param name="ToothFdi2">Second tooth in FDI notation (11-48, neighbor of ToothFdi1)</param>
/// <param name="Distance">Distance in millimeters</param>
/// <param name="DistanceType">Type of distance measurement (Distal, Mesial, or TotalSum)</param>
public record InterdentalDistance(
    int ToothFdi1,
    int ToothFdi2,
    float Distance,
    Solveren.Rpc.Exoortho.V1.InterdentalDistanceType DistanceType);

/// <summary>
/// Constraint information for IPR solver with teeth affected and constraint bounds.
/// </summary>
/// <param name="TeethFdi">List of teeth indices (FDI notation, 1-indexed) that this constraint affects</param>
/// <param name="ConstraintName">Name/type of constraint: "IPR" (0.1mm granularity) or "IPR_DISCRETE" (0.2mm)</param>
/// <param name="ConstraintId">ID for this constraint</param>
/// <param name="Bounds">Min/max bounds for constraint value [mm]</param>
/// <param name="Value">Current constraint value [mm]</param>
public record ConstraintInfo(
    IReadOnlyList<int> TeethFdi,
    string ConstraintName,
    int ConstraintId,
    ConstraintBounds Bounds,
    float Value);

/// <summary>
/// Min/max bounds for IPR constraint value.
/// Units: millimeters (mm)
/// </summary>
/// <param name="Min">Minimum constraint value (e.g., 0.0mm)</param>
/// <param name="Max">Maximum constraint value (e.g., 0.3mm for IPR/IPR_DISCRETE)</param>
public record ConstraintBounds(float Min, float Max);
