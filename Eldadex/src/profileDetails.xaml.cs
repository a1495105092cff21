/*
 * Shows one user's profile and lets the signed-in user (App.id) add or remove that profile's id in
 * two Firebase nodes, "inter" and "requests". The constructor copies the Users record into labels,
 * using "Not Given" for most empty text fields, and keeps the viewed user's id, name and phone in
 * fields for later use. OnAppearing reads the signed-in user's record from each node and switches
 * the int1 or int2 icon when the viewed id is already listed. The click handlers use the current
 * icon to decide whether to add or remove the id, then write the comma-terminated list back. The
 * "requests" handler also posts an SMS notice to App.smsUrl.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using System.Web;
using Firebase.Database.Query;
using Firebase.Database;
using System.Collections.Specialized;
using Eldadex.Model;
using Newtonsoft.Json;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Eldadex
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class profileDetails : ContentPage
	{
		/// <summary>
		/// These hold the viewed profile's identity. The handlers write id into the idList strings,
		/// and name and phoneNumber are used to address and word the SMS in int2_Clicked.
		/// </summary>
		string id = "";
		string name = "";
		string phoneNumber = "";
		public profileDetails (Users us)
		{
			InitializeComponent ();
			name = us.fullname;
			phoneNumber = us.contact1;
			id = us.id;
			// A profileUrl containing "prf" marks a profile with no uploaded picture, so a bundled
			// image is chosen by gender. Any other value is used directly as the image source.
			if(us.profileUrl.Contains("prf"))
			{
					if(us.gender=="Male")
					img1.Source="mprf.png";
					else
					img1.Source="fprf";
			}
			else
			img1.Source=us.profileUrl;
			txt1.Text=us.fullname;
			string height="";
			string weight="";
			string mothertongue="";
			string accountcreatedby="";
			string aboutmyself="";
			string aboutmypartner="";
			string mathhab="";
			string aboutreligion="";
			string job="";
			string salary="";
			string maritalstatus="";
			string qualification="";
			// Height and weight fall back to an empty string, so their labels show just "Height:"
			// or "Weight:". Most other text fields fall back to "Not Given".
			if(string.IsNullOrEmpty(us.height))
			height="";
			else
			height=us.height;
			if(string.IsNullOrEmpty(us.weight))
			weight="";
			else
			weight=us.weight;
			if(string.IsNullOrEmpty(us.language))
			mothertongue="Not Given";
			else
			mothertongue=us.language;
			if(!string.IsNullOrEmpty(us.createdby))
			accountcreatedby=us.createdby;
			if(string.IsNullOrEmpty(us.aboutmyself))
			aboutmyself="Not Given";
			else
            aboutmyself=us.aboutmyself;
			if(string.IsNullOrEmpty(us.aboutMypartner))
			aboutmypartner="Not Given";
			else
            aboutmypartner=us.aboutMypartner;
			if(string.IsNullOrEmpty(us.mathFollowed))
			mathhab="Not Given";
			else
            mathhab=us.mathFollowed;
			if(string.IsNullOrEmpty(us.relegiousInterest))
			aboutreligion="Not Given";
			else
            aboutreligion=us.relegiousInterest;
			if(string.IsNullOrEmpty(us.job))
			job="Not Given";
			else
            job=us.job;
			if(string.IsNullOrEmpty(us.salary))
			salary="Not Given";
			else
            salary=us.salary;
			if(string.IsNullOrEmpty(us.maritalStatus))
			maritalstatus="Not Given";
			else
            maritalstatus=us.maritalStatus;	
			if(string.IsNullOrEmpty(us.qualification))
			qualification="Not Given";
			else
            qualification=us.qualification;	
			// The age appears in both txt2 and txtYear with the same " Years" suffix.
			txt2.Text=us.age+" Years";
			txtLocation.Text=us.city;
			txt66.Text=aboutmyself;
			txtYear.Text=us.age+" Years";
			txtHeight.Text="Height:"+height;
			LblWeight.Text="Weight:"+weight;
			LblMaterialStatus.Text=maritalstatus;
			LblMotherTongue.Text=mothertongue;
			LblPlace.Text=us.city;
			LblState.Text=us.state;
			LblAboutRelegious.Text=aboutreligion;
			LblRelegion.Text="Muslim";
			// This joins two values into one label. For example, future2 "X" with no math'hab
			// gives "community:X, Math'hab Followed: Not Given".
			LblCaste.Text="community:"+us.future2+", Math'hab Followed: "+mathhab;
			LblJob.Text="Job: "+job+" ,Salary: "+salary;
			LblQualification.Text="Qualification: "+qualification;
			Lblpref.Text=aboutmypartner;
			
		}
		/// <summary>
		/// This downloads every entry under "inter", projects each into a new inter, and keeps only
		/// those whose userid equals App.id. Callers read only the first match, so one record per
		/// user is assumed.
		/// </summary>
		public async Task<List<inter>> getInterests()
        { 
             var firebase = new FirebaseClient(App.firebaseUrl);
			 return (await firebase
            .Child("inter")
            .OnceAsync<inter>()).Select(item => new inter
            {
                idList = item.Object.idList,
                userid=item.Object.userid
               
            }).Where(item=>item.userid==App.id).ToList();
        }
		/// <summary>
		/// This works the same way for "requests", but the projection copies only idList and
		/// userid. The accepted and rejected lists are not carried into the result.
		/// </summary>
		public async Task<List<requests>> getRequests()
        { 
             var firebase = new FirebaseClient(App.firebaseUrl);
			 return (await firebase
            .Child("requests")
            .OnceAsync<requests>()).Select(item => new requests
            {
                idList = item.Object.idList,
                userid=item.Object.userid
               
            }).Where(item=>item.userid==App.id).ToList();
        }
		  /// <summary>
		  /// This runs each time the page is shown. It only switches icons to the filled state
		  /// (sh2.png, bh2.png) and never sets them back. Any failure in either read ends in one
		  /// generic alert.
		  /// </summary>
		  protected async override void OnAppearing()
        {
            base.OnAppearing();
            try
            {
			var result=await getInterests();
			if(result.Count>0)
			{
				// idList stores ids each followed by a comma, e.g. "a,b,". Adding a leading comma
				// gives ",a,b,", so searching for ",b," matches whole ids only. A search for id
				// "b" therefore does not match "ab,".
				if((","+result[0].idList).Contains(","+id+","))
				{
                    int1.Source="sh2.png";
					
				}
			}
		    var result1=await getRequests();
			if(result1.Count>0)
			{
				if((","+result1[0].idList).Contains(","+id+","))
				{
                    int2.Source="bh2.png";
					
				}
			}
            }
            catch (Exception)
            {
                await DisplayAlert("Alert", "Error Occured", "Ok");
            }
        }
		/// <summary>
		/// The spinner is shown first, and the button's current source is captured so the icon can
		/// be restored if the database round-trip fails.
		/// </summary>
		private async void int1_Clicked (object sender, EventArgs e)
        {
                Device.BeginInvokeOnMainThread(() =>
                {
                    pbar1.IsVisible = true;
                    pbar1.IsRunning = true;
                });

                var btn=sender as ImageButton;
                var imgsourc=(FileImageSource)btn.Source;
                try
                {
				var firebase = new FirebaseClient(App.firebaseUrl); 
				var entry= (await firebase
                .Child("inter")
                .OnceAsync<inter>()).Where(a => a.Object.userid == App.id).FirstOrDefault();
				if(entry!=null)
				{
				    string s=entry.Object.idList;
				    // The icon is the only record of direction. sh1.png means the id is not
				    // listed, so it is added; any other icon means it is removed.
				    if(imgsourc=="sh1.png")
				    {
				    	btn.Source="sh2.png";
				    	// The id is appended with its trailing comma to keep the list format.
				    	// There is no membership check, so an id already present would be appended
				    	// a second time.
				    	s=s+id+",";
				    }
				    else
				    {
				    	btn.Source="sh1.png";
				    	// Removal traced: s "a,b,c," with id "b" becomes ",a,b,c,", the replace
				    	// gives ",a,c,", and Substring(1) leaves "a,c,". If the id is absent, the
				    	// same steps return s unchanged.
				    	s=(","+s).Replace(","+id+",",",").Substring(1);
				    }
                    // PutAsync replaces the whole record under its existing key, so userid is
                    // copied from the fetched entry.
                    await firebase
                    .Child("inter")
                    .Child(entry.Key)
                    .PutAsync(new inter
				    {
				    	userid=entry.Object.userid,
				    	idList=s
				    });
				}
				else
				{
					 // When the user has no record yet, the icon flips and a new record is posted
					 // with this id as its only entry.
					 if(imgsourc=="sh1.png")
				           btn.Source="sh2.png";
				    else
				      btn.Source="sh1.png";
				     await firebase.Child("inter").PostAsync(JsonConvert.SerializeObject(new inter
				     {
				     	idList=id+",",
				     	userid=App.id
				     }));
				}
                Device.BeginInvokeOnMainThread(() =>
                {
                    pbar1.IsVisible = false;
                    pbar1.IsRunning = false;
                });
                }
                catch (Exception)
                {
                    // On any failure the original icon is put back, so the screen matches the
                    // stored list again. Then the spinner is hidden and an alert is shown.
                    btn.Source = imgsourc;
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        pbar1.IsVisible = false;
                        pbar1.IsRunning = false;
                    });
                    await DisplayAlert("Alert", "Error Occured", "Ok");
                }
        }
		/// <summary>
		/// This handler follows the same toggle as int1_Clicked, but for the "requests" node. It
		/// also sends an SMS to the viewed user on each change.
		/// </summary>
		private async void int2_Clicked (object sender, EventArgs e)
        {
                var btn=sender as ImageButton;
                var imgsourc=(FileImageSource)btn.Source;
			try {
                Device.BeginInvokeOnMainThread(() =>
                {
                    pbar1.IsVisible = true;
                    pbar1.IsRunning = true;
                });

				
				var firebase = new FirebaseClient(App.firebaseUrl); 
				var entry= (await firebase
                .Child("requests")
                .OnceAsync<requests>()).Where(a => a.Object.userid == App.id).FirstOrDefault();
				if(entry!=null)
				{
				    string s=entry.Object.idList;
				    if(imgsourc=="bh1.png")
				    {
				    	btn.Source="bh2.png";
				    	s=s+id+",";

				                                    // The message is URL-encoded and sent as form fields
				                                    // to App.smsUrl. The number is prefixed with "91".
				                                    // UploadValues blocks until the service replies, and
				                                    // the decoded response is not used afterwards.
				                                    string msg=HttpUtility.UrlEncode("HI "+name+" Hope you are having woderful day,This is to inform you that - "+App.name+" has sent you invite in Eldadex App,Please login to Eldadex App to see details");
                                                   var values = new NameValueCollection
                                                        {
                                                            { "apikey", "YOUR_TEXTLOCAL_API_KEY" },
                                                            { "numbers", "91"+phoneNumber },
                                                            { "message", msg },
                                                            { "sender", "TXTLCL" }
                                                        }; 
                                                    using (var client = new WebClient())
                                                    {
                                                        var response = client.UploadValues(App.smsUrl, values);
                                                        var responseString = Encoding.UTF8.GetString(response);
                                                    }
				    }
				    else
				    {
				    	btn.Source="bh1.png";
				    	s=(","+s).Replace(","+id+",",",").Substring(1);

						// Removing the id sends a cancellation notice, using the same form fields
						// as the invite.
						string msg1=HttpUtility.UrlEncode("HI "+name+" Hope you are having woderful day,This is to inform you that - "+App.name+" has cancelled the invite in Eldadex App,Please ignore previous message for invite");
                                                   var values = new NameValueCollection
                                                        {
                                                            { "apikey", "YOUR_TEXTLOCAL_API_KEY" },
                                                            { "numbers", "91"+phoneNumber },
                                                            { "message", msg1 },
                                                            { "sender", "TXTLCL" }
                                                        }; 
                                                    using (var client = new WebClient())
                                                    {
                                                        var response = client.UploadValues(App.smsUrl, values);
                                                        var responseString = Encoding.UTF8.GetString(response);
                                                    }
				    }
                    // The SMS is sent before this write. If the write throws, the message has
                    // already gone even though the catch restores the icon. accpetedList and
                    // rejectedList are copied from the fetched record so the overwrite keeps them.
                    await firebase
                    .Child("requests")
                    .Child(entry.Key)
                    .PutAsync(new requests
				    {
				    	userid=entry.Object.userid,
				    	idList=s,
				    	accpetedList=entry.Object.accpetedList,
				    	rejectedList=entry.Object.rejectedList
				    });
				}
				else
				{
					 // With no existing record, the invite SMS is sent and a new record is posted.
					 // It starts with this id and empty accepted and rejected lists.
					 if(imgsourc=="bh1.png")
				           btn.Source="bh2.png";
				    else
				      btn.Source="bh1.png";

				                                    string msg=HttpUtility.UrlEncode("HI "+name+" Hope you are having woderful day,This is to inform you that - "+App.name+" has sent you invite in Eldadex App,Please login to Eldadex App to see details");
                                                   var values = new NameValueCollection
                                                        {
                                                            { "apikey", "YOUR_TEXTLOCAL_API_KEY" },
                                                            { "numbers", "91"+phoneNumber },
                                                            { "message", msg },
                                                            { "sender", "TXTLCL" }
                                                        }; 
                                                    using (var client = new WebClient())
                                                    {
                                                        var response = client.UploadValues(App.smsUrl, values);
                                                        var responseString = Encoding.UTF8.GetString(response);
                                                    }
				     await firebase.Child("requests").PostAsync(JsonConvert.SerializeObject(new requests
				     {
				     	idList=id+",",
				     	userid=App.id,
						accpetedList="",
						rejectedList=""
				     }));
				}
                    // The spinner is hidden only after both the SMS and the database write have
                    // finished.
                    Device.BeginInvokeOnMainThread(() =>
                {
                    pbar1.IsVisible = false;
                    pbar1.IsRunning = false;
                });
           }
			catch(Exception)
			{
                btn.Source = imgsourc;
                Device.BeginInvokeOnMainThread(() =>
                {
                    pbar1.IsVisible = false;
                    pbar1.IsRunning = false;
                });
                await DisplayAlert("Alert", "Error Occured", "Ok");
			}
        }
	}
}
