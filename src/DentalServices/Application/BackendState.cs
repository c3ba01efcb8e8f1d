/*
 * Lists backend progress stages, numbered 0 to 3 in declared order.
 */
namespace DentalServices.Application;

public enum BackendState
{
	NothingDone,
	SegmentationDone,
	RestorativesUploaded,
	FiposDone
}
