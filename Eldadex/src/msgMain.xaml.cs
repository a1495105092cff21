/*
 * A chat page between two phone numbers that is backed by a Firebase Realtime Database node named
 * EldadexMessages and by Firebase Storage. On appearing, it loads the conversation, clears the ch
 * marker on the other party's messages, and draws each message as a text bubble or a tappable
 * image. It then polls every three seconds for new incoming messages. Sending text or a picked
 * file posts a new record with ch set to "check" and adds the bubble locally right away. The
 * pollMessages flag, set in OnAppearing and cleared in OnDisappearing, controls how long the poll
 * runs.
 */
using Firebase.Database;
using Firebase.Database.Query;
using Firebase.Storage;
using Eldadex.Model;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.PancakeView;
using Plugin;
using Plugin.Connectivity;
using Plugin.FilePicker;
using Plugin.FilePicker.Abstractions;
using Newtonsoft.Json;


namespace Eldadex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class msgMain : ContentPage
    {
        /// <summary>
        /// Copies the caller's identity and the partner's display data into fields that every later
        /// post and filter reads, and fills the header image and name; prUrl is accepted but not
        /// stored.
        /// </summary>
        public msgMain (string otherNumber,string ownNumber,string ownName,string prUrl,string otherName,string otherUrl,string points,string category,string country)
		{
			InitializeComponent ();
            this.otherNumber = otherNumber;
            this.ownNumber = ownNumber;
            img1.Source = otherUrl;
            lb1.Text = otherName;
            con = country;
            this.otherUrl = otherUrl;
            this.otherName = otherName;
            cat = category;
            po = points;
            this.ownName = ownName;           
        }

        /// <summary>
        /// Phone numbers act as the conversation key: GetMessages keeps only records whose sender
        /// and receiver are exactly this pair, in either direction.
        /// </summary>
        string otherNumber = "";
        string ownNumber = "";
        string otherName = "";
        string otherUrl = "";
        string cat = "";
        string po = "";
        string con = "";
        string ownName = "";
        /// <summary>
        /// Holds the download URL from the most recent StoreImages call, which is also that
        /// method's return value.
        /// </summary>
        string imgurl = "";
        string filename = "";
        /// <summary>
        /// Set to the URL of the image last opened in the full-size viewer.
        /// </summary>
        string fileURl = "";
        /// <summary>
        /// Read as the return value of the polling timer callback, so setting it to false stops the
        /// timer at its next tick.
        /// </summary>
        bool pollMessages = false;

        /// <summary>
        /// Downloads the whole EldadexMessages node in one read, then filters on the client to the
        /// two-way conversation between ownNumber and otherNumber. Every returned item gets
        /// senderUrl set to otherUrl, whatever the stored record holds. receiverName is not copied,
        /// so it stays at its default in the result.
        /// </summary>
        public async Task<List<EldadexMessages>> GetMessages()
        {
            var firebase = new FirebaseClient(App.firebaseUrl);
            return (await firebase.Child("EldadexMessages").OnceAsync<EldadexMessages>()).Select(item => new EldadexMessages
            {
                senderNumber = item.Object.senderNumber,
                message = item.Object.message,
                receiverNumber = item.Object.receiverNumber,
                date = item.Object.date,
                senderName = item.Object.senderName,
                senderUrl = otherUrl,
                isAvailable = item.Object.isAvailable,
                country = item.Object.country,
                points = item.Object.points,
                category = item.Object.category,
                ch =item.Object.ch
            }).Where(item => (item.senderNumber == ownNumber && item.receiverNumber == otherNumber) || (item.senderNumber == otherNumber && item.receiverNumber == ownNumber)).ToList();
        }
        /// <summary>
        /// Runs the initial load and starts the poll only when the device reports a connection. Any
        /// exception in the initial load or the mark-as-seen writes shows a generic alert, and in
        /// that case no timer is started.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            if (CrossConnectivity.Current.IsConnected)
            {
                try
                {
                    var shown = await GetMessages();
                    // Messages from the partner that still carry a non-empty ch have not yet been
                    // seen by this user.
                    var unchecked_ = shown.Where(i => !string.IsNullOrEmpty(i.ch) && i.senderNumber == otherNumber);
                    var firebase = new FirebaseClient(App.firebaseUrl);
                    foreach (var i in unchecked_)
                    {
                        // Reads the whole node again for each unseen message to recover its
                        // database key, because GetMessages drops the keys. A record matches on
                        // date, both numbers, the text and a non-empty ch.
                        var r = (await firebase.Child("EldadexMessages").OnceAsync<EldadexMessages>()).Where(a => a.Object.date == i.date && a.Object.senderNumber == i.senderNumber && a.Object.receiverNumber == i.receiverNumber && a.Object.message == i.message && !string.IsNullOrEmpty(a.Object.ch)).FirstOrDefault();
                        // PutAsync replaces the entire record, so each field is copied across by
                        // hand with ch set to empty. This clears the marker, and the next
                        // OnAppearing will skip this message.
                        await firebase.Child("EldadexMessages").Child(r.Key).PutAsync(new EldadexMessages() {date = r.Object.date,category = r.Object.category,ch="",country = r.Object.country,isAvailable = r.Object.isAvailable,message = r.Object.message,receiverNumber = r.Object.receiverNumber,senderName = r.Object.senderName,senderNumber = r.Object.senderNumber,senderUrl = r.Object.senderUrl,points = r.Object.points,receiverName =r.Object.receiverName });
                    }
                    // Own messages are aligned to the end and the partner's to the start. A record
                    // where neither number matches the fields does not occur here, because
                    // GetMessages already filtered to this pair.
                    foreach (var message in shown)
                    {
                        if(message.senderNumber == ownNumber)
                        {
                            // A message whose text contains the storage bucket string is treated
                            // as an uploaded file URL. It is drawn as a 120x120 image, and StyleId
                            // keeps the URL for the tap handler.
                            if(message.message.Contains("chat-files.example"))
                            {
                                var img = new Image
                                {
                                    StyleId = message.message,
                                    Aspect = Aspect.Fill,
                                    HorizontalOptions = LayoutOptions.End,
                                    HeightRequest = 120,
                                    WidthRequest = 120,
                                    Source = message.message,
                                    Margin = new Thickness(5, 5, 5, 5),
                                };
                                var tapGestureRecognizer = new TapGestureRecognizer();
                                tapGestureRecognizer.Tapped += TapGestureRecognizer3_Tapped;
                                img.GestureRecognizers.Add(tapGestureRecognizer);
                                st1.Children.Add(img);
                            }
                            else
                            { 
                                var st = new StackLayout
                                {
                                    HorizontalOptions = LayoutOptions.End,
                                    BackgroundColor = Color.LightGray,
                                    Margin = new Thickness(5),
                                };
                                var lb = new Label
                                {
                                    Text = message.message,
                                    TextColor = Color.Black,
                                    Margin = new Thickness(5, 5, 5, 5),
                                };
                                st.Children.Add(lb);
                                st1.Children.Add(st);
                            }
                        }
                        if (message.senderNumber == otherNumber)
                        {
                            if (message.message.Contains("chat-files.example"))
                            {
                                var img = new Image
                                {
                                    HorizontalOptions = LayoutOptions.Start,
                                    StyleId = message.message,
                                    Aspect = Aspect.Fill,
                                    HeightRequest = 120,
                                    WidthRequest = 120,
                                    Source = message.message,
                                    Margin = new Thickness(5, 5, 5, 5),
                                };
                                var tapGestureRecognizer = new TapGestureRecognizer();
                                tapGestureRecognizer.Tapped += TapGestureRecognizer3_Tapped;
                                img.GestureRecognizers.Add(tapGestureRecognizer);
                                st1.Children.Add(img);
                            }
                            else
                            {
                                var st = new StackLayout
                                {
                                    HorizontalOptions = LayoutOptions.Start,
                                    BackgroundColor = Color.LightGray,
                                    Margin = new Thickness(5),
                                };
                                var lb = new Label
                                {
                                    Text = message.message,
                                    TextColor = Color.Black,
                                    Margin = new Thickness(5, 5, 5, 5),
                                };
                                st.Children.Add(lb);
                                st1.Children.Add(st);
                            }
                        }
                    }
                    // Scrolls to the last added child so the newest message is visible after the
                    // initial render.
                    sc1.ScrollToAsync(st1, ScrollToPosition.End, true);
                    pollMessages = true;
                    // The callback runs every three seconds and keeps repeating while it returns
                    // true. The fetch itself is marshalled to the main thread because it adds
                    // views to st1.
                    Xamarin.Forms.Device.StartTimer(TimeSpan.FromSeconds(3), () =>
                    {
                        // The timer callback returns pollMessages at once, before this async work
                        // finishes. A slow fetch can therefore overlap the next tick.
                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            List<EldadexMessages> latest;
                            try
                            {
                                // A failed poll is silently skipped, and shown keeps its old
                                // value, so the next tick compares against the last good snapshot.
                                latest = await GetMessages();
                            }
                            catch (Exception)
                            {
                                return;
                            }
                            // A message counts as new when no entry in the previous snapshot has
                            // the same text, date string and sender. Two messages from one sender
                            // with the same text and the same date string are therefore treated as
                            // one.
                            var diff = latest.Where((x) => !shown.Any((y) => y.message == x.message && y.date == x.date && y.senderNumber == x.senderNumber));
                            foreach (var message in diff)
                            {
                                // Own messages are skipped here because the send handlers already
                                // drew them locally when they were posted.
                                if (message.senderNumber != ownNumber)
                                {
                                    if (message.message.Contains("chat-files.example"))
                                    {
                                        var st = new StackLayout
                                        {
                                            BackgroundColor = Color.LightGray,
                                            Margin = new Thickness(5),
                                        };
                                        var img = new Image
                                        {
                                            HorizontalOptions = LayoutOptions.Start,
                                            StyleId = message.message,
                                            Aspect = Aspect.Fill,
                                            HeightRequest = 120,
                                            WidthRequest = 120,
                                            Source = message.message,
                                            Margin = new Thickness(5, 5, 5, 5),
                                        };
                                        var tapGestureRecognizer = new TapGestureRecognizer();
                                        tapGestureRecognizer.Tapped += TapGestureRecognizer3_Tapped;
                                        img.GestureRecognizers.Add(tapGestureRecognizer);
                                        st1.Children.Add(img);
                                    }
                                    else
                                    {
                                        var st = new StackLayout
                                        {
                                            HorizontalOptions = LayoutOptions.Start,
                                            BackgroundColor = Color.LightGray,
                                            Margin = new Thickness(5),
                                        };
                                        var lb = new Label
                                        {
                                            Text = message.message,
                                            TextColor = Color.Black,
                                            Margin = new Thickness(5, 5, 5, 5),
                                        };
                                        st.Children.Add(lb);
                                        st1.Children.Add(st);
                                        
                                    }
                                }
                            }
                            // The snapshot is replaced only after a successful fetch, so each new
                            // message is drawn once. Example: if shown has 4 items and latest has
                            // 5, only the fifth is drawn, and then shown holds all 5.
                            shown = latest;
                        });
                        // Returning false after OnDisappearing ends the timer; if the page appears
                        // again, OnAppearing starts a fresh one.
                        return pollMessages;
                    });
                }
                catch(Exception)
                {
                    await DisplayAlert("Alert", "Error Occured", "Ok");
                    return;
                }
            }
            else
            {
                await DisplayAlert("Alert", "No internet Connectivity", "Ok");
            }
        }

        /// <summary>
        /// Shared by every message image: the URL stored in the tapped image's StyleId is shown in
        /// the full-screen mainImage overlay and recorded in fileURl.
        /// </summary>
        private async void TapGestureRecognizer3_Tapped(object sender, EventArgs e)
        {
            var img = sender as Image;
            fileURl = img.StyleId;
            img1e.Source = img.StyleId;
            mainImage.IsVisible = true;
        }

        /// <summary>
        /// Stops polling; the timer ends when its next callback reads the cleared flag.
        /// </summary>
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            pollMessages = false;
        }

        /// <summary>
        /// Closes the chat, which assumes the page was pushed modally.
        /// </summary>
        async void OnTapGestureRecognizerTapped1d(System.Object sender, System.EventArgs e)
        {
            await Navigation.PopModalAsync();
        }

        /// <summary>
        /// Sends a text message; empty or null input does nothing, and no connection shows an alert
        /// instead.
        /// </summary>
        async void OnTapGestureRecognizerTapped1(System.Object sender, System.EventArgs e)
        {
            if (CrossConnectivity.Current.IsConnected)
            {
                try
                {
                    // The bubble is added to the screen before the network post. If the post
                    // fails, the bubble stays on screen and only an alert is shown.
                    if (sendText.Text!="" && sendText.Text != null)
                    {
                        var st2 = new StackLayout
                        {
                            HorizontalOptions = LayoutOptions.End,
                            BackgroundColor = Color.LightGray,
                            Margin = new Thickness(5),
                        };

                        var labl = new Label
                        {
                            Text = sendText.Text,
                            TextColor = Color.Black,
                            Margin = new Thickness(5, 5, 5, 5),
                        };

                        st2.Children.Add(labl);

                        st1.Children.Add(st2);
                        // The text is captured before the entry is cleared, because the record
                        // below is built after the clear.
                        var text = sendText.Text;
                        sendText.Text = "";

                        var firebase = new FirebaseClient(App.firebaseUrl);

                        var messages = firebase.Child("EldadexMessages");

                        // The record is serialized by hand and posted, so Firebase generates its
                        // key. ch is "check", which marks it unseen until the receiver's
                        // OnAppearing clears it. The date is DateTime.Now in the device's culture
                        // format, and that same string later serves as part of the message's
                        // identity in the poll diff and the mark-as-seen lookup.
                        var json = JsonConvert.SerializeObject(new EldadexMessages() { date = DateTime.Now.ToString(), message = text, senderNumber = ownNumber, receiverNumber = otherNumber, receiverName = otherName, senderName = ownName, senderUrl = otherUrl, category = cat, points = po, isAvailable = "", country = con, ch = "check" });

                        await messages.PostAsync(json);

                        // Not awaited, so the scroll runs alongside the rest of the handler.
                        sc1.ScrollToAsync(st1, ScrollToPosition.End, true);
                    }
                    
                }
                catch (Exception)
                {
                    await DisplayAlert("Alert", "Error Occured", "Ok");
                    return;
                }
            }
            else
            {
                await DisplayAlert("Alert", "No internet Connectivity", "Ok");
            }
        }
        void OnTapGestureRecognizerTapped12(System.Object sender, System.EventArgs e)
        {
            

        }

        /// <summary>
        /// Picks a file, uploads it to storage, draws it as an own image bubble and posts its
        /// download URL as the message text. The receiver recognises it by the bucket string in the
        /// URL.
        /// </summary>
        private async void attTapped(object sender,EventArgs e)
        {
            
            if (CrossConnectivity.Current.IsConnected)
            {
                try
                {
                    // The spinner is shown before the picker opens and is hidden on every exit
                    // path: a cancelled pick, success and exception.
                    Device.BeginInvokeOnMainThread(() => {
                        pbar1.IsVisible = true;
                        pbar1.IsRunning = true;
                    });
                    var fileData = await CrossFilePicker.Current.PickFile();
                    // A null result means the user dismissed the picker; only the spinner is
                    // reset.
                    if (fileData == null)
                    {
                        Device.BeginInvokeOnMainThread(() => {
                            pbar1.IsVisible = false;
                            pbar1.IsRunning = false;
                        });
                        return; 
                    }
                    string url;
                    // The stream is disposed once the upload completes, so it must not be used
                    // after this block.
                    using (var stream = fileData.GetStream())
                        url = await StoreImages(stream, fileData.FileName);
                    // Stores the picked file's name; later code in this class only assigns it.
                    filename = fileData.FileName;
                    var img = new Image
                    {
                        HorizontalOptions = LayoutOptions.End,
                        StyleId = url,
                        Aspect = Aspect.Fill,
                        HeightRequest = 120,
                        WidthRequest = 120,
                        Source = url,
                        Margin = new Thickness(5, 5, 5, 5),
                    };
                    var tapGestureRecognizer = new TapGestureRecognizer();
                    tapGestureRecognizer.Tapped += TapGestureRecognizer3_Tapped;
                    img.GestureRecognizers.Add(tapGestureRecognizer);
                    st1.Children.Add(img);
                    sendText.Text = "";

                    var firebase = new FirebaseClient(App.firebaseUrl);

                    var messages = firebase.Child("EldadexMessages");

                    // Same record shape as a text send, except the message body is the storage
                    // download URL.
                    var json = JsonConvert.SerializeObject(new EldadexMessages() { date = DateTime.Now.ToString(), message = url, senderNumber = ownNumber, receiverNumber = otherNumber, receiverName = otherName, senderName = ownName, senderUrl = otherUrl, category = cat, points = po, isAvailable = "", country = con, ch = "check" });

                    await messages.PostAsync(json);

                    sc1.ScrollToAsync(st1, ScrollToPosition.End, true);
                    Device.BeginInvokeOnMainThread(() => {
                        pbar1.IsVisible = false;
                        pbar1.IsRunning = false;
                    });
                }
                catch (Exception)
                {
                    Device.BeginInvokeOnMainThread(() => {
                        pbar1.IsVisible = false;
                        pbar1.IsRunning = false;
                    });
                    await DisplayAlert("Alert", "Error Occured", "Ok");
                }
            }
            else
            {
                await DisplayAlert("Alert", "No internet Connectivity", "Ok");
            }
        }

        /// <summary>
        /// Uploads the stream under a unique object name in the named bucket and returns the
        /// download URL that comes from awaiting the upload task. Failures propagate to the caller,
        /// whose handler hides the spinner and shows an alert.
        /// </summary>
        public async Task<string> StoreImages(Stream imageStream,string name)
        {
            try
            {
                // The "N" format gives 32 hex digits without hyphens, so uploading "a.jpg" twice
                // yields two different object names, each made of 32 hex characters followed by
                // "a.jpg".
                string prefix = Guid.NewGuid().ToString("N");
                imgurl = await new FirebaseStorage("chat-files.example").Child(prefix+name).PutAsync(imageStream);
            }
            catch (Exception)
            {
                throw;
            }
            return imgurl;
           
        }

       
        /// <summary>
        /// Hides the full-size image overlay that TapGestureRecognizer3_Tapped opened.
        /// </summary>
        private void ImageButton_Clicked_1(System.Object sender, System.EventArgs e)
        {
            mainImage.IsVisible = false;
        }
    }
}
