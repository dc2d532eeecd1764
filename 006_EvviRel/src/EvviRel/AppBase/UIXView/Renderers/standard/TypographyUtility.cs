using EvviRel.AppBase.UIXView.Elements.Styles;

namespace EvviRel.AppBase.UIXView.Renderers.standard
{
    public class TypographyUtility
    {
        public enum TypographyStyle
        {
            None,
            Heading1,
            Heading2,
            Subheading,
            Paragraph,
            ParagraphBold,
            Meta,
            MetaBold
        }

        private const string LO_TYPOGRAPHY = "lo-typography";

        /// <summary>
        /// Maps a style to CSS class names. For example, Heading1 gives "lo-typography header-1". A
        /// null element gives null, and None gives an empty string with no base class.
        /// </summary>
        public static string Rendering(ITypographyStyle elem)
        {
            if (elem is null)
                return null;

            string loTypographyStyle = LO_TYPOGRAPHY + " ";
            
            switch (elem.Style)
            {
                case TypographyStyle.None:
                    return "";
                case TypographyStyle.Heading1:
                    return loTypographyStyle + "header-1";
                case TypographyStyle.Heading2:
                    return loTypographyStyle + "header-2";
                case TypographyStyle.Subheading:
                    // Subheading maps to header-3. The class names do not follow the enum names.
                    return loTypographyStyle + "header-3";
                case TypographyStyle.Paragraph:
                    return loTypographyStyle + "paragraph";
                case TypographyStyle.ParagraphBold:
                    return loTypographyStyle + "paragraph-bold";
                case TypographyStyle.Meta:
                    return loTypographyStyle + "meta";
                case TypographyStyle.MetaBold:
                    return loTypographyStyle + "meta-bold";
                default:
                    // Reached only by values outside the enum. They get the "medium" class.
                    return loTypographyStyle + "medium";
            }
        }
    }
}
