// Stand-in for Google Play services ads (Android.Gms.Ads) and AndroidX.Core's NotificationCompat: every ad request
// is answered with "no ad" (no fill), and a notification builder builds the notification the manager keeps.
using Android.App;
using Android.Content;
using Android.Views;

namespace Android.Gms.Ads
{
    public class AdSize
    {
        public static readonly AdSize Banner = new AdSize(320, 50);

        public AdSize(int width, int height)
        {
            Width = width;
            Height = height;
        }

        public int Width { get; }

        public int Height { get; }
    }

    public class AdRequest
    {
        public const int ErrorCodeNoFill = 3;

        public class Builder
        {
            public AdRequest Build()
            {
                return new AdRequest();
            }
        }
    }

    public class AdListener
    {
        public virtual void OnAdLoaded()
        {
        }

        public virtual void OnAdFailedToLoad(int errorCode)
        {
        }
    }

    public class AdView : ViewGroup
    {
        public AdView(Context context) : base(context)
        {
        }

        public AdSize AdSize { get; set; }

        public string AdUnitId { get; set; }

        public AdListener AdListener { get; set; }

        /// <summary>
        /// In this stub every load fails before LoadAd returns, as it does in InterstitialAd, whose
        /// IsLoaded never turns true: a line is printed and OnAdFailedToLoad gets code 3 (no fill);
        /// the real AdView loads from the network.
        /// </summary>
        public void LoadAd(AdRequest request)
        {
            Launcher.Show("banner ad " + AdUnitId + ": no ad");
            AdListener?.OnAdFailedToLoad(AdRequest.ErrorCodeNoFill);
        }
    }

    public class InterstitialAd
    {
        public InterstitialAd(Context context)
        {
        }

        public string AdUnitId { get; set; }

        public AdListener AdListener { get; set; }

        public bool IsLoaded { get; private set; }

        public void LoadAd(AdRequest request)
        {
            Launcher.Show("interstitial ad " + AdUnitId + ": no ad");
            AdListener?.OnAdFailedToLoad(AdRequest.ErrorCodeNoFill);
        }

        public void Show()
        {
            if (IsLoaded)
                Launcher.Show("interstitial ad shown");
        }
    }
}

namespace AndroidX.Core.App
{
    public static class NotificationCompat
    {
        public class Builder
        {
            readonly Notification notification = new Notification();

            public Builder(Context context, string channelId)
            {
            }

            /// <summary>
            /// Like the defaults, when, small icon and content info setters, this ignores its value
            /// here; only the title, text and content intent are kept.
            /// </summary>
            public Builder SetAutoCancel(bool autoCancel) => this;

            public Builder SetContentIntent(PendingIntent intent)
            {
                notification.ContentIntent = intent;
                return this;
            }

            public Builder SetDefaults(int defaults) => this;

            public Builder SetWhen(long when) => this;

            public Builder SetSmallIcon(int icon) => this;

            public Builder SetContentTitle(string title)
            {
                notification.Title = title;
                return this;
            }

            public Builder SetContentText(string text)
            {
                notification.Text = text;
                return this;
            }

            public Builder SetContentInfo(string info) => this;

            public Notification Build()
            {
                return notification;
            }
        }
    }
}
