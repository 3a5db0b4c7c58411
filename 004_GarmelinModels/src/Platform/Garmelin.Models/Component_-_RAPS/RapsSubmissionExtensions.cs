/*
 * Extension that picks the latest batch submission by transfer date.
 */
using System.Collections.ObjectModel;
using System.Linq;

namespace Garmelin.Models
{
    public static class RapsSubmissionExtensions
	{
		public static BatchSubmissionInfo MostRecent(this Collection<BatchSubmissionInfo> submissions)
		{
            // Returns null for a null or empty collection. A null TransferDate sorts lowest, so
            // such entries are picked only when none has a date.
            return submissions?.OrderByDescending(h => h.TransferDate).FirstOrDefault();
		}
	}
}
