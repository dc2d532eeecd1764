/*
 * Clickable element holding a label, an optional icon and a style that defaults to Secondary.
 */
using EvviRel.AppBase.UIXView.Renderers.standard;
using EvviRel.AppBase.UIXView.Elements.Styles;
using AppBase.UIXView.DependecyProperty;

namespace EvviRel.AppBase.UIXView.Elements.Base
{
    public class Button : BaseElement
    {
        public static readonly LOUIXDependencyProperty CommandProperty = LOUIXDependencyProperty.Register("Command", typeof(BaseElement));
        /// <summary>
        /// Starts as an empty Label, so Label is non-null even when no text is given.
        /// </summary>
        private Label _label = new Label();
        private Icon _icon;
        private ButtonStyle _style = ButtonStyle.Secondary;

        public Button()
        {

        }

        public Button(NlsStringUIX nlsString, TypographyUtility.TypographyStyle typographyStyle = TypographyUtility.TypographyStyle.ParagraphBold)
        {
            // A null string keeps the default empty Label instead of building a new one.
            if(nlsString!=null)
            Label = new Label(nlsString, typographyStyle);
        }

        public Label Label { get => _label; set => _label = value; }
        public Icon Icon { get => _icon; set => _icon = value; }
        public ButtonStyle Style { get => _style; set => _style = value; }
    }
}
