/*
 * Launcher entry that starts MainActivity at once; NoHistory keeps it off the back stack, so Back
 * from MainActivity does not come here.
 */
using Android.App;
using Android.Content;
using Android.OS;

namespace Eldadex.Droid
{
    [Activity(Label = "Eldadex", Icon = "@drawable/icon", MainLauncher = true, NoHistory = true)]
    public class splashActivity : Activity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            StartActivity(new Intent(this, typeof(MainActivity)));
        }
    }
}
