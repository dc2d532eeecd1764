/*
 * Renders select elements as a select tag carrying the lo-ele element class.
 */
using EvviRel.AppBase.UIXView.Renderers.standard;

namespace AppBase.UIXView.Renderers.standard
{
    public class SelectRenderer : ElementRenderer
    {
        public SelectRenderer()
        {
            this.Tag = "select";
            this.LoElementClass = "lo-ele";
        }
	}
}
