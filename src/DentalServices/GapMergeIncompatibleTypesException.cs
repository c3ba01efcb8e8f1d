using Solveren.Rpc.Exoortho.V1;

namespace DentalServices
{
    /// <summary>
    /// The exceptions that is thrown when the <see cref="IntervalRestrictionType"/> of two <see cref="Gap"/> instances are not the same when merging.
    /// </summary>
    public class GapMergeIncompatibleTypesException : ArgumentException
    {
        public GapMergeIncompatibleTypesException(IntervalRestriction gap1, IntervalRestriction gap2)
            : base($"Gaps of types {gap1.Type} and {gap2.Type} between {gap1.FirstToothId.Fdi} and {gap1.SecondToothId.Fdi} cannot be merged.")
        {
            Gap1Fdis = Application.GapService.GetToothNumbersInGap(gap1.FirstToothId.Fdi, gap1.SecondToothId.Fdi);
            Gap2Fdis = Application.GapService.GetToothNumbersInGap(gap2.FirstToothId.Fdi, gap2.SecondToothId.Fdi);
            GapType1 = gap1.Type;
            GapType2 = gap2.Type;
        }

        /// <summary>
        /// Gets the list of FDI numbers for the first <see cref="Gap"/> that was about be merged.
        /// </summary>
        public List<int> Gap1Fdis { get; }

        /// <summary>
        /// Gets the list of FDI numbers for the second <see cref="Gap"/> that was about be merged.
        /// </summary>
        public List<int> Gap2Fdis { get; }

        /// <summary>
        /// Gets the <see cref="IntervalRestrictionType"/> of the first <see cref="Gap"/> that was about be merged.
        /// </summary>
        public IntervalRestrictionType GapType1 { get; }

        /// <summary>
        /// Gets the <see cref="IntervalRestrictionType"/> of the second <see cref="Gap"/> that was about be merged.
        /// </summary>
        public IntervalRestrictionType GapType2 { get; }
    }
}
