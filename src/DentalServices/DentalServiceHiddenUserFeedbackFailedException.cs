namespace DentalServices;

/// <summary> Sending feedback the user never sees failed; it is reported but not shown. </summary>
public class DentalServiceHiddenUserFeedbackFailedException : DentalServiceException
{
}
