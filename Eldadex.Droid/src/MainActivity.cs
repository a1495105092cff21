/*
 * Hosts the Xamarin.Forms app on Android and carries speech recognition results back into it.
 * OnCreate initializes Forms and loads App. If App.emailID is non-empty at that point, it sets a
 * repeating alarm that broadcasts an intent for ToastBroadcast carrying that id under "noti". A
 * recognizer started with VoiceRequest returns here, and its first match goes out through
 * MessagingCenter under "STT", with this activity as the IMessageSender.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Speech;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace Eldadex.Droid
{
    [Activity(Label = "Eldadex", Icon = "@drawable/icon")]
    public class MainActivity : FormsAppCompatActivity, IMessageSender
    {
        public const int VoiceRequest = 10;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            Forms.Init(this, savedInstanceState);
            LoadApplication(new App());
            if (!string.IsNullOrEmpty(App.emailID))
            {
                Intent intent = new Intent(this, typeof(ToastBroadcast));
                intent.PutExtra("noti", App.emailID);
                PendingIntent pendingIntent = PendingIntent.GetBroadcast(this, 0, intent, PendingIntentFlags.UpdateCurrent);
                AlarmManager alarmManager = (AlarmManager)GetSystemService(AlarmService);
                // The first broadcast comes 5000 ms from now, then one every 60000 ms; on Android,
                // setting it again with an equal pending intent replaces the earlier alarm.
                alarmManager.SetRepeating(AlarmType.Rtc, DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() + 5000, 60000, pendingIntent);
            }
        }

        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            if (requestCode == VoiceRequest && resultCode == Result.Ok)
            {
                var matches = data.GetStringArrayListExtra(RecognizerIntent.ExtraResults);
                if (matches.Count != 0)
                {
                    MessagingCenter.Send<IMessageSender, string>(this, "STT", matches[0]);
                }
            }
        }
    }
}
