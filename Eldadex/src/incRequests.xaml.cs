/*
 * Shows the current user the people whose request records list them, and lets the user accept or
 * reject each one. All data comes from the Firebase "requests" and "Users" nodes. A request record
 * stores comma-terminated id lists such as "u1,u2,". getRequests keeps the records whose idList
 * holds App.id, and getUsers supplies a profile for each one, which is bound to gridView2 with
 * status "Waiting". The two button handlers move App.id out of the sender's idList into the
 * accepted or rejected list, then reload the grid the same way while pbar1 shows progress.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Firebase.Database;
using Firebase.Database.Query;
using Eldadex.Model;
using Newtonsoft.Json;

namespace Eldadex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class incRequests : ContentPage
    {
        public incRequests()

        {
            InitializeComponent();
        }
        /// <summary>
        /// Downloads every record under "requests" and filters on the client, so the cost grows
        /// with the whole node rather than with the matches.
        /// </summary>
        public async Task<List<requests>> getRequests()
        {
            var query = await new FirebaseClient(App.firebaseUrl)
                .Child("requests")
                .OnceAsync<requests>();
            // Prefixing a comma lets the first entry match like the others. For example, with
            // idList "u1,u2," and App.id "u2", the text ",u1,u2," contains ",u2,", so the record
            // is kept. With App.id "u" the pattern ",u," does not match, so a shorter id never
            // matches part of a longer one. The trailing comma in the search pattern depends on
            // every list ending with a comma.
            return query.Select(item => new requests()
            {
                idList = item.Object.idList,
                userid = item.Object.userid,
                accpetedList = item.Object.accpetedList,
                rejectedList = item.Object.rejectedList
                
            }).Where(item =>((","+item.idList).Contains(","+App.id+","))).ToList();
        }
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // The progress indicator is set through the main thread because this handler resumes
            // after awaits that touch Firebase.
            Device.BeginInvokeOnMainThread(() => { pbar1.IsVisible = true; pbar1.IsRunning = true; });
            try
            {
                List<accpeted> newList = new List<accpeted>();
                var data = await getRequests();
                // When nothing matches, ItemsSource is left unchanged, so the grid keeps whatever
                // it already showed.
                if (data.Count > 0)
                {
                    foreach (requests request in data)
                    {
                        if (!String.IsNullOrEmpty(request.userid))
                        {
                            // Each record triggers a full download of "Users", and only the first
                            // profile with that id is shown. Records whose user id has no profile
                            // are dropped from the grid.
                            List<Users> users = await getUsers(request.userid);
                            if (users.Count() > 0)
                            {
                                newList.Add(new accpeted()
                                {

                                    fullname = users[0].fullname,
                                    city = users[0].city,
                                    status = "Waiting",
                                    age = users[0].age,
                                    id = users[0].id,
                                    profileUrl = users[0].profileUrl


                                });
                            }
                        }
                    }

                    gridView2.ItemsSource = newList;
                }
            }
            catch (Exception)
            {
                // Any failure in loading or lookup lands here, and the progress indicator is
                // hidden only after the alert is dismissed.
                await DisplayAlert("Alert", "Error Occured", "Ok");
            }
            Device.BeginInvokeOnMainThread(() => { pbar1.IsVisible = false; pbar1.IsRunning = false; });
        }
        /// <summary>
        /// Accept handler. The row's BindingContext is the accpeted item built in the loading code,
        /// so its id is the user id of the person who made the request.
        /// </summary>
        private async void Button_Clicked(object sender, EventArgs e)
        {
            Device.BeginInvokeOnMainThread(() => { pbar1.IsVisible = true; pbar1.IsRunning = true; });
            var button = sender as Button;
            accpeted acceptedlist = button.BindingContext as accpeted;
            try
            {
            var firebase = new FirebaseClient(App.firebaseUrl);
           
            // Finds the sender's record by matching userid, and uses the first one found if
            // several share it.
            var entriess = (await firebase
                .Child("requests")
                .OnceAsync<requests>()).Where(a => a.Object.userid == acceptedlist.id).FirstOrDefault();
            
            string newcontent = entriess.Object.accpetedList;
            string newcontent1 = entriess.Object.idList;
            // Appending App.id followed by a comma keeps the comma-terminated format. A null list
            // concatenates as empty, giving for example "u2,".
            newcontent = newcontent + App.id + ",";
            // Removes App.id from the sender's idList. For example, ",u1,u2," becomes ",u1," after
            // the replace, and then "u1," once the leading comma is cut. An empty idList gives ","
            // and then "".
            newcontent1 = ("," + newcontent1).Replace("," + App.id + ",", ",").Substring(1);
            // PutAsync replaces the whole record under its key, so every field is written back,
            // including the unchanged rejectedList.
            await firebase
                    .Child("requests")
                    .Child(entriess.Key)
                    .PutAsync(new requests() { userid = entriess.Object.userid, idList = newcontent1, accpetedList = newcontent, rejectedList = entriess.Object.rejectedList });

            // The current user's own record is updated too, so the accepted sender also appears in
            // this user's accepted list.
            var ownEntry = (await firebase
                .Child("requests")
                .OnceAsync<requests>()).Where(a => a.Object.userid == App.id).FirstOrDefault();

            if (ownEntry == null)
            {
                // With no existing record, a new one is posted under a generated key, with the
                // sender as the only accepted id and empty lists elsewhere.
                await firebase.Child("requests").PostAsync(JsonConvert.SerializeObject(new requests() { userid = App.id, idList = "", accpetedList = acceptedlist.id + ",", rejectedList = "" }));
            }
            else
            {
            string ownAccepted = ownEntry.Object.accpetedList;
            string ownIds = ownEntry.Object.idList;
            ownAccepted = ownAccepted + acceptedlist.id + ",";
            // Uses the same comma trick as above to remove the sender's id from the user's own
            // idList, in case they had also been asked.
            ownIds = ("," + ownIds).Replace("," + acceptedlist.id + ",", ",").Substring(1);
            await firebase
                    .Child("requests")
                    .Child(ownEntry.Key)
                    .PutAsync(new requests() { userid = ownEntry.Object.userid, idList = ownIds, accpetedList = ownAccepted, rejectedList = ownEntry.Object.rejectedList });
            }

            List<accpeted> newList = new List<accpeted>();
            // Reloads the grid so the accepted person drops out, because App.id is no longer in
            // their idList.
            var data = await getRequests();
                foreach (requests request in data)
                {
                    if (!String.IsNullOrEmpty(request.userid))
                    {
                        List<Users> users = await getUsers(request.userid);
                        if (users.Count() > 0)
                        {
                            newList.Add(new accpeted()
                            {

                                fullname = users[0].fullname,
                                city = users[0].city,
                                profileUrl = users[0].profileUrl,
                                status = "Waiting",
                                age = users[0].age,
                                id = users[0].id

                            });
                        }
                    }
                }

                gridView2.ItemsSource = newList;
            // The indicator is hidden before the success alert, so it does not spin while the
            // dialog waits.
            Device.BeginInvokeOnMainThread(() => { pbar1.IsVisible = false; pbar1.IsRunning = false; });
            await DisplayAlert("Success", "you can see the accepted profile in My Interests section", "Ok");
            }
            catch (Exception)
            {
                Device.BeginInvokeOnMainThread(() => { pbar1.IsVisible = false; pbar1.IsRunning = false; });
                await DisplayAlert("Alert", "Error Occured", "Ok");
            }
        }
        /// <summary>
        /// Reject handler. It follows the accept steps but appends App.id to the sender's
        /// rejectedList instead, leaves the user's own record untouched, and shows no success
        /// alert.
        /// </summary>
        private async void Button_Clicked1(object sender, EventArgs e)
        {
            Device.BeginInvokeOnMainThread(() => { pbar1.IsVisible = true; pbar1.IsRunning = true; });
            var button = sender as Button;
            accpeted acceptedlist = button.BindingContext as accpeted;
            try
            {
            var firebase = new FirebaseClient(App.firebaseUrl);
            
            var entriess = (await firebase
                .Child("requests")
                .OnceAsync<requests>()).Where(a => a.Object.userid == acceptedlist.id).FirstOrDefault();
            
            string newcontent = entriess.Object.rejectedList;
            string newcontent1 = entriess.Object.idList;
            newcontent = newcontent + App.id + ",";
            // Same removal as in the accept path. For example, ",u2,u3," becomes ",u3," and then
            // "u3,".
            newcontent1 = ("," + newcontent1).Replace("," + App.id + ",", ",").Substring(1);
            // Writes the accpetedList back unchanged while storing the extended rejectedList.
            await firebase
                    .Child("requests")
                    .Child(entriess.Key)
                    .PutAsync(new requests() { userid = entriess.Object.userid, idList = newcontent1, accpetedList = entriess.Object.accpetedList, rejectedList = newcontent });

            List<accpeted> newList = new List<accpeted>();
            var data = await getRequests();
            foreach (requests request in data)
            {
                if (!String.IsNullOrEmpty(request.userid))
                {
                    List<Users> users = await getUsers(request.userid);
                        if (users.Count() > 0)
                        {
                            newList.Add(new accpeted()
                            {

                                fullname = users[0].fullname,
                                city = users[0].city,
                                profileUrl = users[0].profileUrl,
                                status = "Waiting",
                                age = users[0].age,
                                id = users[0].id

                            });
                    }
                }
            }

            gridView2.ItemsSource = newList;
            Device.BeginInvokeOnMainThread(() => { pbar1.IsVisible = false; pbar1.IsRunning = false; });
            }
            catch (Exception)
            {
                Device.BeginInvokeOnMainThread(() => { pbar1.IsVisible = false; pbar1.IsRunning = false; });
                await DisplayAlert("Alert", "Error Occured", "Ok");
            }
        }
        /// <summary>
        /// Returns every profile under "Users" whose id equals the argument, copying each field
        /// into a new Users object. The filter runs after the whole node is downloaded, and an id
        /// with no match gives an empty list.
        /// </summary>
        public async Task<List<Users>> getUsers(string id)
        {
            var query = await new FirebaseClient(App.firebaseUrl)
                .Child("Users")
                .OnceAsync<Users>();
            return query.Select(item => new Users()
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




            }).Where(item => item.id == id).ToList();
        }
        void Handle_ItemSelected(object sender, Xamarin.Forms.SelectedItemChangedEventArgs e)
        {
        }
    }
}
