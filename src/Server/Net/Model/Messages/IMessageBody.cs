namespace Model.Messages
{
    /// <summary>The typed part of a chat message after its header, made by the reader the client passes to the message factory.</summary>
    public interface IMessageBody
    {
    }
}
