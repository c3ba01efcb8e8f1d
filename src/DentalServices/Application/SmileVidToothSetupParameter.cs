// ReSharper disable once CheckNamespace

namespace DentalServices.Application;

/// <summary> Extended parameters for the Smile Design feature </summary>
public class SmileVidToothSetupParameter
{
    /// <summary>
    /// None of these fields is initialized, so a new instance holds the first member of each enum:
    /// Initial, Designed, Yes and Automatic.
    /// </summary>
    private TreatmentPlanType _treatmentPlan;
    private GingivaType _gingiva;
    private RestorativesType _restoratives;
    private TeethWithoutRestorativesType _teethWithoutRestoratives;

    /// <summary> Specifies if initial or alignment tooth positions will be used for further steps, can be either: Initial or Alignment </summary>
    public TreatmentPlanType TreatmentPlan
    {
        get => _treatmentPlan;
        set => _treatmentPlan = value;
    }
    /// <summary> Gum mask form, uses designed if present, otherwise automatic form, can be either: Designed or Automatic </summary>
    public GingivaType Gingiva
    {
        get => _gingiva;
        set => _gingiva = value;
    }
    /// <summary> Specifies if restorative test designs are used (bridges, crowns, abutments), can be either: Yes or No </summary>
    public RestorativesType Restoratives
    {
        get => _restoratives;
        set => _restoratives = value;
    }
    /// <summary> Multiple simple teeth can be either one unified mesh or segmented into separate meshes, can be either: Automatic or Segmented </summary>
    public TeethWithoutRestorativesType TeethWithoutRestoratives
    {
        get => _teethWithoutRestoratives;
        set => _teethWithoutRestoratives = value;
    }

    /// <summary>
    /// Specifies if  initial or alignment tooth positions will be used for further steps
    /// </summary>
    public enum TreatmentPlanType
    {
        /// <summary>
        /// Member order matters here. The first member of each enum is what an unset property
        /// reports, so reordering changes the defaults of new instances.
        /// </summary>
        Initial,
        Alignment
    }
    /// <summary>
    /// Gingiva mask form, uses designed if present, otherwise automatic form
    /// </summary>
    public enum GingivaType
    {
        Designed, 
        Automatic
    }
    /// <summary>
    /// Specifies if restorative test designs are used (bridges, crowns, abutments)
    /// </summary>
    public enum RestorativesType
    {
        Yes, 
        No
    }
    /// <summary>
    /// Multiple simple teeth can be either one unified mesh or segmented into separate meshes
    /// </summary>
    public enum TeethWithoutRestorativesType
    {
        Automatic,
        Segmented
    }
}
