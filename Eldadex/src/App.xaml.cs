/*
 * Chooses the app's first page based on a locally stored file, looked up via the platform file
 * service. When the file exists, the text after its first '[' becomes the static id. The
 * constructor then blocks on a database fetch of the matching user, and shows either the user's
 * profile shell or an error page. The static fields hold the current user's details for other
 * code, and PostLog sends text entries to the database's "Logger" node.
 */
using System;
using Firebase.Database;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Eldadex.Model;
using System.Threading.Tasks;
using Xamarin.Forms;
using Plugin.Connectivity;

namespace Eldadex
{
    public partial class App : Application
    {
        /// <summary>
        /// Static, so one value is shared app-wide; getUsers filters on it and reads it at call
        /// time, so it must be set before that call.
        /// </summary>
        public static string id = "";
        public static string emailID = "";
        public static string name = "";
        public static string profileUrl = "";
        /// <summary>
        /// Read once when the type initializes; a set environment variable overrides the default.
        /// </summary>
        public static string firebaseUrl = Environment.GetEnvironmentVariable("FIREBASE_URL") ?? "https://app-database.example/";
        public static string smsUrl = Environment.GetEnvironmentVariable("SMS_URL") ?? "https://api.textlocal.in/send/";
        Users us;
        public App()
        {
            InitializeComponent();
            if (DependencyService.Get<IFileService>().checkExists())
            {
                // The second segment after splitting on '[', e.g. "x[42" gives "42"; with no '['
                // the index throws.
                id = DependencyService.Get<IFileService>().ReadFiles().Split('[')[1];
                // Wait() holds the constructor until the lookup ends, so us is settled before the
                // page choice below.
                Task.Run(async () =>
                {
                    try
                    {
                        var user = await getUsers();
                        // With several matching records, only the first is used.
                        if (user.Count() > 0)
                        {
                            us = user[0];
                            emailID = us.mailid;
                        }
                        else
                            us = null;
                    }
                    catch (Exception)
                    {
                        // Any failure, whether network, parsing or lookup, ends with us as null,
                        // which leads to the error page.
                        us = null;
                    }
                }).Wait();
                if (us == null)
                {
                    MainPage = new errorMessage();
                }
                else
                {
                    // The master holds the menu, and the detail is a navigation stack rooted at
                    // the found user's profile.
                    Application.Current.MainPage = new MasterDetailPage
                    {
                        Master = new userMasterPage() { Title = "Home" },
                        Detail = new NavigationPage(new profiles(us))
                    };
                }
            }
            else
            {
                MainPage = new MainPage();
            }
        }
        /// <summary>
        /// Being async void, callers can't await it or see failures. The log text joins both
        /// arguments with two spaces, e.g. ("en","x") gives "en  x".
        /// </summary>
        public static async void PostLog(string lan,string arra)
        {
            try
            {
            var firebase = new FirebaseClient(App.firebaseUrl)
            .Child("Logger");
            Logger update = new Logger() { LogText = lan+"  "+arra };
            var json = JsonConvert.SerializeObject(update);
            await firebase.PostAsync(json);
            }
            catch (Exception)
            {
                // A log that can't be posted is dropped.
            }
        }

        /// <summary>
        /// Downloads every record under "Users" once and copies each field into a new Users. It
        /// then keeps only records whose id equals the static id, so the filtering happens on the
        /// client.
        /// </summary>
        public async Task<List<Users>> getUsers()
        {
            var firebase = new FirebaseClient(App.firebaseUrl)
            .Child("Users");
            return (await firebase.OnceAsync<Users>()).Select(item => new Users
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
                aboutMypartner = item.Object.aboutMypartner,
                aboutmyself = item.Object.aboutmyself,
                bornOrReverted = item.Object.bornOrReverted,
                mathFollowed = item.Object.mathFollowed,
                createdby = item.Object.createdby,
                language = item.Object.language,
                relegiousInterest = item.Object.relegiousInterest
            }).Where(i => i.id == id).ToList();
        }

        protected override void OnStart()
        {
          
        }

        protected override void OnSleep()
        {
        }

        protected override void OnResume()
        {
           
        }
    }
}
