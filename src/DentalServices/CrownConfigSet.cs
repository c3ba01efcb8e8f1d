namespace DentalServices;

// The crown generation's config set, nested in the CAD-side CrownGeneration class (whose other parts stay out of the
// build, see the README); only the nested type is here, under the name the remote client uses.
public partial class CrownGeneration
{
    /// <summary>
    /// The settings a crown is generated with, as stored with a crown (JSON) and sent to the service
    /// (<see cref="Remote.RemoteCrownGenerationServiceV2.ParseConfigSet(object)"/> maps it field by field).
    /// </summary>
    public class CrownConfigSet
    {
        public string Style { get; set; }
        public float OffsetAmount { get; set; }
        public float RequestedSurfaceDetails { get; set; }
        public float MaxDepth { get; set; }
        public float LeftDepth { get; set; }
        public float RightDepth { get; set; }
        public bool DoAdaptMaxDepth { get; set; }
        public float DoArealInterproximalContacts { get; set; }
        public float PrepMatStrengthChew { get; set; }
        public float PrepMatStrengthSides { get; set; }
        public float DistanceToAntagonist { get; set; }
        public float DistanceToNeighbor { get; set; }
        public int Version { get; set; }
        public bool DoHighResStyle { get; set; }
        public bool EnforceInterproximalContacts { get; set; }
    }
}
