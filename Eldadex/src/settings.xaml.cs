/*
 * Shows and edits the signed-in user's profile in the Firebase Realtime Database "Users" list. The
 * constructor fills the form from a Users object. Btn1_Clicked finds the stored record whose id
 * equals App.id and overwrites it with the form values. Btn2_Clicked deletes that record, then has
 * the platform file service delete a file and exit the app. Picking an image uploads it to
 * Firebase Storage and keeps its download URL in imgurl, which is only saved once the user presses
 * the update button.
 */
using Firebase.Database;
using Firebase.Database.Query;
using Firebase.Storage;
using Eldadex.Model;
using Plugin.FilePicker;
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace Eldadex
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class settings : ContentPage
	{
		/// <summary>
		/// Image path or URL that the next save writes as profileUrl; set by the constructor and
		/// replaced by StoreImages after an upload.
		/// </summary>
		string imgurl = "";
		/// <summary>
		/// Fills each control from the user, using an empty string or picker index 0 when a field
		/// is null or empty. Note that SelectedItem only takes effect if the value matches one of
		/// the picker's items.
		/// </summary>
		public settings(Users user)
		{
			InitializeComponent();
			DependencyService.Get<IAdmobInterstitial>().Show("YOUR_ADMOB_INTERSTITIAL_UNIT_ID");
			if (string.IsNullOrEmpty(user.fullname))
			{
				ent1.Text = "";
			}
			else
			{
				ent1.Text = user.fullname;
			}
			if (string.IsNullOrEmpty(user.contact1))
			{
				ent2.Text = "";
			}
			else
			{
				ent2.Text = user.contact1;
			}
			if (string.IsNullOrEmpty(user.contact2))
			{
				ent3.Text = "";
			}
			else
			{
				ent3.Text = user.contact2;
			}
			if (string.IsNullOrEmpty(user.mailid))
			{
				ent4.Text = "";
			}
			else
			{
				ent4.Text = user.mailid;
			}
			if (string.IsNullOrEmpty(user.city))
			{
				ent5.Text = "";
			}
			else
			{
				ent5.Text = user.city;
			}
			if (string.IsNullOrEmpty(user.state))
			{
				ent6.Text = "";
			}
			else
			{
				ent6.Text = user.state;
			}
			if (string.IsNullOrEmpty(user.pincode))
			{
				ent7.Text = "";
			}
			else
			{
				ent7.Text = user.pincode;
			}
			if (string.IsNullOrEmpty(user.gender))
			{
				picker.SelectedIndex = 0;
			}
			else
			{
				picker.SelectedItem = user.gender;
			}
			if (string.IsNullOrEmpty(user.job))
			{
				ent8.Text = "";
			}
			else
			{
				ent8.Text = user.job;
			}
			if (string.IsNullOrEmpty(user.qualification))
			{
				ent81.Text = "";
			}
			else
			{
				ent81.Text = user.qualification;
			}
			if (string.IsNullOrEmpty(user.salary))
			{
				ent9.Text = "";
			}
			else
			{
				ent9.Text = user.salary;
			}
			if (string.IsNullOrEmpty(user.future2))
			{
				picker3.SelectedIndex = 0;
			}
			else
			{
				picker3.SelectedItem = user.future2;
			}
			dt1.Date = user.dob;
			if (string.IsNullOrEmpty(user.age))
			{
				ent10.Text = "";
			}
			else
			{
				ent10.Text = user.age;
			}
			if (string.IsNullOrEmpty(user.physicalStatus))
			{
				picker1.SelectedIndex = 0;
			}
			else
			{
				picker1.SelectedItem = user.physicalStatus;
			}
			if (string.IsNullOrEmpty(user.height))
			{
				ent11.Text = "";
			}
			else
			{
				ent11.Text = user.height;
			}
			if (string.IsNullOrEmpty(user.weight))
			{
				ent12.Text = "";
			}
			else
			{
				ent12.Text = user.weight;
			}
			// Any URL containing "prf" is treated as one of the bundled default images, such as
			// "mprf.png". The default image is then picked again from gender, so a user whose
			// gender is not exactly "Male" gets "fprf.png".
			if (string.IsNullOrEmpty(user.profileUrl) || user.profileUrl.Contains("prf"))
			{
				if (user.gender == "Male")
				{
					img1.Source = "mprf.png";
					imgurl = "mprf.png";
				}
				else
				{
					img1.Source = "fprf.png";
					imgurl = "fprf.png";
				}
			}
			else
			{
				img1.Source = user.profileUrl;
				imgurl = user.profileUrl;
			}
			if (string.IsNullOrEmpty(user.language))
			{
				languageEnt.Text = "";
			}
			else
			{
				languageEnt.Text = user.language;
			}
			if (string.IsNullOrEmpty(user.createdby))
			{
				picker6.SelectedIndex = 0;
			}
			else
			{
				picker6.SelectedItem = user.createdby;
			}
			if (string.IsNullOrEmpty(user.aboutmyself))
			{
				myEnt.Text = "";
			}
			else
			{
				myEnt.Text = user.aboutmyself;
			}
			if (string.IsNullOrEmpty(user.aboutMypartner))
			{
				partnerEnt.Text = "";
			}
			else
			{
				partnerEnt.Text = user.aboutMypartner;
			}
			if (string.IsNullOrEmpty(user.mathFollowed))
			{
				mathEnt.Text = "";
			}
			else
			{
				mathEnt.Text = user.mathFollowed;
			}
			if (string.IsNullOrEmpty(user.bornOrReverted))
			{
				bonEnt.Text = "";
			}
			else
			{
				bonEnt.Text = user.bornOrReverted;
			}
			if (string.IsNullOrEmpty(user.relegiousInterest))
			{
				picker7.SelectedIndex = 0;
			}
			else
			{
				picker7.SelectedItem = user.relegiousInterest;
			}
			if (string.IsNullOrEmpty(user.country))
			{
				contEnt.Text = "";
			}
			else
			{
				contEnt.Text = user.country;
			}
		}


		/// <summary>
		/// Saves the form over the stored record with a single PutAsync of a complete Users object,
		/// so any field not set here is not written.
		/// </summary>
		private async void Btn1_Clicked(object sender, EventArgs e)
		{
			pbar1.IsRunning = true;
			pbar1.IsVisible = true;
			// Mandatory fields are checked here: name, first contact, mail, city, pincode and age.
			// Contact2, state and the picker fields are not checked.
			if (string.IsNullOrEmpty(ent1.Text) || string.IsNullOrEmpty(ent2.Text) || string.IsNullOrEmpty(ent4.Text) || string.IsNullOrEmpty(ent5.Text)
				|| string.IsNullOrEmpty(ent7.Text) || string.IsNullOrEmpty(ent1.Text) || string.IsNullOrEmpty(ent1.Text) || string.IsNullOrEmpty(ent10.Text))
			{

				await DisplayAlert("Alert", "Please enter all mandatory fields", "Ok");
				pbar1.IsRunning = false;
				pbar1.IsVisible = false;
				return;
			}

			else
			{
				string profileUrl = "";
				// Keeps the default-image rule in step with the constructor. When no uploaded
				// image is in use, the default is chosen from the gender picker: index 0 gives
				// "mprf.png" and any other index gives "fprf.png".
				if (imgurl.Contains("prf"))
				{
					if (picker.SelectedIndex == 0)
					{
						profileUrl = "mprf.png";
					}
					else
					{
						profileUrl = "fprf.png";
					}
				}
				else
				{
					profileUrl = imgurl;
				}
				try
				{
				FirebaseClient firebase = new FirebaseClient(App.firebaseUrl);
				// Downloads the whole "Users" list and filters it on the client to find the
				// record's key. If no record matches, fire is null and the next statement throws,
				// which ends in the "Error Occured" alert.
				var fire = (await firebase
				  .Child("Users")
				  .OnceAsync<Eldadex.Model.Users>()).Where(item => item.Object.id == App.id).FirstOrDefault();
				// future1, dob, password, dateOfCreation, maritalStatus and id are copied from the
				// stored record and not from the form. isActivated is always set to "true".
				await firebase
				.Child("Users")
				.Child(fire.Key).PutAsync(new Eldadex.Model.Users()
				{
					fullname = ent1.Text,
					contact1 = ent2.Text,
					contact2 = ent3.Text,
					mailid = ent4.Text,
					city = ent5.Text,
					state = ent6.Text,
					pincode = ent7.Text,
					gender = picker.SelectedItem.ToString(),
					job = ent8.Text,
					qualification = ent81.Text,
					salary = ent9.Text,
					future1 = fire.Object.future1,
					future2 = picker3.SelectedItem.ToString(),
					dob = fire.Object.dob,
					age = ent10.Text,
					physicalStatus = picker1.SelectedItem.ToString(),
					height = ent11.Text,
					weight = ent12.Text,
					country = contEnt.Text,
					password = fire.Object.password,
					dateOfCreation = fire.Object.dateOfCreation,
					maritalStatus = fire.Object.maritalStatus,
					id = fire.Object.id,
					isActivated = "true",
					profileUrl = profileUrl,
					aboutMypartner = partnerEnt.Text,
					aboutmyself = myEnt.Text,
					mathFollowed = mathEnt.Text,
					bornOrReverted = bonEnt.Text,
					createdby = picker6.SelectedItem.ToString(),
					language = languageEnt.Text,
					relegiousInterest = picker7.SelectedItem.ToString()
				});
				}
				catch (Exception)
				{
					pbar1.IsRunning = false;
					pbar1.IsVisible = false;
					await DisplayAlert("Alert", "Error Occured", "Ok");
					return;
				}


			}
			pbar1.IsRunning = false;
			pbar1.IsVisible = false;
			await DisplayAlert("Success", "Congrats your profile have been successfully updated", "Ok");
		}

		/// <summary>
		/// The progress indicator is only hidden after exitApp returns. If deleting fails, the
		/// method stops before any local file is removed.
		/// </summary>
		private async void Btn2_Clicked(object sender, EventArgs e)
		{

			Device.BeginInvokeOnMainThread(() =>
			{
				pbar1.IsVisible = true;
				pbar1.IsRunning = true;
			});
			try
			{
				await DeletePerson(App.id);
			}
			catch (Exception)
			{
				Device.BeginInvokeOnMainThread(() =>
				{
					pbar1.IsVisible = false;
					pbar1.IsRunning = false;
				});
				await DisplayAlert("Alert", "Error Occured", "Ok");
				return;
			}
			await DisplayAlert("Done", "Deleted", "Ok");
			DependencyService.Get<IFileService>().deleteFile();
			DependencyService.Get<IFileService>().exitApp();
			Device.BeginInvokeOnMainThread(() =>
			{
				pbar1.IsVisible = false;
				pbar1.IsRunning = false;
			});
		}

		/// <summary>
		/// Removes the first "Users" entry whose id equals the argument. The lookup works the same
		/// way as in Btn1_Clicked, so an unmatched id causes a null dereference, which surfaces to
		/// the caller as an exception.
		/// </summary>
		public async Task DeletePerson(string id)
		{
			FirebaseClient firebase = new FirebaseClient(App.firebaseUrl);
			var fire = (await firebase
				.Child("Users")
				.OnceAsync<Users>()).Where(item => item.Object.id == id).FirstOrDefault();
			await firebase.Child("Users").Child(fire.Key).DeleteAsync();

		}

		/// <summary>
		/// Upload flow: pick a file, send its stream to StoreImages, then show a preview. If the
		/// picker returns null, the user only sees the spinner toggle.
		/// </summary>
		async void OnTapGestureRecognizerTapped2(object sender, EventArgs e)
		{
			Device.BeginInvokeOnMainThread(() =>
			{
				pbar11.IsVisible = true;
				pbar11.IsRunning = true;
			});
			var file = await CrossFilePicker.Current.PickFile();
			if (file != null)
			{
				try
				{
					// The upload stream is disposed when the using block ends. The preview below
					// therefore asks the picked file for a new stream each time the image loads.
					using (var stream = file.GetStream())
						await StoreImages(stream);
					img1.Source = ImageSource.FromStream(() => { return file.GetStream(); });
					await DisplayAlert("done", "Uploaded the image,Click update to update profile pic", "Ok");
				}
				catch (Exception)
				{
					await DisplayAlert("Alert", "Error Occured", "Ok");
				}
			}
			Device.BeginInvokeOnMainThread(() =>
			{
				pbar11.IsVisible = false;
				pbar11.IsRunning = false;
			});


		}



		/// <summary>
		/// Returns the download URL and also stores it in imgurl, which is how Btn1_Clicked finds
		/// it. If anything fails, the spinner is hidden and the exception is rethrown to the
		/// caller.
		/// </summary>
		public async Task<string> StoreImages(Stream imageStream)
		{

			try
			{
				byte[] nameBytes = new byte[16];
				using (var rng = RandomNumberGenerator.Create())
				{
					rng.GetBytes(nameBytes);
				}

				// Builds the object name from 16 random bytes written as 32 lowercase hex
				// characters. For example, bytes 0A-FF become "0aff…", which keeps the chance of
				// two uploads colliding very small.
				string name = BitConverter.ToString(nameBytes).Replace("-", "").ToLowerInvariant();
				await new FirebaseStorage("profiles-app.example")
			.Child(name + ".jpg")
			.PutAsync(imageStream);

				// The URL is requested only after PutAsync has finished, so the object already
				// exists when it is looked up.
				imgurl = await new FirebaseStorage("profiles-app.example")
				  .Child(name + ".jpg").GetDownloadUrlAsync();

			}
			catch (Exception)
			{
				Device.BeginInvokeOnMainThread(() =>
				{
					pbar11.IsVisible = false;
					pbar11.IsRunning = false;
				});
				throw;
			}
			return imgurl;
		}



	}
}
