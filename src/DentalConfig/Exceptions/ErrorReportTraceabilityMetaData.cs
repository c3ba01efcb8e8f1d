namespace DentalConfig.Exceptions;

/// <summary> When an error report was written and its id, so that later references (QR strings) name that report. </summary>
public record ErrorReportTraceabilityMetaData(DateTime? ErrorReportNow, string ErrorReportGuid);
