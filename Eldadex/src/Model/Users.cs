/*
 * Holds one member's profile. Most fields are strings, while dob and dateOfCreation are DateTime.
 * Equality and hashing rest only on id, so two records with the same id count as one member in
 * sets, dictionaries and Distinct, whatever their other fields.
 */
using System;

namespace Eldadex.Model
{
    public class Users
    {
        public string id { get; set; }
        public string fullname { get; set; }
        public string profileUrl { get; set; }
        public string pincode { get; set; }
        public string city { get; set; }
        public string state { get; set; }
        public string country { get; set; }
        public string gender { get; set; }
        public string age { get; set; }
        /// <summary>
        /// DateTime is a value type, so dob is DateTime.MinValue when never set rather than null.
        /// </summary>
        public DateTime dob { get; set; }
        public DateTime dateOfCreation { get; set; }
        public string mailid { get; set; }
        public string contact1 { get; set; }
        public string contact2 { get; set; }
        public string job { get; set; }
        public string maritalStatus { get; set; }
        public string qualification { get; set; }
        public string height { get; set; }
        public string weight { get; set; }
        public string salary { get; set; }
        public string physicalStatus { get; set; }
        public string isActivated { get; set; }
        public string password { get; set; }
        public string future1 { get; set; }
        public string future2 { get; set; }
        public string language { get; set; }
        public string createdby { get; set; }
        public string aboutmyself { get; set; }
        public string aboutMypartner { get; set; }
        public string mathFollowed { get; set; }
        public string relegiousInterest { get; set; }
        public string bornOrReverted { get; set; }

        /// <summary>
        /// One member is one id, so a list of matches holds each member once.
        /// </summary>
        public override bool Equals(object obj)
        {
            // The pattern match rejects null and non-Users objects, and two records whose ids are
            // both null compare equal.
            return obj is Users other && other.id == id;
        }

        public override int GetHashCode()
        {
            // A null id hashes to 0, which agrees with Equals treating two null ids as equal.
            return id == null ? 0 : id.GetHashCode();
        }

    }
}
