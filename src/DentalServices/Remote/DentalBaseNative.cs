/*
 * Declares P/Invoke entry points into a native 64-bit mesh library, plus two managed wrappers that
 * turn the count functions into plain integers. Meshes pass back and forth as raw IntPtr handles,
 * and every native call reports its status as a RetVal. Metadata file paths are marshalled as ANSI
 * with best-fit mapping switched off. Mesh load and save paths are marshalled as UTF-8 and use the
 * cdecl calling convention.
 */
using System.Runtime.InteropServices;
using DentalBaseDotNet;

namespace DentalServices.Remote;

internal class DentalBaseNative
{
    const string DllName = "DentalBaseNative64.dll";

    [DllImport(DllName, CharSet = CharSet.Ansi, BestFitMapping = false)]
    public static extern RetVal Mesh_store_metadata_to_file(
        IntPtr mesh,
        [MarshalAs(UnmanagedType.LPStr)]
        string metadataFileName);


    [DllImport(DllName, CharSet = CharSet.Ansi, BestFitMapping = false)]
    public static extern RetVal Mesh_restore_metadata_from_file(
        IntPtr mesh,
        [MarshalAs(UnmanagedType.LPStr)]
        string metadataFileName);

    [DllImport(DllName)]
    public static extern RetVal Mesh_store_metadata_to_buffer(
        IntPtr mesh,
        UnmanagedMemory outMemory);

    /// <summary>
    /// The default of true lets callers omit the last argument; a bool parameter is marshalled by
    /// default as a four-byte Win32 BOOL.
    /// </summary>
    [DllImport(DllName)]
    public static extern RetVal Mesh_restore_metadata_from_buffer(
        IntPtr mesh,
        IntPtr bufferPtr,
        int bufferSize,
        bool removeExistingMetaData = true);

    [DllImport(DllName)]
    public static extern RetVal MeshCompression_compress_mesh_lossless(
        IntPtr mesh,
        UnmanagedMemory outMemory);

    [DllImport(DllName)]
    public static extern RetVal MeshCompression_decompress_mesh(
        out IntPtr mesh,
        IntPtr compressedData,
        int compressedDataLength);

    [DllImport(DllName)]
    public static extern RetVal Mesh_get_vertex_count(
       IntPtr mesh,
       ref int vertexCount);
    [DllImport(DllName)]
    public static extern RetVal Mesh_get_triangle_count(
        IntPtr mesh,
        ref int triangleCount);

    [DllImport(DllName)]
    internal static extern RetVal  free_memory(
        UnmanagedMemory memory);

    [DllImport(DllName)]
    public static extern RetVal  free_mesh(IntPtr mesh);

    [DllImport(DllName)]
    public static extern RetVal Mesh_copy_data(
        IntPtr targetMesh,
        IntPtr sourceMesh);

    [DllImport(DllName, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl,
            BestFitMapping = false)]
    public static extern RetVal MeshFileIO_load_mesh_from_file(
        out IntPtr mesh,
        MeshFileFormat format,
        [MarshalAs(UnmanagedType.LPUTF8Str)]
        string fileName,
        bool readToothIds);

    /// <summary>
    /// The caller must keep the buffer pinned, for example inside a fixed block, for the whole
    /// call, with bufferSize matching that buffer.
    /// </summary>
    [DllImport(DllName, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl,
            BestFitMapping = false)]
    public static extern unsafe RetVal MeshFileIO_load_mesh_from_buffer(
        out IntPtr mesh,
        MeshFileFormat format,
        byte* buffer,
        int bufferSize);

    /// <summary>
    /// CharSet.Unicode has no effect on fileName here, because its MarshalAs attribute forces
    /// UTF-8, the same encoding the load call uses.
    /// </summary>
    [DllImport(DllName, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl,
            BestFitMapping = false)]
    public static extern RetVal MeshFileIO_save_mesh_to_file(
        IntPtr mesh,
        MeshFileFormat format,
        [MarshalAs(UnmanagedType.LPUTF8Str)]
        string fileName,
        uint flags);

    /// <summary>
    /// Any non-Success status is mapped to 0, so a failed query and an empty mesh look the same to
    /// callers; the triangle wrapper below follows the same pattern.
    /// </summary>
    public static int Mesh_get_vertex_count(IntPtr mesh)
    {
        int vertexCount = 0;
        RetVal retVal = Mesh_get_vertex_count(mesh, ref vertexCount);

        if (retVal != RetVal.Success)
        {
            return 0;
        }

        return vertexCount;
    }
    public static int Mesh_get_triangle_count(IntPtr mesh)
    {
        int triangleCount = 0;
        RetVal retVal = Mesh_get_triangle_count(mesh, ref triangleCount);

        if (retVal != RetVal.Success)
        {
            return 0;
        }

        return triangleCount;
    }
}
