/*
 * A Label whose default typography is Heading2, set both in SetBaseStyle and in the constructor
 * defaults; its arguments are otherwise passed to Label unchanged.
 */
using EvviRel.AppBase.UIXView.Renderers.standard;

namespace EvviRel.AppBase.UIXView.Elements.Base
{
    public class Title : Label
    {
        public Title() { }
        protected override void SetBaseStyle() { Style = TypographyUtility.TypographyStyle.Heading2; }


        public Title(NlsStringUIX nlsText, TypographyUtility.TypographyStyle style = TypographyUtility.TypographyStyle.Heading2) : base(nlsText, style) { }
        public Title(string property, TypographyUtility.TypographyStyle style = TypographyUtility.TypographyStyle.Heading2) : base(property, style) { }
    }
}
