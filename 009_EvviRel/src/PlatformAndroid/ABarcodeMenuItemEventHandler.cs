using Android.Views;
using Android.Widget;

using EvviRel.AppBase;
using EvviRel.PlatformAndroid.Controls;

namespace EvviRel.PlatformAndroid
{
    /// <summary>
    /// Class ABarcodeMenuItemEventHandler.
    /// Implements the <see cref="Java.Lang.Object" />
    /// Implements the <see cref="Android.Views.IMenuItemOnMenuItemClickListener" />
    /// </summary>
    /// <seealso cref="Java.Lang.Object" />
    /// <seealso cref="Android.Views.IMenuItemOnMenuItemClickListener" />
    public class ABarcodeMenuItemEventHandler : Java.Lang.Object, IMenuItemOnMenuItemClickListener
    {
        /// <summary>
        /// The menu item, web view and optional action mode are kept so that a click can hand the
        /// web view and mode to the platform scan.
        /// </summary>
        private IMenuItem _mi;
        private DroidWebView _webView;
        private ActionMode _mode;

        /// <summary>
        /// Initializes a new instance of the <see cref="ABarcodeMenuItemEventHandler"/> class.
        /// </summary>
        public ABarcodeMenuItemEventHandler()
        {

        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ABarcodeMenuItemEventHandler"/> class.
        /// </summary>
        /// <param name="mi">The mi.</param>
        /// <param name="webView">The web view.</param>
        /// <param name="mode">The mode.</param>
        public ABarcodeMenuItemEventHandler(IMenuItem mi, DroidWebView webView, ActionMode mode = null)
        {
            _mi = mi;
            _webView = webView;
            _mode = mode;
        }

        /// <summary>
        /// Called when [menu item click].
        /// </summary>
        /// <param name="item">The item.</param>
        /// <returns>Always <c>true</c>.</returns>
        public bool OnMenuItemClick(IMenuItem item)
        {
            // Returning true marks the click as consumed. The scan itself is started by the
            // platform object and not awaited here.
            AsyncOnMenuItemClick();
            return true;
        }

        /// <summary>
        /// Asyncs the on item click.
        /// </summary>
        public void AsyncOnMenuItemClick()
        {
            ((APlatform)MApplication.Instance.Platform).ScanBarcodeFromContextualMenu(_webView, _mode);
        }

        /// <summary>
        /// Determines whether [is basrcode enabled].
        /// </summary>
        /// <returns><c>true</c> if [is basrcode enabled]; otherwise, <c>false</c>.</returns>
        public virtual bool IsBasrcodeEnabled()
        {
            // Always false here; subclasses may override it to report that barcode scanning is
            // available.
            return false;
        }
    }
}
