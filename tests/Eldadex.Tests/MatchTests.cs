/*
 * Checks how a signed-in man sees, searches and marks women members. SeedMatches stores two men
 * and three women who differ in city, state, language, mathFollowed, age, marital status and
 * qualification, so user 1's match list holds exactly the three women, in seeded order. Matches
 * waits for that list, Names reads the names from its ListView, and OpenSearch reaches the
 * advanced search page. Search tests set the picker, the age slider and the entries, submit, and
 * compare the names shown once the matches page is back with its spinner stopped. Shortlist and
 * interest tests read the comma-terminated id lists stored under inter and requests and the SMS
 * lines logged by the test server.
 */
using System;
using System.IO;
using System.Linq;
using Eldadex.Model;
using Xamarin.Forms;
using Xamarin.RangeSlider.Forms;
using Xunit;

namespace Eldadex.Tests
{
    /// <summary>Browse matches, advanced and speech search, profile details, shortlisted.</summary>
    public class MatchTests : Phone
    {
        /// <summary>
        /// User sets id, name, gender, city and age; the remaining search fields are filled here so
        /// that each woman differs on them.
        /// </summary>
        static Users Woman(string id, string name, string city, string state, string language, string math, string age, string marital, string qualification)
        {
            var user = User(id, name, "Female", city, age);
            user.state = state;
            user.language = language;
            user.mathFollowed = math;
            user.maritalStatus = marital;
            user.qualification = qualification;
            return user;
        }

        void SeedMatches()
        {
            Seed(User("1", "Arif", "Male"), User("5", "Omar", "Male"),
                Woman("2", "Asha", "Pune", "Kerala", "Malayalam", "Shafi", "25", "Unmarried", "BSc"),
                Woman("3", "Sara", "Kochi", "Goa", "Urdu", "Hanafi", "35", "Married", "MSc"),
                Woman("4", "Lina", "Pune", "Goa", "Tamil", "Hanafi", "45", "Divorcee", "BSc"));
        }

        profiles Matches()
        {
            var page = WaitPage<profiles>();
            WaitFor(() => Items<Users>(Find<ListView>(page)).Count == 3, "the three matches");
            return page;
        }

        static string[] Names(Page page) => Items<Users>(Find<ListView>(page)).Select(u => u.fullname).ToArray();

        adsearch OpenSearch(profiles page)
        {
            // Toolbar items cannot be tapped like views, so the item is activated through
            // IMenuItemController, which raises its Clicked event and runs its command.
            Run(() => ((IMenuItemController)page.ToolbarItems.Single(t => t.Text == "Search")).Activate());
            return WaitPage<adsearch>();
        }

        [Fact]
        public void BrowseMatchesListsTheOtherGenderAndOpensDetailsAndChat()
        {
            SeedMatches();
            Launch("1");
            var page = Matches();
            Assert.Equal(new[] { "Asha", "Sara", "Lina" }, Names(page));
            var list = Find<ListView>(page);
            // Selecting the second item opens Sara's details, where her age of 35 reads "35
            // Years".
            Run(() => list.SelectedItem = Items<Users>(list)[1]);
            var details = WaitPage<profileDetails>();
            Assert.Equal(new[] { "Sara", "35 Years", "Kochi" }, Run(() => new[] { "txt1", "txt2", "txtLocation" }.Select(n => Named<Label>(details, n).Text).ToArray()));
            // Going back offline must leave the list as it was rather than empty it.
            Offline(Back);
            WaitFor(() => Top == page && !Named<ActivityIndicator>(page, "pbar1").IsRunning, "the matches again");
            Assert.Equal(new[] { "Asha", "Sara", "Lina" }, Names(page));
            // The chat icon in the third row opens the chat with Lina.
            ClickImage(Rows(list)[2], "chat.png");
            var chat = WaitPage<msgMain>();
            Assert.Equal("Lina", Run(() => Named<Label>(chat, "lb1").Text));
        }

