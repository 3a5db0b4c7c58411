namespace Garmelin.Models.ViewModels;

/// <summary>A reference to a message (the first of a thread).</summary>
public class MessageInfo
{
    public MessageInfo() { }
    public MessageInfo(Message message) => Id = message.Id;

    public string Id { get; set; }
}
