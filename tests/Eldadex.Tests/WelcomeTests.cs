/*
 * Drives the welcome page's flows end to end, starting with no saved sign-in. Each test fills a
 * form, checks alerts through Seen, messages in the sheet's txt1r label, and the records stored on
 * the server. Most flows first submit with the server stopped, then check that the page stays in
 * view and nothing was stored before the real submission succeeds.
 */
using System.Linq;
using Xamarin.Forms;
using Xunit;

namespace Eldadex.Tests
{
    /// <summary>The jobs of the welcome page: sign up, sign in, forgot password, contact us.</summary>
    public class WelcomeTests : Phone
    {
        /// <summary>
        /// Returns the sheet without waiting for it to open; callers go on to type into it.
        /// </summary>
        CustomBottomSheet OpenSheet()
        {
            Launch();
            var page = WaitPage<MainPage>();
            Click(page, "Sign In");
            return Find<CustomBottomSheet>(page);
        }

        string SheetMessage(CustomBottomSheet sheet) => Run(() => Named<Label>(sheet, "txt1r").Text);

        [Fact]
        public void SignUpStoresTheNewUserAndReturnsToTheWelcomePage()
        {
            Launch();
            Click(WaitPage<MainPage>(), "Sign Up");
            var page = WaitPage<register>();
            Click(page, "Create");
            WaitSeen("Please enter all mandatory fields");
            // Fills every field the form needs; other fields stay empty.
            foreach (var (name, text) in new[] { ("ent1", "Nadia"), ("ent2", "9111"), ("ent4", "nadia@mail.example"), ("ent5", "Kochi"), ("ent7", "682001"), ("ent10", "27"), ("ent13", "secret") })
                Type(page, name, text);
            // Index 1 ends up stored as gender "Female", with profile "fprf.png".
            Run(() => Named<Picker>(page, "picker").SelectedIndex = 1);
            Offline(() => Click(page, "Create"));
            Assert.Same(page, Top);
            Assert.Empty(Records("Users"));
            Click(page, "Create");
            WaitSeen("Congrats your profile have been successfully created");
            WaitPage<MainPage>();
            var user = Records("Users").Single();
            Assert.Equal(new[] { "Nadia", "nadia@mail.example", "Female", "fprf.png", "secret", "true" },
                new[] { "fullname", "mailid", "gender", "profileUrl", "password", "isActivated" }.Select(f => (string)user[f]));
        }

        [Fact]
        public void SignInOpensTheSideMenuAndTheHomeDashboardAndSavesTheSignIn()
        {
            Seed(User("1", "Arif", "Male"), User("2", "Asha", "Female"));
            var home = SignIn("1");
            Assert.IsType<MasterDetailPage>(Run(() => Application.Current.MainPage));
            WaitFor(() => Named<Label>(home, "txt1").Text == "Arif" && Source(Named<Image>(home, "img1")) == "mprf.png", "the dashboard's name and photo");
            // After a real sign-in the saved record holds the user's name, unlike the "name" that
            // Launch writes.
            Assert.Equal("eldadex_978[1[Arif", System.IO.File.ReadAllText(SavedSignIn));
            ClickImage(home, "rt11.png");
            WaitPage<privacy>();
            // Going back from the privacy page while offline brings the default error alert, yet
            // the dashboard ends up on top.
            Offline(Back);
            Assert.Same(home, Top);
        }

        [Theory]
        [InlineData("", "", "Please enter email and password")]
        [InlineData("nobody@mail.example", "pw", "No user exists with this mail id")]
        [InlineData("1@mail.example", "wrong", "mail id and password doesnot match")]
        [InlineData("2@mail.example", "pw2", "Account Deactivated,Contact-support@mail.example")]
        public void SignInRefusesWithTheReason(string mail, string password, string reason)
        {
            var deactivated = User("2", "Asha", "Female");
            // User 2 is seeded but deactivated, for the last case.
            deactivated.isActivated = "false";
            Seed(User("1", "Arif", "Male"), deactivated);
            var sheet = OpenSheet();
            Type(sheet, "phone", mail);
            Type(sheet, "PasswordEntry", password);
            Click(sheet, "Login");
            WaitFor(() => SheetMessage(sheet) == reason, reason);
            Assert.IsType<MainPage>(Top);
            // No refused sign-in may leave a saved sign-in behind.
            Assert.False(System.IO.File.Exists(SavedSignIn));
        }

        [Fact]
        public void ForgotPasswordStoresTheNewPassword()
        {
            var user = User("1", "Arif", "Male");
            Seed(user);
            var sheet = OpenSheet();
            Type(sheet, "phone", "nobody@mail.example");
            Tap(Find<Label>(sheet, l => l.Text == "Forgot Password"));
            // An unknown mail shows its message in the sheet and opens no new page.
            WaitFor(() => SheetMessage(sheet) == "No student exists with this email", "the unknown mail");
            Type(sheet, "phone", "1@mail.example");
            Tap(Find<Label>(sheet, l => l.Text == "Forgot Password"));
            var page = WaitPage<forgotPassword>();
            Type(page, "ent1", "new1");
            Type(page, "ent2", "new2");
            Click(page, "Submit");
            WaitSeen("Password and confirm password doesnot match");
            Type(page, "ent2", "new1");
            Offline(() => Click(page, "Submit"));
            // Removing the user between attempts makes the submit fail with an alert and stay on
            // the page; seeding the user again lets it succeed.
            Put("Users/k1", "null");
            Click(page, "Submit");
            WaitSeen("alert \"Alert\": No student exists with this email");
            Assert.Same(page, Top);
            Seed(user);
            Click(page, "Submit");
            WaitSeen("Data Updated..");
            WaitPage<MainPage>();
            // The new password is stored under user 1's key.
            Assert.Equal("new1", (string)Db("Users/k1/password"));
        }

        [Fact]
        public void ContactUsBeforeSignInStoresTheIssue()
        {
            var sheet = OpenSheet();
            Tap(Find<Label>(sheet, l => l.Text == "Contact us"));
            var page = WaitPage<unContact>();
            Click(page, "Submit");
            WaitSeen("Please enter all mandatory fields");
            Type(page, "ent2", "Nadia");
            Type(page, "ent3", "nadia@mail.example");
            Type(page, "ent4", "Cannot sign up");
            Offline(() => Click(page, "Submit"));
            Assert.Same(page, Top);
            Click(page, "Submit");
            WaitSeen("Thank you for contacting us");
            WaitPage<MainPage>();
            // The issue is stored under Issues with name, email and issueText.
            var issue = Records("Issues").Single();
            Assert.Equal(new[] { "Nadia", "nadia@mail.example", "Cannot sign up" }, new[] { "name", "email", "issueText" }.Select(f => (string)issue[f]));
        }
    }
}
