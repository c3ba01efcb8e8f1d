/*
 * Tests the three tooth-number mismatch solvers on local data, with no backend: one matches teeth
 * by box position, one works from tooth numbers alone, and the third is the synchronizer.
 * Suggestions are written as "from>to" or "n deleted", so each case can be checked with a single
 * string comparison.
 */
using DentalBaseDotNet;
using DentalData;
using DentalServices.Application;
using DentalServices.Application.ToothMismatchSolver;

namespace DentalServices.Tests;

public class ToothMismatchSolverTests
{
    /// <summary>
    /// Each tooth gets one part of the given type with no mesh, since these cases depend only on
    /// tooth numbers.
    /// </summary>
    static Jaw CadJaw(ToothPartType type, params int[] numbers)
    {
        var jaw = new Jaw();
        foreach (var number in numbers)
        {
            var tooth = new Tooth(number);
            tooth.AddPart(new ToothPart(type, IntPtr.Zero));
            jaw.AddTooth(tooth);
        }
        return jaw;
    }

    static SegmentedJawPair Midas(int[] upper, int[] lower)
    {
        static SegmentedJaw Jaw(int[] numbers) => new(null, numbers.ToDictionary(n => n, _ => (ToothPartMesh)null), new());
        return new(Jaw(upper), Jaw(lower));
    }

    static string Text(IEnumerable<SwitchToothNumberInstruction> instructions)
        => string.Join(", ", instructions.Select(i => i.IsMarkedForDeletion ? $"{i.SourceToothNumberFdi} deleted" : $"{i.SourceToothNumberFdi}>{i.DestinationToothNumberFdi}"));

    /// <summary>
    /// Makes a box centred at x on the x axis with axis-aligned directions; boxes placed 8 apart
    /// are neighbours.
    /// </summary>
    static OBox3 Box(double x) => new(new Vec3(x, 0, 0), new Vec3(1, 0, 0), new Vec3(0, 1, 0), new Vec3(0, 0, 1), new Vec3(7, 7, 7));

    [Fact]
    public void BoundingBoxSolverRenamesByPositionAndDeletesStrayTeeth()
    {
        var cad = new Dictionary<int, OBox3> { [11] = Box(0), [12] = Box(8), [13] = Box(16), [14] = Box(24) };
        // Every Midas box lies within 0.2 of a CAD box, except 17 at 100, which is far from all of
        // them.
        var midas = new Dictionary<int, OBox3> { [11] = Box(0.2), [12] = Box(8.1), [14] = Box(16.1), [15] = Box(24.2), [17] = Box(100) };

        var solver = new BoundingBoxBasedSolver(cad, midas);

        Assert.Equal([15, 17], solver.ToothNumbersOnlyInMidas);
        Assert.Equal([13], solver.ToothNumbersOnlyInDentalCad);
        Assert.True(solver.TryResolveToothNumberMismatches(out var suggestions));
        // Midas 14 at 16.1 takes CAD 13 at 16, and Midas 15 at 24.2 takes CAD 14 at 24. Midas 17
        // matches no CAD box, so it is deleted.
        Assert.Equal("14>13, 15>14, 17 deleted", Text(suggestions));
        Assert.False(solver.HasToothNumberMismatches);
        // With no CAD boxes there is nothing to match against, so resolving fails.
        Assert.False(new BoundingBoxBasedSolver([], new() { [11] = Box(0) }).TryResolveToothNumberMismatches(out _));
    }

    [Fact]
    public void ToothNumberSolverSwapsPremolarsAndShiftsLowerFrontTeeth()
    {
        var solver = new ToothNumberBasedSolver(CadJaw(ToothPartType.SegmentedAutomatic, 14, 31, 32, 41), Midas([15], [31, 41, 42]), ToothPartType.SegmentedAutomatic);

        Assert.True(solver.TryResolveToothNumberMismatches(out var suggestions));
        // Upper 15 becomes 14, and lower 31, 41 and 42 are renamed so that they land on the CAD
        // numbers 31, 32 and 41.
        Assert.Equal("15>14, 31>32, 41>31, 42>41", Text(suggestions));
        Assert.False(solver.HasToothNumberMismatches);

        solver.UpdateToothNumberMismatches(Midas([14, 15, 16, 17], [31, 32, 41]));
        // Upper 15, 16 and 17 have no CAD counterpart, so they are suggested for deletion.
        Assert.Equal("15 deleted, 16 deleted, 17 deleted", Text(solver.GenerateDeleteSuggestions()));

        var unsolvable = new ToothNumberBasedSolver(CadJaw(ToothPartType.SegmentedAutomatic, 16), Midas([15], []), ToothPartType.SegmentedAutomatic);
        // CAD 16 against Midas 15 produces no rename, so the solver reports failure.
        Assert.False(unsolvable.TryResolveToothNumberMismatches(out _));
    }

    [Fact]
    public void SynchronizerFixesPremolarMixUps()
    {
        var synchronizer = new SegmentationSynchronizer(CadJaw(ToothPartType.Segmented, 24, 11), Midas([25, 11], [36]));

        // Only 25 to 24 is fixed automatically; lower 36 has no CAD tooth and remains a mismatch.
        Assert.Equal("25>24", Text(synchronizer.GenerateAutomaticFixes()));
        Assert.Equal([36], synchronizer.ToothNumbersOnlyInMidas);
        Assert.True(synchronizer.ToothNumberMismatchesFound);
    }
}
