using Google.Protobuf.Reflection;

namespace DentalServices.Tests;

public class ProtocolDescriptorTests
{
    /// <summary>
    /// Reading Descriptor builds a file's descriptor from its embedded bytes and links it to its
    /// dependencies and C# types, so a wrong dependency, type or property name throws here.
    /// </summary>
    [Fact]
    public void EveryFileDescriptorBuilds()
    {
        FileDescriptor[] files =
        [
            // in the first commit
            Solveren.Rpc.Mesh.V1.MeshV1Reflection.Descriptor,
            Solveren.Rpc.Smilevid.V1.SmilevidV1Reflection.Descriptor,
            Solveren.Rpc.Test.V1.TestV1Reflection.Descriptor,
            Solveren.Rpc.Exoortho.V1.ExoorthoV1Reflection.Descriptor,
            Solveren.Rpc.Ai.Alignmidassegmentation.V1.AlignmidassegmentationV1Reflection.Descriptor,
            Solveren.Rpc.Ai.Smilephoto.V1.SmilephotoV1Reflection.Descriptor,
            Solveren.Rpc.Ai.Midassegmentation.Common.MidassegmentationCommonReflection.Descriptor,
            Solveren.Rpc.Ai.Crowngeneration.V2.CrowngenerationV2Reflection.Descriptor,
            Solveren.Rpc.Dentalbase.Crowndesign.V1.CrowndesignV1Reflection.Descriptor,
            Solveren.Rpc.Dentalbase.Multitoothsegmentation.V1.MultitoothsegmentationV1Reflection.Descriptor,
            // from src/Protos
            Solveren.Rpc.ImageFormatReflection.Descriptor,
            Solveren.Rpc.RootReflection.Descriptor,
            Solveren.Rpc.Restoplan.RestoplanReflection.Descriptor,
            Solveren.Rpc.Ai.Segmentation.Common.SegmentationCommonReflection.Descriptor,
            Solveren.Rpc.Ai.Crowngeneration.Common.CrowngenerationCommonReflection.Descriptor,
            Solveren.Rpc.Modelrepo.V1.ModelrepoV1Reflection.Descriptor,
            Solveren.Rpc.Ai.Midassegmentation.V1.MidassegmentationV1Reflection.Descriptor,
            Solveren.Rpc.Ai.Imagefeaturedetection.V1.ImagefeaturedetectionV1Reflection.Descriptor,
            Solveren.Rpc.Mesh.V1.MeshV1CompanionReflection.Descriptor,
            Solveren.Rpc.Smilevid.V1.SmilevidV1CompanionReflection.Descriptor,
            Solveren.Rpc.Test.V1.TestV1CompanionReflection.Descriptor,
            Solveren.Rpc.Exoortho.V1.ExoorthoV1CompanionReflection.Descriptor,
            Solveren.Rpc.Ai.Alignmidassegmentation.V1.AlignmidassegmentationV1CompanionReflection.Descriptor,
            Solveren.Rpc.Ai.Smilephoto.V1.SmilephotoV1TypesReflection.Descriptor,
            Solveren.Rpc.Ai.Smilephoto.V1.SmilephotoV1CompanionReflection.Descriptor,
            Solveren.Rpc.Ai.Midassegmentation.Common.MidassegmentationCommonCompanionReflection.Descriptor,
            Solveren.Rpc.Ai.Crowngeneration.V2.CrowngenerationV2CompanionReflection.Descriptor,
            Solveren.Rpc.Dentalbase.Crowndesign.V1.CrowndesignV1TypesReflection.Descriptor,
            Solveren.Rpc.Dentalbase.Crowndesign.V1.CrowndesignV1CompanionReflection.Descriptor,
            Solveren.Rpc.Dentalbase.Multitoothsegmentation.V1.MultitoothsegmentationV1TypesReflection.Descriptor,
            Solveren.Rpc.Dentalbase.Multitoothsegmentation.V1.MultitoothsegmentationV1CompanionReflection.Descriptor,
        ];
        static IEnumerable<MessageDescriptor> WithNested(MessageDescriptor m) => m.NestedTypes.SelectMany(WithNested).Prepend(m);
        // Each field's accessor binds to the C# property that the file's type info names (map entries have no class).
        var fields = files.SelectMany(f => f.MessageTypes).SelectMany(WithNested).Where(m => m.ClrType != null).SelectMany(m => m.Fields.InDeclarationOrder());
        Assert.All(fields, field => Assert.NotNull(field.Accessor));
    }
}
