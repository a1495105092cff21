/*
 * Shows the people the current user (App.id) has sent requests to, each marked Accepted or
 * Waiting. When the page appears it loads the user's request record from Firebase, splits its
 * comma-separated accepted and waiting id lists, and looks up each id in the Users node. The
 * results are bound to gridView2. Selecting a row opens Details, tapping a label opens
 * profileView, and both show an alert instead when the person is still waiting. The int1 button
 * opens incRequests.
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
    public partial class interested : ContentPage
    {


        public interested(Users user)
        {

            // Must run before pbar1 and gridView2 are touched in OnAppearing, since it creates
            // those XAML elements.
            InitializeComponent();
        }
        /// <summary>
        /// Downloads every record under "requests" and filters by userid == App.id on the client.
        /// The list may hold zero or several matches, and OnAppearing uses only the first.
        /// </summary>
        public async System.Threading.Tasks.Task<List<requests>> getRequests()
        {
            var firebase = new FirebaseClient(App.firebaseUrl);

            return (await firebase
                  .Child("requests")
                  .OnceAsync<requests>()).Select(item => new requests
                  {
                      idList = item.Object.idList,
                      userid = item.Object.userid,
                      accpetedList = item.Object.accpetedList,
                      rejectedList = item.Object.rejectedList

                  }).Where(item => item.userid == App.id)
                      .ToList();
        }
        /// <summary>
        /// The spinner is shown before the fetch and hidden at the end, whether the loading
        /// succeeded or failed. Accepted people are added before waiting ones, so they come first
        /// in the grid.
        /// </summary>
        protected async override void OnAppearing()
        {
            base.OnAppearing();
            Device.BeginInvokeOnMainThread(() =>
            {
                this.pbar1.IsVisible = true;
                this.pbar1.IsRunning = true;
            });
            var newList = new List<accpeted>();
            try
            {
            var g = await getRequests();
            if(g.Count()>0)
            {
                // A null accpetedList or idList makes Split throw, which is caught below. For
                // example, "a,b," splits into "a", "b" and an empty piece, and the empty piece is
                // skipped by the check inside the loop.
                var acceptedIds = g[0].accpetedList.Split(',');
                var waitingIds = g[0].idList.Split(',');
                foreach (var item in acceptedIds)
                {
                    // Skips empty pieces and the user's own id, so the user never appears in their
                    // own list.
                    if (!string.IsNullOrEmpty(item)&& item!=App.id)
                    {
                        // Each call downloads the whole Users node, so five ids mean five full
                        // downloads.
                        var s = await getUsers(item);
                        if (s.Count() > 0)
                        {
                            newList.Add(new accpeted()
                            {
                                fullname = s[0].fullname,
                                city = s[0].city,
                                status = "Accepted",
                                age = s[0].age,
                                id = s[0].id,
                                profileUrl=s[0].profileUrl
                            });
                        }
                    }
                }
                foreach (var item in waitingIds)
                {
                    if (!string.IsNullOrEmpty(item) && item != App.id)
                    {
                        var s = await getUsers(item);
                        if (s.Count() > 0)
                        {
                            newList.Add(new accpeted()
                            {
                                fullname = s[0].fullname,
                                city = s[0].city,
                                status ="Waiting",
                                age = s[0].age,
                                id = s[0].id,
                                profileUrl=s[0].profileUrl

                            });
                        }
                    }
                }
                // Reached only when a request record exists. Otherwise the grid keeps whatever
                // source it had before.
                this.gridView2.ItemsSource = newList;

            }
            }
            catch (Exception)
            {
                // Any failure while fetching, splitting or building the list lands here. Because
                // ItemsSource is set only after both loops, a partly built list is never shown.
                await DisplayAlert("Alert", "Error Occured", "Ok");
            }

            Device.BeginInvokeOnMainThread(() =>
            {
                this.pbar1.IsVisible = false;
                this.pbar1.IsRunning = false;
            });

        }
        /// <summary>
        /// Fetches all users, copies each field into a new Users object and keeps those whose id
        /// equals the argument. The result is normally zero or one entry, and callers read only the
        /// first.
        /// </summary>
        public async System.Threading.Tasks.Task<List<Users>> getUsers(string id)
        {
            var firebase = new FirebaseClient(App.firebaseUrl);

            return (await firebase
                  .Child("Users")
                  .OnceAsync<Users>()).Select(item => new Users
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

                  }).Where(item => item.id == id)
                      .ToList();
        }

        private async void int1_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushModalAsync(new incRequests());
        }

        private async void Handle_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // SelectedItem is null when the selection is cleared, so the cast yields null and the
            // handler returns.
            var item = e.SelectedItem as accpeted;
            if (item == null)
                return;
            // Compares against the literal status strings set in OnAppearing, so changing either
            // side breaks this check.
            if(item.status=="Accepted")
            await Navigation.PushModalAsync(new Details(item));
            else
                await DisplayAlert("Alert",item.fullname+" has not accpeted your request yet", "Ok");
        }
        private async void OnTapGestureRecognizerTapped2(object sender, EventArgs e)
        {
            // The tapped label's BindingContext is the row's accpeted item that OnAppearing put in
            // gridView2.
            var item = (sender as Label).BindingContext as accpeted;
            if (item.status == "Accepted")
                await Navigation.PushModalAsync(new profileView(item));
            else
                await DisplayAlert("Alert", item.fullname + " has not accpeted your request yet", "Ok");
        }
    }
}
