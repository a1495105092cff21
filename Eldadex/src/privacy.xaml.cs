/*
 * Loads the XAML layout, shows an interstitial ad through a platform service, then opens a web
 * page in web1.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Eldadex
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class privacy : ContentPage
	{
		public privacy()
		{
			// Runs first because web1 is unset until the XAML loads.
			InitializeComponent();
            DependencyService.Get<IAdmobInterstitial>().Show("YOUR_ADMOB_INTERSTITIAL_UNIT_ID");
            web1.Source = new Uri("https://privacy-policy.example/policy");


        }
    }
}
