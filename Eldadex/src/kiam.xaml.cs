/*
 * Page that shows an interstitial ad when it is built and then loads a fixed web address into its
 * web view.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Eldadex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class kiam : ContentPage
    {
        public kiam()
        {
            InitializeComponent();
            // Resolves the interstitial implementation registered for this platform and shows it
            // before the web view source is set.
            DependencyService.Get<IAdmobInterstitial>().Show("YOUR_ADMOB_INTERSTITIAL_UNIT_ID");

            web1.Source = new Uri("https://files.example/kitabun-eldadex/view");
        }
    }
}