        /// <summary>
        /// A member is listed when any one filter matches: with Married, ages 40 to 50 and MSc,
        /// Sara matches on status and education and Lina, at 45, on age. The full 18 to 79 range
        /// adds nobody, text filters ignore case, as "pune" and "hanafi" show, and these results
        /// keep the seeded order.
        /// </summary>
        [Theory]
        [InlineData("Any", 18, 79, "", "", "", "", "pune", "Asha,Lina")]
        [InlineData("Any", 18, 79, "hanafi", "", "", "", "", "Sara,Lina")]
        [InlineData("Any", 18, 79, "", "urdu", "", "", "", "Sara")]
        [InlineData("Any", 18, 79, "", "", "", "goa", "", "Sara,Lina")]
        [InlineData("Married", 40, 50, "", "", "MSc", "", "", "Sara,Lina")]
        [InlineData("Any", 30, 40, "", "", "", "", "", "Sara")]
        [InlineData("Any", 18, 79, "", "urdu", "MSc", "", "", "Sara")]
        public void AdvancedSearchFiltersTheMatches(string marital, float lower, float upper, string math, string language, string education, string state, string city, string expected)
        {
            SeedMatches();
            Launch("1");
            var page = Matches();
            var search = OpenSearch(page);
            Run(() =>
            {
                Named<Picker>(search, "picker4").SelectedItem = marital;
                var ages = Named<RangeSlider>(search, "rangeSliderAge");
                // Lower is set before upper because the stub clamps a lower value to the current
                // upper one, so the order matters whenever a new lower lies above the old upper.
                ages.LowerValue = lower;
                ages.UpperValue = upper;
            });
            // Empty entries are typed too, so each row starts from blank fields.
            foreach (var (name, text) in new[] { ("ent2", math), ("ent3", language), ("ent4", education), ("ent5", state), ("ent6", city) })
                Type(search, name, text);
            Click(search, "Search Now");
            WaitFor(() => Top == page && !Named<ActivityIndicator>(page, "pbar1").IsRunning, "the search's results");
            Assert.Equal(expected, string.Join(",", Names(page)));
        }

        [Fact]
        public void AdvancedSearchPassesOverMembersWithoutTheSearchedDetails()
        {
            SeedMatches();
            // Nora has no age and no marital status; the search must pass over her rather than
            // fail, and she matches neither filter.
            Put("Users/k6", Woman("6", "Nora", "Kochi", "Goa", "Urdu", "Hanafi", "", null, "MSc"));
            Launch("1");
            var page = WaitPage<profiles>();
            WaitFor(() => Names(page).Length == 4, "the four matches");
            var search = OpenSearch(page);
            Run(() =>
            {
                Named<Picker>(search, "picker4").SelectedItem = "Divorcee";
                Named<RangeSlider>(search, "rangeSliderAge").LowerValue = 30;
                Named<RangeSlider>(search, "rangeSliderAge").UpperValue = 40;
            });
            Click(search, "Search Now");
            WaitFor(() => Top == page && !Named<ActivityIndicator>(page, "pbar1").IsRunning, "the search's results");
            // Lina, matched by status, comes ahead of Sara, matched by her age of 35, so these
            // results are not in seeded order.
            Assert.Equal(new[] { "Lina", "Sara" }, Names(page));
        }

        [Fact]
        public void SpeechSearchShowsTheMatchesForWhatWasHeard()
        {
            SeedMatches();
            Launch("1");
            var page = Matches();
            Put("Users/k6", Woman("6", "Nora", "Kochi", null, "Urdu", "Hanafi", "28", "Unmarried", "MSc"));
            var search = OpenSearch(page);
            ClickImage(search, "sp.png");
            // Without a speech text the recognizer hears nothing and the search page stays on top.
            WaitSeen("speech recognizer: nothing heard");
            Assert.Same(search, Top);
            Environment.SetEnvironmentVariable("SPEECH_TEXT", "pune");
            ClickImage(search, "sp.png");
            WaitSeen("speech recognizer: heard \"pune\"");
            // "pune" yields Asha and Lina; Nora, added after the list loaded, lives in Kochi and
            // has no state, so she must neither appear nor stop the search.
            WaitFor(() => Top == page && string.Join(",", Names(page)) == "Asha,Lina", "the matches in Pune");
        }

