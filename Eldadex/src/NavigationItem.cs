/*
 * Builds a fixed view tree in the constructor: a 25 by 25 image and a white, vertically centred
 * label in a horizontal stack. Each is bound to this item's own bindable property rather than to
 * its BindingContext, so setting Icon or Text later, in XAML or by binding, updates the children.
 * The tap gesture's command forwards to whatever Command and CommandParameter hold at the moment
 * of the tap.
 */
using System.Windows.Input;
using Xamarin.Forms;

namespace Eldadex
{
    /// <summary>
    /// One side-menu entry: an icon and a text; a tap runs Command with CommandParameter.
    /// </summary>
    public class NavigationItem : ContentView
    {
        /// <summary>
        /// None of the four properties gets a default value, so all start null until set.
        /// </summary>
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(NavigationItem));
        public static readonly BindableProperty IconProperty = BindableProperty.Create(nameof(Icon), typeof(ImageSource), typeof(NavigationItem));
        public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(NavigationItem));
        public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(NavigationItem));

        public NavigationItem()
        {
            var icon = new Image { HeightRequest = 25, WidthRequest = 25 };
            icon.SetBinding(Image.SourceProperty, new Binding(nameof(Icon), source: this));
            var label = new Label { TextColor = Color.White, VerticalOptions = LayoutOptions.Center };
            label.SetBinding(Label.TextProperty, new Binding(nameof(Text), source: this));
            Content = new StackLayout { Orientation = StackOrientation.Horizontal, Spacing = 15, Children = { icon, label } };
            // A null Command makes a tap do nothing; the wrapper reads the property on each tap,
            // so replacing Command later needs no new recognizer.
            GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(() => Command?.Execute(CommandParameter)) });
        }

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public ImageSource Icon
        {
            get { return (ImageSource)GetValue(IconProperty); }
            set { SetValue(IconProperty, value); }
        }

        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        public object CommandParameter
        {
            get { return GetValue(CommandParameterProperty); }
            set { SetValue(CommandParameterProperty, value); }
        }
    }
}
