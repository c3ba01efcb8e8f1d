/*
 * Subclass of DentalServiceNotAvailableException whose two constructors forward a message and
 * inner exception to the base, one also carrying an OperationId.
 */
namespace DentalServices;

public class DentalServiceOperationQuotaExceededException : DentalServiceNotAvailableException
{
    public DentalServiceOperationQuotaExceededException(string msg, Exception innerException) : base(msg, innerException)
    {
    }
    public DentalServiceOperationQuotaExceededException(string msg, Exception innerException, OperationId operationId) : base(msg, innerException, operationId)
    {
    }
}
