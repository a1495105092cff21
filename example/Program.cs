// Plays Android's launcher: taps the app's icon (splashActivity) on the Android stand-in, then keeps the app
// running until it ends (Log Out) or the example is stopped. What the stand-in prints is what a person would see.
using System.Threading;
using Android.App;

Launcher.Start(typeof(Eldadex.Droid.splashActivity));
while (Launcher.IsRunning)
    Thread.Sleep(200);
