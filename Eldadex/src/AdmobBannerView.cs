/*
 * Declares a Xamarin.Forms ContentView subclass that adds no content or behavior of its own.
 */
using Xamarin.Forms;

namespace Eldadex
{
    public class AdmobBannerView : ContentView
    {
        public AdmobBannerView()
        {
        }
    }
}
