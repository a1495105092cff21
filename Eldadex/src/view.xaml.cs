using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Eldadex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class view : ContentPage
    {
        /// <summary>
        /// biodata is the address of the biodata; empty or whitespace shows an alert and leaves both web1 and img1
        /// hidden.
        /// </summary>
        public view(string biodata)
        {
            InitializeComponent();
            // The interstitial is requested before the content is chosen, so it shows on every
            // open, including when nothing was uploaded.
            DependencyService.Get<IAdmobInterstitial>().
                       Show("ca-app-pub-0000000000000000/0000000000");
            // Extension check is a substring match, so a URL containing ".jpg" anywhere counts as
            // an image.
            if (String.IsNullOrWhiteSpace(biodata))
            {
                DisplayAlert("Alert", "User has not uploaded biodata", "Ok");
            }
            else if (biodata.Contains(".png") || biodata.Contains(".jpg") || biodata.Contains(".jpeg"))
            {
                web1.IsVisible = false;
                img1.IsVisible = true;
                img1.Source = biodata;
            }
            else
            {
                web1.IsVisible = true;
                img1.IsVisible = false;
                // biodata is escaped, so query characters in it stay part of the document's address.
                web1.Source = new Uri("https://docs.google.com/gview?embedded=true&url=" + Uri.EscapeDataString(biodata));
            }
           
        }
    }
}
