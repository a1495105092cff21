/*
 * Pairs a userid with idList; both are plain strings.
 */
namespace Eldadex.Model
{
    public class inter
    {
        public string userid { get; set; }
        public string idList { get; set; }
    }
}
