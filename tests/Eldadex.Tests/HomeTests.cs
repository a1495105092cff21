/*
 * Checks the home dashboard end to end through the Phone base: each test seeds users, signs in,
 * clicks a dashboard image, then waits on the page on top, on texts the app reported in Seen, or
 * on values read back from the database and file storage. Most tests first make the action fail,
 * by going offline or by pointing file storage elsewhere, and assert that the page stays and the
 * stored data is unchanged, then repeat it with the services back. StorageFails changes a
 * process-wide environment variable and restores it in finally, so later steps and tests see
 * storage working again.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using Xamarin.Forms;
using Xunit;

namespace Eldadex.Tests
{
    /// <summary>The home dashboard's own jobs: biodata, my profile, contact, the web pages, maker, share, log out, ads.</summary>
    public class HomeTests : Phone
    {
        [Fact]
        public void UploadBiodataStoresTheFileAndItsUrl()
        {
            var user = User("1", "Arif", "Male");
            // An old biodata address is seeded so the failed upload below can be shown to leave it
            // untouched.
            user.future1 = "http://127.0.0.1:1/v0/b/bucket/o/old.pdf?alt=media";
            Seed(user);
            var home = SignIn("1");
            ClickImage(home, "rt6.png");
            var page = WaitPage<upload>();
            ClickImage(page, "upl.png");
            // The first click comes before any file is picked; once the spinner stops, the upload
            // page must still be on top, so a cancelled pick neither uploads nor navigates.
            WaitFor(() => !Run(() => Named<ActivityIndicator>(page, "pbar1").IsRunning), "the cancelled pick");
            Assert.Same(page, Top);
            PickFile("MyBiodata.PNG", "biodata picture");
            // This attempt has a file but no storage; the stored address is compared with the
            // seeded one two lines later.
            StorageFails(() => ClickImage(page, "upl.png"));
            Assert.Same(page, Top);
            Assert.Equal(user.future1, (string)Db("Users/k1/future1"));
            ClickImage(page, "upl.png");
            WaitSeen("Biodata uploaded");
            WaitPage<homePage>();
            var url = (string)Db("Users/k1/future1");
            // The address must point at the configured storage bucket and end in .jpg even though
            // the picked file was a .PNG, and downloading it gives back the picked content.
            Assert.Contains("YOUR_FIREBASE_PROJECT.appspot.com", url);
            Assert.EndsWith(".jpg", new Uri(url).AbsolutePath);
            Assert.Equal("biodata picture", new HttpClient().GetStringAsync(url).Result);
        }

        /// <summary>Does the action with file storage failing while the database still answers, and waits for the alert.</summary>
        void StorageFails(Action action)
        {
            // Url plus "gone" keeps the same test server but a path under which storage fails,
            // while the database address is left as it is.
            Environment.SetEnvironmentVariable("FIREBASE_STORAGE_URL", Url + "gone");
            try
            {
                action();
                // The wait stays inside try so storage remains broken until the alert shows;
                // restoring it earlier could let the pending upload reach working storage.
                WaitSeen("alert \"Alert\": Error Occured");
            }
            finally
            {
                Environment.SetEnvironmentVariable("FIREBASE_STORAGE_URL", Url.TrimEnd('/'));
            }
        }

        /// <summary>
        /// The stored biodata address decides the outcome: empty gives the no-biodata alert, a .jpg
        /// address opens the view page showing that image, and a .pdf address is handed unchanged
        /// to the link opener.
        /// </summary>
        [Theory]
        [InlineData("", null)]
        [InlineData("http://127.0.0.1:1/v0/b/bucket/o/12.jpg?alt=media", "image")]
        [InlineData("http://127.0.0.1:1/v0/b/bucket/o/12.pdf?alt=media", "link")]
        public void ViewBiodataShowsTheImageOpensTheDocumentOrSaysThereIsNone(string biodata, string shown)
        {
            var user = User("1", "Arif", "Male");
            user.future1 = biodata;
            Seed(user);
            var home = SignIn("1");
            ClickImage(home, "rt5.png");
            if (shown == null)
                WaitSeen("alert \"Alert\": User has not uploaded biodata");
            else if (shown == "link")
                WaitSeen("link opened: " + biodata);
            else
            {
                var page = WaitPage<view>();
                Assert.True(Run(() => Named<Image>(page, "img1").IsVisible));
                Assert.Equal(biodata, Source(Named<Image>(page, "img1")));
            }
        }

        [Fact]
        public void MyProfileUpdatesKeepsTheBiodataTakesANewPhotoAndDeletes()
        {
            var user = User("1", "Arif", "Male");
            // Biodata, photo address and creation date are seeded so the update can be checked to
            // keep them while only the name changes.
            user.future1 = "http://127.0.0.1:1/v0/b/bucket/o/12.pdf?alt=media";
            user.profileUrl = "http://127.0.0.1:1/v0/b/bucket/o/me.jpg?alt=media";
            user.dateOfCreation = new DateTime(2020, 1, 2);
            Seed(user);
            var home = SignIn("1");
            ClickImage(home, "rt7.png");
            var page = WaitPage<settings>();
            Assert.Equal("Arif", Run(() => Named<Entry>(page, "ent1").Text));
            // An empty name is rejected with the mandatory-fields message before anything is
            // stored.
            Type(page, "ent1", "");
            Click(page, "Update");
            WaitSeen("Please enter all mandatory fields");
            Type(page, "ent1", "Arif Khan");
            // The offline update comes first; the online one after it must still succeed and leave
            // exactly the values asserted below.
            Offline(() => Click(page, "Update"));
            Click(page, "Update");
            WaitSeen("successfully updated");
            var stored = Db("Users/k1");
            Assert.Equal(new[] { "Arif Khan", user.future1, user.profileUrl }, new[] { "fullname", "future1", "profileUrl" }.Select(f => (string)stored[f]));
            Assert.Equal(user.dateOfCreation, (DateTime)stored["dateOfCreation"]);
            PickFile("me.png", "my photo");
            Tap(Named<Image>(page, "img1"));
            WaitSeen("Uploaded the image");
            Click(page, "Update");
            // The count must reach two because the first update's message is still in Seen; a
            // plain Contains would pass at once.
            WaitFor(() => Seen.Count(s => s.Contains("successfully updated")) == 2, "the second update");
            // The profile address now points at the uploaded photo, whose content comes back as
            // written.
            Assert.Equal("my photo", new HttpClient().GetStringAsync((string)Db("Users/k1/profileUrl")).Result);
            // Deleting while offline must leave the record; only the online delete ends the app,
            // clears the record and removes the saved sign-in file.
            Offline(() => Click(page, "Delete my profile"));
            Assert.NotNull(Db("Users/k1"));
            Click(page, "Delete my profile");
            WaitEnded();
            Assert.Contains("alert \"Done\": Deleted [Ok]", Seen);
            Assert.Null(Db("Users/k1"));
            Assert.False(File.Exists(SavedSignIn));
        }

        [Fact]
        public void ContactUsSignedInStoresTheIssueWithTheUser()
        {
            Seed(User("1", "Arif", "Male"));
            var home = SignIn("1");
            ClickImage(home, "rt8.png");
            var page = WaitPage<contact>();
            Click(page, "Submit");
            WaitSeen("Please enter all mandatory fields");
            Type(page, "ent4", "The chat is slow");
            Offline(() => Click(page, "Submit"));
            // The offline submit keeps the contact page on top, and Single below also proves it
            // stored no issue.
            Assert.Same(page, Top);
            Click(page, "Submit");
            WaitSeen("Thank you for contacting us");
            WaitPage<homePage>();
            var issue = Records("Issues").Single();
            // Name, phone and email come from the signed-in user as seeded for id 1, not from the
            // form; only the issue text was typed.
            Assert.Equal(new[] { "Arif", "900001", "1@mail.example", "The chat is slow" }, new[] { "name", "phone", "email", "issueText" }.Select(f => (string)issue[f]));
        }

        /// <summary>
        /// Each dashboard image opens its own page type whose web view loads a fixed address, and
        /// an interstitial ad is asked for after it.
        /// </summary>
        [Theory]
        [InlineData("rt9.png", typeof(kiam), "https://files.example/kitabun-eldadex/view")]
        [InlineData("rt10.png", typeof(man), "https://docs.example/app-manual")]
        [InlineData("rt11.png", typeof(privacy), "https://privacy-policy.example/policy")]
        public void WebPagesShowTheirDocument(string button, Type pageType, string address)
        {
            Seed(User("1", "Arif", "Male"));
            var home = SignIn("1");
            ClickImage(home, button);
            WaitFor(() => Top.GetType() == pageType, pageType.Name);
            Assert.Equal(address, Run(() => ((UrlWebViewSource)Named<WebView>(Top, "web1").Source).Url));
            WaitSeen("interstitial ad");
        }

        [Fact]
        public void BiodataMakerPreviewsTheChosenDesignWithTheUsersDetails()
        {
            Seed(User("1", "Arif", "Male"));
            var home = SignIn("1");
            ClickImage(home, "rt13.png");
            var maker = WaitPage<maker>();
            var cells = Run(() => Named<WrapLayout>(maker, "sc4").Children.ToList());
            Assert.Equal(9, cells.Count);
            // Cells wrap two to a row, 150 wide and 100 tall: the first four sit at (0,0),
            // (150,0), (0,100) and (150,100), so nine designs fill five rows with the last one
            // alone.
            Assert.Equal(new[] { 0.0, 150, 0, 150 }, Run(() => cells.Take(4).Select(c => c.Bounds.X).ToArray()));
            Assert.Equal(new[] { 0.0, 0, 100, 100 }, Run(() => cells.Take(4).Select(c => c.Bounds.Y).ToArray()));
            // The third cell, index 2, is the third design, and its preview uses qw3.png.
            Tap(Find<Image>(cells[2]));
            var preview = WaitPage<previewPage>();
            WaitFor(() => Named<Label>(preview, "txt1").Text == "Arif", "the preview's name");
            // City and state come from the user as seeded by User, gender from the Male argument.
            Assert.Equal(new[] { "Pune", "Kerala", "Male" }, Run(() => new[] { "txt2", "txt3", "txt5" }.Select(n => Named<Label>(preview, n).Text).ToArray()));
            Assert.Equal("qw3.png", Source(Named<Image>(preview, "img1")));
            Back();
            WaitPage<maker>();
            // The tap is repeated offline; the test only requires that Back then leads to the
            // maker again.
            Offline(() => Tap(Find<Image>(cells[2])));
            Back();
            WaitPage<maker>();
            // With the user's record replaced by null, the preview must still open instead of
            // failing.
            Put("Users/k1", "null");
            Tap(Find<Image>(cells[2]));
            WaitPage<previewPage>();
            Back();
            WaitPage<maker>();
            Back();
            // The dashboard must be on top with its spinner stopped, so nothing is left loading
            // after the return.
            WaitFor(() => Top == home && !Named<ActivityIndicator>(home, "pbar1").IsRunning, "the dashboard again");
        }

        [Fact]
        public void ShareOpensTheShareSheet()
        {
            Seed(User("1", "Arif", "Male"));
            var home = SignIn("1");
            ClickImage(home, "rt12.png");
            WaitSeen("share sheet \"Eldadex\": Hi,looking for perfect partner");
        }

        [Fact]
        public void LogOutForgetsTheSignInAndEndsTheApp()
        {
            Seed(User("1", "Arif", "Male"));
            var home = SignIn("1");
            // Signing in leaves the saved sign-in file; logging out shows the alert, ends the app
            // as the last seen event and deletes that file.
            Assert.True(File.Exists(SavedSignIn));
            ClickImage(home, "log.png");
            WaitEnded();
            Assert.Contains("alert \"Alert\": You have been logged out [Ok]", Seen);
            Assert.Equal("app ended", Seen.Last());
            Assert.False(File.Exists(SavedSignIn));
        }
    }
}
