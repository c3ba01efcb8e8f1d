namespace DentalServices
{
    /// <summary>
    /// Describes required parameters for surface to be represented by the gingiva.
    /// </summary>
    public sealed class GingivaSurfaceParams
    {
        /// <summary>
        /// Specifies the minimal gingiva thickness at given surface patch.
        /// </summary>
        public double LowThickness { get; }

        /// <summary>
        /// Specifies the maximal gingiva thickness at given surface patch.
        /// </summary>
        public double HighThickness { get; }

        /// <summary>
        /// Specifies the longitude resolution for surface represented by the gingiva.
        /// </summary>
        public int LongitudeResolution { get; }

        /// <summary>
        /// Specifies the latitude resolution for surface represented by the gingiva.
        /// </summary>
        public int LatitudeResolution { get; }

        /// <summary>
        /// Initializes a <see cref="GingivaSurfaceParams"/> instance with the given parameters.
        /// </summary>
        public GingivaSurfaceParams(double lowThickness, double highThickness, int longitudeResolution, int latitudeResolution)
        {
            // Values are stored unchanged. The constructor does not check that LowThickness is at
            // most HighThickness or that the resolutions are positive, so callers must supply
            // consistent values.
            LowThickness = lowThickness;
            HighThickness = highThickness;
            // All properties are get-only, so an instance cannot change after construction and can
            // be shared between surface patches without copying.
            LongitudeResolution = longitudeResolution;
            LatitudeResolution = latitudeResolution;
        }
    }
}
