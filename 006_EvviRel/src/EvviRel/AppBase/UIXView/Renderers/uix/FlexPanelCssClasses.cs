namespace EvviRel.AppBase.UIXView.Renderers.uix;

/// <summary>
/// CSS classes that FlexPanelRenderer gives a flex panel for its gap, fit/fill-up, wrap and
/// scrolling settings.
/// </summary>
public static class FlexPanelCssClasses
{
    public const string LoFlexPanelNoGap = "lo-flex-gap-none";
    public const string LoFlexPanelSmallestGap = "lo-flex-gap-smallest";
    public const string LoFlexPanelSmallGap = "lo-flex-gap-small";
    public const string LoFlexPanelNormalGap = "lo-flex-gap-normal";
    public const string LoFlexPanelLargeGap = "lo-flex-gap-large";
    public const string LoFlexPanelFit = "lo-flex-fit";
    public const string LoFlexPanelFillUp = "lo-flex-fill-up";
    public const string LoFlexPanelWrap = "lo-flex-wrap";
    public const string LoFlexPanelScrollable = "lo-flex-scrollable";
}
