/*
 * Holds one record's id, name, age, city, status and profile link, all as strings.
 */
using Newtonsoft.Json;

namespace Eldadex
{
    public class accpeted
    {
        public string id { get; set; }
        public string fullname { get; set; }
        public string age { get; set; }
        public string city { get; set; }
        public string status { get; set; }
        public string profileUrl { get; set; }
    }

}
