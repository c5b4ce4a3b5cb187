// Stand-in for FFImageLoading.Forms: CachedImage is a plain Xamarin.Forms Image that also takes the caching options the views set.
using System;
using Xamarin.Forms;

namespace FFImageLoading.Forms
{
    public class CachedImage : Image
    {
        public TimeSpan CacheDuration { get; set; }

        public ImageSource LoadingPlaceholder { get; set; }

        public int LoadingDelay { get; set; }

        public bool FadeAnimationForCachedImages { get; set; }

        public bool DownsampleToViewSize { get; set; }
    }

    // A name or a path gives a file source, an absolute URI a URI source, as Forms' own converter does.
    public class ImageSourceConverter : TypeConverter
    {
        public override object ConvertFromInvariantString(string value) => new Xamarin.Forms.ImageSourceConverter().ConvertFromInvariantString(value);
    }
}
