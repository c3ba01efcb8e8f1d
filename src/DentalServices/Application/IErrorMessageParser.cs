/*
 * Declares one call that turns an error message string into extracted text.
 */
namespace DentalServices.Application;

public interface IErrorMessageParser
{
	string GetInfoFromErrorMessage(string msg);
}
