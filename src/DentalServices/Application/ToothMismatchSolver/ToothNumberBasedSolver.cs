using System;
using System.Collections.Generic;
using System.Linq;
using DentalData;

namespace DentalServices.Application.ToothMismatchSolver;

public class ToothNumberBasedSolver : IToothMismatchResolutionService
{
    // https://en.wikipedia.org/wiki/Tooth_development: Successional Dentition
    // The majority of human beings have 32 permanent teeth, including 16 in the upper jaw and 16 in the lower jaw.[ 16 maxillary teeth and 16 mandibular teeth]
    private const int MaxNumTeeth = 32;

    private readonly IJaw _dentalCadSegmentation;
    private SegmentedJawPair _midasSegmentation;
    private List<int> _toothNumbersOnlyInMidas;
    private List<int> _toothNumbersOnlyInDentalCad;
    private readonly ToothPartType _segmentedToothPartType;

    /// <param name="midasSegmentation">can be null; in that case, we will not calculate mismatches but wait for UpdateToothNumberMismatches</param>
    public ToothNumberBasedSolver(IJaw dentalCadSegmentation, SegmentedJawPair midasSegmentation, ToothPartType toothPartTypeInDentalCad)
    {
        _dentalCadSegmentation = dentalCadSegmentation;
        _midasSegmentation = midasSegmentation; // can be null: in that case, we will insert this new lower / upper midas segmentation later
        _segmentedToothPartType = toothPartTypeInDentalCad;
        // With a null segmentation the mismatch lists stay null until UpdateToothNumberMismatches
        // is called.
        if (midasSegmentation != null)
        {
            UpdateToothNumberMismatches(midasSegmentation);
        }
    }

    public void UpdateToothNumberMismatches(SegmentedJawPair midasSegmentation)
    {
        _midasSegmentation = midasSegmentation;
        var listMidas = new List<int>(MaxNumTeeth);
        listMidas.AddRange(_midasSegmentation.Lower.Teeth.Keys);
        listMidas.AddRange(_midasSegmentation.Upper.Teeth.Keys);

        // A tooth counts when it has the requested part. For InnerCrown, a segmented crown is
        // accepted as well.
        var listDentalCad = _dentalCadSegmentation.Teeth
            .Where(tooth => tooth[_segmentedToothPartType] != null || (_segmentedToothPartType == ToothPartType.InnerCrown && tooth[ToothPartType.SegmentedCrown] != null))
            .Select(e => e.ToothNumber)
            .ToList();

        // Except also drops duplicate numbers. Both lists come out ascending, which the quadrant
        // split and the chain step rely on.
        this._toothNumbersOnlyInMidas = listMidas
            .Except(listDentalCad)
            .OrderBy(toothNumber => toothNumber)
            .ToList();

        this._toothNumbersOnlyInDentalCad = listDentalCad
            .Except(listMidas)
            .OrderBy(toothNumber => toothNumber)
            .ToList();
    }


    public IReadOnlyList<int> ToothNumbersOnlyInMidas => _toothNumbersOnlyInMidas;

    public IReadOnlyList<int> ToothNumbersOnlyInDentalCad => _toothNumbersOnlyInDentalCad;

    /// <summary>
    /// False before the first UpdateToothNumberMismatches, while both lists are still null.
    /// </summary>
    public bool HasToothNumberMismatches => _toothNumbersOnlyInMidas?.Any() == true || _toothNumbersOnlyInDentalCad?.Any() == true;

