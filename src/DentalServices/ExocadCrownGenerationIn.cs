/*
 * Declares the immutable input for crown generation: implant geometry, per-tooth settings with
 * meshes, margin line, type strings and an optional implant, plus string labels that identify the
 * case. Each value is paired with a description and the key used when it is serialised.
 */
using System.ComponentModel;
using DentalBaseDotNet;
using Solveren.Rpc.Ai.Crowngeneration.V2;

namespace DentalServices;


/// <summary>
/// These attributes use the field: target, so they attach to the backing fields of the positional
/// properties; in CrownGenerationToothConfig they have no target and attach only to the constructor
/// parameters.
/// </summary>
public record ImplantDetail(
	[field: Description("The screw location. This is where the implant is attached to the mandible."), CustomSerialisedName("screwLocation")]
	Vec3 ScrewLocation,
	[field: Description("The insertion direction of the implant. This is the axis of the implant as it is screwed into the mandible."), CustomSerialisedName("insertionDirection")]
	Vec3 InsertionDirection,
	[field: Description("The angle limit in radians for the implant to be placed."), CustomSerialisedName("angleLimitRadians")]
	float AngleLimitRadians
);


/// <summary>
/// Record equality compares every member, but MarginLine uses its own Equals, which for arrays and
/// lists is reference identity, so equal point sequences in different collections make unequal
/// configs.
/// </summary>
public record CrownGenerationToothConfig(
	[Description("Represents a dental tooth number specified in the FDI format."), CustomSerialisedName("missingToothFdiNo")]
	int MissingToothFdiNo,
	[Description("Represents the advanced configuration aspects of a single crown model generation, used in exocad and AIDA model generation APIs."), CustomSerialisedName("config")]
	global::Solveren.Rpc.Ai.Crowngeneration.V2.MultiCrownGenerationConfig Config,
	[Description("Represents a part of a tooth, defined by a list of vertices, triangles, and points."), CustomSerialisedName("preparationMesh")]
	ToothPartMesh PreparationMesh,
	[Description("Represents a part of a tooth, defined by a list of vertices, triangles, and points."), CustomSerialisedName("crownBottomMesh")]
	ToothPartMesh CrownBottomMesh,
	[Description("Represents a part of a tooth, defined by a list of vertices, triangles, and points."), CustomSerialisedName("minimumThicknessMesh")]
	ToothPartMesh MinimumThicknessMesh,
	[Description("Represents a collection of 3D coordinates, typically defined by their latitude, longitude, and elevation."), CustomSerialisedName("marginLine")]
	IEnumerable<Vec3> MarginLine,
	[Description("The reconstruction type as string - to be converted to exocad."), CustomSerialisedName("recoTypeString")]
	string RecoTypeString,
	[Description("The implant type as string - to be converted to exocad."), CustomSerialisedName("implantTypeString")]
	string ImplantTypeString,
	[Description("The preparation type for the tooth to be used in crown generation."), CustomSerialisedName("preparationType")]
	PreparationType PreparationType,
	[Description("The missing tooth type (needed so exocad knows how to generate the tooth)."), CustomSerialisedName("missingToothType")]
	MissingToothType MissingToothType,
	[Description("The pre-existing crown mesh data for replaced teeth (missingToothTypeFdiNo is same as above), shared if exists."), CustomSerialisedName("preExistingCrown")]
	ToothPartMesh? PreExistingCrown,
	[Description(""), CustomSerialisedName("hasMesialConnector")]
	bool HasMesialConnector,
	[CustomSerialisedName("implant_detail")]
	ImplantDetail? ImplantDetail,
	[Description("The ResidualDentitionType as string - to be converted to exocad."), CustomSerialisedName("residual_dentition_type")]
	string ResidualDentitionType,
	[Description("The VirtualToothExtractionType as string - to be converted to exocad."), CustomSerialisedName("virtual_tooth_extraction_type")]
	string VirtualToothExtractionType
);

/// <summary>
/// There is no constructor and the properties are init-only, so values are set only in an object
/// initializer; any left unset stay null despite the non-nullable string type.
/// </summary>
public record CrownGenerationCaseLabels
{
    public string ScanDataHash { get; init; }
    public string ScanDataOriginalFilesHash { get; init; }
    public string ProjectGuid { get; init; }
    public string OrderId { get; init; }
    public string PatientGuid { get; init; }
	public string ProjectName { get; init; }
}
