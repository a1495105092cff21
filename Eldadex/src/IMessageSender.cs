namespace Eldadex
{
    /// <summary>
    /// The platform activity, as the sender of the speech recognizer's results under "STT".
    /// </summary>
    public interface IMessageSender
    {
    }
}
