// Stand-in for Mono.Android's views, widgets, graphics and text types (only what the app calls).
using Android.Content;
using Android.Content.Res;
using Android.Graphics.Drawables;
using Android.Text;

namespace Android.Graphics
{
    public struct Color
    {
        public Color(int argb)
        {
            Argb = argb;
        }

        public int Argb { get; }

        public static Color Transparent => new Color(0);
        public static Color White => new Color(unchecked((int)0xFFFFFFFF));
        public static Color Red => new Color(unchecked((int)0xFFFF0000));
    }
}

namespace Android.Graphics.Drawables
{
    public class Drawable
    {
        public Drawable()
        {
        }

        /// <summary>
        /// Context.GetDrawable gives a drawable that only records its resource id; Android loads
        /// the resource's image.
        /// </summary>
        internal Drawable(int resourceId)
        {
            ResourceId = resourceId;
        }

        public int ResourceId { get; }
    }

    public class GradientDrawable : Drawable
    {
        public Android.Graphics.Color Color { get; private set; }

        public void SetColor(Android.Graphics.Color color)
        {
            Color = color;
        }
    }
}

namespace Android.Content.Res
{
    public class ColorStateList
    {
        public Android.Graphics.Color DefaultColor { get; private set; }

        public static ColorStateList ValueOf(Android.Graphics.Color color)
        {
            return new ColorStateList { DefaultColor = color };
        }
    }
}

namespace Android.Text
{
    [System.Flags]
    public enum InputTypes
    {
        ClassText = 1,
        TextFlagNoSuggestions = 524288
    }
}

namespace Android.Views
{
    /// <summary>
    /// Views in this stub draw and measure nothing; each setter only records its value.
    /// </summary>
    public class View
    {
        public View(Context context)
        {
            Context = context;
        }

        public Context Context { get; }

        public Drawable Background { get; set; }

        public void SetBackgroundDrawable(Drawable background)
        {
            Background = background;
        }
    }

    public class ViewGroup : View
    {
        public ViewGroup(Context context) : base(context)
        {
        }
    }
}

namespace Android.Widget
{
    public class TextView : Android.Views.View
    {
        public TextView(Context context) : base(context)
        {
        }

        public InputTypes InputType { get; private set; }

        public ColorStateList HintTextColors { get; private set; }

        public void SetRawInputType(InputTypes type)
        {
            InputType = type;
        }

        public void SetHintTextColor(ColorStateList colors)
        {
            HintTextColors = colors;
        }
    }

    public class EditText : TextView
    {
        public EditText(Context context) : base(context)
        {
        }
    }
}
