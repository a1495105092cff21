/*
 * Gives the native editor behind RoundedEditor a rounded look by swapping its background for the
 * rounded_editor drawable once the control exists.
 */
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

using Eldadex.Droid;

[assembly: ExportRenderer(typeof(Eldadex.RoundedEditor), typeof(RoundedEditorRenderer))]
namespace Eldadex.Droid
{
    public class RoundedEditorRenderer : EditorRenderer
    {
        protected override void OnElementChanged(ElementChangedEventArgs<Editor> e)
        {
            base.OnElementChanged(e);
            
            if (Control != null)
            {
                Control.Background = Forms.Context.GetDrawable(Resource.Drawable.rounded_editor);

            }
        }
    }
}
