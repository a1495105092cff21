/*
 * Backs the shared AdmobBannerView with an AdMob banner of standard size that starts loading as
 * soon as the element is attached.
 */
using Android.Gms.Ads;
using Android.Views;
using Android.Widget;
using Android.App;
using Android.Graphics;
using Android.OS;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Eldadex.Droid;
using Eldadex;
[assembly: ExportRenderer(typeof(AdmobBannerView), typeof(AdmobBanner))]

namespace Eldadex.Droid
{
  public  class AdmobBanner : ViewRenderer<AdmobBannerView, AdView>
    {
        protected override void OnElementChanged(ElementChangedEventArgs<AdmobBannerView> e)
        {
            base.OnElementChanged(e);
            // Control is null only before a native view has been set, so the banner is created and
            // its ad requested just once per renderer.
            if (Control == null)
            {
                var ad = new AdView(Forms.Context);
            ad.AdSize = AdSize.Banner;
                ad.AdUnitId = "ca-app-pub-XXXXXXXXXXXXXXXX/XXXXXXXXXX";
                var adRequest = new AdRequest.Builder();

                ad.LoadAd(adRequest.Build());

                SetNativeControl(ad);
            }
        }
    }
}
