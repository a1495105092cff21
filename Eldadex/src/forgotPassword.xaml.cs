/*
 * Lets a user set a new password for the account whose mail id was passed into the page. When the
 * button is pressed, both entry fields must be filled and must match. It then reads every record
 * under the "Users" node, takes the first one whose mailid equals the stored email, and writes
 * that whole record back with only the password replaced. A spinner (act1) is shown while the
 * database work runs and is hidden on every exit path, and on success the modal page is closed.
 */
using Firebase.Database;
using Firebase.Database.Query;
using Eldadex.Model;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Eldadex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class forgotPassword : ContentPage
    {
        /// <summary>
        /// Compared exactly against each record's mailid; stays empty unless the constructor sets
        /// it.
        /// </summary>
        string email = "";
        public forgotPassword(string email)
        {
            InitializeComponent();
            this.email = email;
        }

        /// <summary>
        /// The empty-field check runs before the mismatch check, and neither failure starts the
        /// spinner.
        /// </summary>
        private async void btn1_Clicked(object sender, EventArgs e)
        {
            if(string.IsNullOrEmpty(ent1.Text) || string.IsNullOrEmpty(ent2.Text))
            {
                await DisplayAlert("Alert", "Please enter all of the fields", "Ok");
            }
            else
            if(ent1.Text != ent2.Text)
            {
                await DisplayAlert("Alert", "Password and confirm password doesnot match", "Ok");
            }
            else
            {
                act1.IsRunning = true;
                act1.IsVisible = true;

                try
                {
                var firebase = new FirebaseClient(App.firebaseUrl);
                // Downloads all users and filters on the client, so an email differing only in
                // case or surrounding spaces finds no match.
                var matches = (await firebase
                    .Child("Users")
                    .OnceAsync<Users>()).Where(a => a.Object.mailid == email);

                // If several records share the email, only the first one returned is updated.
                var res = matches.FirstOrDefault();
                if (res == null)
                {
                    act1.IsRunning = false;
                    act1.IsVisible = false;
                    await DisplayAlert("Alert", "No student exists with this email", "Ok");
                    return;
                }

                // PutAsync replaces the entire node at this key, so every field is copied from the
                // fetched record; any Users property not listed here is written with its default
                // value.
                await firebase
                    .Child("Users")
                    .Child(res.Key)
                    .PutAsync(new Users()
                    {
                        fullname = res.Object.fullname,
                        contact1 = res.Object.contact1,
                        contact2 = res.Object.contact2,
                        mailid = res.Object.mailid,
                        city = res.Object.city,
                        state = res.Object.state,
                        pincode = res.Object.pincode,
                        gender = res.Object.gender,
                        job = res.Object.job,
                        qualification = res.Object.qualification,
                        salary = res.Object.salary,
                        future1 = res.Object.future1,
                        future2 = res.Object.future2,
                        dob = res.Object.dob,
                        age = res.Object.age,
                        physicalStatus = res.Object.physicalStatus,
                        height = res.Object.height,
                        weight = res.Object.weight,
                        country = res.Object.country,
                        password = ent2.Text,
                        dateOfCreation = res.Object.dateOfCreation,
                        maritalStatus = res.Object.maritalStatus,
                        id = res.Object.id,
                        isActivated = res.Object.isActivated,
                        profileUrl = res.Object.profileUrl,
                        aboutMypartner = res.Object.aboutMypartner,
                        aboutmyself = res.Object.aboutmyself,
                        bornOrReverted = res.Object.bornOrReverted,
                        createdby = res.Object.createdby,
                        mathFollowed = res.Object.mathFollowed,
                        relegiousInterest = res.Object.relegiousInterest,
                        language =res.Object.language
                    });
                }
                catch (Exception)
                {
                    // Covers failures of both the read and the write; the exception itself is
                    // discarded.
                    act1.IsRunning = false;
                    act1.IsVisible = false;
                    await DisplayAlert("Alert", "Error Occured", "Ok");
                    return;
                }

                // Reached only after the write finishes without throwing.
                await DisplayAlert("done", "Data Updated..", "Ok");

                act1.IsRunning = false;
                act1.IsVisible = false;

                // Closes this page through the modal stack, so the page must have been shown
                // modally.
                await Navigation.PopModalAsync();

            }
        }
    }
}
