/*
 * Shows an interstitial ad through the platform service, then loads the manual page into the web1
 * view.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Eldadex;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class man : ContentPage
{
public man()
    {
        InitializeComponent();
        DependencyService.Get<IAdmobInterstitial>().Show("ca-app-pub-XXXXXXXXXXXXXXXX/XXXXXXXXXX");
        web1.Source = new System.Uri("https://docs.example/app-manual");
    }
    }
