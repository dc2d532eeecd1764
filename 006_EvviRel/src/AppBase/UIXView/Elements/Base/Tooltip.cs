/*
 * Tooltip text element that truncates with ellipses and allows wrapping. Both constructors apply
 * this through Init, and one also uses paragraph typography.
 */
using EvviRel.AppBase.UIXView.Elements.Base;
using EvviRel.AppBase.UIXView.Renderers.standard;

namespace AppBase.UIXView.Elements.Base;

public class Tooltip : TextField
{
    public Tooltip()
    {
        Init();
    }

    private void Init()
    {
        Ellipses = true;
        NoWrap = false;
    }

    public Tooltip(NlsStringUIX nlsStringUIX) : base(nlsStringUIX, TypographyUtility.TypographyStyle.Paragraph)
    {
        Init();
    }
}
