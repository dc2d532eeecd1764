/*
 * Adds no members to XScreen; it marks a screen as IXMenuScreen for use as the main menu.
 */
using EvviRel.AppBase.Gui;
using EvviRel.AppBase.Proxy;
using EvviRel.AppBase.WebView;

namespace EvviRel.AppBase.X
{
    public class XMenuScreen : XScreen, IXMenuScreen
    {
        public XMenuScreen(IBaseScreenProxy pxy, XViewModel model) : base(pxy, model)
        {
        }
    }
}
