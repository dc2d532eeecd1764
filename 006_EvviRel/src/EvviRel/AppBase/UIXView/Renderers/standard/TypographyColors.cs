namespace EvviRel.AppBase.UIXView.Renderers.standard
{
    /// <summary>
    /// Text colours a label or text field can be given (CSS colour names).
    /// </summary>
    public enum TypographyColors
    {
        BLACK,
        DARKGREY
    }

    public static class TypographyColorsExtensions
    {
        public static string ToCss(this TypographyColors color)
        {
            return color == TypographyColors.DARKGREY ? "darkgrey" : "black";
        }
    }
}
