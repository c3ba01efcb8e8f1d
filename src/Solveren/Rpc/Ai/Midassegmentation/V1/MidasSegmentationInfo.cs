namespace Solveren.Rpc.Ai.Midassegmentation.V1;

/// <summary> The backend's report on a MIDAS segmentation, as the library's results hold it. </summary>
public sealed partial class MidasSegmentationInfo : DentalServices.IMidasSegmentationInfo
{
}
