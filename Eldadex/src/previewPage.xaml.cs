/*
 * Shows a read-only preview of the profile whose id equals App.id, with a picture taken from the
 * string given to the constructor. Each time the page appears, OnAppearing calls getUsers, which
 * reads every record under the Firebase "Users" node and keeps the matches. It then works through
 * the profile fields of the first match. A non-empty field has its text put into the matching txt
 * label, and an empty one collapses its pair of grid rows. The picture is assigned last, so the
 * early returns leave it unset.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Firebase.Database;
using Firebase.Database.Query;
using Eldadex.Model;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Eldadex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class previewPage : ContentPage
    {
        /// <summary>
        /// Holds the picture source passed to the constructor until OnAppearing finishes filling
        /// the fields.
        /// </summary>
        string design = "";
        public previewPage(string design)
        {
            // Creates the XAML-named controls (grd, txt, img1) that OnAppearing writes to, so it
            // has to run before those controls are touched.
            InitializeComponent();
            this.design = design;
        }
        /// <summary>
        /// Downloads the whole "Users" node once and filters on the client. The list is empty when
        /// no record has id App.id and holds more than one entry if several do.
        /// </summary>
        public async System.Threading.Tasks.Task<List<Users>> getUsers()
        {
            // Each property is copied field by field into a new Users instance, so a property not
            // listed here keeps its default value in the result.
            return (await new FirebaseClient(App.firebaseUrl)
                .Child("Users").OnceAsync<Users>()).Select(item => new Users
                {
                    isActivated = item.Object.isActivated,
                    createdby = item.Object.createdby,
                    physicalStatus = item.Object.physicalStatus,
                    aboutmyself = item.Object.aboutmyself,
                    aboutMypartner = item.Object.aboutMypartner,
                    age = item.Object.age,
                    height = item.Object.height,
                    password = item.Object.password,
                    dateOfCreation = item.Object.dateOfCreation,
                    bornOrReverted = item.Object.bornOrReverted,
                    mailid = item.Object.mailid,
                    id = item.Object.id,
                    contact1 = item.Object.contact1,
                    contact2 = item.Object.contact2,
                    weight = item.Object.weight,
                    city = item.Object.city,
                    country = item.Object.country,
                    dob = item.Object.dob,
                    state = item.Object.state,
                    pincode = item.Object.pincode,
                    relegiousInterest = item.Object.relegiousInterest,
                    fullname = item.Object.fullname,
                    future1 = item.Object.future1,
                    future2 = item.Object.future2,
                    gender = item.Object.gender,
                    job = item.Object.job,
                    maritalStatus = item.Object.maritalStatus,
                    qualification = item.Object.qualification,
                    salary = item.Object.salary,
                    profileUrl = item.Object.profileUrl,
                    language = item.Object.language,
                    mathFollowed = item.Object.mathFollowed

                }).Where(item => item.id == App.id).ToList();
        }
        /// <summary>
        /// Because this is async void, the page is shown while the fetch is still awaited, and the
        /// labels fill in only afterwards.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            List<Users> users;
            try
            {
                // Any failure in the fetch, such as a network or deserialization error, lands in
                // the catch below. The XAML layout then stays as declared and the picture is not
                // set.
                users = await getUsers();
            }
            catch (Exception)
            {
                await DisplayAlert("Alert", "Error Occured", "Ok");
                return;
            }
            // With no matching record the method stops here, leaving every row as declared and
            // img1 without a source.
            if (users.Count() == 0)
                return;
            // Each field follows the same rule: null or empty collapses both grids of its pair,
            // otherwise the text goes to its label. The pairs from fullname to mailid only get
            // HeightRequest 0, while those from job onward are also set IsVisible = false.
            if(string.IsNullOrEmpty(users[0].fullname))
            {
                grd1.HeightRequest = 0;
                grd11.HeightRequest = 0;
            }
            else
            {
                txt1.Text = users[0].fullname;
            }
            if (string.IsNullOrEmpty(users[0].city))
            {
                grd2.HeightRequest = 0;
                grd22.HeightRequest = 0;
            }
            else
            {
                txt2.Text = users[0].city;
            }
            if (string.IsNullOrEmpty(users[0].state))
            {
                grd3.HeightRequest = 0;
                grd33.HeightRequest = 0;
            }
            else
            {
                txt3.Text = users[0].state;
            }
            if (string.IsNullOrEmpty(users[0].pincode))
            {
                grd4.HeightRequest = 0;
                grd44.HeightRequest = 0;
            }
            else
            {
                txt4.Text = users[0].pincode;

            }
            if (string.IsNullOrEmpty(users[0].gender))
            {
                grd5.HeightRequest = 0;
                grd55.HeightRequest = 0;
            }
            else
            {
                txt5.Text = users[0].gender;
            }
            if (string.IsNullOrEmpty(users[0].mailid))
            {
                grd6.HeightRequest = 0;
                grd66.HeightRequest = 0;
            }
            else
            {
                txt6.Text = users[0].mailid;
            }
            if (string.IsNullOrEmpty(users[0].job))
            {
                grd7.HeightRequest = 0;
                grd77.HeightRequest = 0;
                grd7.IsVisible = false;
                grd77.IsVisible = false;
            }
            else
            {
                txt7.Text = users[0].job;
            }
            if (string.IsNullOrEmpty(users[0].qualification))
            {
                grd8.HeightRequest = 0;
                grd88.HeightRequest = 0;
                grd8.IsVisible = false;
                grd88.IsVisible = false;
            }
            else
            {
                txt8.Text = users[0].qualification;
            }
            // The test is made on the string form of dob, so its row collapses only when that text
            // is empty; otherwise txt9 shows the same ToString text.
            if (string.IsNullOrEmpty(users[0].dob.ToString()))
            {
                grd9.HeightRequest = 0;
                grd99.HeightRequest = 0;
                grd9.IsVisible = false;
                grd99.IsVisible = false;
            }
            else
            {
                txt9.Text = users[0].dob.ToString();
            }
            if (string.IsNullOrEmpty(users[0].height))
            {
                grd10.HeightRequest = 0;
                grd100.HeightRequest = 0;
                grd10.IsVisible = false;
                grd100.IsVisible = false;
            }
            else
            {
                txt10.Text = users[0].height;
            }
            if (string.IsNullOrEmpty(users[0].weight))
            {
                // The weight pair is named grd11t/grd110 because grd11 already belongs to the
                // fullname pair (grd1/grd11). The numbered labels and grids do not line up one to
                // one past grd10.
                grd11t.HeightRequest = 0;
                grd110.HeightRequest = 0;
                grd110.IsVisible = false;
                grd11t.IsVisible = false;
            }
            else
            {
                txt11.Text = users[0].weight;
            }
            // Row 12 shows future2. The future1 value copied in getUsers is not shown on this
            // page.
            if (string.IsNullOrEmpty(users[0].future2))
            {
                grd12t.HeightRequest = 0;
                grd120.HeightRequest = 0;
                grd12t.IsVisible = false;
                grd120.IsVisible = false;
            }
            else
            {
                txt12.Text = users[0].future2;
            }
            if (string.IsNullOrEmpty(users[0].language))
            {
                grd13t.HeightRequest = 0;
                grd130.HeightRequest = 0;
                grd13t.IsVisible = false;
                grd130.IsVisible = false;
            }
            else
            {
                txt13.Text = users[0].language;
            }
            if (string.IsNullOrEmpty(users[0].relegiousInterest))
            {
                grd14t.HeightRequest = 0;
                grd140.HeightRequest = 0;
                grd14t.IsVisible = false;
                grd140.IsVisible = false;
            }
            else
            {
                txt14.Text = users[0].relegiousInterest;
            }
            if (string.IsNullOrEmpty(users[0].mathFollowed))
            {
                grd15t.HeightRequest = 0;
                grd150.HeightRequest = 0;
                grd15t.IsVisible = false;
                grd150.IsVisible = false;
            }
            else
            {
                txt15.Text = users[0].mathFollowed;
            }
            if (string.IsNullOrEmpty(users[0].aboutmyself))
            {
                grd16t.HeightRequest = 0;
                grd160.HeightRequest = 0;
                grd16t.IsVisible = false;
                grd160.IsVisible = false;
            }
            else
            {
                txt16.Text = users[0].aboutmyself;
            }
            // The plain string is turned into an ImageSource by Xamarin.Forms' implicit
            // conversion, which loads it as a URI when it is an absolute URI and as a file
            // otherwise.
            img1.Source = design;
        }
    }
}
