using Solveren.Rpc.Exoortho.V1;

namespace DentalServices
{
    /// <summary>
    /// The exceptions that is thrown when the <see cref="IntervalRestrictionType"/> of two <see cref="Gap"/> instances are not the same when merging.
    /// </summary>
    public class GapMergeIncompatibleTypesException : ArgumentException
    {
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
