using DentalBaseDotNet;
using Proto = Solveren.Rpc.Ai.Segmentation.Common;

namespace DentalServices.Remote;

internal static partial class Util
{
    /// <summary> The 4x4 matrix of a transform message (16 values, row by row); identity where none is given. </summary>
    public static Matrix4 ConvertTransform(Proto.Transform transform)
    {
        var values = transform?.Matrix?.Values;
        if (values == null || values.Count != 16)
            return Matrix4.Identity;
        var matrix = new Matrix4();
        for (int i = 0; i < 16; i++)
            matrix[i / 4, i % 4] = values[i];
        return matrix;
    }

    /// <summary> The restorative meshes of a segmented bite, from both jaws, pulled from the mesh cache by FDI number. </summary>
    public static async Task<IReadOnlyDictionary<int, ToothPartMesh>> ExtractRestoratives(Proto.SegmentedJawPair jawPair, string useCaseId, RemoteMeshService meshCache, CancellationToken cancellationToken, ServiceRequestReason requestReason, KeyValuePair<string, string>[] authHeaders)
    {
        var restoratives = new Dictionary<int, ToothPartMesh>();
        foreach (var tooth in new[] { jawPair?.Upper, jawPair?.Lower }.Where(jaw => jaw != null).SelectMany(jaw => jaw.Teeth))
            restoratives.Add(tooth.ToothId.Fdi, new ToothPartMesh(await meshCache.PullMesh(tooth.MeshKey.Hash, cancellationToken, requestReason, authHeaders)));
        return restoratives;
    }
}
