
/*
 * Container renderer writing a footer tag with the lo-footer class.
 */
namespace EvviRel.AppBase.UIXView.Renderers.standard;

public class FooterRenderer : ContainerRenderer
{
    public FooterRenderer()
    {
        LoElementClass = "lo-footer";
        Tag = "footer";
    }
}
