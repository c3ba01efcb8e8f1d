using Solveren.Rpc.Ai.Segmentation.Common;

namespace DentalServices;

/// <summary> Conversions of the host's data into protocol messages. </summary>
public static partial class Messages
{
    /// <summary> The scan metadata message of the scan (null for none); the host's metadata carries no fields yet. </summary>
    public static ScanMetadata ToMessage(this IScanMetadata metadata) => metadata == null ? null : new ScanMetadata();
}
