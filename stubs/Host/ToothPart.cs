// Stand-in for the CAD program's tooth part (DentalData): a typed native mesh (stubs/native) that belongs to one or
// more teeth, with its axes, placement and the geometry the library asks for, computed from the mesh vertices.
// Mesh metadata, as far as the host reads it, is UTF-8 text with one "key=value" per line. A feature label is stored
// under "FeatureLabel.<label>" as vertex-index groups, one labelled region per group: "12 13 14;40 41 42".
using System.Globalization;
using System.Text;
using DentalBaseDotNet;

namespace DentalData
{
    public enum ToothPartType
    {
        Unknown = 0,
        Jaw,
        Teeth,
        Segmented,
        SegmentedAutomatic,
        SegmentedCrown,
        InnerCrown,
        DigitalFull,
        DigitalFullModified,
        DigitalFullSegmented,
        DigitalFullSegmentedModified,
        OrthoCurveAdjustOnly,
        Jaw_SmileVidInitialScan,
        TeethOrganized_SmileVidInitialScan,
        enumToothPart_InternalGlassMask,
        Gingiva
    }

    public static class ToothPartTypeCollection
    {
        /// <summary>Part types that hold one segmented tooth, in the order a tooth's part is looked for.</summary>
        public static readonly IReadOnlyList<ToothPartType> SegmentedToothPartTypes = new[]
        {
            ToothPartType.Segmented,
            ToothPartType.SegmentedAutomatic,
            ToothPartType.SegmentedCrown,
            ToothPartType.DigitalFullSegmented,
            ToothPartType.DigitalFullSegmentedModified
        };

        /// <summary>The segmented types plus the tooth of an ortho plan.</summary>
        public static readonly IReadOnlyList<ToothPartType> SegmentedToothPartTypesIncludingOrthoPlannedTooth =
            SegmentedToothPartTypes.Append(ToothPartType.OrthoCurveAdjustOnly).ToArray();
    }

    /// <summary>Vertex labels a tooth part's mesh can carry (see the file header for how they are stored).</summary>
    public enum FeatureLabel
    {
        /// <summary>The steps of a pontic's gap segment: one region at each end of the gap.</summary>
        IndicationGapsSegmentStep,
        /// <summary>The line around the tooth: the first region is the labial half, the second the lingual half.</summary>
        LineAroundTooth
    }

    public class ToothPart
    {
        private readonly IntPtr _mesh;
        private readonly List<Tooth> _teeth = new();

        /// <summary>The part takes over the native mesh.</summary>
        public ToothPart(ToothPartType partType, IntPtr mesh, string fileName = null)
        {
            PartType = partType;
            _mesh = mesh;
            FileName = fileName;
        }

        public ToothPartType PartType { get; }

        public string FileName { get; }

        public string NameOverrideForDisplay { get; set; }

        /// <summary>The display override, else the file name without folder and extension, else the part type.</summary>
        public string NameOverrideForDisplayOrName => NameOverrideForDisplay
            ?? (string.IsNullOrEmpty(FileName) ? PartType.ToString() : Path.GetFileNameWithoutExtension(FileName));

        /// <summary>The teeth this part was added to, in that order (a jaw scan may sit on several).</summary>
        public IReadOnlyList<Tooth> Teeth => _teeth;

        /// <summary>The first tooth the part was added to.</summary>
        public Tooth Tooth => _teeth.FirstOrDefault();

        internal void AttachTo(Tooth tooth) => _teeth.Add(tooth);

        internal void DetachFrom(Tooth tooth) => _teeth.Remove(tooth);

        /// <summary>FDI numbers of the part's teeth, comma-separated, e.g. "11" or "11,21".</summary>
        public string ToothNumberString => string.Join(",", _teeth.Select(t => t.ToothNumber));

        /// <summary>From the first tooth's quadrant (3, 4, 7, 8 are lower); null without a tooth.</summary>
        public bool? IsLower => Tooth?.Quadrant switch
        {
            1 or 2 or 5 or 6 => false,
            3 or 4 or 7 or 8 => true,
            _ => null
        };

        public Midas.JawType? JawType => IsLower switch
        {
            true => Midas.JawType.Lower,
            false => Midas.JawType.Upper,
            null => null
        };

        /// <summary>The scene the part was added to, if any.</summary>
        public IScene Scene { get; internal set; }

        public Vec3 AxisOcclusal { get; set; } = new(0, 0, 1);

        public Vec3 AxisMesial { get; set; } = new(1, 0, 0);

        public Vec3 AxisBuccal { get; set; } = new(0, 1, 0);

        /// <summary>Where the part is placed; geometry queries answer in placed (world) coordinates.</summary>
        public Matrix4 Transformation { get; set; } = Matrix4.Identity;

        /// <summary>Names of the processors that have worked on this part.</summary>
        public ISet<string> ProcessorsUsed { get; } = new HashSet<string>();

        public bool GetProcessorsUsed(string processorName) => ProcessorsUsed.Contains(processorName);

        /// <summary>The native mesh handle; the part keeps ownership.</summary>
        public IntPtr GetMesh() => _mesh;

        public int TriangleCount => NativeMesh.TriangleCount(_mesh) ?? 0;

        /// <summary>Moves the mesh vertices to where <see cref="Transformation"/> places them and resets it to identity.</summary>
        public void ApplyTransformationToMesh()
        {
            if (_mesh == IntPtr.Zero || Transformation.isIdentity)
                return;
            MeshData content = NativeMesh.Read(_mesh);
            var vertices = new float[content.Vertices.Length];
            for (int i = 0; i < content.VertexCount; i++)
            {
                Vec3 p = Transformation.transformPoint(content.Vertex(i));
                vertices[3 * i] = (float)p.x;
                vertices[3 * i + 1] = (float)p.y;
                vertices[3 * i + 2] = (float)p.z;
            }
            NativeMesh.Write(_mesh, content with { Vertices = vertices });
            Transformation = Matrix4.Identity;
        }

