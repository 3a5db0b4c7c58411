/*
 * Describes one kind of document as a BaseEntity: its name, allowed status strings with a default,
 * active and expiry settings, provider sharing, category, member and user signing options, and
 * attestation text.
 */
using System;
using System.Collections.Generic;

namespace Garmelin.Models
{
    public class DocType : BaseEntity
    {
        public string Name { get; set; }
        public List<string> Statuses { get; set; }
        public string DefaultStatus { get; set; }
        public bool Active { get; set; }
        /// <summary>
        /// Null means no expiry period is set.
        /// </summary>
        public int? ExpiresAfterMonths { get; set; }
        public bool ShareWithProviders { get; set; }
        public DocTypeCategory Category { get; set; }
        public bool MemberSignable { get; set; }
        public bool UserSignable { get; set; }
        public DateTime? MemberSignableAsOf { get; set; }
        public DateTime? UserSignableAsOf { get; set; }
        public string UserSignerLabel { get; set; }
        public string GeneratedDocumentKey { get; set; }
        public string AttestationText { get; set; }
    }
}
