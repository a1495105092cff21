/*
 * Shows the users whose ids are stored in the current app user's "inter" record, and opens a
 * profile when one is tapped. OnAppearing starts a spinner, then reads the interest record through
 * getInterests. It then looks up each listed id through getUsers, binds the matches to gridView2
 * and finally stops the spinner. Both lookups download a whole Firebase node and filter it on the
 * client.
 */
using FFImageLoading.Forms;
using Firebase.Database;
using Firebase.Database.Query;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Eldadex.Model;
using Plugin.Connectivity;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Eldadex
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class shortlisted : ContentPage
	{
		/// <summary>
		/// Set from the constructor's user; inside getUsers the parameter of the same name hides
		/// this field.
		/// </summary>
		private string id = "";
		public shortlisted (Users user)
		{
			InitializeComponent();
			// Shows an interstitial ad each time the page is constructed, before the user id is
			// stored.
			DependencyService.Get<IAdmobInterstitial>().Show("ca-app-pub-XXXXXXXXXXXXXXXX/XXXXXXXXXX");
			id = user.id;
		}
		/// <summary>
		/// Downloads every "inter" record and keeps those whose userid equals App.id. It filters on
		/// App.id, not on the id field.
		/// </summary>
		public async Task<List<Model.inter>> getInterests()
		{
            return (await new FirebaseClient(App.firebaseUrl).Child("inter")
                 .OnceAsync<Model.inter>()).Select(item => new Model.inter
                 {
                     idList = item.Object.idList,
                     userid = item.Object.userid
                 }).Where(item => item.userid == App.id).ToList();
		}
		protected override async void OnAppearing()
		{
			base.OnAppearing();
            // Marshals the spinner change onto the UI thread.
            Device.BeginInvokeOnMainThread(() =>
            {
                pbar1.IsVisible = true;
                pbar1.IsRunning = true;
            });
            List<Users> newList = new List<Users>();
            try
            {
            var g = await getInterests();
			// With no matching interest record, ItemsSource is left unset, so the grid keeps
			// whatever it showed before.
			if (g.Count() > 0)
			{
				// Only the first matching record is used. For example, "a,,b," splits into "a",
				// "", "b" and "", and the empty entries are skipped below.
				string[] i = g[0].idList.Split(',');
                foreach (string s in i)
                {
                    if (!string.IsNullOrEmpty(s))
                    {
                        // Each id triggers a full download of the Users node, so n ids cost n
                        // downloads.
                        var x = await getUsers(s);
                        // Ids with no matching user are dropped silently; if duplicates match,
                        // only the first is kept.
                        if (x.Count() > 0)
                        {
                            newList.Add(x[0]);
                        }
                    }
                }
                // Assigned only after the loop finishes, so a failure partway through leaves the
                // grid unchanged.
                gridView2.ItemsSource = newList;
            }
            }
            catch (Exception)
            {
                // Any error from either lookup ends up here; the spinner is still hidden
                // afterwards.
                await DisplayAlert("Alert", "Error Occured", "Ok");
            }
            Device.BeginInvokeOnMainThread(() =>
            {
                pbar1.IsVisible = false;
                pbar1.IsRunning = false;
            });
        }
		/// <summary>
		/// Copies each downloaded user field by field into a new Users object and returns those
		/// whose id equals the argument.
		/// </summary>
		public async Task<List<Users>> getUsers(String id)
		{
            return (await new FirebaseClient(App.firebaseUrl).Child("Users")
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
                     }).Where(item => item.id == id).ToList();
		}

		async void Handle_ItemSelected(object sender, SelectedItemChangedEventArgs e)
		{
            // SelectedItem becomes null when the selection is cleared, so no page is pushed then.
            if (e.SelectedItem != null)
			{
				Users p = e.SelectedItem as Users;
				await Navigation.PushModalAsync(new profileDetails(p));
			}
		}
	}
}