    /// <summary>
    /// UpdateToothNumberMismatches must have run first, or the lists are null. Each check prunes
    /// the lists, so a later step sees only what is still unmatched.
    /// </summary>
    public bool TryResolveToothNumberMismatches(out List<SwitchToothNumberInstruction> switchSuggestions)
    {
        // Helper function to remove numbers from the _toothNumbersOnlyInDentalCad and _toothNumbersOnlyInMidas collections
        bool CheckIfMismatchesAreResolved(List<SwitchToothNumberInstruction> suggestions)
        {
            // Suggestions are cumulative, so earlier entries are removed again. Remove on a number
            // that is already gone just returns false.
            suggestions.ForEach(instruction =>
            {
                if (instruction.IsMarkedForDeletion)
                {
                    // A deletion has no destination, so only the Midas side shrinks.
                    _ = _toothNumbersOnlyInMidas.Remove(instruction.SourceToothNumberFdi);
                }
                else
                {
                    _ = _toothNumbersOnlyInMidas.Remove(instruction.SourceToothNumberFdi);
                    _ = _toothNumbersOnlyInDentalCad.Remove(instruction.DestinationToothNumberFdi);
                }
            });

            return HasToothNumberMismatches == false;
        }

        switchSuggestions = new List<SwitchToothNumberInstruction>(MaxNumTeeth);

        var deleteInstructions = GenerateDeleteSuggestions();
        switchSuggestions.AddRange(deleteInstructions);

        // If deleting the Midas-only numbers clears every mismatch, no renames are suggested.
        if (CheckIfMismatchesAreResolved(switchSuggestions)) return true;

        var preMolars = GenerateFixesForPreMolars();
        switchSuggestions.AddRange(preMolars);

        var lowerFrontTeeth = GenerateFixesForLowerFrontTeeth();
        switchSuggestions.AddRange(lowerFrontTeeth);

        if (CheckIfMismatchesAreResolved(switchSuggestions)) return true;

        var chainInstructions = GenerateChainSuggestions();
        switchSuggestions.AddRange(chainInstructions);

        return CheckIfMismatchesAreResolved(switchSuggestions);
    }

    /// <summary>
    /// This function generates suggestions for swapping pre-molars in cases where mismatches are known
    /// For both arches and all quadrants, it should swap positions 14-15, 24-25, 34-35, 44-45, if the numbers are mixed up
    /// </summary>
    private IEnumerable<SwitchToothNumberInstruction> GenerateFixesForPreMolars()
    {
        (int, int)[] preMolars = [(14, 15), (24, 25), (34, 35), (44, 45)];

        var instructions = new List<SwitchToothNumberInstruction>(preMolars.Length);

        // helper function for generating tooth number switches
        void FixIfNecessary(int first, int second)
        {
            // Counts as a mix-up only when one number is unmatched in Midas and its neighbour is
            // unmatched in DentalCAD.
            if (ToothNumbersOnlyInMidas.Contains(first) && ToothNumbersOnlyInDentalCad.Contains(second))
            {
                instructions.Add(new SwitchToothNumberInstruction
                {
                    SourceToothNumberFdi = first,
                    DestinationToothNumberFdi = second
                });
            }
        }

        foreach (var (first, second) in preMolars)
        {
            FixIfNecessary(first, second);
            // Checked in both directions, since either tooth may be the one Midas has. The two
            // lists are disjoint, so each pair yields at most one instruction.
            FixIfNecessary(second, first);
        }

        return instructions;
    }

