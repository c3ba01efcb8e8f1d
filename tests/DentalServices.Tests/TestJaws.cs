using DentalBaseDotNet;

namespace DentalServices.Tests;

static class TestJaws
{
    /// <summary> Centre of the k-th box (from the midline) on the patient's right (side -1) or left (side 1) of the arch. </summary>
    public static Vec3 Centre(int side, int k) => new(side * 25 * Math.Sin(0.3 * k - 0.15), 25 * Math.Cos(0.3 * k - 0.15), 3);

    /// <summary> A jaw of separate 4 x 4 x 6 boxes along an arch, n per side, and a stray triangle: 8n + 3 vertices. </summary>
    public static ToothPartMesh Jaw(int n)
    {
        var file = Path.Combine(Directory.CreateTempSubdirectory().FullName, "jaw.obj");
        using (var writer = new StreamWriter(file))
        {
            int box = 0;
            foreach (var side in new[] { -1, 1 })
                for (int k = 1; k <= n; k++, box++)
                {
                    var c = Centre(side, k);
                    for (int corner = 0; corner < 8; corner++)
                        writer.WriteLine(FormattableString.Invariant($"v {c.x + ((corner & 1) * 4 - 2)} {c.y + ((corner & 2) * 2 - 2)} {(corner & 4) * 1.5}"));
                    foreach (var face in new[] { "1 3 4 2", "5 6 8 7", "1 2 6 5", "3 7 8 4", "1 5 7 3", "2 4 8 6" })
                        writer.WriteLine("f " + string.Join(" ", face.Split(' ').Select(v => int.Parse(v) + 8 * box)));
                }
            writer.WriteLine("v 0 0 0\nv 1 0 0\nv 0 1 0");
            writer.WriteLine($"f {8 * box + 1} {8 * box + 2} {8 * box + 3}");
        }
        return new ToothPartMesh(file, null);
    }

    /// <summary> One box of <see cref="Jaw"/> (4 x 4 x 6) around the centre. </summary>
    public static ToothPartMesh Box(Vec3 c) => Obj(string.Concat(Enumerable.Range(0, 8).Select(corner =>
            FormattableString.Invariant($"v {c.x + ((corner & 1) * 4 - 2)} {c.y + ((corner & 2) * 2 - 2)} {c.z + ((corner & 4) * 1.5 - 3)}\n")))
        + "f 1 3 4 2\nf 5 6 8 7\nf 1 2 6 5\nf 3 7 8 4\nf 1 5 7 3\nf 2 4 8 6\n");

    /// <summary> A square of two triangles at the height z, under the whole arch. </summary>
    public static ToothPartMesh Plane(double z) => Obj(FormattableString.Invariant($"v -40 -10 {z}\nv 40 -10 {z}\nv 40 40 {z}\nv -40 40 {z}\nf 1 2 3\nf 1 3 4\n"));

    static ToothPartMesh Obj(string text)
    {
        var file = Path.Combine(Directory.CreateTempSubdirectory().FullName, "mesh.obj");
        File.WriteAllText(file, text);
        return new ToothPartMesh(file, null);
    }
}
