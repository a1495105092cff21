// Stand-in for the Xamarin.FFImageLoading.Forms package, which is not served here: an image with Source and Aspect.
using Xamarin.Forms;

namespace FFImageLoading.Forms
{
    public class CachedImage : Image
    {
    }
}
