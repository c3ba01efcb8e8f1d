/*
 * Lists crown generation progress states as integers, with Unknown at 0 and each later member
 * counting up to Finished at 7.
 */
using DentalBaseDotNet;
using DentalConfig;
using DentalData;

namespace DentalServices;

public enum CrownGenerationProgress
{
    Unknown = 0,
    Started = 1,
    Uploading,
    Calculating,
    Segmented,
    CalculatingNow,
    PreliminaryResult,
    Finished
}
