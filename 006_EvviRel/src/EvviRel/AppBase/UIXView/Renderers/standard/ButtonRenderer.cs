using System.Collections.Generic;
using System.Text;
using AppBase.Utils;
using EvviRel.AppBase.UIXView.Elements.Base;

namespace EvviRel.AppBase.UIXView.Renderers.standard;

/// <summary>
/// Renderer for button elements
/// </summary>
public class ButtonRenderer : ElementRenderer
{
    /// <summary>
    /// CSS class of buttons
    /// </summary>
    public const string LoButtonClass = "lo-button";

    #region Properties - ViewModel
        #region Properties - KO Bindings
        /// <summary>
        /// Gets or sets CSS classes that will be used for Primary button style
        /// </summary>
        public virtual List<string> ButtonStylePrimaryCss { get; set; } = new ();

        /// <summary>
        /// Gets or sets CSS classes that will be used for Secondary button style
        /// </summary>
        public virtual List<string> ButtonStyleSecondaryCss { get; set; } = new ();

        /// <summary>
        /// Gets or sets CSS classes that will be used for Ghost button style
        /// </summary>
        public virtual List<string> ButtonStyleGhostCss { get; set; } = new ();
        #endregion
    #endregion
    #region Constructors
    public ButtonRenderer()
    {
        // The element class defaults to the button CSS class; subclasses may set their own class in
        // their constructors.
        LoElementClass = LoButtonClass;
        Tag = "button";
    }

    #endregion
    #region Methods

    /// <inheritdoc />
    protected override void AddCSS(IGraphicElement element)
    {
        base.AddCSS(element);
        // The element is cast without a check, so it must be a Button; styles with no case add no
        // extra classes.
        switch ((element as Button).Style) 
        {
            case ButtonStyle.Primary:
                element.CSS.AddRange(ButtonStylePrimaryCss);
                break;
            case ButtonStyle.Secondary:
                element.CSS.AddRange(ButtonStyleSecondaryCss);
                break;
            case ButtonStyle.Ghost:
                element.CSS.AddRange(ButtonStyleGhostCss);
                break;
        }
    }
    /// <inheritdoc />
    protected override void RenderCustomElement(HtmlPageRenderer pageRenderer, IBindableElement buttElem, StringBuilder sb)
    {
        Button b = buttElem as Button;
        // A button without a label renders no inner content.
        if (b.Label != null) 
        {
            pageRenderer.Render(b.Label, sb);
        }
    }

    #endregion
}
