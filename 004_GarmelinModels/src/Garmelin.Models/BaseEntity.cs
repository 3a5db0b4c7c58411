/*
 * Common base for stored records. It supplies an id, a short form of that id, and who created and
 * last updated the record and when. An extension turns these audit fields into readable text.
 */
using Garmelin.Common.Extensions;
using System;
using System.ComponentModel.DataAnnotations;

namespace Garmelin.Models
{
    public class BaseEntity
    {
        /// <summary>
        /// AutoGenerateField = false keeps these bookkeeping fields out of automatically generated
        /// UI.
        /// </summary>
        [Display(AutoGenerateField = false)]
        public string Id { get; set; }
        [Display(AutoGenerateField = false)]
        public string CreatedByUserName { get; set; }
        [Display(AutoGenerateField = false)]
        public string UpdatedByUserName { get; set; }
        [Display(AutoGenerateField = false)]
        public DateTime CreatedDate { get; set; }
        [Display(AutoGenerateField = false)]
        public DateTime? UpdatedDate { get; set; }
        [Display(AutoGenerateField = false)]
        public string IdShort => Id.ToShortId();
    }

    public static class BaseEntityExtensions
    {
        /// <summary>
        /// Builds "Created &lt;date&gt; by &lt;user&gt;." and, only when UpdatedDate is set, adds a
        /// second line after a CRLF. The "by" part is left out when the user name is empty.
        /// </summary>
        public static string GetCreatedUpdatedText(this BaseEntity entity)
        {
            var createdBy = String.IsNullOrEmpty(entity.CreatedByUserName) ? string.Empty : " by " + entity.CreatedByUserName;
            var result = "Created " + entity.CreatedDate.ToShortDateString() + createdBy + ".";

            if (entity.UpdatedDate != null)
            {
                var updatedBy = String.IsNullOrEmpty(entity.UpdatedByUserName) ? string.Empty : " by " + entity.UpdatedByUserName;
                result += "\r\nLast Update " + entity.UpdatedDate.ToShortDateString() + updatedBy;
            }

            return result;
        }
    }
}
