/*
 * Adds a nullable flag to DentalServiceOperationForbiddenException and forwards to its
 * constructors, passing null for whichever message or inner exception is omitted.
 */
namespace DentalServices;

public class DentalServiceOperationForbiddenDueToNotLoggedInException : DentalServiceOperationForbiddenException
{
    /// <summary>
    /// No constructor assigns this, so it stays null until a caller sets it.
    /// </summary>
    public bool? UserCancelledTheLogin;

    public DentalServiceOperationForbiddenDueToNotLoggedInException(Exception innerException) : base(null, innerException)
    { }
    public DentalServiceOperationForbiddenDueToNotLoggedInException(Exception innerException, OperationId operationId) : base(innerException, operationId)
    { }
    public DentalServiceOperationForbiddenDueToNotLoggedInException(string message, OperationId operationId) : base(message, null, operationId)
    { }
    public DentalServiceOperationForbiddenDueToNotLoggedInException(string message) : base(message, null)
    { }
}
