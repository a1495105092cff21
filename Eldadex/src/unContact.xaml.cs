/*
 * Posts a user's issue report to the Firebase database under the "Issues" node, showing a busy
 * indicator while it runs. On success it thanks the user and closes the page, and on failure it
 * alerts and leaves the page open.
 */
using Firebase.Database;
using Newtonsoft.Json;
using Eldadex.Model;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Eldadex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class unContact : ContentPage
    {
        public unContact()
        {
          InitializeComponent();
        }
      
        async void Button_Clicked(object sender, EventArgs e)
        {
            pbar1.IsRunning = true;
            pbar1.IsVisible = true;
            // Only the issue text is required. Name and email may be empty and are posted as they
            // are.
            if ( string.IsNullOrEmpty(ent4.Text))
            {
                pbar1.IsRunning = false;
                pbar1.IsVisible = false;
                await DisplayAlert("Alert", "Please enter all mandatory fields", "Ok");
                return;
            }
            else
            {
                FirebaseClient data = new FirebaseClient(App.firebaseUrl);
                var queryData = data.Child("Issues");
                // The phone field is always sent empty.
                var singleObject = JsonConvert.SerializeObject(new Issues() { name = ent2.Text, phone = "", email = ent3.Text, issueText=ent4.Text });
                try
                {
                    await queryData.PostAsync(singleObject);
                }
                catch (Exception)
                {
                    // Any exception from the post gets the same generic alert, and the entered
                    // text stays for a retry.
                    pbar1.IsRunning = false;
                    pbar1.IsVisible = false;
                    await DisplayAlert("Alert", "Error Occured", "Ok");
                    return;
                }
                pbar1.IsRunning = false;
                pbar1.IsVisible = false;
                await DisplayAlert("Success", "Thank you for contacting us,We will get back to you shortly", "Ok");
                // Pops the modal stack, so this page is expected to have been pushed modally.
                await Navigation.PopModalAsync();
            }
            
        }
    }
}
