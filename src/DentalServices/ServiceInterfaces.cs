namespace DentalServices;

// The services DentalServiceFactoryBase hands out. Those without a client in this library have no members yet.

/// <summary> Shares bite splints and jaw scans between dentist and lab; no client in this library. </summary>
public interface IBiteSplintService : IDentalService
{
}

/// <summary> Crown design with the backend's own design software; no client in this library. </summary>
public interface ICrownDesignService : IDentalService
{
}

public interface IMidasSegmentationService : IDentalService
{
}

/// <summary> Finds eyes and mouth in face photos and aligns a smile photo with a retracted one. </summary>
public interface IImageFeatureDetectionService : IDentalService, IDisposable
{
    bool IsDisposed { get; }

    /// <summary> Wraps a bitmap for the Detect calls; the bitmap stays the caller's. </summary>
    DentalData.SmileDesign.IFaceImage CreateFaceImage(System.Drawing.Bitmap bitmap, string fileName, CancellationToken cancellationToken, string requestReasonDescription);

    Task<System.Drawing.Point> DetectLeftEye(DentalData.SmileDesign.IFaceImage faceImage, CancellationToken cancellationToken, string requestReasonDescription);

    Task<System.Drawing.Point> DetectRightEye(DentalData.SmileDesign.IFaceImage faceImage, CancellationToken cancellationToken, string requestReasonDescription);

    /// <summary> The outline of the mouth; empty when none was found. </summary>
    Task<System.Drawing.Point[]> DetectMouth(DentalData.SmileDesign.IFaceImage faceImage, CancellationToken cancellationToken, string requestReasonDescription);

    /// <summary> The transform that lays the retracted image onto the smile image, or null when it cannot be computed. </summary>
    Task<double[]?> ComputeAlignmentMatrix(DentalData.SmileDesign.IFaceImage smileImage, DentalData.SmileDesign.IFaceImage retractedImage, CancellationToken cancellationToken, string requestReasonDescription);
}

public interface IAlignMidasSegmentationService : IDentalService
{
}

public interface ICrownGenerationService : IDentalService
{
}

public interface ISolverenOrthoService : IDentalService
{
}

public interface ISmilePhotoService : IDentalService
{
}

public interface IMultiToothSegmentationService : IDentalService
{
}
