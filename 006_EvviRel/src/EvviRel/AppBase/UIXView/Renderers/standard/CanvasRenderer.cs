namespace EvviRel.AppBase.UIXView.Renderers.standard
{
    /// <summary>
    /// Renderer for drawable canvases
    /// </summary>
    public class CanvasRenderer : ElementRenderer
    {
        /// <summary>
        /// A canvas has no inner content of its own; only the tag and class differ from the base
        /// renderer.
        /// </summary>
        public CanvasRenderer() 
        {
            Tag = "canvas";
            LoElementClass = "lo-cnv-drw";
        }
    }
}
