/*
 * Kinds of legal document, where Unknown is first and is therefore the default value 0.
 */
namespace DentalServices.LegalDoc;

public enum LegalDocType
{
	Unknown,
	Cookies,
	Eula,
	Privacy,
	Terms
}
