using Solveren.Rpc.Ai.Segmentation.Common;

namespace DentalServices;

/// <summary> Conversions of the host's data into protocol messages. </summary>
public static partial class Messages
{
    /// <summary> The scan metadata message of the scan (null for none); the host's metadata carries no fields yet. </summary>
    public static ScanMetadata ToMessage(this IScanMetadata metadata) => metadata == null ? null : new ScanMetadata();

    /// <summary> The scan metadata of a request that sends its scans by key only and says nothing more about them. </summary>
    public static IScanMetadata ScanMetadata() => null;

    /// <summary> The scan metadata of jaws sent for the align-MIDAS segmentation: scans as the host processed them. </summary>
    public static IScanMetadata AlignMidasSegmentationMetadata() => new AlignMidasScanMetadata();

    sealed class AlignMidasScanMetadata : IScanMetadata
    {
    }
}
