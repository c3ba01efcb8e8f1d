// Stand-in for the CAD program's mesh hand-over types: ToothPartMesh wraps a native mesh handle of DentalBaseNative64
// (stubs/native) together with the tooth part it came from, and IScanMetadata describes the scan a mesh belongs to.
// Both sit in namespace DentalServices because that is the one namespace every caller sees (several callers import
// no CAD namespace at all).
using DentalBaseDotNet;
using DentalData;

namespace DentalServices;

/// <summary>
/// A native mesh handle plus, optionally, the tooth part it belongs to. A mesh created from a handle or loaded from a
/// file is owned by this object until <see cref="CreateToothPartFromMeshPointer"/> hands it to a new tooth part; a
/// mesh taken from a tooth part (<see cref="FromToothPart"/>) stays the part's.
/// </summary>
public class ToothPartMesh
{
    /// <summary>Wraps a native mesh handle; a null handle throws, so an unreadable download fails here.</summary>
    public ToothPartMesh(IntPtr meshPtr, ToothPart toothPart = null)
    {
        if (meshPtr == IntPtr.Zero)
            throw new ArgumentException("Null mesh handle", nameof(meshPtr));
        MeshPtr = meshPtr;
        ToothPart = toothPart;
    }

    /// <summary>Loads an OBJ file through the native library.</summary>
    public ToothPartMesh(string fileName, ToothPart toothPart) : this(NativeMesh.LoadObj(fileName), toothPart)
    {
    }

    public IntPtr MeshPtr { get; private set; }

    public ToothPart ToothPart { get; private set; }

    /// <summary>Read from the native mesh each time; null without a mesh.</summary>
    public int? VertexCount => NativeMesh.VertexCount(MeshPtr);

    public int? TriangleCount => NativeMesh.TriangleCount(MeshPtr);

    /// <summary>The mesh's texture as a JPEG image; the stand-in's meshes have no texture, so the buffer is null.</summary>
    public (byte[] buffer, Solveren.Rpc.ImageFormat format) GetTexture2DJpegImage() => (null, Solveren.Rpc.ImageFormat.Jpeg);

    /// <summary>The part's own mesh, not a copy; null for a null part or a part without a mesh.</summary>
    public static ToothPartMesh FromToothPart(ToothPart toothPart)
    {
        IntPtr mesh = toothPart?.GetMesh() ?? IntPtr.Zero;
        return mesh == IntPtr.Zero ? null : new ToothPartMesh(mesh, toothPart);
    }

    /// <summary>
    /// Makes a tooth part of the given type that takes over this mesh and adds it to the scene (if any). Returns false
    /// when there is no mesh.
    /// </summary>
    public bool CreateToothPartFromMeshPointer(IScene scene, ToothPartType partType)
    {
        if (MeshPtr == IntPtr.Zero)
            return false;
        ToothPart = new ToothPart(partType, MeshPtr);
        scene?.AddPart(ToothPart);
        return true;
    }

    /// <summary>Frees the native mesh unless a tooth part holds it, and forgets the handle either way.</summary>
    public void DeleteAndFreeMeshPtr()
    {
        if (ToothPart?.GetMesh() != MeshPtr)
            NativeMesh.Free(MeshPtr);
        MeshPtr = IntPtr.Zero;
    }

    public override string ToString() =>
        $"ToothPartMesh(PartType={ToothPart?.PartType}, Vertices={VertexCount}, Triangles={TriangleCount})";
}

/// <summary>
/// Describes the scan a mesh comes from. No caller reads a member of it: it only passes through to the library's
/// conversion into the protocol message.
/// </summary>
public interface IScanMetadata
{
}
