using System;

namespace DentalServices;

/// <summary>
/// Keep track of downloaded crown from the API in order to avoid downloading them twice.
/// </summary>
/// <param name="StartTimeStamp">The start date of the crown generation.</param>
/// <param name="FinishTimeStamp">The end date of the crown generation.</param>
/// <param name="ToothNumberFdi">The fdi number of the crown.</param>
/// <param name="RequestId">The identifier of the crown.</param>
public record CrownGenerationAlreadyDownloadedCrown(int ToothNumberFdi, string RequestId, DateTimeOffset? StartTimeStamp,
    DateTimeOffset? FinishTimeStamp);