    /// <summary>
    /// Since the puzzler implementation is prone to incorrect number chains, we fix some number switches here beforehand
    /// This function deals with front teeth since the puzzler algorithm can't find a solution to them in most cases.
    /// The result of this function is a number change for 3x/4x numbers for all front teeth in one method call
    /// </summary>
    private IEnumerable<SwitchToothNumberInstruction> GenerateFixesForLowerFrontTeeth()
    {
        var lowerFrontToothNumbers = new List<int>() { 31, 32, 41, 42 };
        var instructions = new List<SwitchToothNumberInstruction>(lowerFrontToothNumbers.Count);

        // Uses the same part filter as UpdateToothNumberMismatches, narrowed to the lower front
        // numbers.
        var sourceLowerFrontToothNumbers = _dentalCadSegmentation.Teeth
            .Where(tooth => tooth[_segmentedToothPartType] != null || (_segmentedToothPartType == ToothPartType.InnerCrown && tooth[ToothPartType.SegmentedCrown] != null))
            .Select(tooth => tooth.ToothNumber)
            .Where(toothNumber => lowerFrontToothNumbers.Contains(toothNumber))
            .ToList();

        // lower front tooth numbers sorted right to left (42 to 32)
        sourceLowerFrontToothNumbers.Sort(SortRightToLeft);

        // Only Lower is read, because the 3x/4x front teeth are in the lower jaw.
        var midasFrontToothNumbers = _midasSegmentation.Lower.Teeth //key is ToothNumber
            .Select(toothNumberToothPair => toothNumberToothPair.Key)
            .Where(toothNumber => lowerFrontToothNumbers.Contains(toothNumber))
            .ToList();

        // Orders 31,32,41,42 as 42,41,31,32. Two numbers below 40 compare ascending; any pair with
        // a 4x number compares descending.
        int SortRightToLeft(int toothNum1, int toothNum2)
        {
            // case looking at the right side of the mouth: always compare to low numbers
            if (toothNum1 < 40 && toothNum2 < 40)
            {
                return toothNum1.CompareTo(toothNum2);
            }

            // case looking at the left side of the mouth: always compare high numbers
            return toothNum2.CompareTo(toothNum1);
        }

        // Only neighbouring instructions are compared, so the check covers direct hand-offs only.
        bool IsInvalidOrder(IList<SwitchToothNumberInstruction> instructionsToCheck)
        {
            for (int i = 1; i < instructionsToCheck.Count; i++)
            {
                var firstTeeth = instructionsToCheck[i - 1];
                var secondTeeth = instructionsToCheck[i];
                if (firstTeeth.DestinationToothNumberFdi == secondTeeth.SourceToothNumberFdi)
                {
                    // can't place one tooth on another unless it gets moved first to another position
                    // double moving on a switch would effectively undo the switch (example: move (11, 31) and (31, 11)) -> no changes
                    return true;
                }
            }

            return false;
        }

        midasFrontToothNumbers.Sort(SortRightToLeft);

        // add differences
        for (int i = 0; i < Math.Min(sourceLowerFrontToothNumbers.Count, midasFrontToothNumbers.Count); i++)
        {
            var sourceLowerFrontToothNumber = sourceLowerFrontToothNumbers[i];
            var midasFrontToothNumber = midasFrontToothNumbers[i];
            if (sourceLowerFrontToothNumber != midasFrontToothNumber)
            {
                instructions.Add(new SwitchToothNumberInstruction
                {
                    SourceToothNumberFdi = midasFrontToothNumber,
                    DestinationToothNumberFdi = sourceLowerFrontToothNumber,
                });
            }
        }

        // Neighbouring renames where one's destination is the next one's source would overwrite a
        // tooth before it moves. Example: DentalCAD 41,31,32 and Midas 42,41,31 give 42→41, 41→31,
        // 31→32; reversed, each destination is vacated before it is filled.
        if (IsInvalidOrder(instructions))
        {
            instructions.Reverse();
        }

        // there is a case where the numbers are complete, but the content is wrong
        // it can happen if someone places both sticky tabs correct, but the numbers of the teeth are one off the middle incisors 
        // in this case, the midas numbers would have 31,32 in the quandrant 3 and the DentalCAD device would have 32,31
        // when using the puzzler, this case can't be solved and more complex switches are suggested

        return instructions;
    }

    private static (List<int> firstQuadrant, List<int> secondQuadrant, List<int> thirdQuadrant, List<int> fourthQuadrant) SplitToothListIntoQuadrants(IReadOnlyList<int> toothNumbers)
    {
        var first = new List<int>();
        var second = new List<int>();
        var third = new List<int>();
        var fourth = new List<int>();

        foreach (var toothNumber in toothNumbers)
        {
            switch (Tooth.GetQuadrant(toothNumber))
            {
                case 1:
                    second.Add(toothNumber);
                    break;
                case 2:
                    first.Add(toothNumber);
                    break;
                case 3:
                    third.Add(toothNumber);
                    break;
                case 4:
                    fourth.Add(toothNumber);
                    break;
            }
        }

        // Quadrant 1 numbers are collected in second and quadrant 2 numbers in first, so swapping
        // them back here makes each tuple slot hold its own quadrant, 1 to 4. Numbers for which
        // GetQuadrant returns any other value are dropped.
        return (second, first, third, fourth);
    }

