/*
 * Groups Ipr settings, arch treatment type, flow and FDI tooth restrictions into one record.
 */
using Solveren.Rpc.Exoortho.V1;
using System.Collections.Generic;

namespace DentalServices;

/// <summary>
/// Record equality compares the collections by reference, not by their contents.
/// </summary>
public record RxFormParameters(
    IprSettings Ipr,
    ArchTreatmentType ArchTreatmentType,
    FiposFlow FiposFlow,
    IReadOnlyCollection<int> AttachmentPlacementRestrictedTeethFdi,
    IReadOnlyCollection<int> TeethToRestoreFdi,
    IReadOnlyCollection<IntervalRestriction> IntervalRestrictions);
