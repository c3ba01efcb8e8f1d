// Stand-in for the CAD program's segmentation-side helpers (DentalData.Midas, DentalData.Midas.Exceptions,
// DentalData.Debugging): the line around a tooth read from a tooth part, the per-tooth exceptions, and the debug
// drawing of a part's axes (written to Trace instead of the scene).
using System.Diagnostics;
using System.Globalization;
using DentalBaseDotNet;
using DentalData.Midas.Exceptions;

namespace DentalData.Midas
{
    /// <summary>The margin line of a tooth as control points on its labial and its lingual side (placed coordinates).</summary>
    public class LineAroundTooth
    {
        public LineAroundTooth(IReadOnlyList<Vec3> labialControlPoints, IReadOnlyList<Vec3> lingualControlPoints)
        {
            LabialControlPoints = labialControlPoints;
            LingualControlPoints = lingualControlPoints;
        }

        public IReadOnlyList<Vec3> LabialControlPoints { get; }

        public IReadOnlyList<Vec3> LingualControlPoints { get; }

        /// <summary>
        /// From the mesh metadata keys "Alf_LineAroundToothLabial" and "Alf_LineAroundToothLingual", each holding points
        /// "x y z;x y z;..." in mesh coordinates. Null when either side is missing or empty.
        /// </summary>
        public static LineAroundTooth GetLineAroundToothFromMetaData(ToothPart toothPart)
        {
            List<Vec3> labial = ParsePoints(toothPart, "Alf_LineAroundToothLabial");
            List<Vec3> lingual = ParsePoints(toothPart, "Alf_LineAroundToothLingual");
            return labial.Count > 0 && lingual.Count > 0 ? new LineAroundTooth(labial, lingual) : null;
        }

        /// <summary>
        /// From the part's <see cref="FeatureLabel.LineAroundTooth"/> regions: the first is the labial side, the second
        /// the lingual side. Throws <see cref="NoLatException"/> when the part has no such two regions.
        /// </summary>
        public static LineAroundTooth GetLineAroundToothFromFeatureLabel(ToothPart toothPart)
        {
            ArgumentNullException.ThrowIfNull(toothPart);
            List<List<Vec3>> regions = toothPart.GetFeatureLabelRegions(FeatureLabel.LineAroundTooth);
            if (regions.Count < 2 || regions[0].Count == 0 || regions[1].Count == 0)
                throw new NoLatException(toothPart);
            return new LineAroundTooth(regions[0], regions[1]);
        }

        private static List<Vec3> ParsePoints(ToothPart toothPart, string key)
        {
            var points = new List<Vec3>();
            string value = toothPart?.GetMeshDataValue(key);
            if (value == null)
                return points;
            foreach (string point in value.Split(';', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
            {
                double[] c = point.Split(new[] { ' ', ',', '\t' }, StringSplitOptions.RemoveEmptyEntries)
                    .Select(s => double.Parse(s, CultureInfo.InvariantCulture)).ToArray();
                if (c.Length != 3)
                    throw new InvalidDataException($"\"{key}\" holds a point with {c.Length} coordinates");
                points.Add(toothPart.Transformation.transformPoint(new Vec3(c[0], c[1], c[2])));
            }
            return points;
        }
    }
}

namespace DentalData.Midas.Exceptions
{
    /// <summary>Something is wrong with one tooth's part; carries the tooth number for the message to the user.</summary>
    public class ToothException : Exception
    {
        public ToothException(ToothPart toothPart, string message) : base(message)
        {
            ToothPart = toothPart;
        }

        public ToothPart ToothPart { get; }

        /// <summary>The FDI number of the part's tooth; 0 without one.</summary>
        public int ToothNumber => ToothPart?.Tooth?.ToothNumber ?? 0;
    }

    /// <summary>No line around the tooth could be found for the part.</summary>
    public class NoLatException : ToothException
    {
        public NoLatException(ToothPart toothPart)
            : base(toothPart, $"No line around tooth for {toothPart?.NameOverrideForDisplayOrName} (tooth {toothPart?.ToothNumberString})")
        {
        }
    }
}

namespace DentalData.Debugging
{
    public static class Visualizations
    {
        /// <summary>Reports the part's centre and the end points of its occlusal, mesial and buccal axes of the given length.</summary>
        public static void VisualizeAxes(ToothPart toothPart, IScene scene, double axisLength)
        {
            if (toothPart == null)
                return;
            Vec3 c = toothPart.GetCenter();
            Trace.WriteLine($"VisualizeAxes(Part=\"{toothPart.NameOverrideForDisplayOrName}\", Center={c}, " +
                            $"Occlusal={c + toothPart.AxisOcclusal.normalized() * axisLength}, " +
                            $"Mesial={c + toothPart.AxisMesial.normalized() * axisLength}, " +
                            $"Buccal={c + toothPart.AxisBuccal.normalized() * axisLength}, InScene={scene != null})", "Debugging");
        }
    }
}
