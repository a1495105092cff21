/*
 * Shows one user's profile on a page. The constructor keeps the id of the passed `accpeted`
 * object. Each time the page appears, OnAppearing calls getUsers, which downloads every record
 * under the "Users" node of the Firebase database at App.firebaseUrl and keeps those whose id
 * matches. The first match then fills an image and eight labels. A failed download shows an alert,
 * and an empty result leaves the labels as they were; optional fields that are null or empty are
 * shown as "Not Given".
 */
using Firebase.Database;
using Firebase.Database.Query;
using Eldadex.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Eldadex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Details : ContentPage
    {
        /// <summary>
        /// Holds the id copied from the constructor argument; OnAppearing passes it to getUsers as
        /// the value each record's id field is compared with.
        /// </summary>
        string id = "";
        /// <summary>
        /// The argument must not be null, since its id is read at once; only that id is kept, not
        /// the object itself.
        /// </summary>
        public Details(accpeted us)
        {
            InitializeComponent();
            id = us.id;

        }
        /// <summary>
        /// Runs on every appearance of the page, so the profile is fetched again each time the user
        /// returns to it.
        /// </summary>
        protected async override void OnAppearing()
        {
            base.OnAppearing();

            List<Users> users;
            // Any exception from the download or the projection is caught here; the method then
            // returns after the alert, so no image or label is changed.
            try
            {
                users = await getUsers(id);
            }
            catch (Exception)
            {
                await DisplayAlert("Alert", "Error Occured", "Ok");
                return;
            }
            // If several records share the id, only the first in the returned list is shown; with
            // no match the page keeps its XAML content.
            if(users.Count()>0)
            {
                // A profileUrl containing "prf" anywhere selects a bundled picture by gender, and
                // any other value is used directly as the image source. Only the exact text "Male"
                // picks the first picture; "male", "Female" or an empty gender all get the second.
                if (users[0].profileUrl.Contains("prf"))
                {
                    if (users[0].gender == "Male")
                    {
                        img1.Source = "mprf.png";
                    }
                    else
                    {
                        img1.Source = "fprf";
                    }
                }
                else
                {
                    img1.Source = users[0].profileUrl;
                }


                // The name is shown as stored, with no "Not Given" fallback.
                txt1.Text = users[0].fullname;
                // Each of these fifteen strings is set below to the record's value, or to "Not
                // Given" when that value is null or empty, so the labels never show a blank for
                // these fields.
                string hg = "";
                string wg = "";
                string ph = "";
                string job = "";
                string salary = "";
                string ms = "";
                string qual = "";
                string mail = "";
                string ps = "";
                string lang = "";
                string pc = "";
                string myself = "";
                string ourpref = "";
                string mfh = "";
                string ri = "";

                if (string.IsNullOrEmpty(users[0].height))
                {
                    hg = "Not Given";
                }
                else
                {
                    hg = users[0].height;
                }
                if (string.IsNullOrEmpty(users[0].weight))
                {
                    wg = "Not Given";
                }
                else
                {
                    wg = users[0].weight;
                }
                if (string.IsNullOrEmpty(users[0].contact2))
                {
                    ph = "Not Given";
                }
                else
                {
                    ph = users[0].contact2;
                }
                if (string.IsNullOrEmpty(users[0].job))
                {
                    job = "Not Given";
                }
                else
                {
                    job = users[0].job;
                }
                if (string.IsNullOrEmpty(users[0].salary))
                {
                    salary = "Not Given";
                }
                else
                {
                    salary = users[0].salary;
                }
                if (string.IsNullOrEmpty(users[0].maritalStatus))
                {
                    ms = "Not Given";
                }
                else
                {
                    ms = users[0].maritalStatus;
                }

                if (string.IsNullOrEmpty(users[0].qualification))
                {
                    qual = "Not Given";
                }
                else
                {
                    qual = users[0].qualification;
                }
                if (string.IsNullOrEmpty(users[0].mailid))
                {
                    mail = "Not Given";
                }
                else
                {
                    mail = users[0].mailid;
                }
                if (string.IsNullOrEmpty(users[0].physicalStatus))
                {
                    ps = "Not Given";
                }
                else
                {
                    ps = users[0].physicalStatus;
                }
                if (string.IsNullOrEmpty(users[0].language))
                {
                    lang = "Not Given";
                }
                else
                {
                    lang = users[0].language;
                }
                if (string.IsNullOrEmpty(users[0].createdby))
                {
                    pc = "Not Given";
                }
                else
                {
                    pc = users[0].createdby;
                }
                if (string.IsNullOrEmpty(users[0].aboutmyself))
                {
                    myself = "Not Given";
                }
                else
                {
                    myself = users[0].aboutmyself;
                }
                if (string.IsNullOrEmpty(users[0].aboutMypartner))
                {
                    ourpref = "Not Given";
                }
                else
                {
                    ourpref = users[0].aboutMypartner;
                }
                if (string.IsNullOrEmpty(users[0].mathFollowed))
                {
                    mfh = "Not Given";
                }
                else
                {
                    mfh = users[0].mathFollowed;
                }
                if (string.IsNullOrEmpty(users[0].relegiousInterest))
                {
                    ri = "Not Given";
                }
                else
                {
                    ri = users[0].relegiousInterest;
                }
                // Age, contact1 and future2 have no fallback; a null one is concatenated as
                // nothing. For example age "25", empty height and weight "60" give "25
                // Years,Height: Not Given Weight: 60".
                txt2.Text = users[0].age + " Years,Height: " + hg + " Weight: " + wg;
                txt3.Text = users[0].contact1 +" ,Alternate contact: "+ ph;
                // The value of future2 is displayed under the community label.
                txt4.Text = "community:"+users[0].future2 + " ,Religious Interest: " + ri + " ,Math'hab Followed: " + mfh;
                txt5.Text = "Job: " + job + " ,Salary: " + salary;
                txt6.Text = "Marital Status: " + ms + " ,Qualification: " + qual + " ,Language: " + lang;
                txt7.Text = mail + " ,Profile Created By: "+pc;
                txt8.Text = ps + " ,About myself: " + myself + " ,Our Preferences: " + ourpref;
            }
        }
        /// <summary>
        /// Fetches the whole "Users" node in one request and filters on the device, so the download
        /// grows with the total number of users rather than the number of matches. The match is
        /// exact, case-sensitive string equality, and a null id matches records whose id is null.
        /// </summary>
        public async Task<List<Users>> getUsers(string id)
        {
            // A new client is created on each call from the shared App.firebaseUrl.
            var firebase = new FirebaseClient(App.firebaseUrl);
            var fbase = await firebase
              .Child("Users").OnceAsync<Users>();
           // Copies each downloaded object's fields into a new Users instance, discarding the
           // Firebase key of each child. The id filter is applied afterwards, so every record is
           // copied before the non-matching ones are dropped.
           return fbase.Select(item => new Users
            {
                job = item.Object.job,
                age = item.Object.age,
                contact1 = item.Object.contact1,
                contact2 = item.Object.contact2,
                city = item.Object.city,
                country = item.Object.country,
                dateOfCreation = item.Object.dateOfCreation,
                dob = item.Object.dob,
                fullname = item.Object.fullname,
                id = item.Object.id,
                 gender = item.Object.gender,
                 height = item.Object.height,
                 mailid = item.Object.mailid,
                 maritalStatus = item.Object.maritalStatus,
                 future1 = item.Object.future1,
                future2 = item.Object.future2,
                isActivated = item.Object.isActivated,
                physicalStatus = item.Object.physicalStatus,
                qualification = item.Object.qualification,
                salary = item.Object.salary,
                state = item.Object.state,
                pincode = item.Object.pincode,
                weight = item.Object.weight,
                password = item.Object.password,
                profileUrl = item.Object.profileUrl,
                language = item.Object.language,
                createdby = item.Object.createdby,
                aboutmyself = item.Object.aboutmyself,
                aboutMypartner = item.Object.aboutMypartner,
                mathFollowed = item.Object.mathFollowed,
                relegiousInterest = item.Object.relegiousInterest

            }).Where(item => item.id == id).ToList();
        }
    }
}
