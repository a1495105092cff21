/*
 * XAML page code-behind whose constructor only builds the markup's controls; it adds no logic.
 */
using Xamarin.Forms;

namespace Eldadex
{
	[Xamarin.Forms.Xaml.XamlCompilation(Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class errorMessage : ContentPage
    {
        public errorMessage()
        {
            // Must run before any element named in the XAML is accessed.
            InitializeComponent();
        }
    }
}
