using DentalConfig;

namespace DentalServices;


/// <summary>
/// Base class for the ServiceFactory. Allows us to implement base, or abstract methods for the interfaces.
/// </summary>
public class DentalServiceFactoryBase
{
    /// <summary> Interface to share bite splints and jaw scans between dentist and lab. </summary>
    public virtual IBiteSplintService CreateBiteSplintService() => throw NotSupported();

    /// <summary> Interface to do a crown design with our own customized software called AppDentalAiCrownDesign. </summary>
    public virtual ICrownDesignService CreateCrownDesignService() => throw NotSupported();

    /// <summary> Interface to do a segmentation on jaw scans using the original MIDAS segmentation. </summary>
    public virtual IMidasSegmentationService CreateMidasSegmentationService() => throw NotSupported();

    /// <summary> Interface to customized the ImageFeatureDetection service. The service can find teeth landmarks in photos. </summary>
    public virtual Task<IImageFeatureDetectionService> CreateImageFeatureDetectionService() => throw NotSupported();

    /// <summary> Interface to do a segmentation on jaw scans using a trained segmentation designed for align teeth. </summary>
    public virtual IAlignMidasSegmentationService CreateAlignMidasSegmentationService() => throw NotSupported();

    /// <summary>
    /// Interface to communicate with the CrownGenerationService. It uses machine learning to generate crown objects.
    /// </summary>
    public virtual ICrownGenerationService CreateCrownGenerationService() => throw NotSupported();

    /// <summary>
    /// Interface to communicate with the new 3D grpc-based OrthoGenerationService.
    /// </summary>
    public virtual ISolverenOrthoService CreateSolverenOrthoService() => throw NotSupported();

    /// <summary> Interface that allows to compute various things on photos, among which markings of blocked out gum teeth. </summary>
    public virtual ISmilePhotoService CreateSmilePhotoService() => throw NotSupported();

    /// <summary> Interface to do a segmentation on a jaw scan using the new SolverenCAD segmentation. </summary>
    public virtual IMultiToothSegmentationService CreateMultiToothSegmentationService() => throw NotSupported();

    /// <summary> Interface that allws us to check if a file is a valid smile video. </summary>
    public virtual ISmileVidService CreateSmileVidService() => throw NotSupported();

    /// <summary>
    /// The model repo service allows us to communicate with the SolverenCAD model repository, for communicating about shared files via grpc.
    /// </summary>
    public virtual IModelRepoService CreateModelRepoService() => throw NotSupported();


    /// <summary>
    /// Builds the exception that every unsupported Create method throws. CallerMemberName fills in
    /// the calling method's name, so CreateSmileVidService produces "method CreateSmileVidService
    /// is not supported". Passing an argument explicitly would replace that name.
    /// CreateImageFeatureDetectionService is not async, so its exception is thrown at the call
    /// itself and is not carried inside the returned Task. A derived factory overrides only the
    /// services it supports.
    /// </summary>
    static NotSupportedException NotSupported(
       [System.Runtime.CompilerServices.CallerMemberName] string? callerMemberName = null)
        => new($"method {callerMemberName} is not supported");
}
