using AppBase.UIXView.Renderers.uix;

namespace EvviRel.AppBase.UIXView.Renderers.standard
{
    public class MenuRenderer : UIXListRenderer
    {
        public MenuRenderer()
        {
            // Replaces the inherited class string rather than adding to it.
            LoElementClass = "lo-menu";
        }
    }
}
