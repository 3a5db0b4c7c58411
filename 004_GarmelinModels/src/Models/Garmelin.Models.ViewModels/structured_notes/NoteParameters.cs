/*
 * Filters, paging and sort order for a note search, including export type and signed, draft and
 * voided flags. Skip gives the row offset from CurrentPage and Take, and ToString writes every
 * filter back as a query string.
 */
using Garmelin.Common.Extensions;
using Garmelin.Models.Parameters;

namespace Garmelin.Models.ViewModels
{
    public class NoteParameters : IPagedQueryParameters, IOrderedQueryParameters
    {
        public int CurrentPage { get; set; } = 1;
        public string SearchString { get; set; }
        public string MemberId { get; set; }
        public DateTime? StartDate { get; set; }
        public DateTime? EndDate { get; set; }
        public string Type { get; set; }
        public NoteExportType? ExportType { get; set; }
        public bool IncludeVoided { get; set; }
        public bool DraftOnly { get; set; }
        public bool ExcludeExported { get; set; }
        public bool SignedOnly {  get; set; }
        /// <summary>
        /// A single string rather than a list.
        /// </summary>
        public string NoteIds { get; set; }
        public string CreatorId { get; set; }

        public string OrderBy { get; set; }
        public int Take { get; set; }
        /// <summary>
        /// E.g. CurrentPage 5 with Take 10 skips 40 notes.
        /// </summary>
        public int Skip { get { return (CurrentPage - 1) * Take; } }

        public override string ToString()
        {
            // Dates are written through ToShortDateString, so they follow the current culture's
            // short date format and drop the time; a null date writes an empty value.
            return $"Take={Take}&CurrentPage={CurrentPage}&OrderBy={OrderBy}&ExportType={ExportType}" +
                $"&ExcludeExported={ExcludeExported}&SignedOnly={SignedOnly}&MemberId={MemberId}&StartDate={StartDate?.ToShortDateString()}" +
                $"&EndDate={EndDate?.ToShortDateString()}&SearchString={SearchString}&Type={Type}&IncludeVoided={IncludeVoided}" +
                $"&DraftOnly={DraftOnly}&NoteIds={NoteIds}&CreatorId={CreatorId}";
        }
    }
}