        private MeshData ReadMesh() =>
            _mesh == IntPtr.Zero ? new MeshData(Array.Empty<float>(), Array.Empty<int>(), Array.Empty<byte>()) : NativeMesh.Read(_mesh);

        private Vec3[] WorldVertices(MeshData content)
        {
            var points = new Vec3[content.VertexCount];
            for (int i = 0; i < points.Length; i++)
                points[i] = Transformation.transformPoint(content.Vertex(i));
            return points;
        }

        /// <summary>The placed (world) positions of the mesh vertices.</summary>
        public IReadOnlyList<Vec3> GetPlacedVertices() => WorldVertices(ReadMesh());

        /// <summary>The mesh triangles as 0-based vertex indices, three per triangle.</summary>
        public IReadOnlyList<int> GetTriangleIndices() => ReadMesh().Triangles;

        /// <summary>The centre of the axis-aligned box around the placed vertices; zero for an empty mesh.</summary>
        public Vec3 GetCenter() => OBox3.FromPoints(WorldVertices(ReadMesh()), new Vec3(0, 0, 1), new Vec3(1, 0, 0)).Center;

        /// <summary>Twice the farthest reach of the placed vertices from <paramref name="center"/> along the direction.</summary>
        public double GetSizeInDirection(Vec3 direction, Vec3 center)
        {
            Vec3 d = direction.normalized();
            double reach = 0;
            foreach (Vec3 p in WorldVertices(ReadMesh()))
                reach = Math.Max(reach, Math.Abs((p - center).dot(d)));
            return 2 * reach;
        }

        /// <summary>The tightest box around the placed vertices with Z along the occlusal and X along the mesial axis.</summary>
        public OBox3 GetBoundingBoxO_XY(Vec3 axisOcclusal, Vec3 axisMesial) =>
            OBox3.FromPoints(WorldVertices(ReadMesh()), axisOcclusal, axisMesial);

        /// <summary>
        /// Centres (vertex means, placed) of the regions carrying the label: one per region, or with
        /// <paramref name="separateRegions"/> false a single centre of all of them. Empty when the label is absent.
        /// </summary>
        public Vec3[] GetFeatureLabelCenters(FeatureLabel label, bool separateRegions)
        {
            MeshData content = ReadMesh();
            List<List<Vec3>> regions = FeatureLabelRegions(content, label);
            if (!separateRegions && regions.Count > 0)
                regions = new List<List<Vec3>> { regions.SelectMany(r => r).ToList() };
            return regions.Where(r => r.Count > 0)
                .Select(r => r.Aggregate(Vec3.Zero, (sum, p) => sum + p) / r.Count)
                .ToArray();
        }

        /// <summary>The placed vertices of each labelled region, in stored order.</summary>
        internal List<List<Vec3>> GetFeatureLabelRegions(FeatureLabel label) => FeatureLabelRegions(ReadMesh(), label);

        private List<List<Vec3>> FeatureLabelRegions(MeshData content, FeatureLabel label)
        {
            var regions = new List<List<Vec3>>();
            string value = MetadataValue(content, "FeatureLabel." + label);
            if (value == null)
                return regions;
            foreach (string group in value.Split(';', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
            {
                var region = new List<Vec3>();
                foreach (string index in group.Split(new[] { ' ', ',', '\t' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    int i = int.Parse(index, CultureInfo.InvariantCulture);
                    if (i < 0 || i >= content.VertexCount)
                        throw new InvalidDataException($"Feature label {label} names vertex {i} of {content.VertexCount}");
                    region.Add(Transformation.transformPoint(content.Vertex(i)));
                }
                regions.Add(region);
            }
            return regions;
        }

        /// <summary>The keys of the mesh metadata.</summary>
        public IReadOnlyList<string> GetMeshDataKeys() => Metadata(ReadMesh()).Keys.ToList();

        /// <summary>The value stored under a metadata key, or null.</summary>
        internal string GetMeshDataValue(string key) => MetadataValue(ReadMesh(), key);

        private static string MetadataValue(MeshData content, string key) =>
            Metadata(content).TryGetValue(key, out string value) ? value : null;

        private static Dictionary<string, string> Metadata(MeshData content)
        {
            var entries = new Dictionary<string, string>();
            foreach (string line in Encoding.UTF8.GetString(content.Metadata).Split('\n'))
            {
                int split = line.IndexOf('=');
                if (split > 0)
                    entries[line[..split].Trim()] = line[(split + 1)..].TrimEnd('\r');
            }
            return entries;
        }

        /// <summary>
        /// One line for a session log: the parts grouped by type with their tooth numbers, e.g.
        /// "DigitalFull(11,12);InnerCrown(21)". Empty for no parts.
        /// </summary>
        public static string GenerateSessionInfoConsolidatedStringForListOfToothParts(List<ToothPart> toothParts)
        {
            if (toothParts == null)
                return "";
            return string.Join(";", toothParts.Where(p => p != null)
                .GroupBy(p => p.PartType)
                .Select(g => $"{g.Key}({string.Join(",", g.Select(p => p.ToothNumberString).Where(s => s.Length > 0))})"));
        }

        public override string ToString() => $"{PartType}-{ToothNumberString}";
    }
}

namespace DentalData.Midas
{
    public enum JawType
    {
        Upper,
        Lower
    }
}
