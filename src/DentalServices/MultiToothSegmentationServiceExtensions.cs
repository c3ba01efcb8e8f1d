/*
 * Adds a shorter PerformAutoDetection overload that fills in two arguments the full service method
 * needs and forwards everything else unchanged, so callers supply neither the skip penalty nor the
 * segmentation context.
 */
using DentalBaseDotNet;
using DentalData;
using DentalData.Midas;
using Solveren.Rpc.Dentalbase.Multitoothsegmentation.V1;

namespace DentalServices;

public static class MultiToothSegmentationServiceExtensions
{
    /// <summary>
    /// The skip penalty is read from application settings on every call, and the context is always
    /// SegmentationContext.Default; this overload takes the cancellation token before progress,
    /// while the forwarded call receives progress first.
    /// </summary>
    public static Task<Dictionary<int, Vec3>> PerformAutoDetection(this IMultiToothSegmentationService @this,
                                                                   ToothPartMesh                       jawScan,
                                                                   JawType                             jawType,
                                                                   HashSet<int>                        fdiToothNumbers,
                                                                   CancellationToken                   cancellationToken,
                                                                   IProgress<string>?                  progress,
                                                                   ServiceRequestReason                requestReason)
        => @this.PerformAutoDetection(jawScan,
                                      jawType,
                                      fdiToothNumbers,
                                      DentalData.Config.ApplicationSettings.CloudBackendMultiToothSegmentationPerformAutoDetectionSkipPenalty,
                                      SegmentationContext.Default,
                                      progress,
                                      cancellationToken,
                                      requestReason);
}