        [Fact]
        public void ProfileDetailsShortlistsAndSendsAndCancelsTheInterestRequest()
        {
            SeedMatches();
            // Shortlisted ids are stored as a comma-terminated list, with 12 already in it.
            Put("inter/k1", new inter { userid = "1", idList = "12," });
            var home = SignIn("1");
            ClickImage(home, "rt1.png");
            var page = Matches();
            var list = Find<ListView>(page);
            // Details still open offline; the icon clicks below are also offline and must leave
            // both icons unset and the spinner stopped.
            Offline(() => Run(() => list.SelectedItem = Items<Users>(list)[0]));
            var details = WaitPage<profileDetails>();
            string Icon(string name) => Run(() => ((FileImageSource)Named<ImageButton>(details, name).Source).File);
            Offline(() => ClickImage(details, Icon("int1")));
            Offline(() => ClickImage(details, Icon("int2")));
            Assert.Equal(new[] { "sh1.png", "bh1.png" }, new[] { Icon("int1"), Icon("int2") });
            Assert.False(Run(() => Named<ActivityIndicator>(details, "pbar1").IsRunning));
            // Each toggle waits for the icon to flip and the spinner to stop, so the stored record
            // is settled before it is read.
            void Toggle(string name, string expected)
            {
                ClickImage(details, Icon(name));
                WaitFor(() => Icon(name) == expected && !Named<ActivityIndicator>(details, "pbar1").IsRunning, expected);
            }
            Toggle("int1", "sh2.png");
            // Shortlisting 2 appends "2," to "12,", and removing it again leaves "12,".
            Assert.Equal("12,2,", (string)Records("inter").Single()["idList"]);
            Toggle("int1", "sh1.png");
            Assert.Equal("12,", (string)Records("inter").Single()["idList"]);
            Toggle("int2", "bh2.png");
            var request = Records("requests").Single();
            // The request record names user 1 as sender and "2," as the requested ids; cancelling
            // and sending again leaves a single record with the same list.
            Assert.Equal(new[] { "1", "2," }, new[] { (string)request["userid"], (string)request["idList"] });
            Toggle("int2", "bh1.png");
            Toggle("int2", "bh2.png");
            Assert.Equal("2,", (string)Records("requests").Single()["idList"]);
            // Each send or cancel texts the woman's phone, 900002 for id 2, with 91 put in front.
            Assert.Equal(new[]
            {
                "SMS to 91900002: HI Asha Hope you are having woderful day,This is to inform you that - Arif has sent you invite in Eldadex App,Please login to Eldadex App to see details",
                "SMS to 91900002: HI Asha Hope you are having woderful day,This is to inform you that - Arif has cancelled the invite in Eldadex App,Please ignore previous message for invite",
                "SMS to 91900002: HI Asha Hope you are having woderful day,This is to inform you that - Arif has sent you invite in Eldadex App,Please login to Eldadex App to see details"
            }, File.ReadAllLines(Server.SmsFile).TakeLast(3));
            Back();
            WaitPage<profiles>();
            // Clearing the selection first lets the same item be selected again, since setting an
            // unchanged SelectedItem raises no selection event.
            Run(() => list.SelectedItem = null);
            Run(() => list.SelectedItem = Items<Users>(list)[0]);
            details = WaitPage<profileDetails>();
            // Reopened details read the stored state: the request shows as sent and the profile as
            // not shortlisted.
            WaitFor(() => Icon("int2") == "bh2.png" && Icon("int1") == "sh1.png", "the stored request");
        }

        [Fact]
        public void ShortlistedListsTheShortlistedProfiles()
        {
            SeedMatches();
            // Users 2 and 4 are shortlisted, so the list must show Asha and Lina.
            Put("inter/k1", new inter { userid = "1", idList = "2,4," });
            var home = SignIn("1");
            // Opening the list offline and going back must bring the dashboard back with its
            // spinner stopped.
            Offline(() => ClickImage(home, "rt2.png"));
            Back();
            WaitFor(() => Top == home && !Named<ActivityIndicator>(home, "pbar1").IsRunning, "the dashboard again");
            ClickImage(home, "rt2.png");
            var page = WaitPage<shortlisted>();
            var list = Find<ListView>(page);
            WaitFor(() => Items<Users>(list).Count == 2, "two shortlisted");
            Assert.Equal(new[] { "Asha", "Lina" }, Items<Users>(list).Select(u => u.fullname));
            Run(() => list.SelectedItem = Items<Users>(list)[1]);
            WaitFor(() => Top is profileDetails details && Named<Label>(details, "txt1").Text == "Lina", "Lina's details");
        }
    }
}
