/*
 * Subclass of DentalServiceIgnoreAndContinueException with no members of its own; its constructors
 * forward a message, optionally with an inner exception, to the base.
 */
namespace DentalServices;

public class DentalServiceReportSolverenNotificationWithRelationToOnlinePortals : DentalServiceIgnoreAndContinueException
{
    public DentalServiceReportSolverenNotificationWithRelationToOnlinePortals(string msg) : base(msg)
    { }
    public DentalServiceReportSolverenNotificationWithRelationToOnlinePortals(string msg, Exception innerException) : base(msg, innerException)
    { }
}
