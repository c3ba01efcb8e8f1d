/*
 * Works out which teeth lie in a gap and turns per-tooth gap settings into interval restrictions
 * between the nearest neighbouring teeth that have a segmented model. GenerateIntervalRestrictions
 * pairs each prescription tooth that has a gap mode with its Tooth. It keeps the pair only when
 * segmented neighbours exist on both sides, takes the user's gap size or GetOrthoGapDistance, and
 * builds a restriction whose two ends are ordered by Universal numbering. Restrictions that land
 * on the same neighbour pair are merged by summing their values, and keep-gap ones can then be
 * dropped by a setting. The integer-based helpers run a similar neighbour search on plain tooth
 * numbers against a list of numbers present in the jaw.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DentalBaseDotNet;
using DentalConfig;
using DentalConfig.Utils;
using DentalData;
using DentalData.SolverenOrtho.Model;
using Solveren.Rpc;
using Solveren.Rpc.Exoortho.V1;
using Config = DentalData.Config;
using Vec3 = DentalBaseDotNet.Vec3;

namespace DentalServices.Application
{
    public static partial class GapService
    {
        /// <summary>
        /// Pontic widths below this value are treated as unusable, and the mesial extent of the
        /// part is used instead.
        /// </summary>
        private const float MinimumToothWidth = 1f;
        /// <summary>
        /// Decimal places used for every distance returned by GetOrthoGapDistance.
        /// </summary>
        private const int RoundToDecimals = 2;

        /// <summary>
        /// Returns the tooth numbers strictly between the two ends, excluding both; equal ends give
        /// an empty list.
        /// </summary>
        public static List<int> GetToothNumbersInGap(int gapStart, int gapEnd)
        {
            bool SameQuadrant(int tooth1, int tooth2)
            {
                return Tooth.GetQuadrant(tooth1) == Tooth.GetQuadrant(tooth2);
            }

            List<int> GetToothNumbersInQuadrantUntil(int toothNumber)
            {
                // A tooth at position 1 has nothing between it and the midline.
                if (toothNumber % 10 == 1)
                {
                    return new List<int>();
                }

                // Yields one number per position below the given one, starting at the quadrant's
                // first number, so 24 yields three numbers.
                return Enumerable.Range(Tooth.GetFirstNumberInQuadrant(toothNumber), toothNumber % 10 - 1).ToList();
            }
            if (gapStart == gapEnd)
            {
                return new List<int>();
            }
            
            if (SameQuadrant(gapStart, gapEnd))
            {
                int minimumTooth = Math.Min(gapStart, gapEnd);
                int maximumTooth = Math.Max(gapStart, gapEnd);
                // Within one quadrant the numbers between are consecutive, e.g. 16 and 13 give 14
                // and 15; adjacent teeth give an empty range.
                return Enumerable.Range(minimumTooth + 1, maximumTooth - minimumTooth - 1).ToList();
            }
            
            // Across quadrants, each side contributes the positions below its own position. The
            // first side is reversed before the second is appended, so 13 and 23 give 12, 11,
            // 21 and 22.
            List<int> part1 = GetToothNumbersInQuadrantUntil(gapStart);
            List<int> part2 = GetToothNumbersInQuadrantUntil(gapEnd);
            part1.Reverse();
            return part1.Concat(part2).ToList();
        }

        /// <summary>
        /// Teeth without a gap mode, without a matching Tooth, or lacking a segmented neighbour on
        /// either side are skipped without notice. Merging throws
        /// GapMergeIncompatibleTypesException when two gaps share a neighbour pair but have
        /// different modes.
        /// </summary>
        public static List<IntervalRestriction> GenerateIntervalRestrictions(List<Tooth> teeth, Dictionary<int, RxTooth> rxTeeth)
        {
            List<IntervalRestriction> intervalRestrictions = MergeDuplicates(rxTeeth
                .Where(rxTooth => rxTooth.Value.GapModeSettings.SelectedMode != OrthoGapMode.Unspecified)
                .Select(rxTooth => new
                {
                    RxTooth = rxTooth.Value,
                    Tooth = teeth.FirstOrDefault(tooth => tooth.ToothNumber == rxTooth.Key)
                })
                .Where(toothPair => toothPair.Tooth != null && HasBothNeighbors(toothPair.Tooth))
                .Select(toothPair =>
                {
                    Tooth tooth = toothPair.Tooth;
                    OrthoGapMode gapMode = toothPair.RxTooth.GapModeSettings.SelectedMode;
                    // A size entered by the user wins; otherwise it is derived from the tooth,
                    // though for Close the value is forced to 0 later anyway.
                    double gapSize = toothPair.RxTooth.GapModeSettings.IsGapSizeSetByUser
                        ? toothPair.RxTooth.GapModeSettings.GapSize
                        : GetOrthoGapDistance(gapMode, tooth);
                    return GenerateIntervalRestriction(tooth, gapMode, gapSize);
                }).ToList());

            // Filtering only after merging means a keep gap still takes part in the type check
            // against other gaps on the same pair.
            if (Config.ApplicationSettings.OrthoDoNotSendKeepGapAsIntervalRestriction == true)
            {
                intervalRestrictions = intervalRestrictions.Where(
                        restriction => restriction.Type != IntervalRestrictionType.IntervalRestrictionMaintain)
                    .ToList();
            }

            return intervalRestrictions;
        }

        /// <summary>
        /// Uses the segmented-neighbour walks, so GetNeighborsSortedByUtnAscending can rely on both
        /// neighbours being non-null for teeth that pass this check.
        /// </summary>
        private static bool HasBothNeighbors(Tooth tooth)
        {
            bool hasMesialNeighbor = GetMesialNeighborWithSegmentedTooth(tooth) != null;
            bool hasDistalNeighbor = GetDistalNeighborWithSegmentedTooth(tooth) != null;
            
            return hasMesialNeighbor && hasDistalNeighbor;
        }

        /// <summary>
        /// Number-only variant: both neighbours must be found in toothNumbersInJaw.
        /// </summary>
        public static bool HasBothNeighbors(int toothNumber, List<int> toothNumbersInJaw)
        {
            bool hasDistalNeighbor = HasDistalNeighbor(toothNumber, toothNumbersInJaw);
            bool hasMesialNeighbor = HasMesialNeighbor(toothNumber, toothNumbersInJaw);
            
            return hasDistalNeighbor && hasMesialNeighbor;
        }

        /// <summary>
        /// Close always yields Value 0 whatever gapSize was computed, and any mode without a
        /// mapping becomes Unspecified.
        /// </summary>
        private static IntervalRestriction GenerateIntervalRestriction(Tooth tooth, OrthoGapMode gapMode, double gapSize)
        {
            // If the interval restrictions contains all three teeth (second tooth in the group would have three entries),
            // the first tooth in the interval restriction is the tooth to the left (lower UTN).
            (Tooth firstTooth, Tooth secondTooth) teeth = GetNeighborsSortedByUtnAscending(tooth);

            IntervalRestriction intervalRestriction = new IntervalRestriction
            {
                FirstToothId = new ToothNumber { Fdi = teeth.firstTooth.ToothNumber },
                SecondToothId = new ToothNumber { Fdi = teeth.secondTooth.ToothNumber },
                Type = gapMode switch
                {
                    OrthoGapMode.Close => IntervalRestrictionType.IntervalRestrictionClose,
                    OrthoGapMode.LeaveSpecific => IntervalRestrictionType.IntervalRestrictionLeaveSpecific,
                    OrthoGapMode.Keep => IntervalRestrictionType.IntervalRestrictionMaintain,
                    OrthoGapMode.Unspecified => IntervalRestrictionType.IntervalRestrictionUnspecified,
                    _ => IntervalRestrictionType.IntervalRestrictionUnspecified
                },
                Value = gapMode == OrthoGapMode.Close ? 0 : gapSize
            };
            
            return intervalRestriction;
        }

        /// <summary>
        /// Callers must ensure both segmented neighbours exist, as HasBothNeighbors does. Universal
        /// numbering runs continuously along the arch, so for gap 12 with neighbours 11 (Universal
        /// 8) and 13 (Universal 6), 13 comes first, whereas plain FDI order would put 11 first.
        /// </summary>
        private static (Tooth firstTooth, Tooth secondTooth) GetNeighborsSortedByUtnAscending(Tooth tooth)
        {
            Tooth mesialNeighbor = GetMesialNeighborWithSegmentedTooth(tooth);
            Tooth distalNeighbor = GetDistalNeighborWithSegmentedTooth(tooth);
            
            // Convert to Universal to correctly sort teeth in jaw.
            int mesialUniversal = I18nProvider.GetToothNumberUniversal(mesialNeighbor.ToothNumber);
            int distalUniversal = I18nProvider.GetToothNumberUniversal(distalNeighbor.ToothNumber);
            
            bool sortMesialFirst = mesialUniversal < distalUniversal;
            return (sortMesialFirst ? mesialNeighbor : distalNeighbor,
                mesialUniversal > distalUniversal ? mesialNeighbor : distalNeighbor);
        }

        /// <summary>
        /// Walks mesially, skipping unsegmented teeth. Once it steps into the opposite quadrant it
        /// turns and walks distally there, so from 11 with 21 unsegmented it returns 22. It returns
        /// null when the walk runs out of teeth.
        /// </summary>
        private static Tooth GetMesialNeighborWithSegmentedTooth(Tooth tooth)
        {
            Tooth toothInLoop = tooth;
            bool passedQuadrantChange = false;
            
            do
            {
                if (passedQuadrantChange == false)
                {
                    // The mesial neighbor may lie in the other quadrant
                    toothInLoop = toothInLoop.MesialNeighbor;
                    if (toothInLoop != null && toothInLoop.Quadrant != tooth.Quadrant)
                    {
                        // Do not consider mesial neighbors past a quadrant change
                        passedQuadrantChange = true;
                    }
                }
                else
                {
                    // Already passed quadrant change, so use DistalNeighbor to prevent going back into original quadrant
                    toothInLoop = toothInLoop.DistalNeighbor;
                }

                // Skip teeth without model since they are virtual and cannot have a neighbor gap
            } while (toothInLoop != null && HasSegmentedTooth(toothInLoop) == false);

            return toothInLoop;
        }
        
        /// <summary>
        /// Decrements the position until a number in the jaw is found. On dropping below position 1
        /// it switches to the opposite quadrant at position 1 and then counts upwards, returning
        /// null past position 8. For example, 12 with jaw {22} checks 11, then 21, then returns 22.
        /// Crossing from a quadrant outside 1 to 4 throws.
        /// </summary>
        private static int? GetMesialNeighbor(int toothNumber, IReadOnlyCollection<int> toothNumbersInJaw)
        {
            int quadrant = Tooth.GetQuadrant(toothNumber);
            int position = Tooth.GetPositionInQuadrant(toothNumber);

            int loopToothNumber;

            bool firstLoop = true;
            
            do
            {
                position = firstLoop
                    ? position - 1
                    : position + 1;

                if (position < 1)
                {
                    // Reset to first tooth in quadrant and jump to other quadrant
                    position = 1;
                    quadrant = quadrant switch
                    {
                        1 => 2,
                        2 => 1,
                        3 => 4,
                        4 => 3,
                        _ => throw new ArgumentOutOfRangeException($"Invalid quadrant: {quadrant}")
                    };
                    firstLoop = false;
                }

                if (position > 8)
                {
                    return null;
                }

                loopToothNumber = quadrant * 10 + position;

                if (toothNumbersInJaw.Contains(loopToothNumber))
                {
                    return loopToothNumber;
                }
            } while (toothNumbersInJaw.Contains(loopToothNumber) == false);

            return null;
        }

        /// <summary>
        /// Scans upwards only to position 8 of the same quadrant, e.g. 25 checks 26, 27 and 28, and
        /// never crosses the midline.
        /// </summary>
        private static int? GetDistalNeighbor(int toothNumber, IReadOnlyCollection<int> toothNumbersInJaw)
        {
            int lastNumberInQuadrant = Tooth.GetQuadrant(toothNumber) * 10 + 8;
            int loopToothNumber = toothNumber + 1;

            for (; loopToothNumber <= lastNumberInQuadrant; loopToothNumber++)
            {
                if (toothNumbersInJaw.Contains(loopToothNumber))
                {
                    return loopToothNumber;
                }
            }

            return null;
        }
        
        /// <summary>
        /// Returns the first distal tooth in the same quadrant that has a segmented model, or null.
        /// </summary>
        private static Tooth GetDistalNeighborWithSegmentedTooth(Tooth tooth)
        {
            Tooth toothInLoop = tooth;
            
            do
            {
                // Always only consider teeth in the same quadrant
                toothInLoop = toothInLoop.DistalNeighbor;
                
                // Skip teeth without model since they are virtual and cannot have a neighbor gap
            } while (toothInLoop != null && HasSegmentedTooth(toothInLoop) == false);

            return toothInLoop;
        }
        
        /// <summary>
        /// A tooth counts when it has either the segmented or the modified segmented full part.
        /// </summary>
        private static bool HasSegmentedTooth(Tooth tooth)
        {
            return tooth[ToothPartType.DigitalFullSegmented] != null || tooth[ToothPartType.DigitalFullSegmentedModified] != null;
        }

        /// <summary>
        /// Groups by the ordered neighbour pair and folds each group. For example, gap teeth 36 and
        /// 37, both bounded by 35 and 38, give one restriction whose value is the sum, such as 7 +
        /// 9 = 16. Single-entry groups pass through unchanged.
        /// </summary>
        private static List<IntervalRestriction> MergeDuplicates(List<IntervalRestriction> intervalRestrictions)
        {
            // They can happen when there are neighbors that are missing in between (e.g. virtual ones like 38 right or not exported ones like 27).
            return intervalRestrictions
                .GroupBy(restriction => (restriction.FirstToothId.Fdi, restriction.SecondToothId.Fdi))
                .Select(group => group.Aggregate(MergeTwoGaps)).ToList();
        }
        
        /// <summary>
        /// Different modes on one neighbour pair are rejected with an exception rather than
        /// resolved. The ids come from gap1, which match gap2 because of the grouping.
        /// </summary>
        private static IntervalRestriction MergeTwoGaps(IntervalRestriction gap1, IntervalRestriction gap2)
        {
            if (gap1.Type != gap2.Type)
            {
                throw new GapMergeIncompatibleTypesException(gap1, gap2);
            }

            return new IntervalRestriction
            {
                FirstToothId = gap1.FirstToothId,
                SecondToothId = gap1.SecondToothId,
                Type = gap1.Type,
                Value = gap1.Value + gap2.Value //Summing both gaps
            };
        }
        
        /// <summary>
        /// A null tooth is logged and yields 0. For a non-null tooth, the tooth number must index
        /// the configured distance table, so a missing table makes the call throw. With the pontic
        /// override on and a full digital part present, two gap-step label centres at least
        /// MinimumToothWidth apart give their distance times the correction factor; for example,
        /// 7.456 × 1.0 rounds to 7.46. Otherwise the part's mesial extent is scaled the same way.
        /// Without the override, the table value is used.
        /// </summary>
        public static double GetOrthoGapDistance(OrthoGapMode mode, Tooth? tooth)
        {
            if (tooth == null)
            {
                ErrorReporting.AddSessionEvent("GapService.GetOrthoGapDistance(Message=\"RxTooth without tooth found.\")");
                return 0;
            }
            
            // Get distance from Universal Tooth Numbers based off size of teeth
            int utn = tooth.ToothNumber;
            if (utn <= 0 || utn >= (Config.ApplicationSettings.OrthoGapModeDistancesPerToothNumber?.Length ?? 0))
            {
                throw new ArgumentOutOfRangeException(
                    $"Received invalid tooth number ({utn}) or lookup table for distances is too short. Length: {Config.ApplicationSettings.OrthoGapModeDistancesPerToothNumber?.Length ?? 0}");
            }

            ToothPart? digiFull = tooth[ToothPartType.DigitalFull] ?? tooth[ToothPartType.DigitalFullModified];
            if (Config.ApplicationSettings.OrthoOverrideGapWithPonticWidth && digiFull != null)
            {
                // Use the width of the pontic if there are designable pontics, otherwise fall back to the size of the tooth part in mesial direction
                Vec3[] ponticCenters = digiFull.GetFeatureLabelCenters(FeatureLabel.IndicationGapsSegmentStep, true);
                // Any count other than exactly two label centres falls back to the mesial extent.
                if (ponticCenters.Length == 2)
                {
                    double ponticWidth = ponticCenters[0].distanceTo(ponticCenters[1]);
                    if (ponticWidth >= MinimumToothWidth)
                    {
                        return Math.Round(ponticWidth * Config.ApplicationSettings.OrthoPonticSizeCalculationCorrectionFactor, RoundToDecimals);
                    }
                }

                return Math.Round(
                    digiFull.GetSizeInDirection(digiFull.AxisMesial, digiFull.GetCenter()) * Config.ApplicationSettings.OrthoPonticSizeCalculationCorrectionFactor, RoundToDecimals);
            }

            // The table is indexed directly by the tooth number checked above.
            return Math.Round(Config.ApplicationSettings.OrthoGapModeDistancesPerToothNumber?[utn] ?? 0, RoundToDecimals);
        }
    }
}
