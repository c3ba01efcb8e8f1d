/*
 * Subclass of DentalServiceNotAvailableException whose constructors forward to the base, with or
 * without an OperationId, passing null when no message is given.
 */
namespace DentalServices;

public class DentalServiceOperationForbiddenException : DentalServiceNotAvailableException
{
    /// <summary>
    /// The message goes to the base as null rather than being taken from the inner exception.
    /// </summary>
    public DentalServiceOperationForbiddenException(Exception innerException)
        : base(null, innerException)
    { }
    public DentalServiceOperationForbiddenException(string message, Exception innerException)
        : base(message, innerException)
    { }
    public DentalServiceOperationForbiddenException(Exception innerException, OperationId operationId)
        : base(null, innerException, operationId)
    { }
    public DentalServiceOperationForbiddenException(string message, Exception innerException, OperationId operationId)
        : base(message, innerException, operationId)
    { }
}
