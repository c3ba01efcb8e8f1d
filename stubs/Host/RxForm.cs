// Stand-in for the CAD program's ortho prescription (Rx) form model (DentalData.SolverenOrtho.Model): the form the
// user fills in for an aligner case, its per-tooth settings including the gap mode, and the snake_case spelling of
// its choice values (DentalData.SolverenOrtho). Strings default to "" and sections to empty ones.
using System.Text;

namespace DentalData.SolverenOrtho.Model
{
    public enum RxOption
    {
        No,
        Yes
    }

    public enum RxArch
    {
        Both,
        Upper,
        Lower
    }

    public enum RxAlignmentEngine
    {
        Default
    }

    public enum RxGender
    {
        Unspecified,
        Female,
        Male
    }

    public enum RxToothIntegrity
    {
        Normal,
        Whole
    }

    /// <summary>What to do with the gap at a tooth (or where a tooth is missing).</summary>
    public enum OrthoGapMode
    {
        Unspecified,
        Close,
        LeaveSpecific,
        Keep
    }

    public class RxForm
    {
        public SolverenArtRx SolverenArtRx { get; set; } = new();
    }

    public class SolverenArtRx
    {
        public string Version { get; set; } = "";

        /// <summary>When the form was made; null means not recorded.</summary>
        public DateTime? Created { get; set; }

        public RxGeneral General { get; set; } = new();
        public RxDoctor Doctor { get; set; } = new();
        public RxLab Lab { get; set; } = new();
        public RxPatient Patient { get; set; } = new();
        public RxJaw Jaw { get; set; } = new();

        /// <summary>Extra fields; values are strings, ints, doubles or bools.</summary>
        public Dictionary<string, object> AdditionalData { get; set; } = new();
    }

    public class RxGeneral
    {
        public string ClientName { get; set; } = "";
        public string PatientName { get; set; } = "";
        public string PlannedRestorativeMaterial { get; set; } = "";
        public string ScanId { get; set; } = "";
        public string ToothShade { get; set; } = "";
        public string Notes { get; set; } = "";
        public RxOption Report { get; set; }
        public RxOption Video { get; set; }
        public RxOption Photo { get; set; }
        public RxArch Arch { get; set; }
        public RxAlignmentEngine AlignmentEngine { get; set; }
        public Dictionary<string, object> AdditionalData { get; set; } = new();
    }

    public class RxDoctor
    {
        public string ClinicAddress { get; set; } = "";
        public string ClinicalId { get; set; } = "";
        public string CompanyName { get; set; } = "";
        public string DoctorId { get; set; } = "";
        public string FirstName { get; set; } = "";
        public string LastName { get; set; } = "";
        public string IteroDoctorId { get; set; } = "";
        public string Phone { get; set; } = "";
        public Dictionary<string, object> AdditionalData { get; set; } = new();
    }

    public class RxLab
    {
        public string Address { get; set; } = "";
        public string ExocadUser { get; set; } = "";
        public string FirstName { get; set; } = "";
        public string LastName { get; set; } = "";
        public string Phone { get; set; } = "";
        public string IteroLabUserId { get; set; } = "";
        public string LaboratoryName { get; set; } = "";
        public string UserId { get; set; } = "";
        public Dictionary<string, object> AdditionalData { get; set; } = new();
    }

    public class RxPatient
    {
        public string FirstName { get; set; } = "";
        public string LastName { get; set; } = "";
        public DateTime? DateOfBirth { get; set; }
        public RxGender Gender { get; set; }
        public Dictionary<string, object> AdditionalData { get; set; } = new();
    }

    /// <summary>The teeth of both arches by FDI number.</summary>
    public class RxJaw
    {
        public Dictionary<int, RxTooth> Upper { get; set; } = new();
        public Dictionary<int, RxTooth> Lower { get; set; } = new();
        public Dictionary<string, object> AdditionalData { get; set; } = new();
    }

    public class RxTooth
    {
        public bool Attachment { get; set; }
        public bool Crown { get; set; }
        public bool Extracted { get; set; }
        public bool Unmovable { get; set; }
        public bool Veneer { get; set; }
        public RxToothIntegrity ToothIntegrity { get; set; }
        public RxGapModeSettings GapModeSettings { get; set; } = new();
        public Dictionary<string, object> AdditionalData { get; set; } = new();
    }

    public class RxGapModeSettings
    {
        public OrthoGapMode SelectedMode { get; set; }

        /// <summary>True when the user typed the gap size; otherwise it is computed from the tooth.</summary>
        public bool IsGapSizeSetByUser { get; set; }

        /// <summary>Millimetres.</summary>
        public double GapSize { get; set; }
    }
}

namespace DentalData.SolverenOrtho
{
    public static class RxValueExtensions
    {
        /// <summary>The member name in snake_case, e.g. "LeaveSpecific" gives "leave_specific".</summary>
        public static string ToSnakeCaseString(this Enum value)
        {
            string name = value.ToString();
            var result = new StringBuilder(name.Length + 4);
            for (int i = 0; i < name.Length; i++)
            {
                char c = name[i];
                if (char.IsUpper(c) && i > 0 && name[i - 1] != '_'
                    && (char.IsLower(name[i - 1]) || (i + 1 < name.Length && char.IsLower(name[i + 1]))))
                    result.Append('_');
                result.Append(char.ToLowerInvariant(c));
            }
            return result.ToString();
        }
    }
}
