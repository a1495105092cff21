/*
 * Loads the signed-in user's record from the Firebase Realtime Database each time the page
 * appears, shows the profile picture and name, and keeps the record and its biodata link in
 * fields. The button handlers then open modal pages, and most of them pass that stored record
 * along. Handlers that need the record return early while no load has succeeded, so the page stays
 * usable before data arrives or after a failed fetch.
 */
using Firebase.Database;
using Firebase.Database.Query;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Eldadex
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class homePage : ContentPage
	{
        /// <summary>
        /// Set only by OnAppearing from the first matching record. It stays null until a load
        /// succeeds, which is why several handlers check it before navigating.
        /// </summary>
        Model.Users user;
        /// <summary>
        /// Holds the record's future1 value, which view_clicked treats as a biodata link. Starting
        /// empty means the "not uploaded" alert shows if the button is pressed before any load.
        /// </summary>
        string biodata = "";
		public homePage ()
		{
			InitializeComponent();
		}
        /// <summary>
        /// Runs on every appearance, including when a modal page closes, so the record is fetched
        /// again each time. The spinner is hidden on all three exits: error, no match and success.
        /// </summary>
        protected async override void OnAppearing()
        {
            base.OnAppearing();
            pbar1.IsRunning = true;
            pbar1.IsVisible = true;
            List<Model.Users> res;
            try
            {
                // Any exception from the fetch is caught below. A generic alert is shown and any
                // values from an earlier load are left as they were.
                res = await getUsers();
            }
            catch (Exception)
            {
                pbar1.IsRunning = false;
                pbar1.IsVisible = false;
                await DisplayAlert("Alert", "Error Occured", "Ok");
                return;
            }
            // No record has an id equal to App.id, so the page keeps what it showed before and
            // user may remain null.
            if (res.Count() == 0)
            {
                pbar1.IsRunning = false;
                pbar1.IsVisible = false;
                return;
            }
            // If several records share the id, only the first one returned is used.
            user= res[0];
            biodata = res[0].future1;
            // Stored on App so other pages can read the name without fetching it again.
            App.name = res[0].fullname;
            img1.Source = res[0].profileUrl;
            txt1.Text = res[0].fullname;
            pbar1.IsRunning = false;
            pbar1.IsVisible = false;
        }

        

        /// <summary>
        /// Downloads every child under "Users" in a single OnceAsync call and copies each object
        /// field by field into a new Users instance. It then filters on the client by id == App.id,
        /// so the list is usually empty or holds one entry.
        /// </summary>
        public async Task<List<Model.Users>> getUsers()
        {
            return (await new FirebaseClient(App.firebaseUrl).Child("Users").OnceAsync<Model.Users>()).Select(item => new Model.Users
            {

                job = item.Object.job,                
                age=item.Object.age,                
                contact1=item.Object.contact1,                
                contact2=item.Object.contact2,
                city=item.Object.city,
                country=item.Object.country,
                dateOfCreation=item.Object.dateOfCreation,
                dob=item.Object.dob,
                fullname=item.Object.fullname,
                id=item.Object.id,
                gender=item.Object.gender,
                height=item.Object.height,
                mailid=item.Object.mailid,
                maritalStatus=item.Object.maritalStatus,
                future1=item.Object.future1,             
                future2=item.Object.future2,
                isActivated=item.Object.isActivated,
                physicalStatus=item.Object.physicalStatus,
                qualification=item.Object.qualification,
                salary=item.Object.salary,
                state=item.Object.state,
                pincode=item.Object.pincode,                
                weight=item.Object.weight,
                password=item.Object.password,
                profileUrl=item.Object.profileUrl,
                aboutMypartner=item.Object.aboutMypartner,
                aboutmyself=item.Object.aboutmyself,
                bornOrReverted=item.Object.bornOrReverted,
                mathFollowed=item.Object.mathFollowed,
                createdby=item.Object.createdby,
                language=item.Object.language,
                relegiousInterest=item.Object.relegiousInterest


            }).Where(i => i.id == App.id).ToList();
        }

        private async void pri_clicked(object sender, EventArgs e)
        {
            await Navigation.PushModalAsync(new privacy());
        }
        async void con_clicked(System.Object sender, System.EventArgs e)
        {
            if (user == null)
                return;
            await Navigation.PushModalAsync(new contact(user.fullname,user.contact1,user.mailid));
        }

        async void pro_clicked(System.Object sender, System.EventArgs e)
        {
            if (user == null)
                return;
            await Navigation.PushModalAsync(new settings(user));
        }

        async void view_clicked(System.Object sender, System.EventArgs e)
        {
            if (string.IsNullOrEmpty(biodata))
            {
                await DisplayAlert("Alert", "User has not uploaded biodata", "Ok");
            }
            else if (biodata.Contains(".png")||biodata.Contains(".jpg")||biodata.Contains("jpeg"))
            {
                await Navigation.PushModalAsync(new view(biodata));
            }
            else
            {
                Device.OpenUri(new System.Uri(biodata));
            }
        }

        async void up_clicked(System.Object sender, System.EventArgs e)
        {
            await Navigation.PushModalAsync(new upload());
        }

        async void inc_clicked(System.Object sender, System.EventArgs e)
        {
            await Navigation.PushModalAsync(new incRequests());
        }

        async void int_clicked(System.Object sender, System.EventArgs e)
        {
            await Navigation.PushModalAsync(new interested(user));
        }

        async void sh_Clicked(System.Object sender, System.EventArgs e)
        {
            if (user == null)
                return;
            await Navigation.PushModalAsync(new shortlisted(user));
        }

        async void match_Clicked(System.Object sender, System.EventArgs e)
        {
            if (user == null)
                return;
            await Navigation.PushModalAsync(new profiles(user));
        }

        async void ImageButton_Clicked(System.Object sender, System.EventArgs e)
        {
            // The alert is awaited between the two service calls, so the message stays on screen
            // until it is dismissed and only then does exitApp run.
            DependencyService.Get<Eldadex.IFileService>().deleteFile();
            await DisplayAlert("Alert", "You have been logged out", "Ok");
            DependencyService.Get<Eldadex.IFileService>().exitApp();
        }

        async void kia_clicked(System.Object sender, System.EventArgs e)
        {
            await Navigation.PushModalAsync(new kiam());
        }

        async void manual_Clicked(System.Object sender, System.EventArgs e)
        {  
           await Navigation.PushModalAsync(new man());
        }

        async void maker_clicked(System.Object sender, System.EventArgs e)
        {
            await Navigation.PushModalAsync(new maker());
        }

        void share_clicked(System.Object sender, System.EventArgs e)
        {
            // Hands a fixed title and message to the platform's IShare implementation. The third
            // argument is passed as an empty string.
            Xamarin.Forms.DependencyService.Get<IShare> ().Show ("Eldadex", "Hi,looking for perfect partner for your life,Here is one awesome app which makes your life very easy with advance search,speech search,nice interface,Biodata maker etc.like awesome features.So download now https://play.google.com/store/apps/details?id=com.example.app and find the best", "");
        }
    }
}
