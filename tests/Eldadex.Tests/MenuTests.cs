/*
 * Checks the side menu of the MasterDetailPage, the new-message notification and the ad requests.
 * The menu's NavigationItems are told apart by their CommandParameter, and taps wait until their
 * Command is set. Sections 1 to 11 and 14 each open their page and lead back to the matches page,
 * either through the section's own flow or by popping the detail stack; 12 shares and 13 logs out,
 * ending the app.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading;
using Eldadex.Model;
using Xamarin.Forms;
using Xunit;

namespace Eldadex.Tests
{
    /// <summary>The side menu, the new-message notification and the ads.</summary>
    public class MenuTests : Phone
    {
        [Fact]
        public void SideMenuOpensEachSectionAndLogsOut()
        {
            var arif = User("1", "Arif", "Male");
            // Without a profile address the menu shows the mprf.png picture.
            arif.profileUrl = null;
            Seed(arif, User("2", "Asha", "Female"));
            Launch("1");
            var main = Run(() => (MasterDetailPage)Application.Current.MainPage);
            var menu = Run(() => main.Master);
            NavigationItem Item(string number) => Find<NavigationItem>(menu, i => (string)i.CommandParameter == number);
            WaitFor(() => Item("1").Command != null, "the side menu");
            Assert.Equal("mprf.png", Source(Named<Image>(menu, "img1")));
            Assert.Equal(14, Run(() => All(menu).OfType<NavigationItem>().Count()));
            var sections = new (string, Type)[]
            {
                ("1", typeof(profiles)), ("2", typeof(shortlisted)), ("3", typeof(interested)), ("4", typeof(incRequests)),
                ("14", typeof(messages)), ("5", typeof(upload)), ("6", typeof(view)), ("7", typeof(settings)), ("8", typeof(contact)),
                ("9", typeof(kiam)), ("10", typeof(man)), ("11", typeof(privacy))
            };
            foreach (var (number, page) in sections)
            {
                Run(() => main.IsPresented = true);
                Tap(Item(number));
                // Each tap must also close the menu.
                WaitFor(() => Top.GetType() == page && !main.IsPresented, page.Name);
                if (page == typeof(upload))
                {
                    var before = Run(() => menu.BindingContext);
                    PickFile("menu.png", "biodata from the menu");
                    ClickImage(Top, "upl.png");
                    WaitSeen("Biodata uploaded");
                    // After an upload the menu gets a new BindingContext, so it shows the stored
                    // user again.
                    WaitFor(() => menu.BindingContext != before, "the side menu's user again");
                }
                else if (page == typeof(contact))
                {
                    Type(Top, "ent4", "Sent from the menu");
                    Click(Top, "Submit");
                    WaitSeen("Thank you for contacting us");
                }
                else
                {
                    if (page == typeof(view))
                        Assert.Equal((string)Db("Users/k1/future1"), Source(Named<Image>(Top, "img1")));
                    // Other sections are left by popping the detail page, which must bring the
                    // matches page back.
                    Run(() => ((NavigationPage)main.Detail).PopAsync());
                }
                WaitPage<profiles>();
            }
            Assert.Equal("biodata from the menu", new HttpClient().GetStringAsync((string)Db("Users/k1/future1")).Result);
            Assert.Equal("Sent from the menu", (string)Records("Issues").Single()["issueText"]);
            var matches = WaitPage<profiles>();
            Tap(Item("8"));
            WaitPage<contact>();
            Offline(() =>
            {
                Back();
                // Going back offline raises two alerts, one from the side menu and one from the
                // matches page.
                WaitFor(() => Seen.Count(s => s.Contains("Error Occured")) == 2, "the side menu's and the matches' alerts");
            });
            Tap(Item("8"));
            WaitPage<contact>();
            // With the user's record set to null, returning must still settle on the matches page
            // with its spinner stopped.
            Put("Users/k1", "null");
            Back();
            WaitFor(() => Top == matches && !Named<ActivityIndicator>(matches, "pbar1").IsRunning, "the matches again");
            Tap(Item("12"));
            WaitSeen("share sheet \"Eldadex\": Hi,looking for perfect partner");
            Tap(Item("13"));
            WaitEnded();
            Assert.False(File.Exists(SavedSignIn));
        }

        [Fact]
        public void ANewMessageIsNotifiedWhileSignedIn()
        {
            Seed(User("1", "Arif", "Male"), User("2", "Asha", "Female"));
            Put("EldadexMessages/m1", new EldadexMessages { senderNumber = "2@mail.example", receiverNumber = "1@mail.example", senderName = "Asha", message = "Salaam", ch = "check" });
            Launch("1");
            // Seven seconds pass without a connection between the two launches; the notification
            // is awaited after the second one.
            Offline(() => Thread.Sleep(7000), null);
            Launch("1");
            WaitSeen("notification: New Messages : Asha has sent you message,Please open Eldadex app and go to messages section");
        }

        [Fact]
        public void AdsAskForBannersAndInterstitialsAndGetNone()
        {
            Seed(User("1", "Arif", "Male"));
            var home = SignIn("1");
            // Signing in asks for a banner and opening a section asks for an interstitial; neither
            // gets an ad.
            WaitSeen("banner ad ca-app-pub-XXXXXXXXXXXXXXXX/XXXXXXXXXX: no ad");
            ClickImage(home, "rt2.png");
            WaitPage<shortlisted>();
            WaitSeen("interstitial ad ca-app-pub-XXXXXXXXXXXXXXXX/XXXXXXXXXX: no ad");
        }
    }
}
