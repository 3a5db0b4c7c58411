using System.ComponentModel.DataAnnotations;
using Garmelin.Models.ViewModels;

namespace Garmelin.Models;

/// <summary>A message between users (staff or provider users), optionally about a member, an authorization or a document.</summary>
public class Message : BaseEntity
{
    public MessageUser Sender { get; set; }
    [Required]
    public MessageUser Recipient { get; set; }
    public string Subject { get; set; }
    public string Text { get; set; }
    public MemberInfo Member { get; set; }
    public ServiceAuthorizationInfo ServiceAuthorization { get; set; }
    public DocumentInfo Document { get; set; }
    /// <summary>The first message of the thread a reply or forward belongs to.</summary>
    public MessageInfo InitialMessage { get; set; }
    public bool Read { get; set; }
    public bool Archived { get; set; }
}
