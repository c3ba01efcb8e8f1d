/*
 * Flattens an RxForm model into an RxFormData message. The public entry point builds the top-level
 * message and hands each section (general, doctor, lab, patient, jaw) to a private helper. Each
 * helper copies named fields and then that section's AdditionalData dictionary. Every
 * AdditionalData value goes through one shared type switch that wraps strings, ints, doubles and
 * bools in a FieldValue. Two extra keys are written by the code itself, "created" at the top level
 * and "fiposEngine" in the general section.
 */
using Solveren.Rpc.Exoortho.V1;

using DentalData.SolverenOrtho;
using DentalData.SolverenOrtho.Model;

using RxFormData = Solveren.Rpc.Exoortho.V1.RxFormData;


namespace DentalServices.Application
{
    /// <summary>
    /// Utility class for converting Dental objects into their corresponding RX format.
    /// </summary>
    public static class RxDataConverter
    {
        /// <summary>
        /// Date and time format used to serialize dates, according to ISO 8601
        /// </summary>
        private const string DateTimeFormat = "yyyy-MM-dd";

        /// <summary>
        /// Provides support for serializing a <see cref="RxForm"/> to a <see cref="RxFormData"/> message.
        /// </summary>
        /// <param name="rxForm">The RxForm to be serialized</param>
        /// <returns>Returns an instance of <see cref="RxFormData"/></returns>
        public static RxFormData ConvertRxFormModelToProtoFormat(RxForm rxForm)
        {
            // A null form is replaced by a default-constructed one, so conversion reads that
            // form's default values; the helpers below then read SolverenArtRx and its sections
            // without further null checks.
            rxForm ??= new RxForm();

            // Version is copied as is. Each section comes from its own helper, and all of them
            // only read from the same rxForm, so their order here does not change the result.
            var result = new RxFormData
            {
                Version = rxForm.SolverenArtRx.Version,
                General = ConvertGeneralInfo(rxForm),
                Doctor = ConvertDoctorInfo(rxForm),
                Lab = ConvertLabInfo(rxForm),
                Patient = ConvertPatientInfo(rxForm),
                Jaw = ConvertJawInfo(rxForm),
            };

            //iterate over and add all additional fields

            foreach (var pair in rxForm.SolverenArtRx.AdditionalData)
            {
                // Top-level extra entries keep their keys unchanged. The value's runtime type
                // picks the FieldValue slot, and an unsupported type aborts the whole conversion
                // with ArgumentException.
                result.AdditionalFields.Add(pair.Key, GenerateFieldValueForAdditionalData(pair.Value));
            }

            // "created" is written after the copied entries. When Created is null, the current UTC
            // time is used, so two conversions of the same form give different strings. Both paths
            // use the same pattern: the date, a literal T, 24-hour time with milliseconds, and a
            // literal trailing Z.
            result.AdditionalFields.Add("created", new RxFormData.Types.FieldValue
            {
                Str = rxForm.SolverenArtRx.Created?.ToString("yyyy-MM-ddTHH:mm:ss.fffZ") ?? DateTimeOffset.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.fffZ")
            });

            return result;
        }

