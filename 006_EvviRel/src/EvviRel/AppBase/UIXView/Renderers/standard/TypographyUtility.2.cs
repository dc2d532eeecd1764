using EvviRel.AppBase.UIXView;
using EvviRel.AppBase.UIXView.Elements;

namespace EvviRel.AppBase.UIXView.Renderers.standard
{
    public class TypographyUtility
    {   //Each value display propreties
        /// <summary>
        /// Each member's attribute gives a size and a weight, so moving or renaming a member
        /// changes how every element using it renders.
        /// </summary>
        public enum TypographyStyle
        {
            /// <summary>
            /// Sizes run from 15 up to 96 but are not in order, for example Heading3 is 32 and
            /// SubTitle1 is 17.
            /// </summary>
            [TypographyProperties(15, FontWeight.light)]
            Smallest,
            [TypographyProperties(18, FontWeight.light)]
            Printable,
            [TypographyProperties(20, FontWeight.light)]
            Paragraph,

            [TypographyProperties(25, FontWeight.normal)]
            Label,
            [TypographyProperties(32, FontWeight.light)]
            Heading3,
            [TypographyProperties (25,FontWeight.normal)]
            Button,

            [TypographyProperties (17, FontWeight.bold)]
            SubTitle1,
            [TypographyProperties(35, FontWeight.light)]
            Heading2,

            [TypographyProperties(17, FontWeight.bold)]
            SubTitle2,
            [TypographyProperties(45, FontWeight.light)]
            Heading1,

            [TypographyProperties(60, FontWeight.light)]
            HeaderMedium,
            [TypographyProperties(96, FontWeight.light)]
            HeaderBigger
        }
    }
}
