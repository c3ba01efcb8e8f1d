/*
 * Reports tooth numbers present in only one of two sources and tries producing switch-number
 * suggestions.
 */
namespace DentalServices.Application.ToothMismatchSolver;

public interface IToothMismatchResolutionService
{
	IReadOnlyList<int> ToothNumbersOnlyInMidas { get; }
	IReadOnlyList<int> ToothNumbersOnlyInDentalCad { get; }
	bool HasToothNumberMismatches { get; }
	bool TryResolveToothNumberMismatches(out List<SwitchToothNumberInstruction> suggestions);
}
