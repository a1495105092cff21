/*
 * Restyles the native text box behind CustomEntry: it drops the default background, turns off
 * keyboard suggestions and paints the placeholder text white.
 */
using Android.Graphics.Drawables;
using Android.Content.Res;
using Android.Graphics;
using Android.Text;

using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Android.Widget;
using Android.Content;
using Android.App;

using Eldadex;
using Eldadex.Droid;

[assembly: ExportRenderer(typeof(CustomEntry), typeof(CustomEntryRenderer))]
namespace Eldadex.Droid
{
    public class CustomEntryRenderer : EntryRenderer
    {
        protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
        {
            base.OnElementChanged(e);

            if (Control != null)
            {

                // A transparent drawable replaces the platform background, so the field draws no
                // underline or fill of its own.
                var shape = new GradientDrawable();
                shape.SetColor(Android.Graphics.Color.Transparent);
                Control.SetBackgroundDrawable(shape);

                // The raw type alters the keyboard flags without swapping the key listener.
                Control.SetRawInputType(InputTypes.TextFlagNoSuggestions);
                Control.SetHintTextColor(Android.Content.Res.ColorStateList.ValueOf(Android.Graphics.Color.White));
           
            }
        }

    }
}
