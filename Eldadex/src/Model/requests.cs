/*
 * Holds a userid with idList, accpetedList and rejectedList, all as strings.
 */
namespace Eldadex.Model
{
    public class requests
    {
        public string userid { get; set; }
        public string idList { get; set; }
        public string accpetedList { get; set; }
        public string rejectedList { get; set; }
    }
}
