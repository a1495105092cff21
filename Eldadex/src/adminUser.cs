/*
 * Holds one admin account's id, password and name, plus three extra strings, as plain settable
 * properties without any checks.
 */
using Firebase.Database;
using Firebase.Database.Query;
using Xamarin.Forms;
using Eldadex.Model;

namespace Eldadex
{
    public class adminUser
    {
        public string adminId { set; get; }
        public string password { set; get; }
        public string name { set; get; }
        public string future1 { set; get; }
        public string future2 { set; get; }
        public string future3 { set; get; }

    }
}
