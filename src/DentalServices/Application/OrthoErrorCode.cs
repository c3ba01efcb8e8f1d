/*
 * Result codes where Ok is zero and every failure is negative.
 */
using DentalServices;

namespace DentalServices.Application;

public enum OrthoErrorCode
{
	Ok = 0,
	PreparationError = -1,
	UploadError = -2,
	DownloadError = -3,
	OperationCanceled = -4,
	DataIncomplete = -5
}
