/*
 * Shows one user's uploaded document, chosen by the id of the `accpeted` object passed to the
 * constructor. When the page appears, it downloads every record under the Firebase "Users" node,
 * keeps those whose id matches, and reads `future1` from the first match. An image link is shown
 * inline in `img1` in place of `web1`. Any other non-empty value is handed to the device to open,
 * and an empty value produces an alert.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using Firebase.Database;
using Eldadex.Model;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Eldadex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class profileView : ContentPage
    {
        /// <summary>
        /// Starts empty and is set once by the constructor. `getUsers` compares each record's id
        /// against this value.
        /// </summary>
        string ID = "";
        public profileView(accpeted ad)
        {
            InitializeComponent();
            ID = ad.id;
        }

        /// <summary>
        /// Reads the whole "Users" node in one request and copies each record's fields into a new
        /// `Users` object. It then filters on the client by `ID`, so the list is empty when nothing
        /// matches and holds several entries if ids repeat.
        /// </summary>
        public async Task<List<Users>> getUsers()
        {

            return (await new FirebaseClient(App.firebaseUrl)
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
                          }).Where(i => i.id == ID).ToList();


        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            List<Users> objData;
            try
            {
                // Any exception from the fetch shows a generic alert and ends the handler, leaving
                // the page as the XAML built it.
                objData = await getUsers();
            }
            catch (Exception)
            {
                await DisplayAlert("Alert", "Error Occured", "Ok");
                return;
            }
            // Only the first match is used. With no match the value becomes "", which leads to the
            // not-uploaded alert.
            var biodata = objData.Count() > 0 ? objData[0].future1 : "";
            if (string.IsNullOrEmpty(biodata))
                await DisplayAlert("Alert", "User has not uploaded biodata", "Ok");
            else if (biodata.Contains(".png") || biodata.Contains(".jpg") || biodata.Contains(".jpeg"))
            {
                // Each extension is tested as a case-sensitive substring anywhere in the value, so
                // "a.jpg?x=1" is shown here, while "a.PNG" falls through to `Device.OpenUri`. That
                // call builds a `Uri` outside the try block.
                web1.IsVisible = false;
                img1.IsVisible = true;
                img1.Source = biodata;
            }
                
             else {    Device.OpenUri(new Uri(biodata)); }
        }

    }
}
