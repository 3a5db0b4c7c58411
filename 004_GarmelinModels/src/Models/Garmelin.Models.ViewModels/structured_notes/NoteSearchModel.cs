/*
 * A note search result row with a derived Status. The status is computed from the void and signed
 * dates and is left out of JSON output.
 */
using System.Text.Json.Serialization;

namespace Garmelin.Models.ViewModels
{
    public class NoteSearchModel
    {
        /// <summary>
        /// The datastore id of this note.
        /// </summary>
        public string Id { get; set; }
        public DateTime NoteDate { get; set; }
        public MemberInfo Member { get; set; }
        public BillingProviderInfo BillingProvider { get; set; }
        public string Narrative { get; set; }
        /// <summary>
        /// JsonIgnore keeps Status out of serialized output; it is rebuilt from VoidDate and
        /// SignedDate wherever it is read.
        /// </summary>
        [JsonIgnore]
        public string Status
        {
            get
            {
                // Voiding wins over signing, so a note with both dates set reports "Voided"; with
                // neither set it is "Draft".
                if (VoidDate != null)
                {
                    return "Voided";
                }
                else if (SignedDate != null)
                {
                    return "Signed";
                }
                else
                {
                    return "Draft";
                }
            }
        }

        public NoteType NoteType { get; set; }
        public DateTime? SignedDate { get; set; }
        public DateTime? VoidDate { get; set; }
        public AppUserInfo Creator { get; set; }
        public List<string> Services { get; set; }
        public int? Minutes { get; set; }
    }
}
