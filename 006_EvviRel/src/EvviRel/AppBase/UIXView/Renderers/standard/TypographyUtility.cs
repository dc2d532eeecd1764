/*
 * Turns an element's typography style into a CSS class string, a base lo-typography class plus one
 * modifier, which TextRenderer adds to the element's CSS.
 */
using EvviRel.AppBase.UIXView.Elements.Styles;

namespace EvviRel.AppBase.UIXView.Renderers.standard
{
    public class TypographyUtility
    {
        //Each value display propreties
        /// <summary>
        /// Each member's attribute gives a size and a weight, so moving or renaming a member
        /// changes how every element using it renders.
        /// </summary>
        public enum TypographyStyle
        {
            /// <summary>
            /// None, Subheading, ParagraphBold, Meta and MetaBold carry no size or weight
            /// attribute.
            /// </summary>
            None,
            [TypographyProperties(45, FontWeight.light)]
            Heading1,
            [TypographyProperties(35, FontWeight.light)]
            Heading2,
            Subheading,
            [TypographyProperties(20, FontWeight.light)]
            Paragraph,
            ParagraphBold,
            Meta,
            MetaBold,
            [TypographyProperties(15, FontWeight.light)]
            Smallest,
            [TypographyProperties(18, FontWeight.light)]
            Printable,

            [TypographyProperties(25, FontWeight.normal)]
            Label,
            [TypographyProperties(32, FontWeight.light)]
            Heading3,
            [TypographyProperties (25,FontWeight.normal)]
            Button,

            [TypographyProperties (17, FontWeight.bold)]
            SubTitle1,

            [TypographyProperties(17, FontWeight.bold)]
            SubTitle2,

            [TypographyProperties(60, FontWeight.light)]
            HeaderMedium,
            [TypographyProperties(96, FontWeight.light)]
            HeaderBigger
        }

        /// <summary>
        /// Base class that starts every non-empty result.
        /// </summary>
        private const string LO_TYPOGRAPHY = "lo-typography";

        public static string Rendering(ITypographyStyle elem)
        {
            // A null element gives null, not the empty string that style None gives.
            if (elem is null)
                return null;

            // The trailing space separates the two classes, so Paragraph gives "lo-typography
            // paragraph".
            string loTypographyStyle = LO_TYPOGRAPHY + " ";
            
            switch (elem.Style)
            {
                case TypographyStyle.None:
                    return "";
                case TypographyStyle.Heading1:
                    return loTypographyStyle + "header-1";
                case TypographyStyle.Heading2:
                    return loTypographyStyle + "header-2";
                // Subheading maps to the header-3 class, while Heading3 takes the default.
                case TypographyStyle.Subheading:
                    return loTypographyStyle + "header-3";
                case TypographyStyle.Paragraph:
                    return loTypographyStyle + "paragraph";
                case TypographyStyle.ParagraphBold:
                    return loTypographyStyle + "paragraph-bold";
                case TypographyStyle.Meta:
                    return loTypographyStyle + "meta";
                case TypographyStyle.MetaBold:
                    return loTypographyStyle + "meta-bold";
                // Every member without a case, such as Heading3, Label or Button, falls back to
                // "lo-typography medium", whatever its attribute says.
                default:
                    return loTypographyStyle + "medium";
            }
        }
    }
}
