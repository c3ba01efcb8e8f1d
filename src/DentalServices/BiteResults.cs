using DentalBaseDotNet;

namespace DentalServices;

/// <summary> A pulled bite: the two jaw meshes, or, where the backend keeps the bite as an ALF file, that file. </summary>
public class PullBiteResult
{
    public ToothPartMesh UpperJaw { get; private init; }
    public ToothPartMesh LowerJaw { get; private init; }
    public Stream Alf { get; private init; }

    public static PullBiteResult Create(ToothPartMesh upperJaw, ToothPartMesh lowerJaw) => new() { UpperJaw = upperJaw, LowerJaw = lowerJaw };

    public static PullBiteResult Create(Stream alf) => new() { Alf = alf };
}

/// <summary> The occlusal and mesial axis of a segmented tooth. </summary>
public record ToothAxes(Vec3 Occlusal, Vec3 Mesial);

/// <summary> One segmented jaw: its scan and its teeth (by FDI number) with their axes. </summary>
public record SegmentedJaw(ToothPartMesh JawScan, Dictionary<int, ToothPartMesh> Teeth, Dictionary<int, ToothAxes> ToothAxes);

/// <summary> Both jaws of a segmented bite. </summary>
public record SegmentedJawPair(SegmentedJaw Upper, SegmentedJaw Lower);

/// <summary> A restorative tooth as it is pushed to the ortho and SmileVid backends: its mesh, axes and line around the tooth. </summary>
public class RestorativeToothPartMesh(IntPtr meshPtr, DentalData.ToothPart toothPart) : ToothPartMesh(meshPtr, toothPart)
{
    public int ToothNumber => ToothPart.Tooth.ToothNumber;
    public bool AxisRecalculation { get; init; }
    public int DentalTypeId { get; init; }
    public Solveren.Rpc.Restoplan.LineAroundTooth LineAroundTooth { get; init; }
    public bool LineAroundToothRecalculation { get; init; }
    public float Scale { get; init; }
    public Vec3 Center { get; init; }
    public Vec3 AxisOcclusal { get; init; }
    public Vec3 AxisMesial { get; init; }
    public Vec3 AxisLabial { get; init; }
}

/// <summary> The properties of a video that the SmileVid backend validates before an upload. </summary>
public record VideoProperties(int VideoWidth, int VideoHeight, int FileSize, string VideoFileFormat, int Fps, string VideoFileEncoding, int VideoDurationSeconds, float? VideoDurationSecondsExact);
