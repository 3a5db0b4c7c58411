/*
 * Models one stored document linked to a type, a member and providers, with optional member and
 * user signatures. DocumentSignature compares by value, so two signatures can be tested for
 * equality or used as hash keys.
 */
using System;
using System.ComponentModel.DataAnnotations;
using Garmelin.Models.DataAnnotations;

namespace Garmelin.Models
{
    public class Document : BaseEntity
    {
        /// <summary>
        /// Validation metadata only: when data annotation validation runs, it fails a null, empty
        /// or whitespace-only Name; nothing in this class enforces it.
        /// </summary>
        [Required(ErrorMessage = "Document Name is required")]
        public string Name { get; set; }
        public DocTypeInfo Type { get; set; }
        public MemberInfo Member { get; set; }
        public BillingProviderInfo BillingProvider { get; set; }
        public ProviderInfo Provider { get; set; }
        public string Status { get; set; }
        public DateTime? DocDate { get; set; }
        public DateTime? ExpireDate { get; set; }
        public string Note { get; set; }
        public bool SharedWithProviders { get; set; }
        public DocumentSignature MemberSignature { get; set; }
        public DocumentSignature UserSignature { get; set; }
    }

    public class DocumentSignature
    {
        [Required]
        public string Name { get; set; }
        [RequireNonDefault]
        public DateTime Date { get; set; }
        [Required]
        public string Relationship { get; set; }
        public DocumentSignatureType Type { get; set; }
        public bool Pending { get; set; }
        
        /// <summary>
        /// Compares Name, Date, Relationship and Type but leaves out Pending, so a pending
        /// signature and a completed one with the same four values count as equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            return obj is DocumentSignature signature &&
                   Name == signature.Name &&
                   Date == signature.Date &&
                   Relationship == signature.Relationship &&
                   Type == signature.Type;
        }

        /// <summary>
        /// Hashes the same four fields as Equals, so equal signatures always get equal hashes.
        /// </summary>
        public override int GetHashCode()
        {
            return HashCode.Combine(Name, Date, Relationship, Type);
        }
    }
}
