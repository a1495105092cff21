/*
 * Registers a new user profile. On button tap it checks the required entries and picks a default
 * profile image from the gender picker. It then reads every existing record under the Firebase
 * "Users" node to choose an unused random numeric id, and posts the filled Users object as JSON.
 * The birth date lives in a field that the date picker's event updates. A spinner runs during the
 * work and is hidden on each of the three exit paths, and a successful post closes this modal
 * page.
 */
using Firebase.Database;
using Eldadex.Model;
using Newtonsoft.Json;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Eldadex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class register : ContentPage
    {
        /// <summary>
        /// Sent as dob; it stays today's date unless dt1_DateSelected fires.
        /// </summary>
        DateTime dt = DateTime.Today;
        public register()
        {
            InitializeComponent();
            // Preselecting the first item keeps each SelectedItem non-null when it is turned into
            // text on submit; otherwise ToString would throw inside the try and end in the error
            // alert.
            picker.SelectedIndex = 0;
            picker1.SelectedIndex = 0;
            picker3.SelectedIndex = 0;
            picker4.SelectedIndex = 0;
            picker6.SelectedIndex = 0;
            picker7.SelectedIndex = 0;
        }

        private void dt1_DateSelected(object sender, DateChangedEventArgs e)
        {
            dt = e.NewDate;
        }

        async private void Btn1_Clicked(object sender, EventArgs e)
        {
            pbar1.IsRunning = true;
            pbar1.IsVisible = true;
            // Only these entries are required; the others, such as ent3, ent6 and the height and
            // weight fields, may be empty and are posted as they are.
            if (string.IsNullOrEmpty(ent1.Text) || string.IsNullOrEmpty(ent2.Text) || string.IsNullOrEmpty(ent4.Text) ||  string.IsNullOrEmpty(ent5.Text) ||  string.IsNullOrEmpty(ent7.Text) || string.IsNullOrEmpty(ent1.Text) ||  string.IsNullOrEmpty(ent1.Text) || string.IsNullOrEmpty(ent10.Text) || string.IsNullOrEmpty(ent13.Text))
            {
                
                await DisplayAlert("Alert", "Please enter all mandatory fields", "Ok");
                pbar1.IsRunning = false;
                pbar1.IsVisible = false;
                return;
            }
            else
            {
                string profurl = "";
                // The default image follows the gender picker, whose text is also stored as gender
                // below.
                if(picker.SelectedIndex==0)
                {
                    profurl = "mprf.png";
                }
                else
                {
                    profurl = "fprf.png";
                }
                
FirebaseClient firebaseClient = new FirebaseClient(App.firebaseUrl);

                Random rd = new Random();
                try
                {
                // Downloads every user record once to learn the taken ids, which are compared as
                // strings because that is how id is stored.
                var taken = (await firebaseClient.Child("Users").OnceAsync<Users>()).Select(user => user.Object.id).ToList();
                // Random.Next excludes its upper bound, so ids run from 1000 to 499999; if "4521"
                // already exists and 4521 is drawn, the loop draws again.
                int id = rd.Next(1000, 500000);
                while (taken.Contains(id.ToString()))
                    id = rd.Next(1000, 500000);
                // PostAsync stores the object under a key generated by Firebase, so the numeric id
                // is a separate field and not the node key.
                var response = await firebaseClient.Child("Users").PostAsync(JsonConvert.SerializeObject(new Users()
                { fullname = ent1.Text, contact1 = ent2.Text, contact2 = ent3.Text, mailid = ent4.Text, city = ent5.Text, state = ent6.Text,
                    pincode = ent7.Text, gender = picker.SelectedItem.ToString(), job = ent8.Text, qualification = ent81.Text, salary = ent9.Text,
                    future1 = "", future2 = picker3.SelectedItem.ToString(), dob = dt, age = ent10.Text, physicalStatus = picker1.SelectedItem.ToString(), height = ent11.Text, weight = ent12.Text,
                    country = contEnt.Text, password = ent13.Text, dateOfCreation = DateTime.Today.Date, maritalStatus = picker4.SelectedItem.ToString(), id = id.ToString(), isActivated = "true" ,profileUrl  = profurl,
                    aboutMypartner = partnerEnt.Text, aboutmyself = myEnt.Text, bornOrReverted = bonEnt.Text, createdby = picker6.SelectedItem.ToString(), language = languageEnt.Text, mathFollowed = mathEnt.Text,
                    relegiousInterest= picker7.SelectedItem.ToString()

                }));
                }
                catch (Exception)
                {
                    // Any failure in the read, in building the object or in the post ends here,
                    // with the spinner hidden and the page left open.
                    pbar1.IsRunning = false;
                    pbar1.IsVisible = false;
                    await DisplayAlert("Alert", "Error Occured", "Ok");
                    return;
                }

            }

            pbar1.IsRunning = false;
            pbar1.IsVisible = false;
            await DisplayAlert("Success", "Congrats your profile have been successfully created,You can login now", "Ok");
            // Reached only after the post succeeded and the success alert is dismissed.
            await Navigation.PopModalAsync();
        }
    }
}
