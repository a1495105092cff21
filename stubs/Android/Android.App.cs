// Stand-in for Mono.Android's Android.App and Android.Content namespaces (only what the app calls): contexts,
// activities, intents, broadcasts, notifications kept by NotificationManager, and AlarmManager, which delivers its
// broadcasts on a timer.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Service.Notification;
using Android.Speech;

namespace Android.Content
{
    public class Context
    {
        public const string NotificationService = "notification";
        public const string AlarmService = "alarm";

        public object GetSystemService(string name)
        {
            if (name == NotificationService)
                return App.Application.Notifications;
            return name == AlarmService ? App.Application.Alarms : null;
        }

        public Drawable GetDrawable(int id)
        {
            return new Drawable(id);
        }

        /// <summary>
        /// Only chooser intents and intents naming an activity class work here: a chooser is
        /// printed, not shown, and the named activity is created directly, with only OnCreate(null)
        /// posted to the main looper and no further lifecycle or back stack.
        /// </summary>
        public virtual void StartActivity(Intent intent)
        {
            if (intent.Action == Intent.ActionChooser)
            {
                var target = (Intent)intent.Extras.Get(Intent.ExtraIntent);
                App.Launcher.Show("share sheet \"" + intent.Extras.GetString(Intent.ExtraTitle) + "\": " + target.Extras.GetString(Intent.ExtraText));
                return;
            }
            var activity = (App.Activity)Activator.CreateInstance(intent.Component);
            activity.Intent = intent;
            new Handler(Looper.MainLooper).Post(() => activity.Create());
        }
    }

    public class Intent
    {
        public const string ActionSend = "android.intent.action.SEND";
        public const string ActionChooser = "android.intent.action.CHOOSER";
        public const string ExtraText = "android.intent.extra.TEXT";
        public const string ExtraSubject = "android.intent.extra.SUBJECT";
        public const string ExtraTitle = "android.intent.extra.TITLE";
        public const string ExtraIntent = "android.intent.extra.INTENT";

        public Intent()
        {
        }

        public Intent(string action)
        {
            Action = action;
        }

        public Intent(Context context, Type type)
        {
            Component = type;
        }

        public string Action { get; set; }

        internal Type Component { get; }

        public Bundle Extras { get; } = new Bundle();

        public Intent PutExtra(string name, string value)
        {
            Extras.Put(name, value);
            return this;
        }

        public Intent PutStringArrayListExtra(string name, IList<string> value)
        {
            Extras.Put(name, value);
            return this;
        }

        public IList<string> GetStringArrayListExtra(string name)
        {
            return Extras.Get(name) as IList<string>;
        }

        /// <summary>
        /// The MIME type is dropped here; Android keeps it on the intent.
        /// </summary>
        public Intent SetType(string type)
        {
            return this;
        }

        public static Intent CreateChooser(Intent target, string title)
        {
            var chooser = new Intent(ActionChooser);
            chooser.Extras.Put(ExtraIntent, target);
            chooser.Extras.Put(ExtraTitle, title);
            return chooser;
        }
    }

    public abstract class BroadcastReceiver
    {
        public abstract void OnReceive(Context context, Intent intent);

        /// <summary>Keeps the broadcast open after OnReceive returns, until Finish; this stand-in's process is not
        /// ended under a receiver, so there is nothing more to hold.</summary>
        public PendingResult GoAsync()
        {
            return new PendingResult();
        }

        public sealed class PendingResult
        {
            public void Finish()
            {
            }
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class BroadcastReceiverAttribute : Attribute
    {
        public bool Enabled { get; set; }
    }
}

namespace Android.App
{
    using Android.Content;

    public class Application : Context
    {
        public static Context Context { get; internal set; }

        internal static NotificationManager Notifications { get; private set; }

        internal static AlarmManager Alarms { get; private set; }

        internal Application()
        {
            Notifications = new NotificationManager();
            Alarms = new AlarmManager();
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Icon { get; set; }
        public bool MainLauncher { get; set; }
        public bool NoHistory { get; set; }
    }

    public enum Result
    {
        Canceled = 0,
        Ok = -1
    }

    public class Activity : Context
    {
        public Intent Intent { get; internal set; }

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        protected virtual void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
        }

        internal void Create()
        {
            OnCreate(null);
        }

