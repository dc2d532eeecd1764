namespace WelveVik;

public partial class WebViewStaticCacheWin
{
}
