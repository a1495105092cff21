/*
 * Drives a bottom-sheet sign-in form. It looks up user records in a Firebase Realtime Database by
 * the address typed into the phone entry, then checks activation and password. On success it
 * stores the user's id and address on App, writes a file through a platform service and replaces
 * the app's main page. A second path uses the same lookup to open a password-reset page, and small
 * handlers close the sheet or open a contact page. Both lookup handlers share the pbar1 spinner
 * and txt1r message label: they show the spinner before awaiting and hide it afterward, including
 * from their catch blocks.
 */
using BottomSheet.Core;
using Firebase.Database;
using Firebase.Database.Query;
using Eldadex.Model;
using System;
using System.Collections.Generic;
using System.Linq;

using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Plugin.Connectivity;

namespace Eldadex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CustomBottomSheet : BaseBottomSheet

    {
        public CustomBottomSheet()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Downloads every record under the Users node in one read, copies each into a new Users
        /// object and keeps those whose mailid equals phone.Text. The filter reads phone.Text when
        /// the download finishes, not when the call starts. The result is empty when nothing
        /// matches and can hold several entries if records share an address.
        /// </summary>
        public async Task<List<Users>> getUsers()
        {
            var firebase = new FirebaseClient(App.firebaseUrl);

            // String == is an exact, case-sensitive comparison, so an address typed with different
            // capitals finds no record.
            return (await firebase
              .Child("Users")
              .OnceAsync<Users>()).Select(item => new Users
              {
                  job = item.Object.job,
                  age = item.Object.age,
                  contact1= item.Object.contact1,
                  contact2 = item.Object.contact2,
                  city= item.Object.city,
                  country= item.Object.country,
                  dateOfCreation= item.Object.dateOfCreation,
                  dob= item.Object.dob,
                  fullname= item.Object.fullname,
                  id= item.Object.id,
                  gender= item.Object.gender,
                  height= item.Object.height,
                  mailid= item.Object.mailid,
                  maritalStatus= item.Object.maritalStatus,
                  future1= item.Object.future1,
                  future2= item.Object.future2,
                  isActivated= item.Object.isActivated,
                  physicalStatus= item.Object.physicalStatus,
                  qualification=item.Object.qualification,
                  salary=item.Object.salary,
                  state=item.Object.state,
                  pincode=item.Object.pincode,
                  weight=item.Object.weight,
                  password = item.Object.password,
                  profileUrl = item.Object.profileUrl
              }).Where(item => item.mailid == phone.Text).ToList();
        }

       
        private async void Button_Clicked1(object sender, EventArgs e)
        {
            try
            {
                // When offline, nothing happens: no message is shown and the spinner is never
                // touched.
                if (CrossConnectivity.Current.IsConnected)
                {
                   {
                       pbar1.IsVisible = true;
                       pbar1.IsRunning = true;
                       txt1r.IsVisible = false;
                       txt1r.Text = "";
                   }
                    // Both fields are required before any network call is made; the spinner stays
                    // visible on this branch until the code at the end of the block hides it.
                    if (string.IsNullOrEmpty(phone.Text) || string.IsNullOrEmpty(PasswordEntry.Text))
                    {
                        txt1r.IsVisible = true;
                        txt1r.Text = "Please enter email and password";
                    }
                    else
                    {
                        List<Users> g = await getUsers();
                        // Only g[0] is examined, so if two records share an address, the second
                        // one is ignored.
                        if (g.Count() > 0)
                        {
                            // isActivated is a string, and only the exact text "true" counts as
                            // active; "True" or an empty value falls to the deactivated message.
                            if (g[0].isActivated == "true")
                            {
                                // The address check repeats the lookup's filter and always holds
                                // here. The password is compared as plain string equality with the
                                // stored value.
                                if (g[0].mailid == phone.Text && g[0].password == PasswordEntry.Text)
                                {
                                    txt1r.IsVisible = false;
                                    txt1r.Text = "";

                                    // App.id must be set first because CreateFile receives it as
                                    // an argument.
                                    App.id = g[0].id;
                                    App.emailID = g[0].mailid;
                                    DependencyService.Get<IFileService>().CreateFile("eldadex_978", App.id, g[0].fullname);
                                    // Assigning MainPage discards the current page stack,
                                    // including the page hosting this sheet. homePage is then
                                    // pushed modally above the profiles page built from the
                                    // matched record.
                                    Application.Current.MainPage = new MasterDetailPage
                                    {
                                        Master = new userMasterPage()
                                        {
                                            Title = "Home"
                                        },
                                        Detail = new NavigationPage(new profiles(g[0]))
                                    };
                                    await Application.Current.MainPage.Navigation.PushModalAsync(new homePage());
                                    // The fields are cleared and the sheet is closed only after
                                    // the modal push completes.
                                    phone.Text = "";
                                    PasswordEntry.Text = "";
                                    IsOpen = false;
                                }
                                else
                                {
                                    txt1r.IsVisible = true;
                                    txt1r.Text = "mail id and password doesnot match";
                                }
                            }
                            else
                            {
                                txt1r.IsVisible = true;
                                txt1r.Text = "Account Deactivated,Contact-support@mail.example";
                            }
                        }
                        else
                        {
                            txt1r.IsVisible = true;
                            txt1r.Text = "No user exists with this mail id";
                        }
                    }
                    // This runs after every branch above, so the spinner is hidden on success, on
                    // a validation message and on a lookup miss alike.
                    Device.BeginInvokeOnMainThread(() =>
                {
                    pbar1.IsVisible = false;
                    pbar1.IsRunning = false;
                });
                }
                            }
            catch (Exception) {
                // Any exception from the lookup, the file service or navigation ends here; the
                // message is generic and the exception detail is dropped.
                txt1r.IsVisible = true;
                txt1r.Text = "Error occured";
                Device.BeginInvokeOnMainThread(() =>
                {
                    pbar1.IsVisible = false;
                    pbar1.IsRunning = false;
                });
            }
        }

        private async void OnTapGestureRecognizerTapped4(object sender, EventArgs e)
        {
            try
            {
                // Unlike sign-in, this path does not check connectivity and needs only the
                // address, not the password.
                if (string.IsNullOrEmpty(phone.Text))
                {
                    txt1r.IsVisible = true;
                    txt1r.Text = "Please enter correct email";
                }
                else
                {
                    {
                        pbar1.IsVisible = true;
                        pbar1.IsRunning = true;
                        txt1r.IsVisible = false;
                        txt1r.Text = "";
                    }
                    List<Users> g = await getUsers();
                    // Only existence is checked; activation and password are not consulted before
                    // opening the reset page.
                    if (g.Count() > 0)
                    {
                        txt1r.IsVisible = false;
                        txt1r.Text = "";
                        // The sheet closes before the reset page opens, and the entered address is
                        // passed to it as typed.
                        IsOpen = false;
                        await Navigation.PushModalAsync(new forgotPassword(phone.Text));                        
                    }
                    else
                    {
                        txt1r.IsVisible = true;
                        txt1r.Text = "No student exists with this email";
                    }
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        pbar1.IsVisible = false;
                        pbar1.IsRunning = false;
                    });
                }
                    }
            catch (Exception)
            {
                txt1r.IsVisible = true;
                txt1r.Text = "Error occured";
                Device.BeginInvokeOnMainThread(() =>
                {
                    pbar1.IsVisible = false;
                    pbar1.IsRunning = false;
                });
            }
        }

        /// <summary>
        /// Closes the sheet without clearing the entries, so the typed text remains if the sheet is
        /// reopened.
        /// </summary>
        void OnTapGestureRecognizerTapped2(object sender, EventArgs e)
        {
            IsOpen = false;
        }
        /// <summary>
        /// Same effect as the tap handler above: it only closes the sheet.
        /// </summary>
        void Button_Clicked3(object sender, EventArgs e)
        {
            IsOpen = false;
        }

        private async void OnTapGestureRecognizerTapped4c(object sender, EventArgs e)
        {            
            // Opens the contact page modally while leaving the sheet open.
            await Navigation.PushModalAsync(new unContact());
        }
    }    
}
