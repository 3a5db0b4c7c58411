/*
 * Carries the filters, ordering and page settings for an assessment search. Skip is computed from
 * CurrentPage and Take instead of being stored. Clear resets most of the filters, and ToString
 * turns every setting into an ampersand-joined query string.
 */
using System;
using Garmelin.Models.Parameters;

namespace Garmelin.Models.ViewModels
{
    public class AssessmentParameters : IPagedQueryParameters, IOrderedQueryParameters
    {
        public string SearchString { get; set; }
        public DateTime? StartDate { get; set; }
        public DateTime? EndDate { get; set; }
        public string FormName { get; set; }
        public string MemberId { get; set; }
        public SubmissionStatus? SubmissionStatus { get; set; }
        public string CreatedBy { get; set; }
        public string OrderBy { get; set; }
        public int Take { get; set; }
        /// <summary>
        /// Pages are 1-based. The default of 1 keeps Skip at zero.
        /// </summary>
        public int CurrentPage { get; set; } = 1;
        /// <summary>
        /// For example, CurrentPage 3 with Take 20 gives Skip 40. With Take 0, Skip stays at 0.
        /// </summary>
        public int Skip => (CurrentPage - 1) * Take;
        public bool UnSigned { get; set; }

        /// <summary>
        /// Leaves FormName, SubmissionStatus and CreatedBy as they are.
        /// </summary>
        public void Clear()
        {
            SearchString = null;
            StartDate = null;
            EndDate = null;
            OrderBy = null;
            MemberId = null;
            Take = 0;
            CurrentPage = 1;
            UnSigned = false;
        }
        /// <summary>
        /// Dates render through ToShortDateString in the current culture's format, and a null date
        /// gives an empty value.
        /// </summary>
        public override string ToString() =>
            $"Take={Take}&" +
            $"Skip={Skip}&" +
            $"CurrentPage={CurrentPage}&"+
            $"OrderBy={OrderBy}&" +
            $"MemberId={MemberId}&" +
            $"SearchString={SearchString}&" +
            $"StartDate={(StartDate.HasValue ? StartDate.Value.ToShortDateString() : null)}&" +
            $"EndDate={(EndDate.HasValue ? EndDate.Value.ToShortDateString() : null)}&" +
            $"FormName={FormName}&"+
            $"SubmissionStatus={SubmissionStatus}&"+
            $"CreatedBy={CreatedBy}&" +
            $"UnSigned={UnSigned}";
    }
}
