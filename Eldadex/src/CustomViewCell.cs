using Xamarin.Forms;

namespace Eldadex
{
    /// <summary>
    /// ViewCell of the messages list.
    /// </summary>
    public class CustomViewCell : ViewCell
    {
    }
}
