using System.Drawing;

namespace Platform_Win.Properties
{
    /// <summary>
    /// The images of this platform's controls. The art is not part of this program's sources, so
    /// each is a blank (transparent) placeholder of the size the control shows it at.
    /// </summary>
    internal static class Resources
    {
        internal static Image backButton
        {
            get { return new Bitmap(32, 42); }
        }

        internal static Image backButtonHover
        {
            get { return new Bitmap(32, 42); }
        }
    }
}
