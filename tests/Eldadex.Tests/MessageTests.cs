/*
 * Checks user 1's messages list and chat against messages stored under EldadexMessages, where
 * sender and receiver numbers are email addresses built from user ids and a ch of "check" is
 * cleared once the receiver is shown the message. OpenMessages seeds three users, launches the app
 * and opens the messages section through side menu item 14. The chat test waits on the rows drawn
 * in the history stack, on read marks and sent records in the database, and on the uploaded file's
 * content.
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
    /// <summary>The messages list, its search by name, and the chat.</summary>
    public class MessageTests : Phone
    {
        /// <summary>
        /// The sender id doubles as the sender name, so a received message's row shows the id
        /// rather than a name.
        /// </summary>
        static EldadexMessages Message(string from, string to, string text, string date, string ch = "")
        {
            return new EldadexMessages { senderNumber = from + "@mail.example", receiverNumber = to + "@mail.example", senderName = from, message = text, date = date, ch = ch, points = "5" };
        }

        messages OpenMessages()
        {
            Seed(User("1", "Arif", "Male"), User("2", "Asha", "Female"), User("3", "Sara", "Female"));
            Launch("1");
            var menu = Run(() => ((MasterDetailPage)Application.Current.MainPage).Master);
            WaitFor(() => Find<NavigationItem>(menu, i => (string)i.CommandParameter == "14").Command != null, "the side menu");
            Tap(Find<NavigationItem>(menu, i => (string)i.CommandParameter == "14"));
            return WaitPage<messages>();
        }

        [Fact]
        public void MessagesListsTheConversationsAndSearchesByName()
        {
            // m0 is between users 2 and 3 and must be left out; m1 is unread by user 1, and m2 was
            // sent by user 1.
            Put("EldadexMessages", new
            {
                m0 = Message("2", "3", "Hi Sara", "0", "check"),
                m1 = Message("2", "1", "Salaam", "1", "check"),
                m2 = Message("1", "3", "Hello Sara", "2")
            });
            var page = OpenMessages();
            var list = Find<ListView>(page);
            WaitFor(() => Items<msgHome>(list).Count == 2, "two conversations");
            // Asha's row shows "2" from the message's senderName plus the unread text; Sara's row
            // has her name from the users, since user 1 sent that message, and an empty mark.
            Assert.Equal(new[] { "2 New messages", "Sara " }, Items<msgHome>(list).Select(m => m.senderName + " " + m.chk));
            Type(page, "ent1", "SA");
            // The search ignores case: "SA" finds Sara.
            Tap(Find<Image>(page, i => Source(i) == "gt1.png"));
            WaitFor(() => Items<msgHome>(list).Count == 1 && Items<msgHome>(list)[0].senderName == "Sara", "Sara found");
            Type(page, "ent1", "");
            // Clearing the text restores both rows at once, without pressing the search button.
            Assert.Equal(2, Items<msgHome>(list).Count);
        }

        [Fact]
        public void ChatShowsTheHistorySendsTextAndFilesAndPollsNewMessages()
        {
            Put("EldadexMessages", new
            {
                m1 = Message("2", "1", "Salaam", "1", "check"),
                m2 = Message("1", "2", "Wa alaikum", "2", "check"),
                m3 = Message("2", "1", "http://127.0.0.1:1/v0/b/chat-files.example/o/7a.png?alt=media", "3", "check"),
                m4 = Message("3", "1", "Not for this chat", "4", "check")
            });
            var page = OpenMessages();
            var list = Find<ListView>(page);
            WaitFor(() => Items<msgHome>(list).Any(m => m.senderNumber == "2@mail.example"), "Asha's conversation");
            Run(() => list.SelectedItem = Items<msgHome>(list).First(m => m.senderNumber == "2@mail.example"));
            var chat = WaitPage<msgMain>();
            var history = Named<StackLayout>(chat, "st1");
            // Image children are sent files; every other child is a stack whose first label holds
            // the text.
            string[] Shown() => Run(() => history.Children.Select(v => v is Image image ? "image " + Source(image) : ((Label)((StackLayout)v).Children[0]).Text).ToArray());
            // m4 comes from user 3, so the history holds the three messages with Asha, the link
            // among them shown as an image.
            WaitFor(() => Shown().Length == 3, "the history");
            Assert.Equal(new[] { "Salaam", "Wa alaikum", "image http://127.0.0.1:1/v0/b/chat-files.example/o/7a.png?alt=media" }, Shown());
            // Only messages received in this chat lose their mark; m2, sent by user 1, and m4,
            // from another chat, keep it.
            WaitFor(() => (string)Db("EldadexMessages/m1/ch") == "" && (string)Db("EldadexMessages/m3/ch") == "", "the read marks");
            Assert.Equal(new[] { "check", "check" }, new[] { (string)Db("EldadexMessages/m2/ch"), (string)Db("EldadexMessages/m4/ch") });

            Type(chat, "sendText", "How are you?");
            Tap(Find<Image>(chat, i => Source(i) == "sendButton.png"));
            WaitFor(() => Records("EldadexMessages").Any(m => (string)m["message"] == "How are you?"), "the sent text");

            Tap(Find<Image>(chat, i => Source(i) == "att.png"));
            // Without a file the pick is cancelled, and only the spinner must stop.
            WaitFor(() => !Named<ActivityIndicator>(chat, "pbar1").IsRunning, "the cancelled pick");
            var file = Path.Combine(Work, "photo.png");
            File.WriteAllText(file, "a photo");
            Environment.SetEnvironmentVariable("PICK_FILE", file);
            Tap(Find<Image>(chat, i => Source(i) == "att.png"));
            // The sent message is the storage address, in the chat bucket and carrying the file
            // name.
            WaitFor(() => Records("EldadexMessages").Any(m => ((string)m["message"]).Contains("chat-files.example")
                && ((string)m["message"]).Contains("photo.png")), "the sent file");
            var url = Records("EldadexMessages").Select(m => (string)m["message"]).Single(m => m.Contains("photo.png"));
            Assert.Equal("a photo", new HttpClient().GetStringAsync(url).Result);
            Assert.Equal("image " + url, Shown().Last());

            Put("EldadexMessages/m9", Message("2", "1", "Fine, thanks", "9", "check"));
            // New messages arrive by polling, without reopening the chat.
            WaitFor(() => Shown().Last() == "Fine, thanks", "the polled message");
            Offline(() => Thread.Sleep(3500), null);
            Put("EldadexMessages/m10", Message("2", "1", "Salaam", "10", "check"));
            // A message that repeats earlier words must still be added rather than dropped as
            // already shown.
            WaitFor(() => Shown().Last() == "Salaam", "the same words again");
            Back();
        }
    }
}
