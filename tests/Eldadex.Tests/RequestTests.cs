/*
 * Tests the "my interests" list and the received-requests list against records under requests/,
 * each holding a userid and comma-terminated id lists: idList, accpetedList and rejectedList. Each
 * test seeds users and records, signs in, and checks what the lists show and what the database
 * holds after Accept and Reject. Each action is first tried with the server stopped, to check that
 * the page stays usable and that nothing changes.
 */
using System.Linq;
using Eldadex.Model;
using Xamarin.Forms;
using Xunit;

namespace Eldadex.Tests
{
    /// <summary>My interests and received requests.</summary>
    public class RequestTests : Phone
    {
        static void SeedPeople()
        {
            // Users 1 and 5 are male and users 2 and 3 are female; there is no user 4.
            Seed(User("1", "Arif", "Male"), User("2", "Asha", "Female"), User("3", "Sara", "Female"), User("5", "Omar", "Male"));
        }

        [Fact]
        public void MyInterestsOpensAnAcceptedProfileAndAlertsAWaitingOne()
        {
            SeedPeople();
            // User 1 has a pending request to 3 and an accepted one from 2, which the list shows
            // as "Asha Accepted" and "Sara Waiting".
            Put("requests/r1", new requests { userid = "1", idList = "3,", accpetedList = "2,", rejectedList = "" });
            var home = SignIn("1");
            Offline(() => ClickImage(home, "rt3.png"));
            Back();
            // After the offline attempt, Back pops the modal that opened, and the wait for the
            // indicator to stop gives the retry a settled dashboard.
            WaitFor(() => Top == home && !Named<ActivityIndicator>(home, "pbar1").IsRunning, "the dashboard again");
            ClickImage(home, "rt3.png");
            var page = WaitPage<interested>();
            var list = Find<ListView>(page);
            WaitFor(() => Items<accpeted>(list).Count == 2, "two interests");
            Assert.Equal(new[] { "Asha Accepted", "Sara Waiting" }, Items<accpeted>(list).Select(a => a.fullname + " " + a.status));
            // Selecting the waiting entry gives an alert instead of opening details.
            Run(() => list.SelectedItem = Items<accpeted>(list)[1]);
            WaitSeen("alert \"Alert\": Sara has not accpeted your request yet");
            // The selection is reset before the next pick.
            Run(() => list.SelectedItem = null);
            Offline(() => Run(() => list.SelectedItem = Items<accpeted>(list)[0]));
            Back();
            WaitFor(() => Top == page && !Named<ActivityIndicator>(page, "pbar1").IsRunning, "my interests again");
            Run(() => list.SelectedItem = Items<accpeted>(list)[0]);
            var details = WaitPage<Details>();
            WaitFor(() => Named<Label>(details, "txt1").Text == "Asha", "Asha's details");
            // Asha's contact1 is "90000" + "2" = "900002", and she has no alternate contact.
            Assert.Equal("900002 ,Alternate contact: Not Given", Run(() => Named<Label>(details, "txt3").Text));
            Back();
            WaitFor(() => Top == page && !Named<ActivityIndicator>(page, "pbar1").IsRunning, "my interests again");
            // A local function finds the label again each time, because rows may be rebuilt when
            // the list reloads.
            Label ViewBiodata() => Find<Label>(Rows(list)[0], l => l.Text == "View Biodata");
            Tap(ViewBiodata());
            WaitPage<profileView>();
            WaitSeen("alert \"Alert\": User has not uploaded biodata");
            Back();
            WaitFor(() => Top == page && !Named<ActivityIndicator>(page, "pbar1").IsRunning, "my interests again");
            Offline(() => Tap(ViewBiodata()));
            // The collection instance is kept so the wait below can tell, by reference, when the
            // page has assigned a fresh one.
            var shown = Run(() => list.ItemsSource);
            Back();
            WaitFor(() => Top == page && list.ItemsSource != shown, "my interests reloaded");
            Put("Users/k2", "null");
            Tap(ViewBiodata());
            // Asha's record is gone, and the same no-biodata alert follows. The count must reach
            // two because WaitSeen would already match the first alert.
            WaitFor(() => Seen.Count(s => s.Contains("User has not uploaded biodata")) == 2, "the gone profile's biodata");
        }

        [Fact]
        public void AcceptingARequestShowsTheAccepterInTheSendersInterests()
        {
            SeedPeople();
            Put("Users/k7", User("7", "Zaid", "Male"));
            Put("requests/r1", new requests { userid = "1", idList = "2,", accpetedList = "", rejectedList = "" });
            // User 5 asked both 3 and 2; after 2 rejects, "3," stays in idList and "2," moves to
            // rejectedList.
            Put("requests/r5", new requests { userid = "5", idList = "3,2,", accpetedList = "", rejectedList = "" });
            Put("requests/r7", new requests { userid = "7", idList = "2,", accpetedList = "", rejectedList = "" });
            var home = SignIn("2");
            ClickImage(home, "rt4.png");
            var page = WaitPage<incRequests>();
            var list = Find<ListView>(page);
            WaitFor(() => !Named<ActivityIndicator>(page, "pbar1").IsRunning && Items<accpeted>(list).Count > 0, "the received requests");
            Assert.Equal(new[] { "Arif", "Omar", "Zaid" }, Items<accpeted>(list).Select(a => a.fullname));
            string[] Shown() => Items<accpeted>(list).Select(a => a.fullname + " " + a.status + " " + a.profileUrl).ToArray();
            Offline(() => Click(Rows(list)[0], "Accept"));
            // An accept attempted offline leaves user 1's record unchanged.
            Assert.Equal("2,", (string)Db("requests/r1/idList"));
            Click(Rows(list)[0], "Accept");
            WaitSeen("you can see the accepted profile in My Interests section");
            Assert.Equal(new[] { "", "2," }, new[] { (string)Db("requests/r1/idList"), (string)Db("requests/r1/accpetedList") });
            // User 2's own record is found by userid rather than by key.
            var own = Records("requests").Single(r => (string)r["userid"] == "2");
            Assert.Equal(new[] { "", "1," }, new[] { (string)own["idList"], (string)own["accpetedList"] });
            WaitFor(() => Items<accpeted>(list).Count == 2, "two requests left");
            Assert.Equal(new[] { "Omar Waiting mprf.png", "Zaid Waiting mprf.png" }, Shown());
            Offline(() => Click(Rows(list)[0], "Reject"));
            Click(Rows(list)[0], "Reject");
            WaitFor(() => Items<accpeted>(list).Count == 1, "one request left");
            Assert.Equal(new[] { "Zaid Waiting mprf.png" }, Shown());
            Assert.Equal(new[] { "3,", "2," }, new[] { (string)Db("requests/r5/idList"), (string)Db("requests/r5/rejectedList") });

            // Ends this app and signs in as user 1 from a fresh home folder with no saved sign-in.
            OtherPhone();
            home = SignIn("1");
            ClickImage(home, "rt3.png");
            var interests = WaitPage<interested>();
            var mine = Find<ListView>(interests);
            WaitFor(() => Items<accpeted>(mine).Count == 1, "Asha among my interests");
            Assert.Equal("Asha Accepted", Items<accpeted>(mine).Select(a => a.fullname + " " + a.status).Single());
            Run(() => mine.SelectedItem = Items<accpeted>(mine)[0]);
            WaitPage<Details>();
        }
    }
}
