/*
 * Handles a broadcast carrying an email in the "noti" extra. When none of the app's notifications
 * is showing, it fetches every stored message from Firebase and keeps those addressed to that
 * email that are still flagged "check". It then posts a notification naming the sender of the last
 * match. Tapping the notification opens splashActivity with the title and text in its extras.
 */
using Android.App;
using Android.Content;
using AndroidX.Core.App;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Firebase.Database;
using Eldadex.Model;
using Xamarin.Forms;
using Firebase.Database.Query;
using Android.OS;
using Android.Service.Notification;
using Eldadex.Droid;
using Eldadex;
using Android.Widget;

namespace Eldadex.Droid
{
    [BroadcastReceiver]
    public class ToastBroadcast : BroadcastReceiver
    {
        public override async void OnReceive(Context context, Intent intent)
        {
            // GoAsync keeps the broadcast alive past the first await, and Finish must run at the
            // end or the system treats the receiver as still busy.
            var pendingResult = GoAsync();
            string email = intent.Extras.GetString("noti");

            NotificationManager notificationManager = (NotificationManager)Android.App.Application.Context.GetSystemService(Android.Content.Context.NotificationService);

            StatusBarNotification[] activeNotifications = notificationManager.GetActiveNotifications();

            // The receiver posts only when nothing from the app is on screen, so at most one
            // new-message alert shows at a time; otherwise the Firebase query is skipped entirely.
            if (activeNotifications.Count() == 0)
            {
                try
                {
                    var messages = await getMessages(email);

                    if (messages.Count() > 0)
                    {
                        string title = "New Messages ";
                        string text = messages.Last().senderName + " has sent you message,Please open Eldadex app and go to messages section";
                        // Channels exist only from Android 8.0. The id "Eldadex" must match the
                        // one passed to the builder below, or the notification is not shown on
                        // those versions.
                        if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
                        {
                            var channel = new NotificationChannel("Eldadex", "Eldadex Channel", NotificationImportance.Default)
                            {
                                Description = "Eldadex"
                            };
                            channel.EnableLights(true);
                            channel.LightColor = Android.Graphics.Color.Red;
                            channel.SetVibrationPattern(new long[] { 0 });

                            notificationManager.CreateNotificationChannel(channel);
                        }
                        Intent intent2 = new Intent(Android.App.Application.Context, typeof(splashActivity));
                        // Title and text travel as one extra, separated by a backtick.
                        intent2.PutExtra("title", title + "`" + text);
                        System.Random random = new System.Random();
                        // A random request code from 0 to 9999 keeps successive PendingIntents
                        // from sharing one slot, where UpdateCurrent would overwrite the earlier
                        // extras.
                        int requestCode = random.Next(0, 10000);
                        PendingIntent pendingIntent = PendingIntent.GetActivity(Android.App.Application.Context, requestCode, intent2, PendingIntentFlags.UpdateCurrent);
                        NotificationCompat.Builder builder = new NotificationCompat.Builder(Android.App.Application.Context, "Eldadex");
                        builder.SetAutoCancel(true)
                            .SetContentIntent(pendingIntent)
                             .SetDefaults((int)NotificationDefaults.All | (int)NotificationDefaults.Vibrate)
                             .SetWhen(DateTimeOffset.UtcNow.ToUnixTimeMilliseconds())
                       .SetSmallIcon(Resource.Drawable.icon)
                       .SetContentTitle(title)
                       //Set message of the notification 
                       .SetContentText(text)
                       //Set additional information of the message 
                       .SetContentInfo("Eldadex");
                        // A random id gives each notification its own slot instead of replacing a
                        // previous one.
                        notificationManager.Notify(new System.Random().Next(), builder.Build());
                    }
                }
                catch (Exception ex)
                {
                    // Failures in the fetch or in posting are logged and swallowed, so Finish
                    // below still runs.
                    App.PostLog(ex.Message, ex.StackTrace);
                }
            }
            pendingResult.Finish();
        }
        public async Task<List<EldadexMessages>> getMessages(string email)
        {
            var firebase = new FirebaseClient(App.firebaseUrl);


            var items = await firebase
                .Child("EldadexMessages")

                .OnceAsync<EldadexMessages>();

            // The whole EldadexMessages node is downloaded and filtered on the device. A message
            // is kept only if receiverNumber equals the given email and ch is "check".
            return items.Select(item => new EldadexMessages
            {
                message = item.Object.message,
                senderNumber = item.Object.senderNumber,
                receiverNumber = item.Object.receiverNumber,
                senderName = item.Object.senderName,
                senderUrl = item.Object.senderUrl,
                category = item.Object.category,
                isAvailable = item.Object.isAvailable,
                date = item.Object.date,
                country = item.Object.country,
                points = item.Object.points,
                ch = item.Object.ch
            }).Where(item => item.receiverNumber == email && item.ch == "check").ToList();
        }
    }
}
