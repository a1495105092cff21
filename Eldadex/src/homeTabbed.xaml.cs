using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Plugin.Connectivity;
using Firebase.Database;
using Firebase.Database.Query;
using Eldadex.Model;

namespace Eldadex {
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class homeTabbed : TabbedPage {
		/// <summary>
		/// Builds the four bottom tabs once, when the page is constructed.
		/// </summary>
		public homeTabbed (Users ct) {
			InitializeComponent ();
            // Tabs show in the order added, and all four pages receive the same ct object.
            Children.Add(new profiles(ct) { IconImageSource = "e1.png", Title = "Home" });
            Children.Add(new shortlisted(ct) { IconImageSource = "sh1.png", Title = "Shortlisted" });
            Children.Add(new interested(ct) { IconImageSource = "bh1.png", Title = "Intersted" });
            Children.Add(new settings(ct) { IconImageSource = "se.png", Title = "Settings" });
        }
    }
}
