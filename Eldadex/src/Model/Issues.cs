/*
 * Holds a reported issue: the reporter's name, phone, email and text.
 */
namespace Eldadex.Model
{
    public class Issues
    {
        public string name { get; set; }
        public string phone { get; set; }
        public string email { get; set; }
        public string issueText { get; set; }

    }
}
