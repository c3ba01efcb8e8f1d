/*
 * Exception type layered on DentalServiceException; each of its three constructors forwards its
 * arguments unchanged to the matching base constructor and adds no state.
 */
namespace DentalServices;

public class DentalServiceExceptionThatWasAlreadyHandledByCustomHandler : DentalServiceException
{
    public DentalServiceExceptionThatWasAlreadyHandledByCustomHandler(string msg) : base(msg) 
    {}
    public DentalServiceExceptionThatWasAlreadyHandledByCustomHandler(string msg, Exception innerException) : base(msg, innerException) 
    {}
    public DentalServiceExceptionThatWasAlreadyHandledByCustomHandler(Exception innerException) : base(innerException) 
    {}
}   
