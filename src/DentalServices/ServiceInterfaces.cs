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
    /// <summary> Version 1: one crown for one missing tooth; results, progress and failure arrive through the callbacks. </summary>
    Task GenerateCrown(ToothPartMesh lowerJawMesh, ToothPartMesh upperJawMesh, int missingToothId, IScanMetadata scanMetadata, object[] configSets,
        ToothPartMesh preparationMesh, ToothPartMesh crownBottomMesh, ToothPartMesh minimumThicknessMesh,
        IEnumerable<DentalBaseDotNet.Vec3> marginLine, string recoTypeString, string implantTypeString,
        Solveren.Rpc.Ai.Crowngeneration.Common.CacheControl cacheControl, bool mockMode, DentalBaseDotNet.AsyncOperationWatchDog watchDog,
        Action<string> callerGetYourUseCaseId, Func<CrownGenerationResult, Task> resultCallback,
        Action<Tuple<int, CrownGenerationProgress, TimeSpan>> progressCallback, Func<Exception, Task> endedWithErrorOrCancelCallback);

    /// <summary> Version 1: the user's feedback on the crown of one tooth. </summary>
    Task ReportCrownGenerationFeedback(string crownGenerationRequestId, ToothPartMesh lowerJawMesh, ToothPartMesh upperJawMesh, int missingToothFdiNo,
        object appliedConfigSet, ToothPartMesh handFinishedCrownMesh, ToothPartMesh preparationMesh, ToothPartMesh crownBottomMesh,
        ToothPartMesh minimumThicknessMesh, DentalBaseDotNet.Vec3? occlusalAxis, DentalBaseDotNet.Vec3? mesialAxis, DentalBaseDotNet.Vec3? buccalAxis,
        string originalUseCaseId, string originalRequestReason, string additionalFeedback, int configId, DentalBaseDotNet.Matrix4? antagonistMatrix);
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
