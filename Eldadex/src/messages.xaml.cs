/*
 * Builds a conversation list for the signed-in user from a Firebase Realtime Database. On
 * appearing, it downloads every message addressed to the user and keeps one per sender. It then
 * appends every user of the other gender who has no such message, showing both in gridView2
 * through the shared conversations collection. Tapping the search control replaces the shown list
 * with up to 100 name matches in a separate collection, and clearing the entry text switches back
 * to conversations. Picking a row opens msgMain modally with that row's details and the own mail
 * id and name captured in the constructor.
 */
using Firebase.Database;
using Firebase.Database.Query;
using Eldadex.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Plugin.Connectivity;
using System.Collections.ObjectModel;

namespace Eldadex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class messages : ContentPage
    {
        /// <summary>
        /// Page user whose gender filters both user lists and whose mail id and name fill the
        /// own-identity fields.
        /// </summary>
        Users user;
        /// <summary>
        /// Field initializers for phone, ownNumber and ownName run before this body, so the values
        /// set here replace their empty defaults. The mail id is what receiverNumber is matched
        /// against and what user rows carry as senderNumber.
        /// </summary>
        public messages(Users user)
        {
            InitializeComponent();
            this.user = user;
            phone = user.mailid;
            ownNumber = user.mailid;
            ownName = user.fullname;
        }
        /// <summary>
        /// Reads the whole EldadexMessages node in one request and filters on the client, so the
        /// download grows with all stored messages, not just this user's.
        /// </summary>
        public async System.Threading.Tasks.Task<List<EldadexMessages>> getMessages()
        {
            // After keeping messages whose receiverNumber equals phone, sorting by ch descending
            // before GroupBy makes each group's First the message with the greatest ch, because
            // GroupBy keeps source order inside a group. For example, a sender with ch values ""
            // and "check" yields the "check" message. The result holds one message per
            // senderNumber.
            var received = (await new FirebaseClient
                        (App.firebaseUrl)
                            .Child("EldadexMessages")
                                .OnceAsync<EldadexMessages>())
                                    .Select(item => new EldadexMessages
                                    {
                                        message = item.Object.message,
                                        senderNumber = item.Object.senderNumber,
                                        receiverNumber = item.Object.receiverNumber,
                                        senderName = item.Object.senderName,
                                        senderUrl = item.Object.senderUrl,
                                        category = item.Object.category,
                                        isAvailable = item.Object.isAvailable,
                                        date = item.Object.date,
                                        country = item.Object.country,
                                        points = item.Object.points,
                                        ch = item.Object.ch
                                    }).Where(item => item.receiverNumber == phone).OrderByDescending(i=>i.ch).GroupBy(car => car.senderNumber).Select(g => g.First()).ToList();
            return received.Where(item => item.receiverNumber == phone).ToList();
        }
        /// <summary>
        /// Reads every record under Users and copies most profile fields. It then drops the current
        /// account (App.id) and anyone whose gender equals the page user's; a null gender on both
        /// sides also counts as equal and is dropped.
        /// </summary>
        public async System.Threading.Tasks.Task<List<Users>> getUsers()
        {
            var users = (await new FirebaseClient
                        (App.firebaseUrl)
                            .Child("Users")
                                .OnceAsync<Users>())
                                    .Select(item => new Users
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
                                    }).ToList();
            return users.Where(item => item.id != App.id && item.gender != user.gender).ToList();
        }
        /// <summary>
        /// Same download as getUsers but copies only the fields needed for contact rows, so fields
        /// such as job, salary or password stay at their defaults in the result.
        /// </summary>
        public async System.Threading.Tasks.Task<List<Users>> getUsersBySearch(string text)
        {
            var users = (await new FirebaseClient
                        (App.firebaseUrl)
                            .Child("Users")
                                .OnceAsync<Users>())
                                    .Select(item => new Users
                                    {
                                        contact1 = item.Object.contact1,
                                        contact2 = item.Object.contact2,
                                        city = item.Object.city,
                                        country = item.Object.country,
                                        dob = item.Object.dob,
                                        fullname = item.Object.fullname,
                                        id = item.Object.id,
                                        gender = item.Object.gender,
                                        height = item.Object.height,
                                        mailid = item.Object.mailid,
                                        maritalStatus = item.Object.maritalStatus,
                                        isActivated = item.Object.isActivated,
                                        profileUrl = item.Object.profileUrl
                                    }).ToList();
            // The name match is a case-insensitive substring test done by lowering both sides, so
            // "ann" matches "Joanna". A record with a null fullname makes ToLower throw, which
            // surfaces as the tap handler's error alert.
            return users.Where(item => item.id != App.id && item.gender != user.gender && item.fullname.ToLower().Contains(text.ToLower())).ToList();
        }
        /// <summary>
        /// Rebuilds the list from scratch every time the page appears, refetching both messages and
        /// users.
        /// </summary>
        protected async override void OnAppearing()
        {
            base.OnAppearing();
                // The spinner is shown before the connectivity check and hidden at the end on
                // every path, including after the offline and error alerts.
                pbar1.IsVisible = true;
                pbar1.IsRunning = true;
                if (CrossConnectivity.Current.IsConnected)
                {
                    try
                    {
                        // Resetting the selection lets the row picked last time raise ItemSelected
                        // again, since that event fires only when the selection changes.
                        gridView2.SelectedItem = null;
                        if (conversations.Count() > 0)
                        {
                            conversations.Clear();
                        }


                        gridView2.SelectedItem = null;
                        List<EldadexMessages> m = await getMessages();
                        List<Users> u = (await getUsers()).ToList();
                    // Cleared a second time after both awaits, so only the entries added below are
                    // in the collection when it is bound.
                    if (conversations.Count() > 0)
                    {
                        conversations.Clear();
                    }
                    // Ascending ch order here reverses the order used for picking, so rows whose
                    // ch sorts higher, such as "check" against "", come later in the list.
                    foreach (var x in m.OrderBy(i=>i.ch))
                        {
                            // Senders with no picture get the bundled prf.png; the four branches
                            // below differ only in chk and profileUrl.
                            if (string.IsNullOrEmpty(x.senderUrl))
                            {
                            // Only a ch value of exactly "check" sets the "New messages" label;
                            // any other value leaves chk empty.
                            if (x.ch == "check")
                            {
                                // points becomes text such as "25 Points", which
                                // Handle_ItemSelected later splits back to "25".
                                conversations.Add(new msgHome()
                                {
                                    chk = "New messages",
                                    country = x.country,
                                    date = x.date.ToString(),
                                    profileUrl = "prf.png",
                                    senderName = x.senderName,
                                    senderNumber = x.senderNumber,
                                    category=x.category,
                                    points=x.points+" Points"
                                });
                            }
                            else {
                                conversations.Add(new msgHome()
                                {
                                    chk = "",
                                    country = x.country,
                                    date = x.date.ToString(),
                                    profileUrl = "prf.png",
                                    senderName = x.senderName,
                                    senderNumber = x.senderNumber,
                                    category=x.category,
                                    points=x.points+" Points"
                                });
                            }
                            }
                            else
                            {
                            if (x.ch == "check")
                            {
                                conversations.Add(new msgHome()
                                {
                                    chk = "New messages",
                                    country = x.country,
                                    date = x.date.ToString(),
                                    profileUrl = x.senderUrl,
                                    senderName = x.senderName,
                                    senderNumber = x.senderNumber,
                                    category=x.category,
                                    points=x.points+" Points"
                                });
                            }
                            else
                            {
                                conversations.Add(new msgHome()
                                {
                                    chk = "",
                                    country = x.country,
                                    date = x.date.ToString(),
                                    profileUrl = x.senderUrl,
                                    senderName = x.senderName,
                                    senderNumber = x.senderNumber,
                                    category=x.category,
                                    points=x.points+" Points"
                                });
                            }
                        }
                        }

                        // Users the member has no message from are appended after the message
                        // rows, matched by mail id against senderNumber; their date, category and
                        // points stay empty.
                        foreach (Users i in u)
                        {
                            // The check scans the whole collection for each user, including rows
                            // added in earlier iterations, so users sharing one mail id produce
                            // only one row.
                            if (conversations.Where(i22 => i22.senderNumber == i.mailid).ToList().Count() == 0)
                            {
                                if (string.IsNullOrEmpty(i.profileUrl))
                                {
                                    conversations.Add(new msgHome()
                                    {
                                        chk = "",
                                        country = i.country,
                                        date = "",
                                        profileUrl = "prf.png",
                                        senderName = i.fullname,
                                        senderNumber = i.mailid,
                                        category = "",
                                        points = ""
                                    });
                                }
                                else
                                {
                                    conversations.Add(new msgHome()
                                    {
                                        chk = "",
                                        country = i.country,
                                        date = "",
                                        profileUrl = i.profileUrl,
                                        senderName = i.fullname,
                                        senderNumber = i.mailid,
                                        category = "",
                                        points = ""
                                    });
                                }
                            }

                        }

                        // Binding this same collection instance is what lets
                        // CustomEntry_TextChanged restore it after a search.
                        gridView2.ItemsSource = conversations;
                    }
                    catch (Exception ex)
                    {
                        // Any exception from either fetch or from building rows lands here and
                        // shows only a generic alert; the exception itself is not used.
                        await DisplayAlert("Alert", "Error Occured", "Ok");
                    }
                }
                else
                {
                    await DisplayAlert("Alert", "No internet Connectivity", "Ok");
                }
                pbar1.IsVisible = false;
                pbar1.IsRunning = false;
        }

        /// <summary>
        /// Runs a name search only when the entry has text. Results go into a new collection, so
        /// conversations is left intact for CustomEntry_TextChanged to restore.
        /// </summary>
        private async void OnTapGestureRecognizerTapped1(object sender, EventArgs e)
        {
            if (!string.IsNullOrEmpty(ent1.Text))
            {
                Xamarin.Forms.Device.BeginInvokeOnMainThread(() => {
                    pbar1.IsVisible = true;
                    pbar1.IsRunning = true;

                });
                try
                {
                    // At most the first 100 matches, in the order the database returned them, are
                    // shown.
                    List<Users> m = (await getUsersBySearch(ent1.Text)).Take(100).ToList();
                    ObservableCollection<msgHome> results = new ObservableCollection<msgHome>();
                    foreach (var x in m)
                    {
                        // Search rows leave country and chk unset, unlike conversation rows, and
                        // their empty points reach msgMain as an empty string.
                        if (string.IsNullOrEmpty(x.profileUrl))
                        {
                            results.Add(new msgHome()
                            {
                                date = "",
                                profileUrl = "prf.png",
                                senderName = x.fullname,
                                senderNumber = x.mailid,
                                category = "",
                                points = ""
                            });
                        }
                        else
                        {
                            results.Add(new msgHome()
                            {
                                date = "",
                                profileUrl = x.profileUrl,
                                senderName = x.fullname,
                                senderNumber = x.mailid,
                                category = "",
                                points = ""
                            });
                        }
                    }
                    // Replacing ItemsSource hides conversations until the entry text is cleared.
                    gridView2.ItemsSource = results;
                }
                catch (Exception ex)
                {
                    // Failures in the search, such as a null fullname, show the same generic alert
                    // as OnAppearing, and the previous list stays bound.
                    await DisplayAlert("Alert", "Error Occured", "Ok");
                }
                Xamarin.Forms.Device.BeginInvokeOnMainThread(() => {
                    pbar1.IsVisible = false;
                    pbar1.IsRunning = false;
                });
            }
        }
        private async void Handle_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem is msgHome && e.SelectedItem != null)
            {
                msgHome i = e.SelectedItem as msgHome;
                // points is split on spaces and its first piece is passed on: "25 Points" gives
                // "25", and the empty points of user-only and search rows give an empty string.
                var po = i.points.Split(' ');
                // The selected row's profileUrl fills two arguments of msgMain; ownNumber and
                // ownName come from the constructor.
                await Navigation.PushModalAsync(new msgMain(i.senderNumber, ownNumber, ownName, i.profileUrl, i.senderName, i.profileUrl,po[0],i.category,i.country));
            }
        }
        /// <summary>
        /// The empty defaults here are overwritten in the constructor. phone is the filter for
        /// received messages, and ownNumber is passed to msgMain as the member's own id.
        /// </summary>
        string phone = "", ownNumber = "", ownName = "";
        /// <summary>
        /// Holds the rows built by OnAppearing; it outlives searches, so clearing the entry can
        /// show it again without another download.
        /// </summary>
        ObservableCollection<msgHome> conversations = new ObservableCollection<msgHome>();
        /// <summary>
        /// Only an emptied entry changes the list here; typing text does not search by itself,
        /// since the tap handler does that.
        /// </summary>
        private void CustomEntry_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (string.IsNullOrEmpty(e.NewTextValue))
            {
                gridView2.ItemsSource = conversations;
            }
        }
    }
}
