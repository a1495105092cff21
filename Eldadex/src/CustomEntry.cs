using Xamarin.Forms;

namespace Eldadex
{
    /// <summary>
    /// Entry with no added behaviour, so the platform renderer can target it.
    /// </summary>
    public class CustomEntry : Entry
    {
    }
}
