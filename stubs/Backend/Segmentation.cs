// Part of the cloud-backend stand-in: the plain geometric segmentation rule (no learned model).
using System.Numerics;

namespace Backend;

/// <summary>
/// A tooth found by <see cref="Segmentation.SplitJaw"/>: its FDI number, its mesh, the jaw's vertex of each of its
/// vertices, its centre, occlusal and mesial axis (unit vectors).
/// </summary>
public record SegmentedTooth(int Fdi, MeshData Mesh, int[] JawVertices, Vector3 Center, Vector3 OcclusalAxis, Vector3 MesialAxis);

/// <summary>
/// The backend's stand-in tooth segmentation, one rule for every service that segments. The teeth of a jaw mesh are
/// its connected parts of at least <see cref="MinTriangles"/> triangles; smaller parts are scraps and left out. The jaw
/// lies in the scanner's frame: x towards the patient's left, y forward, z up, the midline on x = 0. Each side's teeth
/// are numbered from the midline outward by their centre's distance from it, positions 1 to 8 (parts beyond the
/// eighth are left out): quadrants 1 (right, x &lt; 0) and 2 in an upper jaw, 4 (right) and 3 in a lower one.
/// A tooth's centre is the middle of its bounding box, its occlusal axis points to the other jaw (-z in an upper jaw,
/// +z in a lower one), its mesial axis points in the xy plane to its mesial neighbour's centre, a central incisor's
/// straight across the midline.
/// </summary>
public static class Segmentation
{
    public const int MinTriangles = 4;

    /// <summary> The teeth of the jaw, by FDI number. </summary>
    public static List<SegmentedTooth> SplitJaw(MeshData jaw, bool upper)
    {
        var parts = ConnectedParts(jaw).Where(p => p.Length / 3 >= MinTriangles).Select(p => Part(jaw, p)).ToList();
        var occlusal = upper ? -Vector3.UnitZ : Vector3.UnitZ;
        var teeth = new List<SegmentedTooth>();
        foreach (var right in new[] { true, false })
        {
            int quadrant = upper ? (right ? 1 : 2) : (right ? 4 : 3);
            var side = parts.Where(p => (p.Center.X < 0) == right).OrderBy(p => Math.Abs(p.Center.X)).Take(8).ToList();
            for (int i = 0; i < side.Count; i++)
            {
                var mesial = i == 0 ? new Vector3(right ? 1 : -1, 0, 0) : side[i - 1].Center - side[i].Center;
                teeth.Add(new SegmentedTooth(quadrant * 10 + i + 1, side[i].Mesh, side[i].JawVertices, side[i].Center, occlusal,
                    Vector3.Normalize(mesial with { Z = 0 })));
            }
        }
        return teeth.OrderBy(t => t.Fdi).ToList();
    }

    /// <summary> The meshes as one, in the given order (no metadata). </summary>
    public static MeshData Join(IEnumerable<MeshData> meshes)
    {
        List<float> vertices = [];
        List<int> triangles = [];
        foreach (var mesh in meshes)
        {
            int offset = vertices.Count / 3;
            triangles.AddRange(mesh.Triangles.Select(v => v + offset));
            vertices.AddRange(mesh.Vertices);
        }
        return new MeshData([.. vertices], [.. triangles], []);
    }

    /// <summary> The triangles (flat vertex indices) of each connected part, parts in the order of their first triangle. </summary>
    static List<int[]> ConnectedParts(MeshData mesh)
    {
        var parent = Enumerable.Range(0, mesh.Vertices.Length / 3).ToArray();
        int Root(int v)
        {
            while (parent[v] != v)
                v = parent[v] = parent[parent[v]];
            return v;
        }
        for (int t = 0; t < mesh.Triangles.Length; t += 3)
            for (int k = 1; k < 3; k++)
                parent[Root(mesh.Triangles[t + k])] = Root(mesh.Triangles[t]);
        return mesh.Triangles.Chunk(3).GroupBy(triangle => Root(triangle[0])).Select(g => g.SelectMany(triangle => triangle).ToArray()).ToList();
    }

    /// <summary> A part as a mesh of its own, with the jaw's vertex of each of its vertices and its bounding-box centre. </summary>
    static (MeshData Mesh, int[] JawVertices, Vector3 Center) Part(MeshData jaw, int[] triangles)
    {
        var jawVertices = triangles.Distinct().ToArray();
        var index = jawVertices.Select((v, i) => (v, i)).ToDictionary(p => p.v, p => p.i);
        var vertices = jawVertices.SelectMany(v => jaw.Vertices.AsSpan(3 * v, 3).ToArray()).ToArray();
        var points = jawVertices.Select(v => new Vector3(jaw.Vertices.AsSpan(3 * v, 3))).ToList();
        var min = points.Aggregate(Vector3.Min);
        var max = points.Aggregate(Vector3.Max);
        return (new MeshData(vertices, triangles.Select(v => index[v]).ToArray(), []), jawVertices, (min + max) / 2);
    }
}
