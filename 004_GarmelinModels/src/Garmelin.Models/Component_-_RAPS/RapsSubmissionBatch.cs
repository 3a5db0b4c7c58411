/*
 * Batch entity that records when a batch was transferred and when its return file was loaded.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Garmelin.Models
{
    public class RapsSubmissionBatch : BaseEntity
    {
        public DateTime? TransferDate { get; set; }
        public DateTime? ReturnFileLoadedDate { get; set; }
    }
}
