namespace DentalServices;

/// <summary> The backend answered a call with an announcement for the user (maintenance, a changed offer) instead of a result. </summary>
public class DentalServiceOperationAnnouncementException : DentalServiceException
{
}
