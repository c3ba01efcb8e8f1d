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

public interface IImageFeatureDetectionService : IDentalService
{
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
