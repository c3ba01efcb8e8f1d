/*
 * Compares tooth numbers found in two jaw segmentations and proposes renumbering instructions for
 * known confusable teeth. The constructor computes two sorted lists of numbers present on only one
 * side. GenerateAutomaticFixes builds instructions for premolar pairs and lower front teeth, then
 * removes the numbers they resolve from those lists. The mismatch properties read the same lists,
 * so they show the remaining mismatches after fixes are generated. The States enum numbers
 * segmentation and Fipos stages.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DentalServices.Application
{
    public class SegmentationSynchronizer
    {
        private const DentalData.ToothPartType SegmentedToothPartType = DentalData.ToothPartType.Segmented;
        /// <summary>
        /// Used only as an initial list capacity, not as a limit.
        /// </summary>
        private const int MaxNumTeeth = 32;

        private readonly DentalData.IJaw _dentalCadSegmentation;
        private readonly SegmentedJawPair _midasSegmentation;

        /// <summary>
        /// Computed once at construction; only GenerateAutomaticFixes changes them afterwards.
        /// </summary>
        private List<int> _toothNumbersOnlyInMidas;
        private List<int> _toothNumbersOnlyInDentalCad;

        public SegmentationSynchronizer(DentalData.IJaw dentalCadSegmentation, SegmentedJawPair midasSegmentation)
        {
            _dentalCadSegmentation = dentalCadSegmentation;
            _midasSegmentation = midasSegmentation;

            UpdateToothNumberMismatches();
        }

        private void UpdateToothNumberMismatches()
        {
            List<int> midasToothNumbers = new List<int>(MaxNumTeeth);
            // Keys from both jaws are merged, so upper and lower numbers share one list.
            midasToothNumbers.AddRange(_midasSegmentation.Lower.Teeth.Keys);
            midasToothNumbers.AddRange(_midasSegmentation.Upper.Teeth.Keys);
            // A tooth counts only if it has a segmented part; teeth with a null segmented part are
            // treated as absent.
            List<int> dentalCadToothNumbers = _dentalCadSegmentation.Teeth.Where((DentalData.Tooth tooth) => tooth[SegmentedToothPartType] != null).Select((DentalData.Tooth e) => e.ToothNumber).ToList();
            // Except also removes duplicates, and the results are sorted ascending.
            _toothNumbersOnlyInMidas = midasToothNumbers.Except(dentalCadToothNumbers).OrderBy((int toothNumber) => toothNumber).ToList();
            _toothNumbersOnlyInDentalCad = dentalCadToothNumbers.Except(midasToothNumbers).OrderBy((int toothNumber) => toothNumber).ToList();
        }

        public bool ToothNumberMismatchesFound
        {
            get
            {
                return _toothNumbersOnlyInMidas.Any() || _toothNumbersOnlyInDentalCad.Any();
            }
        }

        /// <summary>
        /// Returns the live list, so callers see removals made by GenerateAutomaticFixes.
        /// </summary>
        public IReadOnlyList<int> ToothNumbersOnlyInMidas
        {
            get
            {
                return _toothNumbersOnlyInMidas;
            }
        }

        public IReadOnlyList<int> ToothNumbersOnlyInDentalCad
        {
            get
            {
                return _toothNumbersOnlyInDentalCad;
            }
        }

        /// <summary>
        /// Premolar fixes are generated first and read the mismatch lists; lower front fixes
        /// compare the segmentations directly.
        /// </summary>
        public IList<SwitchToothNumberInstruction> GenerateAutomaticFixes()
        {
            List<SwitchToothNumberInstruction> instructions = new List<SwitchToothNumberInstruction>(MaxNumTeeth);
            instructions.AddRange(GenerateFixesForPreMolars());
            instructions.AddRange(GenerateFixesForLowerFrontTeeth());
            instructions.ForEach(delegate(SwitchToothNumberInstruction instruction)
            {
                // Remove drops only the first match and does nothing if the number is absent, as
                // with lower front instructions whose teeth were not mismatched.
                _toothNumbersOnlyInMidas.Remove(instruction.SourceToothNumberFdi);
                _toothNumbersOnlyInDentalCad.Remove(instruction.DestinationToothNumberFdi);
            });
            return instructions;
        }

        private IEnumerable<SwitchToothNumberInstruction> GenerateFixesForPreMolars()
        {
            (int, int)[] preMolarPairs = new (int, int)[4] { (14, 15), (24, 25), (34, 35), (44, 45) };
            List<SwitchToothNumberInstruction> instructions = new List<SwitchToothNumberInstruction>(preMolarPairs.Length);
            void FixIfNecessary(int first, int second)
            {
                // Example: 14 only on the Midas side and 15 only on the DentalCad side gives
                // source 14, destination 15.
                if (ToothNumbersOnlyInMidas.Contains(first) && ToothNumbersOnlyInDentalCad.Contains(second))
                {
                    instructions.Add(new SwitchToothNumberInstruction
                    {
                        SourceToothNumberFdi = first,
                        DestinationToothNumberFdi = second
                    });
                }
            }

            for (int i = 0; i < preMolarPairs.Length; i++)
            {
                var (first, second) = preMolarPairs[i];
                FixIfNecessary(first, second);
                // Both directions are checked, so a swap within a pair is caught either way.
                FixIfNecessary(second, first);
            }

            return instructions;
        }

        private IEnumerable<SwitchToothNumberInstruction> GenerateFixesForLowerFrontTeeth()
        {
            var lowerFrontToothNumbers = new List<int> { 31, 32, 41, 42 };
            var instructions = new List<SwitchToothNumberInstruction>(lowerFrontToothNumbers.Count);

            // Collects segmented DentalCad teeth among 31, 32, 41 and 42.
            var missingTeeth = new List<int>(
                from tooth in _dentalCadSegmentation.Teeth
                where tooth[SegmentedToothPartType] != null
                select tooth.ToothNumber into toothNumber
                where lowerFrontToothNumbers.Contains(toothNumber)
                select toothNumber);

            missingTeeth.Sort(SortRightToLeft);

            var inspectedTeeth = new List<int>(
                from toothNumber in _midasSegmentation.Lower.Teeth.Keys
                where lowerFrontToothNumbers.Contains(toothNumber)
                select toothNumber);

            // Quadrant 3 numbers sort ascending, all others descending; {31, 32, 41, 42} sorts to
            // 42, 41, 31, 32.
            int SortRightToLeft(int toothNum1, int toothNum2)
            {
                if (toothNum1 < 40 && toothNum2 < 40)
                    return toothNum1.CompareTo(toothNum2);
                return toothNum2.CompareTo(toothNum1);
            }

            // True when an instruction's destination is the next instruction's source.
            bool IsInvalidOrder(IList<SwitchToothNumberInstruction> instructionsToCheck)
            {
                for (int i = 1; i < instructionsToCheck.Count; i++)
                {
                    var previous = instructionsToCheck[i - 1];
                    var current = instructionsToCheck[i];
                    if (previous.DestinationToothNumberFdi == current.SourceToothNumberFdi)
                        return true; // Invalid sequence detected
                }
                return false; // Sequence is valid
            }

            inspectedTeeth.Sort(SortRightToLeft);


            // Sorted lists are paired by position, up to the shorter length, so extra teeth on
            // either side are ignored.
            var lowerWindowSize = Math.Min(missingTeeth.Count, inspectedTeeth.Count);
            for (var windowBegin = 0; windowBegin < lowerWindowSize; windowBegin++)
            {
                if (missingTeeth[windowBegin] != inspectedTeeth[windowBegin])
                    instructions.Add(new SwitchToothNumberInstruction
                    {
                        SourceToothNumberFdi = inspectedTeeth[windowBegin],
                        DestinationToothNumberFdi = missingTeeth[windowBegin]
                    });
            }

            // Example: DentalCad [41, 31], Midas [42, 41] gives 42→41 then 41→31; since 41 links
            // them, the order becomes 41→31 then 42→41, freeing 41 before it is reused.
            if (IsInvalidOrder(instructions))
                instructions.Reverse();
            return instructions;
        }
    }

    /// <summary>
    /// Values are explicit, so the numbers stay fixed if members are reordered.
    /// </summary>
    public enum States
    {
        NotConfigured = 0,
        NotStarted = 1,
        SegmentationStarted = 2,
        SegmentationRunning = 3,
        SegmentationFailed = 4,
        SegmentationAborted = 5,
        SegmentationDone = 6,
        FiposStarted = 7,
        FiposRunning = 8,
        FiposFailed = 9,
        FiposAborted = 10,
        FiposDone = 11
    }
}
