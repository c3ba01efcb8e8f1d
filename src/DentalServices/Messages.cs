namespace DentalServices;

/// <summary> Protocol messages made from the host's data. </summary>
internal static class Messages
{
    /// <summary> The scan metadata of a request that sends its scans by key only and says nothing more about them. </summary>
    public static IScanMetadata ScanMetadata() => null;

    /// <summary> The protocol's scan metadata; the message has no fields (yet), so any scan gives an empty one. </summary>
    public static Solveren.Rpc.Ai.Segmentation.Common.ScanMetadata ToMessage(this IScanMetadata metadata) => new();
}