        /// <summary>
        /// Copies the free-text general fields directly and turns Report, Video, Arch and Photo
        /// into strings with ToSnakeCaseString, then appends the section's extra entries.
        /// </summary>
        private static RxFormData.Types.GeneralInfo ConvertGeneralInfo(RxForm rxForm)
        {
            var result = new RxFormData.Types.GeneralInfo
            {

                ClientName = rxForm.SolverenArtRx.General.ClientName,
                PatientName = rxForm.SolverenArtRx.General.PatientName,
                PlannedRestorativeMaterial = rxForm.SolverenArtRx.General.PlannedRestorativeMaterial,
                ScanId = rxForm.SolverenArtRx.General.ScanId,
                ToothShade = rxForm.SolverenArtRx.General.ToothShade,
                Notes = rxForm.SolverenArtRx.General.Notes,

                Report = rxForm.SolverenArtRx.General.Report.ToSnakeCaseString(),
                Video = rxForm.SolverenArtRx.General.Video.ToSnakeCaseString(),
                Arch = rxForm.SolverenArtRx.General.Arch.ToSnakeCaseString(),
                Photo = rxForm.SolverenArtRx.General.Photo.ToSnakeCaseString()
            };

            foreach (var pair in rxForm.SolverenArtRx.General.AdditionalData)
            {
                result.AdditionalFields.Add(pair.Key, GenerateFieldValueForAdditionalData(pair.Value));
            }

            // The alignment engine is sent as an extra string under the key "fiposEngine". It is
            // converted with ToSnakeCaseString and added after the section's copied entries.
            result.AdditionalFields.Add("fiposEngine", new RxFormData.Types.FieldValue
            {
                Str = rxForm.SolverenArtRx.General.AlignmentEngine.ToSnakeCaseString()
            });

            return result;
        }

        /// <summary>
        /// Copies the doctor's contact and identity fields one to one with no transformation, then
        /// appends the doctor's extra entries.
        /// </summary>
        private static RxFormData.Types.DoctorInfo ConvertDoctorInfo(RxForm rxForm)
        {
            var result = new RxFormData.Types.DoctorInfo
            {
                ClinicAddress = rxForm.SolverenArtRx.Doctor.ClinicAddress,
                ClinicalId = rxForm.SolverenArtRx.Doctor.ClinicalId,
                CompanyName = rxForm.SolverenArtRx.Doctor.CompanyName,
                DoctorId = rxForm.SolverenArtRx.Doctor.DoctorId,
                FirstName = rxForm.SolverenArtRx.Doctor.FirstName,
                LastName = rxForm.SolverenArtRx.Doctor.LastName,
                IteroDoctorId = rxForm.SolverenArtRx.Doctor.IteroDoctorId,
                Phone = rxForm.SolverenArtRx.Doctor.Phone,
            };

            foreach (var pair in rxForm.SolverenArtRx.Doctor.AdditionalData)
            {
                result.AdditionalFields.Add(pair.Key, GenerateFieldValueForAdditionalData(pair.Value));
            }

            return result;
        }

        private static RxFormData.Types.LabInfo ConvertLabInfo(RxForm rxForm)
        {
            // Lab fields are copied one to one, with WelnodorUser taking its value from a
            // differently named model property; the lab's extra entries follow.
            var result = new RxFormData.Types.LabInfo
            {
                Address = rxForm.SolverenArtRx.Lab.Address,
                WelnodorUser = rxForm.SolverenArtRx.Lab.ExocadUser,
                FirstName = rxForm.SolverenArtRx.Lab.FirstName,
                LastName = rxForm.SolverenArtRx.Lab.LastName,
                Phone = rxForm.SolverenArtRx.Lab.Phone,
                IteroLabUserId = rxForm.SolverenArtRx.Lab.IteroLabUserId,
                LaboratoryName = rxForm.SolverenArtRx.Lab.LaboratoryName,
                UserId = rxForm.SolverenArtRx.Lab.UserId,
            };

            foreach (var pair in rxForm.SolverenArtRx.Lab.AdditionalData)
            {
                result.AdditionalFields.Add(pair.Key, GenerateFieldValueForAdditionalData(pair.Value));
            }

            return result;
        }

        private static RxFormData.Types.PatientInfo ConvertPatientInfo(RxForm rxForm)
        {
            // DateOfBirth is written with DateTimeFormat as year-month-day only, so any time part
            // is dropped. A missing date becomes an empty string rather than being left unset.
            // Gender goes through ToSnakeCaseString.
            var result = new RxFormData.Types.PatientInfo
            {
                FirstName = rxForm.SolverenArtRx.Patient.FirstName,
                LastName = rxForm.SolverenArtRx.Patient.LastName,
                DateOfBirth = rxForm.SolverenArtRx.Patient.DateOfBirth?.ToString(DateTimeFormat) ?? "",
                Gender = rxForm.SolverenArtRx.Patient.Gender.ToSnakeCaseString()
            };

            foreach (var pair in rxForm.SolverenArtRx.Patient.AdditionalData)
            {
                result.AdditionalFields.Add(pair.Key, GenerateFieldValueForAdditionalData(pair.Value));
            }

            return result;
        }

