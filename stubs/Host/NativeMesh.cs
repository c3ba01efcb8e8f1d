// Stand-in for the CAD program's own access to the native mesh library DentalBaseNative64 (stubs/native). The
// library's binding (src/DentalServices/Remote/DentalBaseNative.cs) is internal to it, so the host declares the few
// functions it calls itself. Vertices and triangles are read and written through the library's lossless compressed
// form ("DBNM", version 1, then a zlib stream of uint32 vertex count, uint32 triangle count, uint32 metadata length,
// float32 x,y,z per vertex, int32 a,b,c per triangle, metadata bytes; little-endian).
using System.Runtime.InteropServices;

namespace DentalBaseDotNet;

/// <summary>The host's calls into the native mesh library: counts, OBJ load, free, and a mesh's content read and written through its compressed form.</summary>
internal static class NativeMesh
{
    private const string DllName = "DentalBaseNative64.dll";

    [DllImport(DllName)]
    private static extern RetVal Mesh_get_vertex_count(IntPtr mesh, out int vertexCount);

    [DllImport(DllName)]
    private static extern RetVal Mesh_get_triangle_count(IntPtr mesh, out int triangleCount);

    [DllImport(DllName)]
    private static extern RetVal free_mesh(IntPtr mesh);

    [DllImport(DllName)]
    private static extern RetVal MeshFileIO_load_mesh_from_file(out IntPtr mesh, MeshFileFormat format,
        [MarshalAs(UnmanagedType.LPUTF8Str)] string fileName, int readToothIds);

    [DllImport(DllName)]
    private static extern RetVal MeshCompression_compress_mesh_lossless(IntPtr mesh, UnmanagedMemory outMemory);

    [DllImport(DllName)]
    private static extern RetVal MeshCompression_decompress_mesh(out IntPtr mesh, byte[] compressedData, int compressedDataLength);

    [DllImport(DllName)]
    private static extern RetVal Mesh_copy_data(IntPtr targetMesh, IntPtr sourceMesh);


    /// <summary>Null for a null handle or a failed call.</summary>
    public static int? VertexCount(IntPtr mesh) =>
        mesh != IntPtr.Zero && Mesh_get_vertex_count(mesh, out int n) == RetVal.RET_SUCCESS ? n : null;

    public static int? TriangleCount(IntPtr mesh) =>
        mesh != IntPtr.Zero && Mesh_get_triangle_count(mesh, out int n) == RetVal.RET_SUCCESS ? n : null;

    public static void Free(IntPtr mesh)
    {
        if (mesh != IntPtr.Zero)
            free_mesh(mesh);
    }

    /// <summary>Loads an OBJ file into a new native mesh, which the caller owns.</summary>
    public static IntPtr LoadObj(string fileName)
    {
        if (string.IsNullOrEmpty(fileName))
            throw new ArgumentException("No file name", nameof(fileName));
        RetVal result = MeshFileIO_load_mesh_from_file(out IntPtr mesh, MeshFileFormat.MeshFileFormat_OBJ, fileName, 0);
        if (result != RetVal.RET_SUCCESS || mesh == IntPtr.Zero)
            throw new IOException($"Cannot load the mesh file \"{fileName}\" ({result})");
        return mesh;
    }

    public static MeshData Read(IntPtr mesh)
    {
        if (mesh == IntPtr.Zero)
            throw new ArgumentException("Null mesh", nameof(mesh));
        using var memory = new UnmanagedMemory();
        RetVal result = MeshCompression_compress_mesh_lossless(mesh, memory);
        if (result != RetVal.RET_SUCCESS)
            throw new InvalidOperationException($"Cannot read the mesh ({result})");
        return MeshCodec.Decode(memory.Copy(span => span.ToArray()));
    }

    /// <summary>Replaces the mesh's vertices, triangles and metadata in place; the handle stays the same.</summary>
    public static void Write(IntPtr mesh, MeshData content)
    {
        byte[] data = MeshCodec.Encode(content);

        RetVal result = MeshCompression_decompress_mesh(out IntPtr temporary, data, data.Length);
        try
        {
            if (result != RetVal.RET_SUCCESS)
                throw new InvalidOperationException($"Cannot build the mesh ({result})");
            result = Mesh_copy_data(mesh, temporary);
            if (result != RetVal.RET_SUCCESS)
                throw new InvalidOperationException($"Cannot write the mesh ({result})");
        }
        finally
        {
            Free(temporary);
        }
    }
}
