/*
 * Shows a full-screen AdMob interstitial on request. Show builds a fresh ad for the given unit,
 * attaches a listener holding that ad, and starts loading. The listener displays the ad once the
 * load finishes.
 */
using Android.App;
using Android.Content;
using Android.Gms.Ads;
using Eldadex;
using Eldadex.Droid;

[assembly: Xamarin.Forms.Dependency(typeof(AdmobInterstitial))]
namespace Eldadex.Droid
{
    public class AdmobInterstitial : IAdmobInterstitial
    {
        private InterstitialAd _ad;

        public void Show(string adUnit)
        {
            Context context = Application.Context;
        
            _ad = new InterstitialAd(context);
            _ad.AdUnitId = adUnit;

            var adListener = new InterstitialAdListener(_ad);
            adListener.OnAdLoaded();

            _ad.AdListener = adListener;

            var builder = new AdRequest.Builder();
            _ad.LoadAd(builder.Build());
        }
    }

    public class InterstitialAdListener : AdListener
    {
        readonly InterstitialAd _ad;

        public InterstitialAdListener(InterstitialAd ad)
        {
            _ad = ad;
        }

        /// <summary>
        /// The ad SDK calls this when loading completes; IsLoaded is checked so Show runs only on
        /// an ad that is ready.
        /// </summary>
        public override void OnAdLoaded()
        {
            base.OnAdLoaded();

            if (_ad.IsLoaded)
            {
                _ad.Show();
            }
        }

    }
}
