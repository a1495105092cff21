// Stand-in for Android's home-screen launcher and the process Android starts for an app (not part of Mono.Android):
// Start runs the app's main looper on its own thread, makes the app's Personal folder and launches the activity; Show prints what a person would
// see and keeps it in Seen; an exception that escapes on the main thread is the app's crash, printed and kept.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.OS;

namespace Android.App
{
    public static class Launcher
    {
        static readonly List<string> seen = new List<string>();
        static readonly List<Exception> crashes = new List<Exception>();

        public static void Start(Type activity)
        {
            Looper.MainLooper?.Quit();
            Looper.PrepareMainLooper();
            // As Android gives every app its files folder, the app's Personal folder exists from the start.
            Environment.GetFolderPath(Environment.SpecialFolder.Personal, Environment.SpecialFolderOption.Create);
            Application.Context = new Application();
            new Handler(Looper.MainLooper).Post(() => Application.Context.StartActivity(new Intent(Application.Context, activity)));
        }

        public static bool IsRunning => Looper.MainLooper != null && Looper.MainLooper.Thread.IsAlive;

        public static string[] Seen
        {
            get { lock (seen) return seen.ToArray(); }
        }

        public static Exception[] Crashes
        {
            get { lock (crashes) return crashes.ToArray(); }
        }

        public static void Show(string line)
        {
            lock (seen)
                seen.Add(line);
            Console.WriteLine(line);
        }

        internal static void Crash(Exception e)
        {
            lock (crashes)
                crashes.Add(e);
            Console.WriteLine("FATAL EXCEPTION: main " + e);
        }
    }
}