        /// <summary>The speech recognizer answers with what SPEECH_TEXT holds; unset, nothing was heard.</summary>
        public void StartActivityForResult(Intent intent, int requestCode)
        {
            // Only the speech recognizer can be started here; any other action throws, and the
            // result comes back by posting OnActivityResult to the main looper.
            if (intent.Action != RecognizerIntent.ActionRecognizeSpeech)
                throw new ActivityNotFoundException(intent.Action);
            var heard = Environment.GetEnvironmentVariable("SPEECH_TEXT");
            Launcher.Show("speech recognizer: " + (string.IsNullOrEmpty(heard) ? "nothing heard" : "heard \"" + heard + "\""));
            var data = string.IsNullOrEmpty(heard) ? null : new Intent().PutStringArrayListExtra(RecognizerIntent.ExtraResults, new List<string> { heard });
            new Handler(Looper.MainLooper).Post(() => OnActivityResult(requestCode, data == null ? Result.Canceled : Result.Ok, data));
        }
    }

    public class ActivityNotFoundException : Exception
    {
        public ActivityNotFoundException(string action) : base("No Activity found to handle " + action)
        {
        }
    }

    [Flags]
    public enum PendingIntentFlags
    {
        UpdateCurrent = 134217728
    }

    public class PendingIntent
    {
        internal Intent Intent { get; private set; }

        /// <summary>
        /// The request code and flags are ignored and each call wraps the intent anew; Android
        /// matches an existing pending intent and, with UpdateCurrent, updates its extras.
        /// </summary>
        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags)
        {
            return new PendingIntent { Intent = intent };
        }

        public static PendingIntent GetBroadcast(Context context, int requestCode, Intent intent, PendingIntentFlags flags)
        {
            return new PendingIntent { Intent = intent };
        }
    }

    public enum AlarmType
    {
        Rtc = 1
    }

    public class AlarmManager
    {
        /// <summary>Delivers the broadcast at triggerAtMillis (Unix time) and then every intervalMillis, on the main looper.</summary>
        public void SetRepeating(AlarmType type, long triggerAtMillis, long intervalMillis, PendingIntent operation)
        {
            // The alarm type is ignored, and each call starts another timer instead of replacing
            // the alarm already set for the same pending intent, as Android does.
            var due = TimeSpan.FromMilliseconds(Math.Max(0, triggerAtMillis - DateTimeOffset.UtcNow.ToUnixTimeMilliseconds()));
            Looper.MainLooper.StartTimer(due, TimeSpan.FromMilliseconds(intervalMillis), () =>
            {
                ((BroadcastReceiver)Activator.CreateInstance(operation.Intent.Component)).OnReceive(Application.Context, operation.Intent);
                return true;
            });
        }
    }

    public enum NotificationImportance
    {
        Default = 3
    }

    [Flags]
    public enum NotificationDefaults
    {
        Sound = 1,
        Vibrate = 2,
        Lights = 4,
        All = -1
    }

    public class NotificationChannel
    {
        public NotificationChannel(string id, string name, NotificationImportance importance)
        {
            Id = id;
        }

        public string Id { get; }

        public string Description { get; set; }

        public Android.Graphics.Color LightColor { get; set; }

        public void EnableLights(bool lights)
        {
        }

        public void SetVibrationPattern(long[] pattern)
        {
        }
    }

    public class Notification
    {
        internal string Title { get; set; }

        internal string Text { get; set; }

        internal PendingIntent ContentIntent { get; set; }
    }

    public class NotificationManager
    {
        readonly Dictionary<int, Notification> active = new Dictionary<int, Notification>();

        /// <summary>
        /// Channels are not kept here, and their name, importance, lights and vibration have no
        /// effect.
        /// </summary>
        public void CreateNotificationChannel(NotificationChannel channel)
        {
        }

        public void Notify(int id, Notification notification)
        {
            lock (active)
                active[id] = notification;
            Launcher.Show("notification: " + notification.Title + ": " + notification.Text);
        }

        /// <summary>
        /// Nothing removes a notification in this stub, so every id notified so far stays active
        /// until the app ends.
        /// </summary>
        public StatusBarNotification[] GetActiveNotifications()
        {
            lock (active)
                return active.Select(n => new StatusBarNotification(n.Key, n.Value)).ToArray();
        }
    }
}

namespace Android.Service.Notification
{
    public class StatusBarNotification
    {
        internal StatusBarNotification(int id, Android.App.Notification notification)
        {
            Id = id;
            Notification = notification;
        }

        public int Id { get; }

        public Android.App.Notification Notification { get; }
    }
}

namespace Android.Speech
{
    public static class RecognizerIntent
    {
        public const string ActionRecognizeSpeech = "android.speech.action.RECOGNIZE_SPEECH";
        public const string ExtraResults = "android.speech.extra.RESULTS";
        public const string ExtraLanguageModel = "android.speech.extra.LANGUAGE_MODEL";
        public const string LanguageModelFreeForm = "free_form";
    }
}
