using AppBase.UIXView.Renderers.uix;
using EvviRel.AppBase.UIXView.Elements.Base;
using EvviRel.AppBase.UIXView.KOBinding;

namespace EvviRel.AppBase.UIXView.Renderers.standard;

/// <summary>
/// Renderer of the badge element
/// </summary>
public class BadgeRenderer : UIXLabelTextRenderer
{
    #region Properties - CSS Specific
    /// <summary>
    /// Base class for badges
    /// </summary>
    public const string BaseCSS = "lo-badge";
    #endregion
    #region Constructors

    /// <inheritdoc />
    public BadgeRenderer() 
    { 
        Tag = "span";
        // Appends to the inherited class rather than replacing it, so the result is the base value
        // followed by this text, separated by a space.
        LoElementClass += " lo-lbl-span";
    }
    #endregion

    #region Methods

    /// <inheritdoc />
    protected override void AddCSS(IGraphicElement element)
    {
        base.AddCSS(element);
        Badge b = element as Badge;
        // Elements that are not badges keep only the label text classes.
        if (b != null)
        {
            element.CSS.Add(b.ToCSS());
        }
    }

    #endregion
}
