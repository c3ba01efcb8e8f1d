namespace DentalServices.Remote;

internal static partial class Util
{
    /// <summary> The protocol's vector for a host vector (single precision), or null for none. </summary>
    public static Solveren.Rpc.Vec3 ConvertVec3(DentalBaseDotNet.Vec3? v)
        => v is { } p ? new Solveren.Rpc.Vec3 { X = (float)p.x, Y = (float)p.y, Z = (float)p.z } : null;

    /// <summary> The protocol's matrix for a host matrix: its 16 values row by row. </summary>
    public static Solveren.Rpc.Matrix4 ConvertMatrix4(DentalBaseDotNet.Matrix4 m)
    {
        var result = new Solveren.Rpc.Matrix4();
        for (int row = 0; row < 4; row++)
            for (int column = 0; column < 4; column++)
                result.Values.Add((float)m[row, column]);
        return result;
    }
}