        /// <summary>
        /// Both jaws are created even when a side has no teeth, so Upper and Lower are always
        /// present in the result, possibly with empty Teeth lists.
        /// </summary>
        private static RxFormData.Types.JawPairInfo ConvertJawInfo(RxForm rxForm)
        {
            var result = new RxFormData.Types.JawPairInfo
            {
                Upper = new RxFormData.Types.JawInfo(),
                Lower = new RxFormData.Types.JawInfo()
            };

            // Each dictionary entry becomes one ToothInfo whose ToothId is the entry key. Teeth
            // are appended in the dictionary's enumeration order, and each tooth carries its own
            // extra entries.
            foreach (var pair in rxForm.SolverenArtRx.Jaw.Upper)
            {
                var teeth = new RxFormData.Types.ToothInfo
                {
                    ToothId = pair.Key,
                    Attachment = pair.Value.Attachment,
                    Crown = pair.Value.Crown,
                    Extracted = pair.Value.Extracted,
                    Unmovable = pair.Value.Unmovable,
                    Veneer = pair.Value.Veneer,
                    ToothIntegrity = pair.Value.ToothIntegrity.ToSnakeCaseString()
                };

                foreach (var item in pair.Value.AdditionalData)
                {
                    teeth.AdditionalFields.Add(item.Key, GenerateFieldValueForAdditionalData(item.Value));
                }

                result.Upper.Teeth.Add(teeth);
            }

            // The lower jaw repeats the upper-jaw mapping field for field. A change to one loop
            // must be mirrored in the other to keep both jaws shaped alike.
            foreach (var pair in rxForm.SolverenArtRx.Jaw.Lower)
            {
                var teeth = new RxFormData.Types.ToothInfo
                {
                    ToothId = pair.Key,
                    Attachment = pair.Value.Attachment,
                    Crown = pair.Value.Crown,
                    Extracted = pair.Value.Extracted,
                    Unmovable = pair.Value.Unmovable,
                    Veneer = pair.Value.Veneer,
                    ToothIntegrity = pair.Value.ToothIntegrity.ToSnakeCaseString()
                };

                foreach (var item in pair.Value.AdditionalData)
                {
                    teeth.AdditionalFields.Add(item.Key, GenerateFieldValueForAdditionalData(item.Value));
                }

                result.Lower.Teeth.Add(teeth);
            }

            // Extra entries of the jaw pair itself go on the pair, not on either jaw.
            foreach (var pair in rxForm.SolverenArtRx.Jaw.AdditionalData)
            {
                result.AdditionalFields.Add(pair.Key, GenerateFieldValueForAdditionalData(pair.Value));
            }

            return result;
        }

        /// <summary>
        /// Maps a boxed value to the FieldValue member that matches its exact runtime type. Pattern
        /// matching does not widen, so a long such as 5L or a float such as 1.5f falls to the
        /// default branch and throws, even though int and double are handled.
        /// </summary>
        private static RxFormData.Types.FieldValue GenerateFieldValueForAdditionalData(object value)
        {
            RxFormData.Types.FieldValue fieldValue = new RxFormData.Types.FieldValue();

            switch (value)
            {
                case string v:
                    fieldValue.Str = v;
                    break;
                case int intValue:
                    fieldValue.Int = intValue;
                    break;
                case double doubleValue:
                    fieldValue.FloatingPoint = doubleValue;
                    break;
                case bool boolValue:
                    fieldValue.Boolean = boolValue;
                    break;
                default:
                    throw new ArgumentException($"Unsupported type {value.GetType()} for additional data field");
            }
            return fieldValue;
        }
    }
}
