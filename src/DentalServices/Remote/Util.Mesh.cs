namespace DentalServices.Remote;

internal static partial class Util
{
    /// <summary> A new native mesh from its compressed bytes (the caller owns it), or a null handle when they cannot be read. </summary>
    public static unsafe IntPtr DecompressMesh(ReadOnlyMemory<byte> compressed)
    {
        using var pin = compressed.Pin();
        var result = DentalBaseNative.MeshCompression_decompress_mesh(out IntPtr mesh, (IntPtr)pin.Pointer, compressed.Length);
        if (result == DentalBaseDotNet.RetVal.RET_SUCCESS)
            return mesh;
        if (mesh != IntPtr.Zero)
            DentalBaseNative.free_mesh(mesh);
        return IntPtr.Zero;
    }
}
