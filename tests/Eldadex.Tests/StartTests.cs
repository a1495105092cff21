/*
 * Checks what a launch shows, based on the saved sign-in: the welcome page with a closed sign-in
 * sheet when none is saved, the side menu with matches when the saved user exists, and the error
 * page when that user is not in the database.
 */
using System.Linq;
using Xamarin.Forms;
using Xunit;

namespace Eldadex.Tests
{
    public class StartTests : Phone
    {
        [Fact]
        public void WithoutSavedSignInTheWelcomePageShowsAndSignInOpensTheSheet()
        {
            Launch();
            var page = WaitPage<MainPage>();
            var sheet = Find<CustomBottomSheet>(page);
            Assert.True(Run(() => sheet.IsInitiated && !sheet.IsVisible));
            Click(page, "Sign In");
            WaitFor(() => sheet.IsOpen && sheet.IsVisible, "the sign-in sheet");
        }

        [Fact]
        public void WithSavedSignInTheSideMenuShowsWithMatches()
        {
            Seed(User("1", "Arif", "Male"), User("2", "Asha", "Female"), User("3", "Sara", "Female"));
            Launch("1");
            var main = Run(() => Application.Current.MainPage as MasterDetailPage);
            Assert.IsType<userMasterPage>(Run(() => main.Master));
            var matches = WaitPage<profiles>();
            var list = Find<ListView>(matches);
            WaitFor(() => Items<Model.Users>(list).Count == 2, "two matches");
            // The male user sees the two seeded women, not himself.
            Assert.Equal(new[] { "Asha", "Sara" }, Items<Model.Users>(list).Select(u => u.fullname));
            WaitFor(() => Named<Label>(main.Master, "txt1").Text == "Arif", "the side menu's name");
        }

        [Fact]
        public void WithSavedSignInOfAGoneUserTheErrorPageShows()
        {
            Seed(User("2", "Asha", "Female"));
            // The saved id 1 has no user, because only user 2 is seeded.
            Launch("1");
            WaitPage<errorMessage>();
        }
    }
}
