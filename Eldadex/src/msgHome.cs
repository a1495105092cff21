/*
 * Holds eight settable public string properties and no logic, so any checking or conversion of
 * their values happens outside this class.
 */
using Firebase.Database;
using Firebase.Database.Query;
using Newtonsoft.Json;
using Plugin.Connectivity;
using Plugin.FilePicker.Abstractions;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Eldadex
{
    public class msgHome
    {
        public string senderName { get; set; }
        public string profileUrl { get; set; }
        public string senderNumber { get; set; }
        /// <summary>
        /// Stored as text, as points is, so setting it does no parsing or range check.
        /// </summary>
        public string date { get; set; }
        public string points { get; set; }
        public string category { get; set; }
        public string country { get; set; }
        public string chk { get; set; }
    }
}
