// Stand-in for the CAD program's jaw and scene (DentalData): a jaw holds the teeth of a case (both arches) and the
// project fields of the case; a scene holds the tooth parts on display.
namespace DentalData;

public interface IScene
{
    IReadOnlyList<ToothPart> Parts { get; }

    /// <summary>Adds the part (once) and records the scene on it.</summary>
    void AddPart(ToothPart part);
}

public class Scene : IScene
{
    private readonly List<ToothPart> _parts = new();

    public IReadOnlyList<ToothPart> Parts => _parts;

    public void AddPart(ToothPart part)
    {
        ArgumentNullException.ThrowIfNull(part);
        if (_parts.Contains(part))
            return;
        _parts.Add(part);
        part.Scene = this;
    }
}

public interface IJaw
{
    IReadOnlyList<Tooth> Teeth { get; }

    /// <summary>Every part of every tooth, each once (a jaw scan may sit on several teeth).</summary>
    IEnumerable<ToothPart> AllParts { get; }

    /// <summary>The scene of the first part that has one, or null.</summary>
    IScene SceneOfFirstPart { get; }

    /// <summary>The patient id the ortho backend knows the case by, or null.</summary>
    string PatientIdForSolverenOrthoBackend { get; }

    void AddTooth(Tooth tooth);
}

public class Jaw : IJaw
{
    private readonly List<Tooth> _teeth = new();

    public IReadOnlyList<Tooth> Teeth => _teeth;

    public IEnumerable<ToothPart> AllParts => _teeth.SelectMany(t => t.Parts).Distinct();

    public IScene SceneOfFirstPart => AllParts.Select(p => p.Scene).FirstOrDefault(s => s != null);

    /// <summary>Adds the tooth and makes this its jaw; a second tooth with the same number throws.</summary>
    public void AddTooth(Tooth tooth)
    {
        ArgumentNullException.ThrowIfNull(tooth);
        if (_teeth.Any(t => t.ToothNumber == tooth.ToothNumber))
            throw new ArgumentException($"The jaw already has a tooth {tooth.ToothNumber}", nameof(tooth));
        _teeth.Add(tooth);
        tooth.Jaw = this;
    }

    public string ProjectName { get; set; }

    public string ProjectGUID { get; set; }

    /// <summary>Earlier project GUIDs of the case, as the CAD program keeps them (free text).</summary>
    public string ProjectGUIDHistory { get; set; }

    public string PatientId { get; set; }

    public string PatientIdForSolverenOrthoBackend { get; set; }

    /// <summary>The ortho backend's planning id of the case, or null.</summary>
    public string PlanningId { get; set; }

    public string ImportedOrderId { get; set; }
}
