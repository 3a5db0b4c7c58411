namespace Garmelin.Models.ViewModels
{
    /// <summary>
    /// A search row for one message. CreatedDate already holds local time, so a caller that
    /// converts it again would shift it twice.
    /// </summary>
    public class MessageSearchModel
    {
        /// <summary>
        /// The datastore id of this message.
        /// </summary>
        public string Id { get; set; }
        public MessageUser Sender { get; set; }
        public MessageUser Recipient { get; set; }
        public string Subject { get; set; }
        public MemberInfo Member { get; set; }
        public ServiceAuthorizationInfo ServiceAuthorization { get; set; }
        public bool Read { get; set; }
        /// <summary>
        /// These dates are local time as the client needs to present it.
        /// </summary>
        public DateTime CreatedDate { get; set; }
    }
}
