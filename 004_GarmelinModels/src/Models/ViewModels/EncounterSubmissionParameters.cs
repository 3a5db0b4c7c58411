/*
 * Filter, paging and ordering parameters for encounter submission and batch listings. Both paged
 * classes count pages from one, derive Skip from CurrentPage and Take, and render their values as
 * a query string.
 */
using System;
using System.ComponentModel.DataAnnotations;
using Garmelin.Models.Parameters;

namespace Garmelin.Models.ViewModels
{
    public class EncounterSubmissionParametersBase
    {
        [Display(Name = "Status")]
        public Edi837SubmissionStatus? Status { get; set; }
        public string SearchString { get; set; }
        [Display(Name = "Start Date")]
        public DateTime? StartDate { get; set; }
        [Display(Name = "End Date")]
        public DateTime? EndDate { get; set; }
        public string ErrorCode { get; set; }
        [Display(Name = "Void Only")]
        public bool VoidOnly { get; set; }
    }
    public class EncounterSubmissionParameters : EncounterSubmissionParametersBase, IPagedQueryParameters, IOrderedQueryParameters
    {
        public string BatchId { get; set; }
        public string OrderBy { get; set; }
        public int Take { get; set; } = 5;
        public int CurrentPage { get; set; } = 1;
        /// <summary>
        /// Pages start at 1. With the default Take of 5, page 1 skips 0 and page 3 skips 10.
        /// </summary>
        public int Skip => (CurrentPage - 1) * Take;

        public override string ToString()
        {
            // Values are not URL-encoded, nullables render empty when null, and dates use the
            // current culture's default format.
            return
                $"Take={Take}&CurrentPage={CurrentPage}&OrderBy={OrderBy}&Status={Status}&SearchString={SearchString}&StartDate={StartDate}&EndDate={EndDate}&VoidOnly={VoidOnly}&ErrorCode={ErrorCode}";
        }

        /// <summary>
        /// Clears the filters from the base class but keeps ErrorCode, BatchId, paging and
        /// ordering.
        /// </summary>
        public void Reset()
        {
            Status = null;
            SearchString = null;
            StartDate = null;
            EndDate = null;
            VoidOnly = false;
        }
    }
    
    public class EncounterSubmissionBatchParameters : IPagedQueryParameters, IOrderedQueryParameters
    {
        public string OrderBy { get; set; }
        public int Take { get; set; } = 5;
        public int CurrentPage { get; set; } = 1;
        /// <summary>
        /// Uses the same one-based paging as the submission parameters, so page 2 with Take 5 skips
        /// 5.
        /// </summary>
        public int Skip => (CurrentPage - 1) * Take;
        
        public DateTime? StartDate { get; set; }
        public DateTime? EndDate { get; set; }

        public override string ToString()
        {
            return
                $"Take={Take}&CurrentPage={CurrentPage}&OrderBy={OrderBy}&StartDate={StartDate}&EndDate={EndDate}";
        }
    }
}
