// Stand-in for the CAD program's UnmanagedMemory and MeshFileFormat: a buffer that the native mesh library
// (stubs/native) allocates with malloc and fills; Dispose frees it.
using System.Runtime.InteropServices;

namespace DentalBaseDotNet;

/// <summary>
/// Passed to native calls as a pinned blittable class: the native side sees <c>{ void* data; int64_t size; }</c>.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
public class UnmanagedMemory : IDisposable
{
    private IntPtr _data;
    private long _size;

    public IntPtr Data => _data;

    /// <summary>An int, because callers compute with it as an int (native buffers stay below 2 GB).</summary>
    public int Size => checked((int)_size);

    public unsafe T Copy<T>(Func<ReadOnlySpan<byte>, T> reader) => reader(new ReadOnlySpan<byte>((void*)_data, Size));

    public void Dispose()
    {
        Marshal.FreeHGlobal(_data); // free() on Unix, which matches the native malloc
        _data = IntPtr.Zero;
        _size = 0;
    }
}

public enum MeshFileFormat
{
    MeshFileFormat_OBJ = 1
}
