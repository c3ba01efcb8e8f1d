using DentalBaseDotNet;

namespace DentalServices;

/// <summary> What the backend reports on a MIDAS segmentation beside its output. </summary>
public interface IMidasSegmentationInfo
{
}

/// <summary> A MIDAS segmentation of one jaw: the segmented mesh. </summary>
public record MidasSegmentationResult(ToothPartMesh OutputMesh, IMidasSegmentationInfo SegmentationInfo);

/// <summary> A MIDAS segmentation of one jaw as the backend's raw output, read from its start. </summary>
public record MidasSegmentationStreamResult(Stream OutputData, IMidasSegmentationInfo SegmentationInfo);

/// <summary> A MIDAS segmentation of one jaw with one mesh per extracted tooth, by FDI number. </summary>
public record MidasSegmentationWithToothExtractionResult(Dictionary<int, ToothPartMesh> ToothMeshes, IMidasSegmentationInfo SegmentationInfo);

/// <summary> How the teeth are cut out of a segmented jaw: their principal axis and the shaping of their roots. </summary>
public record MidasToothExtractionParameters(Vec3 PrincipalAxis, float RootScaleFactor, float RootFlatteningFactor, float RootFlatteningOffset);

/// <summary>
/// The result of segmenting both jaws: the output file (read from its start), the segmentation as JSON and, where the
/// output mode asks for meshes, the jaws with their tooth meshes.
/// </summary>
public record SegmentJawsResult(Stream OutputFile, string SegmentationJson, SegmentedJawPair SegmentedJaws);
