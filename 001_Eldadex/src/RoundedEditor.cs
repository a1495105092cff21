using Xamarin.Forms;
using Xamarin.Essentials;
using Eldadex.Extentions;

namespace Eldadex
{
    /// <summary>
    /// Subclass of Editor with no added behaviour, so platform renderers can target it.
    /// </summary>
    public class RoundedEditor : Editor
	{
        /// <summary>
        /// Empty constructor.
        /// </summary>
        public RoundedEditor()
        {

        }
    }
}
