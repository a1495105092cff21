/*
 * Builds the main tabbed screen: the constructor loads the XAML layout, then adds four child
 * pages, each built from the given user with its own icon and title.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Plugin.Connectivity;
using Firebase.Database;
using Firebase.Database.Query;
using Eldadex.Model;

namespace Eldadex {
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class homeTabbed : TabbedPage {
		public homeTabbed (Users user) {
			// This runs first so the page's XAML-defined content exists before any tabs are added.
			InitializeComponent ();
            // Tabs show in the order added, and all four pages receive the same user object.
            Children.Add(new profiles(user) { IconImageSource = "e1.png", Title = "Home" });
            Children.Add(new shortlisted(user) { IconImageSource = "sh1.png", Title = "Shortlisted" });
            Children.Add(new interested(user) { IconImageSource = "bh1.png", Title = "Intersted" });
            Children.Add(new settings(user) { IconImageSource = "se.png", Title = "Settings" });
        }
    }
}
