/*
 * Bundles one member with that member's assessments, medication list and unsigned documents, so
 * that all of them can be passed around as a single object.
 */
using Garmelin.Models;

namespace Garmelin.Services;

public class MemberDownload
{
    public Member Member { get; set; }
    public List<Assessment> Assessments { get; set; }
    public MedicationList MedicationList { get; set; }
    public List<UnsignedDocument> UnsignedDocuments { get; set; }
}