    /// <summary>
    /// A quadrant is shifted only when both sides have unmatched numbers there, at least one side
    /// has exactly one, and the lowest DentalCAD number is not above the lowest Midas number. The
    /// highest number of each side is then passed on.
    /// </summary>
    public IReadOnlyList<SwitchToothNumberInstruction> GenerateChainSuggestions()
    {
        // helper function for checking if auto solving is possible
        bool CheckIfAutoSolvingIsPossibleForQuadrant(IReadOnlyList<int> dentalCad, IReadOnlyList<int> midas)
        {
            // case where one of the quadrants has no missing teeth
            if (dentalCad.Count == 0 || midas.Count == 0) return false;
            // case where there are too many teeth missing -> auto-solving not possible
            if (dentalCad.Count != 1 && midas.Count != 1) return false;
            // 1 tooth is missing. If the missing tooth is higher than all other teeth, this would mean that 2 teeth would have to "swap" places. (it would clash)
            if (dentalCad[0] > midas[0]) return false;
            return true;
        }

        // Built from the lists as already pruned by the earlier steps.
        var dentalCadSplit = SplitToothListIntoQuadrants(ToothNumbersOnlyInDentalCad);
        var midasSplit = SplitToothListIntoQuadrants(ToothNumbersOnlyInMidas);

        var instructions = new List<SwitchToothNumberInstruction>();

        if (CheckIfAutoSolvingIsPossibleForQuadrant(dentalCadSplit.firstQuadrant, midasSplit.firstQuadrant))
        {
            var chainInstructions = SwitchToothNumberInstruction.CreateChainInstructions(dentalCadSplit.firstQuadrant.Last(), midasSplit.firstQuadrant.Last());
            instructions.AddRange(chainInstructions);
        }

        if (CheckIfAutoSolvingIsPossibleForQuadrant(dentalCadSplit.secondQuadrant, midasSplit.secondQuadrant))
        {
            var chainInstructions = SwitchToothNumberInstruction.CreateChainInstructions(dentalCadSplit.secondQuadrant.Last(), midasSplit.secondQuadrant.Last());
            instructions.AddRange(chainInstructions);
        }

        if (CheckIfAutoSolvingIsPossibleForQuadrant(dentalCadSplit.thirdQuadrant, midasSplit.thirdQuadrant))
        {
            var chainInstructions = SwitchToothNumberInstruction.CreateChainInstructions(dentalCadSplit.thirdQuadrant.Last(), midasSplit.thirdQuadrant.Last());
            instructions.AddRange(chainInstructions);
        }

        if (CheckIfAutoSolvingIsPossibleForQuadrant(dentalCadSplit.fourthQuadrant, midasSplit.fourthQuadrant))
        {
            var chainInstructions = SwitchToothNumberInstruction.CreateChainInstructions(dentalCadSplit.fourthQuadrant.Last(), midasSplit.fourthQuadrant.Last());
            instructions.AddRange(chainInstructions);
        }

        return instructions;
    }

    /// <summary>
    /// This function is run when there are more teeth in Midas than in DentalCAD. 
    /// It marks all mismatch numbers that are only present in Midas for deletion
    /// </summary>
    public IReadOnlyList<SwitchToothNumberInstruction> GenerateDeleteSuggestions()
    {
        // this function should only be run if there are more numbers in Midas than in DentalCAD - otherwise a delete would not make sense
        if (_toothNumbersOnlyInDentalCad.Count >= _toothNumbersOnlyInMidas.Count) return new List<SwitchToothNumberInstruction>();
        // Every Midas-only number is marked, not just the surplus. Any DentalCAD-only numbers are
        // left for the later steps.
        var instructions = new List<SwitchToothNumberInstruction>();
        foreach (var toothNumberOnlyInMidas in _toothNumbersOnlyInMidas.Except(_toothNumbersOnlyInDentalCad).ToList())
        {
            instructions.Add(new SwitchToothNumberInstruction
            {
                SourceToothNumberFdi = toothNumberOnlyInMidas,
                IsMarkedForDeletion = true,
            });
        }

        return instructions;
    }
}
