/*
 * Android implementation of IShare, registered with DependencyService: Show opens the system
 * chooser for a plain-text send, with title as both subject and chooser title and message as the
 * text, and returns a task that is already complete.
 */
using System.Threading.Tasks;
using Android.Content;
using Eldadex;
using Eldadex.Droid;
using Xamarin.Forms.Platform.Android;

[assembly: Xamarin.Forms.Dependency(typeof(Share))]
namespace Eldadex.Droid
{
    public class Share : IShare
    {
        public Task Show(string title, string message, string filePath)
        {
            var intent = new Intent(Intent.ActionSend);
            intent.SetType("text/plain");
            intent.PutExtra(Intent.ExtraSubject, title);
            intent.PutExtra(Intent.ExtraText, message);
            Forms.Context.StartActivity(Intent.CreateChooser(intent, title));
            return Task.CompletedTask;
        }
    }
}
