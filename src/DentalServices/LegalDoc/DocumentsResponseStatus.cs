namespace DentalServices.LegalDoc;

/// <summary>
/// Possible status of a response on a requested legal docs.
/// </summary>
public enum DocumentsResponseStatus
{
	/// <summary>
	/// Request succesfull.
	/// </summary>
	Ok = 0,
	/// <summary>
	/// Request denied by backend. 
	/// </summary>
	RequestDenied = 1,
	/// <summary>
	/// Not found anything.
	/// </summary>
	NotFound = 2,
	/// <summary>
	/// Partially found requested documents.
	/// </summary>
	PartiallyNotFound = 3,
	/// <summary>
	/// Invalid format in country and/or product informs.
	/// </summary>
	InvalidData = 400,
	/// <summary>
	/// Invalid project information requested.
	/// </summary>
	InvalidProduct = 401,
	/// <summary>
	/// User does not have permission to access the information.
	/// </summary>
	UserDoesNotHavePermission = 403,
	/// <summary>
	/// Unexpected http response.
	/// </summary>
	ServerUnreachable = 404,
	/// <summary>
	/// Pinned certificate is missing.
	/// </summary>
	InvalidCertificate = 419,
}
