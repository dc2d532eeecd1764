/*
 * Builds a two-part text badge on top of LabelText. The convenience constructors wrap plain
 * strings in paragraph TextFields and pass them on to the variant constructor, which hands the
 * base a row layout and no condition. When Init runs, both texts are restyled bold. The panel is
 * always a non-fitting horizontal panel. The variant becomes a CSS class name through ToCSS or
 * Convert2CSS.
 */
using EvviRel.AppBase.UIXView.Elements.Composed;
using EvviRel.AppBase.UIXView.Elements.Styles;
using EvviRel.AppBase.UIXView.Panels.FlexPanel;
using EvviRel.AppBase.UIXView.Renderers.standard;

namespace EvviRel.AppBase.UIXView.Elements.Base
{
    public class Badge : LabelText
    {
        private BadgeVariant _variant;

        public BadgeVariant Variant
        {
            get => _variant;
            set => _variant = value;
        }

        /// <summary>
        /// A null string gives a null text element, not an empty field, so a badge can show one
        /// side only.
        /// </summary>
        public Badge(NlsStringUIX leftTxt, NlsStringUIX rightTxt = null, BadgeVariant variant = BadgeVariant.defaultBadge) : this(variant, leftTxt != null ? new TextField(leftTxt, TypographyUtility.TypographyStyle.Paragraph) : null, rightTxt != null ? new TextField(rightTxt, TypographyUtility.TypographyStyle.Paragraph) : null)
        {
        }

        public Badge(ITextualElement text, ITextualElement text2 = null) : this(BadgeVariant.defaultBadge, text, text2)
        {
        }

        public Badge(BadgeVariant variant, ITextualElement leftTxt, ITextualElement rightTxt) : base(leftTxt, rightTxt, LabelTextLayout.row, null)
        {
            Variant = variant;
        }

        protected override void Init(ITextualElement label, ITextualElement text, LabelTextLayout layout)
        {
            // Only elements that implement ITypographyStyle are restyled; others keep their style.
            // Both styles are set before base.Init is called.
            if (label is ITypographyStyle l)
                l.Style = TypographyUtility.TypographyStyle.ParagraphBold;
            if (text is ITypographyStyle r)
                r.Style = TypographyUtility.TypographyStyle.ParagraphBold;
            base.Init(label, text, layout);
        }

        protected override void _buildPanel(LabelTextLayout layout)
        {
            // The layout argument is ignored, so a badge is always horizontal, with Fit off.
            Panel = new HorizontalPanel() {Fit = false};
        }

        public string ToCSS()
        {
            // For example, Variant = success gives "uix-badge-success".
            return Convert2CSS(Variant);
        }

        public static string Convert2CSS(BadgeVariant variant)
        {
            switch (variant)
            {
                case BadgeVariant.informational:
                    return "uix-badge-info";
                case BadgeVariant.success:
                    return "uix-badge-success";
                case BadgeVariant.critical:
                    return "uix-badge-critical";
                case BadgeVariant.warning:
                    return "uix-badge-warning";
                // defaultBadge and any value not listed in this switch give an empty class name.
                case BadgeVariant.defaultBadge:
                default:
                    return "";
            }
        }
    }
}
