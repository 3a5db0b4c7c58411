/*
 * Three shapes of a diagnosis code: the stored entity with a header flag and validity dates, an
 * info copy that keeps the Id, and a code-description pair that claim lines return through
 * Diagnoses.
 */
using System.Text.Json.Serialization;

namespace Garmelin.Models
{
    public class DiagnosisCode : BaseEntity
    {
        public bool Header { get; set; }
        public string Code { get; set; }
        public string Description { get; set; }
        public DateTime? StartDate { get; set; }
        public DateTime? EndDate { get; set; }
        /// <summary>
        /// Computed from Code on every read and left out of JSON; it is null when Code is null.
        /// </summary>
        [JsonIgnore] public string CodeFormatted => this.Code?.FormatAsIcd10Code();
    }

    public class DiagnosisCodeInfo
    {
        public string Id { get; set; }
        public string Code { get; set; }
        public string Description { get; set; }

        public DiagnosisCodeInfo()
        {
            
        }
        /// <summary>
        /// Copies only Id, Code and Description; Header and the date range are not carried over.
        /// </summary>
        public DiagnosisCodeInfo(DiagnosisCode diagnosisCode)
        {
            Code = diagnosisCode.Code;
            Id = diagnosisCode.Id;
            Description = diagnosisCode.Description;
        }

        [JsonIgnore] public string CodeFormatted => this.Code?.FormatAsIcd10Code();
    }


    public class DiagnosisCodeDescription
    {
        public string Code { get; set; }
        public string Description { get; set; }

        public DiagnosisCodeDescription()
        {
            
        }
        /// <summary>
        /// Also drops the Id, keeping just the code and description.
        /// </summary>
        public DiagnosisCodeDescription(DiagnosisCode diagnosisCode)
        {
            Code = diagnosisCode.Code;
            Description = diagnosisCode.Description;
        }

        [JsonIgnore] public string CodeFormatted => this.Code?.FormatAsIcd10Code();
    }
}
