namespace DentalServices;

/// <summary>
/// Base of every failure that comes from talking to the dental services. Carries the operation the
/// call was authorised for, if any.
/// </summary>
public class DentalServiceException : Exception
{
    protected DentalServiceException()
    { }
    public DentalServiceException(string message) : base(message)
    { }
    public DentalServiceException(Exception innerException) : base(null, innerException)
    { }
    public DentalServiceException(string message, Exception innerException) : base(message, innerException)
    { }
    public DentalServiceException(string message, Exception innerException, OperationId operationId) : base(message, innerException)
    {
        OperationId = operationId;
    }

    public OperationId OperationId { get; }
}

/// <summary> The service or operation cannot be used now (offline, forbidden, out of quota). </summary>
public class DentalServiceNotAvailableException : DentalServiceException
{
    public DentalServiceNotAvailableException(string message, Exception innerException) : base(message, innerException)
    { }
    public DentalServiceNotAvailableException(string message, Exception innerException, OperationId operationId) : base(message, innerException, operationId)
    { }
}

/// <summary> A failure that the caller reports, if at all, and then continues without showing it. </summary>
public class DentalServiceIgnoreAndContinueException : DentalServiceException
{
    public DentalServiceIgnoreAndContinueException(string message) : base(message)
    { }
    public DentalServiceIgnoreAndContinueException(string message, Exception innerException) : base(message, innerException)
    { }
}
