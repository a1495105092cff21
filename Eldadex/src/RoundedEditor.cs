/*
 * Subclasses the Xamarin.Forms Editor, adding only an empty constructor.
 */
using Xamarin.Forms;
using Xamarin.Essentials;

namespace Eldadex
{
    public class RoundedEditor : Editor
	{
        public RoundedEditor()
        {

        }
    }
}
