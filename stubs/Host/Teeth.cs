// Stand-in for the CAD program's tooth (DentalData): an FDI-numbered tooth in a jaw with its parts, its quadrant and
// its neighbours, plus the tooth-number helpers the library calls. Tooth numbers are FDI: quadrant * 10 + position,
// quadrants 1-4 permanent (upper right, upper left, lower left, lower right), 5-8 deciduous, position 1 at the midline.
namespace DentalData;

public enum ReconstructionType
{
    ReconstructionTypeNone = 0,
    ReconstructionTypeManual
}

public class Tooth
{
    private readonly List<ToothPart> _parts = new();

    public Tooth(int toothNumber)
    {
        ToothNumber = toothNumber;
    }

    public int ToothNumber { get; }

    public int Quadrant => GetQuadrant(ToothNumber);

    public ReconstructionType ReconstructionType { get; set; }

    /// <summary>The jaw the tooth was added to, or null.</summary>
    public IJaw Jaw { get; internal set; }

    public IReadOnlyList<ToothPart> Parts => _parts;

    public IEnumerable<ToothPartType> ToothPartTypes => _parts.Select(p => p.PartType).Distinct();

    /// <summary>The tooth's first part of this type, or null.</summary>
    public ToothPart this[ToothPartType partType] => _parts.FirstOrDefault(p => p.PartType == partType);

    /// <summary>The part of the first listed type the tooth has, or null.</summary>
    public ToothPart GetPartByType(IEnumerable<ToothPartType> partTypes) =>
        partTypes.Select(t => this[t]).FirstOrDefault(p => p != null);

    /// <summary>Adds the part (once) and records this tooth on the part.</summary>
    public void AddPart(ToothPart part)
    {
        ArgumentNullException.ThrowIfNull(part);
        if (_parts.Contains(part))
            return;
        _parts.Add(part);
        part.AttachTo(this);
    }

    public void RemovePart(ToothPart part)
    {
        if (part != null && _parts.Remove(part))
            part.DetachFrom(this);
    }

    /// <summary>
    /// The nearest tooth of the jaw towards the midline: a lower position in the same quadrant, else past the midline
    /// the tooth nearest to it in the opposite quadrant of the same jaw (the neighbour of 11 is 21 when present).
    /// </summary>
    public Tooth MesialNeighbor
    {
        get
        {
            if (Jaw == null)
                return null;
            int position = GetPositionInQuadrant(ToothNumber);
            Tooth sameQuadrant = Jaw.Teeth
                .Where(t => t.Quadrant == Quadrant && GetPositionInQuadrant(t.ToothNumber) < position)
                .MaxBy(t => t.ToothNumber);
            if (sameQuadrant != null)
                return sameQuadrant;
            int opposite = OppositeQuadrant(Quadrant);
            return Jaw.Teeth.Where(t => t.Quadrant == opposite).MinBy(t => t.ToothNumber);
        }
    }

    /// <summary>The nearest tooth of the jaw away from the midline in the same quadrant; never crosses quadrants.</summary>
    public Tooth DistalNeighbor =>
        Jaw?.Teeth.Where(t => t.Quadrant == Quadrant && t.ToothNumber > ToothNumber).MinBy(t => t.ToothNumber);

    public static int GetQuadrant(int toothNumber) => toothNumber / 10;

    public static int GetPositionInQuadrant(int toothNumber) => toothNumber % 10;

    /// <summary>Position 1 of the tooth's quadrant, e.g. 21 for 24.</summary>
    public static int GetFirstNumberInQuadrant(int toothNumber) => GetQuadrant(toothNumber) * 10 + 1;

    /// <summary>
    /// The place of the tooth along both arches, for sorting: upper right 18 to 11 give 1 to 8, upper left 21 to 28
    /// give 9 to 16, lower left 38 to 31 give 17 to 24, lower right 41 to 48 give 25 to 32; deciduous teeth 55-85
    /// follow the same pattern from 33 on (55 gives 33). Anything else gives 0.
    /// </summary>
    public static int TOOTH_NUMBER_TO_EXTENDED(int toothNumber)
    {
        int quadrant = GetQuadrant(toothNumber), position = GetPositionInQuadrant(toothNumber);
        bool deciduous = quadrant is >= 5 and <= 8;
        int teethPerQuadrant = deciduous ? 5 : 8;
        int q = deciduous ? quadrant - 4 : quadrant;
        if (q is < 1 or > 4 || position < 1 || position > teethPerQuadrant)
            return 0;
        // Quadrants 1 and 3 run towards the midline, 2 and 4 away from it.
        int inQuadrant = q is 1 or 3 ? teethPerQuadrant - position + 1 : position;
        return (deciduous ? 32 : 0) + (q - 1) * teethPerQuadrant + inQuadrant;
    }

    private static int OppositeQuadrant(int quadrant) => quadrant switch
    {
        1 => 2, 2 => 1, 3 => 4, 4 => 3,
        5 => 6, 6 => 5, 7 => 8, 8 => 7,
        _ => 0
    };

    public override string ToString() => $"Tooth {ToothNumber}";
}

/// <summary>Tooth numbers as text. The stand-in writes FDI numbers in every case.</summary>
public static class ToothList
{
    /// <summary>"11, 12, 21" in the given order.</summary>
    public static string ToothNumbersForDisplay(IEnumerable<int> toothNumbers) =>
        string.Join(", ", toothNumbers ?? Enumerable.Empty<int>());

    /// <summary>
    /// "11_12_13_21" in FDI order, safe in a file name; with <paramref name="ranges"/> runs of neighbouring numbers
    /// in one quadrant shrink to "11-13_21".
    /// </summary>
    public static string ToothNumbersForFileNames(IEnumerable<Tooth> teeth, bool ranges)
    {
        List<int> numbers = (teeth ?? Enumerable.Empty<Tooth>()).Where(t => t != null)
            .Select(t => t.ToothNumber).Distinct().Order().ToList();
        if (!ranges)
            return string.Join("_", numbers);
        var parts = new List<string>();
        for (int i = 0; i < numbers.Count;)
        {
            int j = i;
            while (j + 1 < numbers.Count && numbers[j + 1] == numbers[j] + 1
                   && Tooth.GetQuadrant(numbers[j + 1]) == Tooth.GetQuadrant(numbers[i]))
                j++;
            parts.Add(j > i ? $"{numbers[i]}-{numbers[j]}" : numbers[i].ToString());
            i = j + 1;
        }
        return string.Join("_", parts);
    }
}
