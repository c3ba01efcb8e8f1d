/*
 * Matches teeth from two segmentations of a jaw, DentalCad and Midas, by comparing oriented
 * bounding boxes keyed by FDI tooth number, and proposes renumbering or deletion for Midas teeth
 * that do not line up. Each constructor builds both box maps and records the numbers found on only
 * one side. It then flags unusually large Midas boxes as possible double segmentation or, if there
 * are none, drops Midas boxes whose center lies within a statistical distance threshold of the
 * same-numbered DentalCad box. TryResolveToothNumberMismatches pairs each remaining Midas box with
 * the nearest DentalCad box and empties the Midas map.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using DentalBaseDotNet;
using DentalData;
using EnumerableExtensions;

namespace DentalServices.Application.ToothMismatchSolver;

public class BoundingBoxBasedSolver : IToothMismatchResolutionService
{
    /// <summary>
    /// Which tooth part to box on the DentalCad side and to create on the Midas side; the
    /// dictionary constructor leaves it at the enum's default.
    /// </summary>
    private readonly ToothPartType _segmentedToothPartType;

    /// <summary>
    /// Median plus standard deviation of center distances between same-numbered boxes; stays 0 when
    /// no number is shared or double teeth end preparation early.
    /// </summary>
    private double _calculatedThreshold;

    private readonly Dictionary<int, OBox3> _dentalCadBoundingBoxes;

    /// <summary>
    /// Shrinks as teeth are matched during preparation and resolution; with the dictionary
    /// constructor this is the caller's own dictionary, so the caller sees the removals.
    /// </summary>
    private readonly Dictionary<int, OBox3> _midasBoundingBoxes;
    
    public IReadOnlyList<int> ToothNumbersOnlyInMidas { get; private set; }
    
    public IReadOnlyList<int> ToothNumbersOnlyInDentalCad { get; private set; }
    
    /// <summary>
    /// True while Midas boxes remain that were not matched within the threshold; false once
    /// TryResolveToothNumberMismatches has passed its early return, since every visited entry is
    /// removed.
    /// </summary>
    public bool HasToothNumberMismatches => _midasBoundingBoxes.Any();

    /// <summary>
    /// Snapshot of every Midas tooth number taken before any removal, used as the baseline for the
    /// duplicate check.
    /// </summary>
    private List<int> _midasSegmentedToothNumbers = new();

    private List<int> _doubleTeeth = new();

    public bool HasDoubleTeeth => _doubleTeeth.Any();

    public BoundingBoxBasedSolver(Dictionary<int, OBox3> dentalCadBoundingBoxes, Dictionary<int, OBox3> midasBoundingBoxes)
    {
        _dentalCadBoundingBoxes = dentalCadBoundingBoxes;
        _midasBoundingBoxes = midasBoundingBoxes;
        // The lists must be built before PrepareMismatchSolving removes matched teeth from the
        // Midas map; otherwise every matched number would show up as DentalCad-only.
        CreateMismatchLists();
        PrepareMismatchSolving();
    }
    
    public BoundingBoxBasedSolver(IJaw dentalCadSegmentation, SegmentedJawPair midasSegmentation, ToothPartType toothPartTypeInDentalCad = ToothPartType.SegmentedAutomatic)
    {
        _segmentedToothPartType = toothPartTypeInDentalCad;
        _dentalCadBoundingBoxes = CreateDentalCadBoundingBoxes(dentalCadSegmentation);
        _midasBoundingBoxes = CreateMidasBoundingBoxesFromSegmentedJawPair(dentalCadSegmentation, midasSegmentation);
        CreateMismatchLists();
        PrepareMismatchSolving();
    }
    
    private void CreateMismatchLists()
    {
        //if dental cad list does not have the tooth number as a key, but midas does, it is added to midas only
        ToothNumbersOnlyInMidas = _midasBoundingBoxes.Keys.ToList()
            .Except(_dentalCadBoundingBoxes.Keys.ToList())
            .OrderBy(toothNumber => toothNumber)
            .ToList();
        //if midas list does not have the tooth number as a key, but dental cad does, it is added to dental cad only
        ToothNumbersOnlyInDentalCad = _dentalCadBoundingBoxes.Keys.ToList()
            .Except(_midasBoundingBoxes.Keys.ToList())
            .OrderBy(toothNumber => toothNumber)
            .ToList();
    }

    private void PrepareMismatchSolving()
    {
        _midasSegmentedToothNumbers = _midasBoundingBoxes.Keys.ToList();
        _doubleTeeth = ScanForDoubleSegmentation();
        // With double teeth found, the threshold stays 0 and no Midas box is removed;
        // TryResolveToothNumberMismatches then returns false.
        if(_doubleTeeth.Any())
            return;
        // Only numbers present on both sides get a distance, measured between box centers.
        Dictionary<int, double> distances = new();
        foreach (var dentalCadBoundingBox in _dentalCadBoundingBoxes)
        {
            if (_midasBoundingBoxes.TryGetValue(dentalCadBoundingBox.Key, out var midasBndBox))
            {
                var distance = dentalCadBoundingBox.Value.Center.distanceTo(midasBndBox.Center);
                distances.Add(dentalCadBoundingBox.Key, distance);
            }
        }
        _calculatedThreshold = CalculateThreshold(distances.Values.ToList());
        // Example: distances 1, 2 and 9 give median 2, deviation sqrt(50/3) ≈ 4.08 and threshold ≈
        // 6.08. The first two Midas boxes are removed as matched and the third stays a mismatch.
        RemoveMatchingTeeth(distances);
    }

    private List<int> ScanForDoubleSegmentation()
    {
        // Needs at least two Midas boxes for a spread and at least one DentalCad box to compare
        // against.
        if(_midasBoundingBoxes.Count < 2 || _dentalCadBoundingBoxes.Count == 0)
            return new();
        Dictionary<int, double> boundingBoxVolumes = _midasBoundingBoxes
            .Select(box => (box.Key, box.Value.Volume))
            .ToDictionary(item => item.Item1, item=>item.Item2);
        var sortedList = boundingBoxVolumes.Values.OrderBy(val => val).ToList();
        // For even counts the median is the upper middle element, and the deviation is measured
        // around it rather than around the mean.
        var median = sortedList[sortedList.Count / 2];
        var variance = boundingBoxVolumes.Values.Select(val => (val - median) * (val - median)).Sum();
        var standardDeviation = Math.Sqrt(variance / boundingBoxVolumes.Count);
        // Keeps only Midas boxes larger than median plus one deviation. Example: volumes 1, 1, 1,
        // 5 give median 1, variance 16 and deviation 2, so only the 5 is kept.
        _midasBoundingBoxes.Where(pair => pair.Value.Volume <= median + standardDeviation)
            .Select(pair => pair.Key).ToList()
            .ForEach(toothNumber => boundingBoxVolumes.Remove(toothNumber));
        List<int> doubleTeeth = new();
        foreach(var box in boundingBoxVolumes)
        {
            if(_dentalCadBoundingBoxes.TryGetValue(box.Key, out var dentalCad))
            {
                // A box counts as double when it exceeds twice the same-numbered DentalCad volume
                // less one deviation. With a DentalCad volume of 2 the boundary is 4 − 2 = 2, so
                // the 5 above is flagged. Outliers without a DentalCad counterpart are never
                // flagged.
                var medBoundary = dentalCad.Volume*2 - standardDeviation;
                if(box.Value > medBoundary)
                {
                    doubleTeeth.Add(box.Key);
                }
            }
        }
        return doubleTeeth;
    }

    /// <summary>
    /// This tries to resolve mismatched tooth numbers. It might not be able to. It needs to be ensured, that all tooth numbers are indeed
    /// mismatched and nost just in the wrong position. The switchSuggestions might include mismatch being resolved by removing teeth
    /// </summary>
    /// <returns>If mismatches could be resolved. If they can't this solver is not adequate</returns>
    public bool TryResolveToothNumberMismatches(out List<SwitchToothNumberInstruction> switchSuggestions)
    {
        switchSuggestions = [];
        // An empty Midas map passes this check and yields an empty list and true.
        if (_doubleTeeth.Any() || (_midasBoundingBoxes.Any() && !_dentalCadBoundingBoxes.Any()))
            return false;
        Dictionary<int, double> distances = new();
        var keysToRemove = new List<int>();
        foreach (var midasBoundingBox in _midasBoundingBoxes)
        {
            distances.Clear();
            // Distances go to every DentalCad box, not only unmatched ones. An empty DentalCad
            // dictionary returns false before this loop.
            _dentalCadBoundingBoxes.ForEach(box => distances.Add(box.Key, box.Value.Center.distanceTo(midasBoundingBox.Value.Center)));
            distances = distances.OrderBy(distance => distance.Value).ToDictionary(dist => dist.Key, dist => dist.Value);
            // The nearest DentalCad box carries the same number, so this tooth needs no
            // instruction.
            if (midasBoundingBox.Key ==
                distances.First().Key)
            {
                // If current tooth is correctly named or matching tooth was found in MIDAS list, remove it from lists
                keysToRemove.Add(midasBoundingBox.Key);
            }
            else
            {
                // remove impossible or too far away matching
                var possibleDestinations = distances
                    .Where(item => item.Value <= _calculatedThreshold + midasBoundingBox.Value.AxisLengths.Min)
                    .OrderBy(item => item.Value)
                    .ToDictionary(item => item.Key, item => item.Value);
                // Candidates lie within the threshold plus the Midas box's shortest axis length.
                // The first candidate is the overall nearest box, which the branch above shows has
                // a different number, so the setters do not throw. With no candidate in reach the
                // tooth is marked for deletion.
                if(possibleDestinations.Any())
                    switchSuggestions.Add(new SwitchToothNumberInstruction
                    {
                        SourceToothNumberFdi = midasBoundingBox.Key,
                        DestinationToothNumberFdi = possibleDestinations.First().Key
                    });
                else
                    switchSuggestions.Add(new SwitchToothNumberInstruction
                    {
                        SourceToothNumberFdi = midasBoundingBox.Key,
                        IsMarkedForDeletion = true
                    });
            }
        }
        // Every visited Midas entry lands in one of these two lists, so the map is empty
        // afterwards and a second call finds nothing to resolve.
        keysToRemove.ForEach(key => _midasBoundingBoxes.Remove(key));
        switchSuggestions.ForEach(suggestion => _midasBoundingBoxes.Remove(suggestion.SourceToothNumberFdi));

        bool SuggestionWouldLeadToDuplicates(List<int> midasToothNumbers, IList<SwitchToothNumberInstruction> suggestions)
        {
            // Works on a copy of the snapshot: sources give up their numbers and each non-deletion
            // destination is added. Example: Midas numbers 11, 12, 13 with 13→12 become 11, 12,
            // 12, a duplicate, so the method returns false.
            midasToothNumbers.RemoveAll(toothNumber =>
                suggestions.Select(switchInstruction => switchInstruction.SourceToothNumberFdi).ToList()
                    .Contains(toothNumber));
            midasToothNumbers.AddRange(suggestions
                .Where(switchInstruction => switchInstruction.IsMarkedForDeletion == false)
                .Select(switchInstruction => switchInstruction.DestinationToothNumberFdi));
            return midasToothNumbers.GetDuplicates().Any();
        }

        return !SuggestionWouldLeadToDuplicates(_midasSegmentedToothNumbers.ToList(), switchSuggestions);
    }

    /// <summary>
    /// Selects the tooth part to use for comparison
    /// </summary>
    public ToothPart? GetToothPartForTooth(Tooth t)
    {
        // Prefers the configured part type; if that part is missing and the type is one of the
        // segmented ones, any segmented part of the tooth is used.
        var toothPart = t[_segmentedToothPartType];
        if (toothPart != null)
            return toothPart;
        if(ToothPartTypeCollection.SegmentedToothPartTypes.Contains(_segmentedToothPartType))
            return t.GetPartByType(ToothPartTypeCollection.SegmentedToothPartTypes);
        return null;
    }

    private Dictionary<int, OBox3> CreateDentalCadBoundingBoxes(IJaw dentalCadSegmentation)
    {
        // Teeth without a usable part are left out; ToDictionary throws if two teeth share a
        // number.
        return dentalCadSegmentation.Teeth.Where(tooth => GetToothPartForTooth(tooth) != null)
            .Select(tooth => (tooth.ToothNumber, GetBoundingBoxOfTooth(GetToothPartForTooth(tooth)!)))
            .ToDictionary(boundingBoxWithToothNumber => boundingBoxWithToothNumber.Item1, boundingBoxWithToothNumber => boundingBoxWithToothNumber.Item2);
    }

    public Dictionary<int, OBox3> CreateMidasBoundingBoxesFromSegmentedJawPair(IJaw dentalCadSegmentation, SegmentedJawPair midasSegmentation)
    {
        var midasBoundingBoxes = new Dictionary<int, OBox3>();
        // add lower teeth to dictionary
        midasSegmentation.Lower.Teeth.ForEach(tooth =>
        {
            // A Midas tooth lacking a part gets one built from its mesh in the DentalCad scene, so
            // this call changes the Midas tooth objects.
            if (tooth.Value.ToothPart == null)
            {
                tooth.Value.CreateToothPartFromMeshPointer(
                    dentalCadSegmentation.SceneOfFirstPart,
                    _segmentedToothPartType);
            }
            midasSegmentation.Lower.ToothAxes.TryGetValue(tooth.Key, out var toothAxes);
            var toothPart = tooth.Value.ToothPart!;
            // Axes from the segmentation replace the part's own only where an entry exists for
            // this tooth number.
            toothPart.AxisOcclusal = toothAxes?.Occlusal ?? toothPart.AxisOcclusal;
            toothPart.AxisMesial = toothAxes?.Mesial ?? toothPart.AxisMesial;
            toothPart.NameOverrideForDisplay = "MidasSegmentedTooth " + tooth.Key;
            // Add throws if the same number appears in both jaws.
            midasBoundingBoxes.Add(tooth.Key, GetBoundingBoxOfTooth(toothPart));
        });
        //add upper teeth to dictionary
        midasSegmentation.Upper.Teeth.ForEach(tooth =>
        {
            if (tooth.Value.ToothPart == null)
            {
                tooth.Value.CreateToothPartFromMeshPointer(
                    dentalCadSegmentation.SceneOfFirstPart,
                    _segmentedToothPartType);
            }
            midasSegmentation.Upper.ToothAxes.TryGetValue(tooth.Key, out var toothAxes);
            var toothPart = tooth.Value.ToothPart!;
            toothPart.AxisOcclusal = toothAxes?.Occlusal ?? toothPart.AxisOcclusal;
            toothPart.AxisMesial = toothAxes?.Mesial ?? toothPart.AxisMesial;
            toothPart.NameOverrideForDisplay = "MidasSegmentedTooth " + tooth.Key;
            midasBoundingBoxes.Add(tooth.Key, GetBoundingBoxOfTooth(toothPart));
        });
        return midasBoundingBoxes;
    }

    private double CalculateThreshold(List<double> distances)
    {
        // With no shared numbers the threshold is 0; RemoveMatchingTeeth then receives the same
        // empty set and removes nothing.
        if(distances.Count == 0)
            return 0;
        var sortedList = distances.OrderBy(val => val).ToList();
        var median = sortedList[sortedList.Count / 2];
        var variance = distances.Select(val => (val - median) * (val - median)).Sum();
        var standardDeviation = Math.Sqrt(variance / distances.Count);
        return median + standardDeviation;
    }
    
    private void RemoveMatchingTeeth(Dictionary<int, double> distances)
    {
        distances.Where(pair => pair.Value <= _calculatedThreshold).Select(pair => pair.Key)
            .ToList()
            .ForEach(toothNumber => _midasBoundingBoxes.Remove(toothNumber));
    }

    private static OBox3 GetBoundingBoxOfTooth(ToothPart toothPart)
    {
        // The box is built from the part's occlusal and mesial axes, which on the Midas side come
        // from the segmentation where it provides them.
        return toothPart.GetBoundingBoxO_XY(toothPart.AxisOcclusal, toothPart.AxisMesial);
    }
    
}
