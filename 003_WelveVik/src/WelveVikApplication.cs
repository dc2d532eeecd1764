/*
 * Windows application shell that plugs this program's LordaTia application and view factory, its
 * embedded web view cache, and its logo, icon and title into the MlWinApplication base through
 * overrides.
 */
using System.Collections.Generic;
using System.Drawing;
using EvviRel.AppBase.WebView;
using MOT_Win.Winform;

namespace WelveVik;

class WelveVikApplication : MlWinApplication
{
    protected override Dictionary<string, IWebViewCacheEntry> CreateWebViewStaticCache()
    {
        return WebViewStaticCacheWin.Load();
    }

    protected override MOT.MLApplication CreateMLApplication()
    {
        return new LordaTia.LordaTiaApplication();
    }

    protected override MOT.MlViewFactory CreateMlViewFactory()
    {
        return new LordaTia.LordaTiaViewFactory();
    }

    protected override byte[] GetLoginLogo()
    {
        var assembly = this.GetType().Assembly;
        // GetManifestResourceStream returns null if this name does not exactly match an embedded
        // resource.
        var bitmap = new Bitmap(assembly.GetManifestResourceStream("WelveVik.Images.logo.png"));
        return Platform_Win.Utils.ImageByteArrayConverter.ImageToByteArray(bitmap);
    }

    protected override Icon GetApplicationIcon()
    {
        var assembly = this.GetType().Assembly;
        // Same naming rule as the logo; the icon is built straight from the resource stream.
        return new Icon(assembly.GetManifestResourceStream("WelveVik.Images.logo.ico"));
    }

    protected override string GetApplicationTitle()
    {
        return "EvveTra MOT";
    }
}
