/*
 * Defines two shapes of a document awaiting signature. UnsignedDocument holds the document, its
 * type and raw attachment bytes, while UnsignedDocumentModel holds flattened display fields with
 * member info and the member's signature.
 */
using Garmelin.Models;

namespace Garmelin.Services;

public class UnsignedDocument : BaseEntity
{
    public Document Document { get; set; }
    public DocType DocType { get; set; }
    public byte[] Attachment { get; set; }
}

public class UnsignedDocumentModel
{
    public string Id { get; set; }

    public MemberInfo Member { get; set; }
    public string TypeName { get; set; }
    public string Name { get; set; }
    public string Status { get; set; }
    public DateTime? DocDate { get; set; }
    public DateTime? ExpireDate { get; set; }
    public DocumentSignature MemberSignature { get; set; }
}
