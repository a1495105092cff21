/*
 * Holds one message with sender and receiver details as plain strings. Every field, including
 * date, points and isAvailable, is text, so any parsing or comparison is left to the code that
 * reads it.
 */
namespace Eldadex.Model
{
    public class EldadexMessages
    {
        public string message { get; set; }

        public string senderNumber { get; set; }
        public string senderName { get; set; }
        public string senderUrl { get; set; }
        public string receiverNumber { get; set; }
        public string receiverName { get; set; }
        public string date { get; set; }
        public string country { get; set; }
        public string points { get; set; }
        public string isAvailable { get; set; }
        public string category { get; set; }
        public string ch { get; set; }
    }
}
