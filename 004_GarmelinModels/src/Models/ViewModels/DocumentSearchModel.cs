using System;

namespace Garmelin.Models.ViewModels
{
    /// <summary>
    /// Every date may be null, so a document can lack a date, an expiry or either signature.
    /// </summary>
    public class DocumentSearchModel
    {
        public string Id { get; set; }
        public string Type { get; set; }
        public string TypeName { get; set; }
        public string Name { get; set; }
        public string Status { get; set; }
        public DateTime? DocDate { get; set; }
        public DateTime? ExpireDate { get; set; }
        public bool SharedWithProviders { get; set; }
        public DateTime? MemberSignedDate { get; set; }
        public DateTime? UserSignedDate { get; set; }

        public string ProviderName { get; set; }
    }
}
