using DentalBaseDotNet;
using DentalConfig;
using Proto = Solveren.Rpc.Ai.Segmentation.Common;

namespace DentalServices.Remote;

internal static partial class Util
{
    /// <summary>
    /// Pulls the meshes of a segmented jaw pair from the mesh cache: each jaw's scan (none for an empty key) and its
    /// teeth with their axes. A jaw missing in the message stays null.
    /// </summary>
    public static async Task<SegmentedJawPair> ConvertJawPair(Proto.SegmentedJawPair jawPair, string useCaseId, RemoteMeshService meshCache, CancellationToken cancellationToken, ServiceRequestReason requestReason, KeyValuePair<string, string>[] authHeaders)
    {
        async Task<SegmentedJaw> ConvertJaw(Proto.SegmentedJaw jaw, string name)
        {
            if (jaw == null)
                return null;
            ErrorReporting.AddSessionEventForDentalCADRPC($"ConvertJaw({name}, Teeth={jaw.Teeth.Count})", useCaseId: useCaseId, requestReason: requestReason?.ToSessionEventString());
            var jawScan = string.IsNullOrEmpty(jaw.JawScanMeshKey?.Hash)
                ? null
                : new ToothPartMesh(await meshCache.PullMesh(jaw.JawScanMeshKey.Hash, cancellationToken, requestReason, authHeaders));
            var teeth = new Dictionary<int, ToothPartMesh>();
            var axes = new Dictionary<int, ToothAxes>();
            foreach (var tooth in jaw.Teeth)
            {
                teeth.Add(tooth.ToothId.Fdi, new ToothPartMesh(await meshCache.PullMesh(tooth.MeshKey.Hash, cancellationToken, requestReason, authHeaders)));
                axes.Add(tooth.ToothId.Fdi, new ToothAxes(ToVec3(tooth.AxisOcclusal), ToVec3(tooth.AxisMesial)));
            }
            return new SegmentedJaw(jawScan, teeth, axes);
        }

        return new SegmentedJawPair(await ConvertJaw(jawPair.Upper, "Upper"), await ConvertJaw(jawPair.Lower, "Lower"));
    }

    /// <summary> The host's vector for a protocol vector; zero for none. </summary>
    public static Vec3 ToVec3(Solveren.Rpc.Vec3 v) => v == null ? Vec3.Zero : new Vec3(v.X, v.Y, v.Z);
}
