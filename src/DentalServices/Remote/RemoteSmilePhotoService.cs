using DentalBaseDotNet;
using DentalData;
using Solveren.Rpc.Restoplan;

namespace DentalServices.Remote;

/// <summary>
/// The smile-photo side of the library. The line around a restorative tooth has no call in the smile-photo protocol,
/// so it is computed here from the tooth part's mesh and the gingiva.
/// </summary>
internal class RemoteSmilePhotoService
{
    /// <summary> Millimetres a vertex of the tooth part may lie from the gingiva and still be on the line. </summary>
    const double MarginTolerance = 0.5;

    /// <summary>
    /// The line where the tooth part meets the gingiva (the tooth's <see cref="ToothPartType.Gingiva"/> part): the part's
    /// vertices within <see cref="MarginTolerance"/> of the gingiva's surface, on the labial side (along the part's
    /// buccal axis from its centre) or the lingual side, each side ordered around the occlusal axis. Throws
    /// <see cref="GenerateLineAroundToothFailedException"/> when the tooth has no gingiva or the part does not meet it
    /// on both sides.
    /// </summary>
    public static LineAroundTooth GenerateLineAroundTooth(ToothPart toothPart, Tooth tooth, CancellationToken cancellationToken)
    {
        var gingiva = tooth?.Parts.FirstOrDefault(part => part.PartType == ToothPartType.Gingiva)
            ?? throw new GenerateLineAroundToothFailedException("The tooth has no gingiva", toothPart, tooth);
        var gingivaVertices = gingiva.GetPlacedVertices();
        var triangles = gingiva.GetTriangleIndices();
        var margin = new List<Vec3>();
        foreach (var vertex in toothPart.GetPlacedVertices())
        {
            cancellationToken.ThrowIfCancellationRequested();
            for (int i = 0; i + 2 < triangles.Count; i += 3)
            {
                if (DistanceToTriangle(vertex, gingivaVertices[triangles[i]], gingivaVertices[triangles[i + 1]], gingivaVertices[triangles[i + 2]]) <= MarginTolerance)
                {
                    margin.Add(vertex);
                    break;
                }
            }
        }

        Vec3 center = toothPart.GetCenter(), occlusal = toothPart.AxisOcclusal.normalized();
        Vec3 buccal = (toothPart.AxisBuccal - occlusal * toothPart.AxisBuccal.dot(occlusal)).normalized(), across = occlusal.cross(buccal);
        double Angle(Vec3 p) => Math.Atan2((p - center).dot(across), Math.Abs((p - center).dot(buccal)));
        var labial = margin.Where(p => (p - center).dot(buccal) >= 0).OrderBy(Angle).ToList();
        var lingual = margin.Where(p => (p - center).dot(buccal) < 0).OrderBy(Angle).ToList();
        if (labial.Count == 0 || lingual.Count == 0)
            throw new GenerateLineAroundToothFailedException($"The tooth part meets the gingiva on {(labial.Count + lingual.Count == 0 ? "neither side" : "one side only")}", toothPart, tooth);

        var lat = new LineAroundTooth();
        lat.Labial.AddRange(labial.Select(p => Util.ConvertVec3(p)));
        lat.Lingual.AddRange(lingual.Select(p => Util.ConvertVec3(p)));
        return lat;
    }

    /// <summary> The distance of a point from a triangle: from its plane where the point lies over it, else from its nearest edge. </summary>
    static double DistanceToTriangle(Vec3 p, Vec3 a, Vec3 b, Vec3 c)
    {
        Vec3 normal = (b - a).cross(c - a).normalized();
        if (normal != Vec3.Zero)
        {
            Vec3 q = p - normal * (p - a).dot(normal);
            if ((b - a).cross(q - a).dot(normal) >= 0 && (c - b).cross(q - b).dot(normal) >= 0 && (a - c).cross(q - c).dot(normal) >= 0)
                return Math.Abs((p - a).dot(normal));
        }
        return Math.Min(DistanceToSegment(p, a, b), Math.Min(DistanceToSegment(p, b, c), DistanceToSegment(p, c, a)));
    }

    static double DistanceToSegment(Vec3 p, Vec3 a, Vec3 b)
    {
        Vec3 ab = b - a;
        double length2 = ab.dot(ab), t = length2 == 0 ? 0 : Math.Clamp((p - a).dot(ab) / length2, 0, 1);
        return p.distanceTo(a + ab * t);
    }
}
