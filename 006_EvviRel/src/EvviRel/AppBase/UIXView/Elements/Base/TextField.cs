/*
 * Describes a text UI element with a typography style and flags for wrapping and ellipses. Its
 * content comes either from an NlsStringUIX or from a KODataBind binding. The string constructor
 * turns plain text into an NlsStringUIX through KOBuilder.Text with no binding mode, and adds a
 * color style when a color is given. SetKOBind returns the element so a binding can be set inline.
 */
using EvviRel.AppBase.UIXView.KOBinding;
using EvviRel.AppBase.UIXView.Renderers.standard;

namespace EvviRel.AppBase.UIXView.Elements.Base
{
    public class TextField : BaseElement, Styles.ITypographyStyle, Styles.IText, ITextualElement
    {
        TypographyUtility.TypographyStyle _style = TypographyUtility.TypographyStyle.Paragraph;
        NlsStringUIX _nlsText= null;
        /// <summary>
        /// By default wrapping is allowed and ellipses are on.
        /// </summary>
        bool _noWrap = false;
        bool _ellipses = true;

        /// <summary>
        /// Hides any inherited TextProperty with one registered under the name Text for TextField.
        /// </summary>
        public new static readonly global::AppBase.UIXView.DependecyProperty.LOUIXDependencyProperty TextProperty =
          global::AppBase.UIXView.DependecyProperty.LOUIXDependencyProperty.Register("Text", typeof(TextField));


        public TypographyUtility.TypographyStyle Style { get { return _style; } set { _style = value; } }

        public NlsStringUIX NlsText { get { return _nlsText; } set { _nlsText = value; } }
        public bool NoWrap { get { return _noWrap; } set { _noWrap = value; } }
        public bool Ellipses { get { return _ellipses; } set { _ellipses = value; } }


        public TextField(NlsStringUIX nlsString, TypographyUtility.TypographyStyle style = TypographyUtility.TypographyStyle.Paragraph) {
            this.NlsText = nlsString;
            this.Style = style;
         }
        public TextField() { }
        public TextField(string text, TypographyUtility.TypographyStyle style = TypographyUtility.TypographyStyle.Paragraph, TypographyColors? color = null) : this(KOBuilder.Text(text, KOBinding.KOItems.KOBindmodeType.none, null), style) {
            if (color != null) Styles.Add(new HtmlStyle(HtmlStyle.HtmlStyleType.color, color.Value.ToCss()));
        }
        /// <summary>
        /// This constructor leaves NlsText null, so the content comes from KOBind.
        /// </summary>
        public TextField(KODataBind bind, TypographyUtility.TypographyStyle style = TypographyUtility.TypographyStyle.Paragraph) {
            KOBind = bind;
            Style = style;
        }
        /// <summary>Sets KOBind and returns this field, for use inside an initializer list.</summary>
        public TextField SetKOBind(KODataBind bind) {
            KOBind = bind;
            return this;
        }
    }
}
