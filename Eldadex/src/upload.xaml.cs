/*
 * Lets the signed-in user pick a file, uploads it to Firebase Storage under a random name, and
 * stores the download URL in the future1 field of their record under Users. ImageButton_Clicked
 * drives the flow: it shows the pbar1 spinner, opens the picker, passes the file stream to
 * StoreImages, then finds the record whose id equals App.id and writes it back. StoreImages
 * returns the URL and also keeps it in imgurl. Any failure ends in an alert, and the spinner is
 * then hidden.
 */
using Firebase.Database;
using Firebase.Database.Query;
using Firebase.Storage;
using Eldadex.Model;
using Plugin.FilePicker;
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace Eldadex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class upload : ContentPage
    {
        /// <summary>
        /// Stays empty until StoreImages gets a download URL.
        /// </summary>
        string imgurl = "";
        public upload()
        {
            InitializeComponent();
            // Shows an interstitial ad each time this page is built, through the platform service.
            DependencyService.Get<IAdmobInterstitial>().Show("ca-app-pub-0000000000000000/0000000000");
        }
        async void ImageButton_Clicked(object sender, EventArgs e)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                pbar1.IsVisible = true;
                pbar1.IsRunning = true;
            });
           var file = await CrossFilePicker.Current.PickFile();
           
           
           
            
            // A cancelled pick returns null, so the spinner is hidden and nothing is uploaded.
            if(file==null)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    pbar1.IsVisible = false;
                    pbar1.IsRunning = false;
                });
                return;
            }
           
           
            try
            {
            string fileUrl;
            // The await sits inside the using, so the stream is disposed only after the upload
            // finishes.
            using (var stream = file.GetStream())
                fileUrl = await StoreImages(stream, file.FileName);
           
            var firebase = new FirebaseClient(App.firebaseUrl);
            // All users are downloaded and filtered here in the app; FirstOrDefault yields null
            // when no id matches.
            var db = (await firebase.Child("Users").OnceAsync<Users>()).Where(user => user.Object.id == App.id).FirstOrDefault();


            // PutAsync replaces the whole node, so every field is copied from the fetched record
            // and only future1 takes the new URL.
            await firebase.Child("Users").Child(db.Key).PutAsync(new Users() { fullname =db.Object.fullname,contact1= db.Object.contact1, contact2 = db.Object.contact2, mailid = db.Object.mailid, city = db.Object.city, state = db.Object.state, pincode = db.Object.pincode, gender = db.Object.gender, job = db.Object.job, qualification = db.Object.qualification, salary = db.Object.salary, future1 = fileUrl, future2 = db.Object.future2, dob =db.Object.dob,age=db.Object.age, physicalStatus = db.Object.physicalStatus, height = db.Object.height, weight = db.Object.weight, 
                country = db.Object.country, password = db.Object.password, dateOfCreation = db.Object.dateOfCreation, maritalStatus = db.Object.maritalStatus,id=db.Object.id,
                isActivated=db.Object.isActivated,profileUrl=db.Object.profileUrl,aboutMypartner=db.Object.aboutMypartner,aboutmyself=db.Object.aboutmyself,bornOrReverted=db.Object.bornOrReverted,mathFollowed=db.Object.mathFollowed,createdby=db.Object.createdby,language=db.Object.language,relegiousInterest=db.Object.relegiousInterest});
            await DisplayAlert("done", "Biodata uploaded ,go to View Biodata section to view your biodata", "Ok");
            await Navigation.PopModalAsync();
            }
            catch (Exception)
            {
                await DisplayAlert("Alert", "Error Occured", "Ok");
            }
            // Runs after both success and the caught error.
            Device.BeginInvokeOnMainThread(() =>
            {
                pbar1.IsVisible = false;
                pbar1.IsRunning = false;
            });
        }
        public async Task<string> StoreImages(Stream imageStream, String name)
        {

            try
            {
                // The "N" format gives 32 hex digits with no hyphens, so each upload gets a new
                // path.
                string key = Guid.NewGuid().ToString("N");
                name = name.ToLower();
                string fileName = key + Path.GetExtension(name);
                // Contains checks the whole lowercased name, and later checks win: "Photo.PNG"
                // becomes key + ".jpg", and "cv.docx" becomes key + ".doc".
                if (name.Contains(".png") || name.Contains(".jpg") || name.Contains(".jpeg"))
                {
                    fileName = key + ".jpg";
                }
              
                  if(name.Contains(".pdf"))
                {
                    fileName = key + ".pdf";
                }
                if (name.Contains(".doc"))
                {
                    fileName = key + ".doc";
                }


                await new FirebaseStorage("YOUR_FIREBASE_PROJECT.appspot.com")
                    .Child(fileName)
                    .PutAsync(imageStream);
              
                // A second request asks for the download URL of the path just written.
                imgurl = await new FirebaseStorage("YOUR_FIREBASE_PROJECT.appspot.com")
                    .Child(fileName)
                   .GetDownloadUrlAsync();

            }
            catch (Exception)
            {
                // Rethrows so the caller's catch shows the alert.
                throw;
            }
            return imgurl;
        }
    }
}
