/*
 * When the page appears, it reads every record under the "Users" node of the Firebase database at
 * App.firebaseUrl, keeps those whose id equals App.id, and shows the first match's name and
 * picture. It then binds the page to a MasterViewModel built from that match. An exception during
 * the fetch shows an alert and leaves the page unchanged, as does a fetch with no match.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Firebase.Database;
using Eldadex.Model;
using System.Threading.Tasks;
using Firebase.Database.Query;

namespace Eldadex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class userMasterPage : ContentPage
    {
        public userMasterPage ()
		{
			InitializeComponent();
		}
		/// <summary>
		/// Copies each fetched record field by field into a new Users object. The filter by App.id
		/// runs in memory after the whole node has been read, so the list can hold zero, one or
		/// several matches.
		/// </summary>
		public async Task<List<Eldadex.Model.Users>> getUsers()
		{
			var firebase = new FirebaseClient(App.firebaseUrl);
			return (await firebase
					 .Child("Users")
					 .OnceAsync<Model.Users>()).Select(item => new Eldadex.Model.Users
					 {
						 job = item.Object.job,
						 age = item.Object.age,
						 contact1 = item.Object.contact1,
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
						 relegiousInterest = item.Object.relegiousInterest,
						 contact2=item.Object.contact2
					 })
					 .Where(i => i.id == App.id)
					 .ToList();
		}
		protected async override void OnAppearing()
        {
            base.OnAppearing();
			List<Model.Users> users;
			try
			{
				users = await getUsers();
			}
			catch (Exception)
			{
				await DisplayAlert("Alert", "Error Occured", "Ok");
				return;
			}
			// With no match, the text, image and binding context keep whatever they held before.
			if (users.Count() == 0)
				return;
			txt1.Text = users[0].fullname;
			// A missing URL, or one containing "prf", falls back to a bundled placeholder chosen
			// by gender. Any gender other than exactly "Male", including null, gets the female
			// image.
			if (string.IsNullOrEmpty(users[0].profileUrl) || users[0].profileUrl.Contains("prf"))
			{
				if(users[0].gender== "Male")
                {
					img1.Source = "mprf.png";
				}
                else
                {
					img1.Source = "fprf.png";
				}
			
			}
			else
			{
				img1.Source = users[0].profileUrl;

			}
			// Only the first match is used, even when several records share the id.
			this.BindingContext = new MasterViewModel(users[0]);
		}
	}
}
