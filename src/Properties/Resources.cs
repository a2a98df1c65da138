using System.Drawing;

namespace RaldaNo.Properties
{
    /// <summary>
    /// The library's embedded images. star.png is a blank 12x12 placeholder: the original badge
    /// art is missing.
    /// </summary>
    internal static class Resources
    {
        internal static Bitmap star
        {
            get
            {
                return new Bitmap(typeof(Resources).Assembly.GetManifestResourceStream("RaldaNo.Properties.star.png"));
            }
        }
    }
}
