// Stand-in for the BottomSheetXF package (BottomSheet.Core.BaseBottomSheet), which is not served here.
// The sheet shows its View while IsOpen is true and hides it when IsOpen is false.
using Xamarin.Forms;

namespace BottomSheet.Core
{
    public enum ContentPosition { Top, Bottom }

    public enum Movement { TopToBottom, BottomToTop }

    public class BaseBottomSheet : ContentView
    {
        public static readonly BindableProperty IsOpenProperty = BindableProperty.Create(nameof(IsOpen), typeof(bool), typeof(BaseBottomSheet), false,
            propertyChanged: (bindable, oldValue, newValue) => ((BaseBottomSheet)bindable).Show());

        public static readonly BindableProperty ViewProperty = BindableProperty.Create(nameof(View), typeof(View), typeof(BaseBottomSheet), null,
            propertyChanged: (bindable, oldValue, newValue) => ((BaseBottomSheet)bindable).Show());

        public BaseBottomSheet()
        {
            IsVisible = false;
        }

        public bool IsOpen
        {
            get => (bool)GetValue(IsOpenProperty);
            set => SetValue(IsOpenProperty, value);
        }

        public View View
        {
            get => (View)GetValue(ViewProperty);
            set => SetValue(ViewProperty, value);
        }

        public ContentPosition ContentPosition { get; set; }

        public Movement Movement { get; set; }

        public bool IsInitiated { get; private set; }

        public void Init(double height, double width)
        {
            HeightRequest = height;
            WidthRequest = width;
            IsInitiated = true;
        }

        void Show()
        {
            Content = View;
            IsVisible = IsOpen;
        }
    }
}
