// Stand-in for the FFImageLoading.Forms plug-in (not served by NuGet here): a plain Xamarin.Forms Image
// that keeps the placeholders the app sets.
using Xamarin.Forms;

namespace FFImageLoading.Forms
{
    public class CachedImage : Image
    {
        public ImageSource ErrorPlaceholder { get; set; }
        public ImageSource LoadingPlaceholder { get; set; }
    }
}
