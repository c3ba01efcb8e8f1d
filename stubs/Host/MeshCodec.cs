// Stand-in for the CAD program's reader and writer of the compressed mesh format of its native mesh library (here the
// stand-in stubs/native/DentalBaseNative.c), used by the host stand-in and the backend stand-in alike:
// "DBNM", version byte 1, then a zlib stream of uint32 vertexCount, uint32 triangleCount, uint32 metadataLength,
// float32[3*v], int32[3*t], metadata bytes (all little-endian).
using System.Buffers.Binary;
using System.IO.Compression;

namespace DentalBaseDotNet;

/// <summary>Vertices are flat x,y,z; triangles are flat 0-based vertex indices, three per triangle.</summary>
public record MeshData(float[] Vertices, int[] Triangles, byte[] Metadata)
{
    public int VertexCount => Vertices.Length / 3;

    public Vec3 Vertex(int index) => new(Vertices[3 * index], Vertices[3 * index + 1], Vertices[3 * index + 2]);
}

public static class MeshCodec
{
    private static ReadOnlySpan<byte> Header => "DBNM\u0001"u8;

    public static MeshData Decode(byte[] data)
    {
        if (data.Length < 5 || !data.AsSpan(0, 5).SequenceEqual(Header))
            throw new InvalidDataException("Not a DBNM mesh");
        using var raw = new MemoryStream();
        using (var z = new ZLibStream(new MemoryStream(data, 5, data.Length - 5), CompressionMode.Decompress))
            z.CopyTo(raw);
        var p = raw.GetBuffer().AsSpan(0, (int)raw.Length);
        if (p.Length < 12)
            throw new InvalidDataException("Truncated DBNM mesh");
        long nv = BinaryPrimitives.ReadUInt32LittleEndian(p), nt = BinaryPrimitives.ReadUInt32LittleEndian(p[4..]);
        long nm = BinaryPrimitives.ReadUInt32LittleEndian(p[8..]);
        if (p.Length != 12 + 12 * nv + 12 * nt + nm)
            throw new InvalidDataException("DBNM mesh has the wrong length");
        p = p[12..];
        var vertices = new float[3 * nv];
        for (int i = 0; i < vertices.Length; i++, p = p[4..])
            vertices[i] = BinaryPrimitives.ReadSingleLittleEndian(p);
        var triangles = new int[3 * nt];
        for (int i = 0; i < triangles.Length; i++, p = p[4..])
            triangles[i] = BinaryPrimitives.ReadInt32LittleEndian(p);
        return new MeshData(vertices, triangles, p.ToArray());
    }

    public static byte[] Encode(MeshData mesh)
    {
        if (mesh.Vertices.Length % 3 != 0 || mesh.Triangles.Length % 3 != 0)
            throw new ArgumentException("Vertices and triangles come in threes", nameof(mesh));
        var raw = new byte[12 + 4 * mesh.Vertices.Length + 4 * mesh.Triangles.Length + mesh.Metadata.Length];
        var p = raw.AsSpan();
        BinaryPrimitives.WriteUInt32LittleEndian(p, (uint)(mesh.Vertices.Length / 3));
        BinaryPrimitives.WriteUInt32LittleEndian(p[4..], (uint)(mesh.Triangles.Length / 3));
        BinaryPrimitives.WriteUInt32LittleEndian(p[8..], (uint)mesh.Metadata.Length);
        p = p[12..];
        foreach (var v in mesh.Vertices) { BinaryPrimitives.WriteSingleLittleEndian(p, v); p = p[4..]; }
        foreach (var t in mesh.Triangles) { BinaryPrimitives.WriteInt32LittleEndian(p, t); p = p[4..]; }
        mesh.Metadata.CopyTo(p);
        using var output = new MemoryStream();
        output.Write(Header);
        using (var z = new ZLibStream(output, CompressionLevel.SmallestSize, leaveOpen: true))
            z.Write(raw);
        return output.ToArray();
    }
}
